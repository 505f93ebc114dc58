using System;
using System.Drawing;
using System.Windows.Forms;

using Selraren.Windows.UserInterfaces.Interop;

namespace Selraren.Windows.Forms {
  /// <summary>
  /// A list view whose sub-items are edited in place: a click on a sub-item of the selected row
  /// shows the control of the editor that CreateSubItemEditor gives over that sub-item.
  /// </summary>
  public class EditableListView : ListView {
    private ListViewSubItemEditorBase editor;
    private Control editControl;
    private ListViewHitTestInfo pressedOnSelectedItem;

    protected virtual ListViewSubItemEditorBase CreateSubItemEditor(ListViewItem item, ListViewItem.ListViewSubItem subItem)
    {
      return null;
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
      // The row must have been selected before this click, so that the first click selects it.
      var hit = HitTest(e.Location);

      this.pressedOnSelectedItem = (e.Button == MouseButtons.Left && hit.Item != null && hit.Item.Selected && hit.SubItem != null) ? hit : null;

      base.OnMouseDown(e);
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
      var pressed = this.pressedOnSelectedItem;

      this.pressedOnSelectedItem = null;
      base.OnMouseUp(e);

      if (pressed == null)
        return;

      var hit = HitTest(e.Location);

      if (hit.Item == pressed.Item && hit.SubItem == pressed.SubItem)
        BeginEdit(hit.Item, hit.SubItem);
    }

    private void BeginEdit(ListViewItem item, ListViewItem.ListViewSubItem subItem)
    {
      EndEdit(true);

      var newEditor = CreateSubItemEditor(item, subItem);

      if (newEditor == null)
        return;

      var control = newEditor.Begin();

      if (control == null)
        return;

      var bounds = subItem.Bounds;
      var index = item.SubItems.IndexOf(subItem);

      // The first sub-item's bounds span the whole row.
      if (index == 0)
        bounds.Width = this.Columns[0].Width;

      this.editor = newEditor;
      this.editControl = control;

      control.Bounds = new Rectangle(bounds.Left, bounds.Top, bounds.Width, Math.Max(bounds.Height, control.Height));
      control.Leave += EditControl_Leave;
      this.Controls.Add(control);
      control.Focus();
    }

    /// <summary>
    /// Ends the edit: commit raises EditEntered (or EditLeave when focus left), then the control
    /// is removed.
    /// </summary>
    private void EndEdit(bool commit, bool leaving = false)
    {
      var endedEditor = this.editor;
      var control = this.editControl;

      if (endedEditor == null)
        return;

      // Cleared first, so that the Leave that removing the control raises ends nothing twice.
      this.editor = null;
      this.editControl = null;
      control.Leave -= EditControl_Leave;

      if (commit) {
        if (leaving)
          endedEditor.OnEditLeave(EventArgs.Empty);
        else
          endedEditor.OnEditEntered(EventArgs.Empty);
      }

      this.Controls.Remove(control);
      control.Dispose();

      if (!leaving)
        this.Focus();
    }

    private void EditControl_Leave(object sender, EventArgs e)
    {
      EndEdit(true, true);
    }

    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
      if (this.editor != null) {
        switch (keyData) {
          case Keys.Enter:
            EndEdit(true);
            return true;
          case Keys.Escape:
            EndEdit(false);
            return true;
        }
      }

      return base.ProcessCmdKey(ref msg, keyData);
    }

    protected override void WndProc(ref Message m)
    {
      // Scrolling moves the sub-item away from under the editor.
      if (m.Msg == (int)WM.HSCROLL || m.Msg == (int)WM.VSCROLL)
        EndEdit(true);

      base.WndProc(ref m);
    }
  }
}
