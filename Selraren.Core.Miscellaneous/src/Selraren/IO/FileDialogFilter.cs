using System;
using System.Linq;

namespace Selraren.IO {
  public static class FileDialogFilter {
    /// <summary>
    /// Each filter is a description followed by its patterns; {"BGM", "*.wav", "*.dat"} gives
    /// "BGM (*.wav;*.dat)|*.wav;*.dat". Filters are joined with '|'.
    /// </summary>
    public static string CreateFilterString(string[][] filters)
    {
      if (filters == null)
        throw new ArgumentNullException("filters");

      return string.Join("|", filters.Select(filter => {
        var patterns = string.Join(";", filter.Skip(1));

        return string.Format("{0} ({1})|{1}", filter[0], patterns);
      }));
    }
  }
}
