using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Selraren.Windows.Forms {
  /// <summary>
  /// A combo box of T items whose texts come from StringFormatter.
  /// </summary>
  public class FormattingDropDownList<T> : ComboBox {
    private readonly TypedItemCollection items;
    private Converter<T, string> stringFormatter;

    public FormattingDropDownList()
    {
      this.items = new TypedItemCollection(base.Items);
      this.FormattingEnabled = true;
    }

    /// <summary>
    /// Gives each item's text; null shows the item's ToString.
    /// </summary>
    public Converter<T, string> StringFormatter {
      get { return this.stringFormatter; }
      set {
        this.stringFormatter = value;
        this.Invalidate();
      }
    }

    /// <summary>
    /// The selected item, or default(T) when nothing is selected. An item not in the list is not
    /// selected.
    /// </summary>
    public new T SelectedItem {
      get {
        var item = base.SelectedItem;
        return (item == null) ? default(T) : (T)item;
      }
      set { base.SelectedItem = value; }
    }

    public new TypedItemCollection Items {
      get { return this.items; }
    }

    protected override void OnFormat(ListControlConvertEventArgs e)
    {
      if (this.stringFormatter != null && e.ListItem is T)
        e.Value = this.stringFormatter((T)e.ListItem);

      base.OnFormat(e);
    }

    public class TypedItemCollection : IEnumerable<T> {
      private readonly ComboBox.ObjectCollection items;

      internal TypedItemCollection(ComboBox.ObjectCollection items)
      {
        this.items = items;
      }

      public T this[int index] {
        get { return (T)this.items[index]; }
      }

      public int Count {
        get { return this.items.Count; }
      }

      public void Add(T item)
      {
        this.items.Add(item);
      }

      public void Clear()
      {
        this.items.Clear();
      }

      public IEnumerator<T> GetEnumerator()
      {
        foreach (var item in this.items)
          yield return (T)item;
      }

      IEnumerator IEnumerable.GetEnumerator()
      {
        return GetEnumerator();
      }
    }
  }
}
