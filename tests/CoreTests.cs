/*
 * Checks that CreateFilterString puts each description's patterns in parentheses, repeats them
 * after a bar, and joins the entries by bars.
 */
using Selraren.IO;
using Xunit;

namespace Selraren.Tests {
  public class CoreTests {
    [Fact]
    public void FilterStringListsEachDescriptionWithItsPatterns()
    {
      var filter = FileDialogFilter.CreateFilterString(new[] {
        new[] {"BGM", "th06_*.wav", "*.dat"},
        new[] {"All files", "*.*"},
      });

      Assert.Equal("BGM (th06_*.wav;*.dat)|th06_*.wav;*.dat|All files (*.*)|*.*", filter);
    }
  }
}
