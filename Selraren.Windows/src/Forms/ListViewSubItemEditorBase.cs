using System;
using System.Windows.Forms;

namespace Selraren.Windows.Forms {
  /// <summary>
  /// Edits one sub-item of an EditableListView: BeginEdit gives the control shown over it.
  /// EditEntered comes when Enter commits, EditLeave when leaving the control commits.
  /// </summary>
  public abstract class ListViewSubItemEditorBase {
    public event EventHandler EditEntered;
    public event EventHandler EditLeave;

    public ListViewItem Item { get; private set; }
    public ListViewItem.ListViewSubItem SubItem { get; private set; }

    protected ListViewSubItemEditorBase(ListViewItem item, ListViewItem.ListViewSubItem subItem)
    {
      this.Item = item;
      this.SubItem = subItem;
    }

    protected virtual Control BeginEdit()
    {
      return null;
    }

    internal Control Begin()
    {
      return BeginEdit();
    }

    protected internal virtual void OnEditEntered(EventArgs e)
    {
      var h = EditEntered;

      if (h != null)
        h(this, e);
    }

    protected internal virtual void OnEditLeave(EventArgs e)
    {
      var h = EditLeave;

      if (h != null)
        h(this, e);
    }
  }

  /// <summary>
  /// An editor whose control is a new TControl.
  /// </summary>
  public class GenericListViewSubItemEditor<TControl> : ListViewSubItemEditorBase where TControl : Control, new() {
    public TControl EditControl { get; private set; }

    public GenericListViewSubItemEditor(ListViewItem item, ListViewItem.ListViewSubItem subItem)
      : base(item, subItem)
    {
      this.EditControl = new TControl();
    }

    protected override Control BeginEdit()
    {
      return this.EditControl;
    }
  }

  /// <summary>
  /// An editor that picks the value from a list; a combo box takes no typed text.
  /// </summary>
  public class ListControlListViewSubItemEditor<TListControl> : GenericListViewSubItemEditor<TListControl> where TListControl : ListControl, new() {
    public ListControlListViewSubItemEditor(ListViewItem item, ListViewItem.ListViewSubItem subItem)
      : base(item, subItem)
    {
      var comboBox = this.EditControl as ComboBox;

      if (comboBox != null)
        comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
    }
  }
}
