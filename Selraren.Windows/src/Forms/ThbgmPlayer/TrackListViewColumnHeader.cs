/*
 * A list-view column header that also records which value name it binds to, fixed when the header
 * is built.
 */
using System.Windows.Forms;

namespace Selraren.Windows.Forms.ThbgmPlayer {
  public class TrackListViewColumnHeader : ColumnHeader {
    public string BindingValueName { get; private set; }

    public TrackListViewColumnHeader()
    {
      // A header made without arguments has a null binding name, so code reading BindingValueName
      // must handle null.
      this.BindingValueName = null;
    }

    public TrackListViewColumnHeader(string bindingValueName, string text, int width)
    {
      this.BindingValueName = bindingValueName;
      this.Text = text;
      this.Width = width;
    }
  }
}
