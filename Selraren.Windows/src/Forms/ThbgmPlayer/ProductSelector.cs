/*
 * User control for picking a product from a drop-down list and naming a BGM source file, by typing
 * it, through a file dialog or by dropping a file onto the control. SetProducts fills the list.
 * The dialog, drag-and-drop and the BgmSourcePath setter all set the path through
 * SetBgmSourcePath, which can look the path up among the current products and select the match. A
 * detected product locks the drop-down until a path is set again without detection. Changes to the
 * list selection and to the text box are passed on as SelectedProductChanged and
 * BgmSourcePathChanged.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

using Selraren.Formats.Thbgm;
using Selraren.IO;

namespace Selraren.Windows.Forms.ThbgmPlayer {
  [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1501: AvoidExcessiveInheritance")]
  public class ProductSelector : UserControl {
    public event EventHandler SelectedProductChanged;
    public event EventHandler BgmSourcePathChanged;

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public ProductInfo SelectedProduct {
      get {
        if (this.productInfoDropDownList.SelectedIndex < 0)
          return null;
        else
          return this.productInfoDropDownList.SelectedItem;
      }
      set {
        foreach (ProductInfo item in this.productInfoDropDownList.Items) {
          if (object.ReferenceEquals(item, value)) {
            this.productInfoDropDownList.SelectedItem = item;
            break;
          }
        }
      }
    }

    public string BgmSourcePath {
      get { return this.textBoxBgmSourcePath.Text; }
      set { SetBgmSourcePath(value, false); }
    }

    private bool autoDetected;
    /// <summary>
    /// True once SetBgmSourcePath has matched a product to a path; while true the drop-down is
    /// disabled.
    /// </summary>
    private bool AutoDetected {
      get { return this.autoDetected; }
      set {
        this.autoDetected = value;
        this.productInfoDropDownList.Enabled = !this.autoDetected;
      }
    }

    /// <summary>
    /// The array last passed to SetProducts; detection searches only these.
    /// </summary>
    private ProductInfo[] products;

    public ProductSelector()
    {
      InitializeComponent();

      SetProducts(EmptyArray<ProductInfo>.Instance);

      this.productInfoDropDownList.SelectedIndexChanged += (e, m) => OnSelectedProductChanged(EventArgs.Empty);

      this.buttonChangeBgmSourcePath.Click += buttonChangeBgmSourcePath_Click;
      this.textBoxBgmSourcePath.TextChanged += (e, m) => OnBgmSourcePathChanged(EventArgs.Empty);
   }

    /// <summary>
    /// Replaces the list contents and selects the last item when there is one, which raises
    /// SelectedProductChanged through the SelectedIndexChanged handler. The AutoDetected lock is
    /// left unchanged.
    /// </summary>
    public void SetProducts(ProductInfo[] products)
    {
      if (products == null)
        throw new ArgumentNullException("products");

      this.products = products;

      this.productInfoDropDownList.Items.Clear();
      this.productInfoDropDownList.BeginUpdate();

      foreach (var product in products) {
        this.productInfoDropDownList.Items.Add(product);
      }

      this.productInfoDropDownList.EndUpdate();

      if (0 < this.productInfoDropDownList.Items.Count)
        this.productInfoDropDownList.SelectedIndex = this.productInfoDropDownList.Items.Count - 1;
    }

    public void FocusBgmSourcePath()
    {
      this.textBoxBgmSourcePath.Focus();
      this.textBoxBgmSourcePath.SelectAll();
    }

    protected override void OnDragEnter(DragEventArgs drgevent)
    {
      base.OnDragEnter(drgevent);

      if (drgevent.Data.GetDataPresent(DataFormats.FileDrop)) {
        drgevent.Effect = DragDropEffects.All;
      }
      else {
        drgevent.Effect = DragDropEffects.None;
      }
    }

    /// <summary>
    /// Only the first dropped path is used, with detection. If the data can't be read as a string
    /// array, the drop is ignored, and the finally block still passes the event to the base class.
    /// </summary>
    protected override void OnDragDrop(DragEventArgs drgevent)
    {
      try {
        var files = (string[])drgevent.Data.GetData(DataFormats.FileDrop, false);

        if (0 < files.Length)
          SetBgmSourcePath(files[0], true);
      }
      catch {
        return;
      }
      finally {
        base.OnDragDrop(drgevent);
      }
    }

    /// <summary>
    /// The filter follows the selected product: Th06 accepts th06_*.wav and *.dat, products with
    /// per-track sources accept *.wav, and every other case, including no selection, accepts *.dat.
    /// An empty text box starts the dialog at the product's installed or default source path, or at
    /// the current directory when nothing is selected.
    /// </summary>
    public void ShowChangeBmgSourcePathDialog()
    {
      using (var openFileDialog = new OpenFileDialog()) {
        if (SelectedProduct == ProductInfo.Th06) {
          openFileDialog.Filter =
            FileDialogFilter.CreateFilterString(
              new[] {
                new[] {Texts.GetText("BgmSourceFile"), "th06_*.wav", "*.dat"},
                new[] {Texts.GetText("AllFiles"), "*.*"},
              }
            );
        }
        else if (SelectedProduct != null && SelectedProduct.HasPerTrackBgmSource) {
          openFileDialog.Filter =
            FileDialogFilter.CreateFilterString(
              new[] {
                new[] {Texts.GetText("BgmSourceFile"), "*.wav"},
                new[] {Texts.GetText("AllFiles"), "*.*"},
              }
            );
        }
        else {
          openFileDialog.Filter =
            FileDialogFilter.CreateFilterString(
              new[] {
                new[] {Texts.GetText("BgmSourceFile"), "*.dat"},
                new[] {Texts.GetText("AllFiles"), "*.*"},
              }
            );
        }

        var path = this.textBoxBgmSourcePath.Text;

        if (string.IsNullOrEmpty(path)) {
          // The trailing separator makes GetDirectoryName below give the current directory itself.
          if (this.SelectedProduct == null)
            path = Environment.CurrentDirectory + System.IO.Path.DirectorySeparatorChar;
          else
            path = this.SelectedProduct.InstalledOrDefaultBgmSourcePath;
        }

        openFileDialog.FilterIndex = 0;
        openFileDialog.FileName = path;
        openFileDialog.InitialDirectory = System.IO.Path.GetDirectoryName(path);
        openFileDialog.RestoreDirectory = true;

        // Only a confirmed choice changes the path, and it goes through detection just as a
        // dropped file does.
        if (openFileDialog.ShowDialog(this) == DialogResult.OK) {
          SetBgmSourcePath(openFileDialog.FileName, true);
        }
      }
    }

    private void buttonChangeBgmSourcePath_Click(object sender, EventArgs e)
    {
      ShowChangeBmgSourcePathDialog();
    }

    /// <summary>
    /// With autoDetect on, a match selects that product and locks the drop-down, while no match
    /// unlocks it and keeps the current selection. The text is set before the selection, so
    /// BgmSourcePathChanged handlers still see the previous product.
    /// </summary>
    public void SetBgmSourcePath(string newBgmSourcePath, bool autoDetect)
    {
      if (autoDetect) {
        var product = ProductInfo.FindMatchedProduct(newBgmSourcePath, this.products);

        this.AutoDetected = product != null;
        this.textBoxBgmSourcePath.Text = newBgmSourcePath;
        this.SelectedProduct = product;
      }
      else {
        this.AutoDetected = false;
        this.textBoxBgmSourcePath.Text = newBgmSourcePath;
      }
    }

    protected virtual void OnSelectedProductChanged(EventArgs e)
    {
      // Copying the delegate first means a handler removed between the check and the call can't
      // cause a call on null.
      var changed = SelectedProductChanged;

      if (changed != null)
        changed(this, e);
    }

    protected virtual void OnBgmSourcePathChanged(EventArgs e)
    {
      var changed = BgmSourcePathChanged;

      if (changed != null)
        changed(this, e);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
        components.Dispose();

      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new ComponentResourceManager(typeof(ProductSelector));

      this.label1 = new Label();
      this.label2 = new Label();
      this.buttonChangeBgmSourcePath = new Button();
      this.productInfoDropDownList = new ProductInfoDropDownList();
      this.textBoxBgmSourcePath = new System.Windows.Forms.TextBox();
      SuspendLayout();
      // 
      // label1
      // 
      this.label1.AccessibleDescription = null;
      this.label1.AccessibleName = null;
      resources.ApplyResources(this.label1, "label1");
      this.label1.Font = null;
      this.label1.Name = "label1";
      // 
      // label2
      // 
      this.label2.AccessibleDescription = null;
      this.label2.AccessibleName = null;
      resources.ApplyResources(this.label2, "label2");
      this.label2.Font = null;
      this.label2.Name = "label2";
      // 
      // buttonChangeBgmSourcePath
      // 
      this.buttonChangeBgmSourcePath.AccessibleDescription = null;
      this.buttonChangeBgmSourcePath.AccessibleName = null;
      resources.ApplyResources(this.buttonChangeBgmSourcePath, "buttonChangeBgmSourcePath");
      this.buttonChangeBgmSourcePath.BackgroundImage = null;
      this.buttonChangeBgmSourcePath.Font = null;
      this.buttonChangeBgmSourcePath.Name = "buttonChangeBgmSourcePath";
      // 
      // productInfoDropDownList
      // 
      this.productInfoDropDownList.AccessibleDescription = null;
      this.productInfoDropDownList.AccessibleName = null;
      resources.ApplyResources(this.productInfoDropDownList, "productInfoDropDownList");
      this.productInfoDropDownList.BackgroundImage = null;
      this.productInfoDropDownList.DropDownStyle = ComboBoxStyle.DropDownList;
      this.productInfoDropDownList.Font = null;
      this.productInfoDropDownList.FormattingEnabled = true;
      this.productInfoDropDownList.Name = "productInfoDropDownList";
      this.productInfoDropDownList.SelectedItem = null;
      // 
      // textBoxBgmSourcePath
      // 
      this.textBoxBgmSourcePath.AccessibleDescription = null;
      this.textBoxBgmSourcePath.AccessibleName = null;
      resources.ApplyResources(this.textBoxBgmSourcePath, "textBoxBgmSourcePath");
      this.textBoxBgmSourcePath.BackgroundImage = null;
      this.textBoxBgmSourcePath.Font = null;
      this.textBoxBgmSourcePath.Name = "textBoxBgmSourcePath";
      // 
      // ProductSelector
      // 
      this.AccessibleDescription = null;
      this.AccessibleName = null;
      this.AllowDrop = true;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackgroundImage = null;
      this.Controls.Add(this.label1);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.buttonChangeBgmSourcePath);
      this.Controls.Add(this.productInfoDropDownList);
      this.Controls.Add(this.textBoxBgmSourcePath);
      this.Font = null;
      this.Name = "ProductSelector";
      ResumeLayout(false);
      PerformLayout();
    }

    #region "Fields"
#pragma warning disable 1591
    #region "Designer"
    private IContainer components;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Button buttonChangeBgmSourcePath;
    private ProductInfoDropDownList productInfoDropDownList;
    private System.Windows.Forms.TextBox textBoxBgmSourcePath;
    #endregion // "Designer"
#pragma warning restore 1591
    #endregion // "Fields"

  }
}
