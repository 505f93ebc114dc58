namespace Selraren.Windows.Forms.ThbgmPlayer {
  partial class CollectiveEffectEditDialog {
    private System.ComponentModel.IContainer components;

    private System.Windows.Forms.Button buttonOK;
    private System.Windows.Forms.Button buttonCancel;
    private Selraren.Windows.Forms.ThbgmPlayer.FadingCurveTypeDropDownList fadingCurveTypeDropDownList;

    private TimeSpanUpDown timeSpanUpDownTrailingSilenceLength;
    private TimeSpanUpDown timeSpanUpDownFadingLength;
    private System.Windows.Forms.Label labelFadingLength;
    private System.Windows.Forms.Label labelFadingCurveType;
    private System.Windows.Forms.Label labelTrailingSilenceLength;
    private TimeSpanUpDown timeSpanUpDownTotalLength;
    private System.Windows.Forms.Label labelTotalLength;
    private System.Windows.Forms.Label labelFadingStart;
    private TimeSpanUpDown timeSpanUpDownFadingStart;
    private System.Windows.Forms.NumericUpDown numericUpDownTimesToRepeat;
    private System.Windows.Forms.Label labelTimesToRepeat;
    private EffectLengthBasisDropDownList effectLengthBasisDropDownList;
    private System.Windows.Forms.Label labelEffectLengthBasis;
    private System.Windows.Forms.Panel panelEffectLengthBasis;
    private System.Windows.Forms.Panel panelEffectLengthBasisEdit;
    private System.Windows.Forms.Label labelFadingOffset;
    private TimeSpanUpDown timeSpanUpDownFadingOffset;
				private FadingOffsetDropDownList fadingOffsetDropDownList;
				private System.Windows.Forms.Label label1;
				private System.Windows.Forms.NumericUpDown numericUpDownFadingCurveCoefficient;

    protected override void Dispose(bool disposing) {
      if (disposing && (this.components != null)) {
        this.components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent() {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CollectiveEffectEditDialog));
      this.buttonOK = new System.Windows.Forms.Button();
      this.buttonCancel = new System.Windows.Forms.Button();
      this.labelFadingLength = new System.Windows.Forms.Label();
      this.labelFadingCurveType = new System.Windows.Forms.Label();
      this.labelTrailingSilenceLength = new System.Windows.Forms.Label();
      this.labelTotalLength = new System.Windows.Forms.Label();
      this.labelFadingStart = new System.Windows.Forms.Label();
      this.numericUpDownTimesToRepeat = new System.Windows.Forms.NumericUpDown();
      this.labelTimesToRepeat = new System.Windows.Forms.Label();
      this.labelEffectLengthBasis = new System.Windows.Forms.Label();
      this.panelEffectLengthBasis = new System.Windows.Forms.Panel();
      this.panelEffectLengthBasisEdit = new System.Windows.Forms.Panel();
      this.timeSpanUpDownTotalLength = new Selraren.Windows.Forms.ThbgmPlayer.TimeSpanUpDown();
      this.timeSpanUpDownFadingStart = new Selraren.Windows.Forms.ThbgmPlayer.TimeSpanUpDown();
      this.labelFadingOffset = new System.Windows.Forms.Label();
      this.timeSpanUpDownFadingOffset = new Selraren.Windows.Forms.ThbgmPlayer.TimeSpanUpDown();
      this.effectLengthBasisDropDownList = new Selraren.Windows.Forms.ThbgmPlayer.EffectLengthBasisDropDownList();
      this.timeSpanUpDownFadingLength = new Selraren.Windows.Forms.ThbgmPlayer.TimeSpanUpDown();
      this.timeSpanUpDownTrailingSilenceLength = new Selraren.Windows.Forms.ThbgmPlayer.TimeSpanUpDown();
      this.fadingCurveTypeDropDownList = new Selraren.Windows.Forms.ThbgmPlayer.FadingCurveTypeDropDownList();
      this.fadingOffsetDropDownList = new Selraren.Windows.Forms.ThbgmPlayer.CollectiveEffectEditDialog.FadingOffsetDropDownList();
      this.label1 = new System.Windows.Forms.Label();
      this.numericUpDownFadingCurveCoefficient = new System.Windows.Forms.NumericUpDown();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTimesToRepeat)).BeginInit();
      this.panelEffectLengthBasis.SuspendLayout();
      this.panelEffectLengthBasisEdit.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.timeSpanUpDownTotalLength)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.timeSpanUpDownFadingStart)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.timeSpanUpDownFadingOffset)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.timeSpanUpDownFadingLength)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.timeSpanUpDownTrailingSilenceLength)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDownFadingCurveCoefficient)).BeginInit();
      this.SuspendLayout();
      // 
      // buttonOK
      // 
      resources.ApplyResources(this.buttonOK, "buttonOK");
      this.buttonOK.Name = "buttonOK";
      this.buttonOK.UseVisualStyleBackColor = true;
      this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
      // 
      // buttonCancel
      // 
      resources.ApplyResources(this.buttonCancel, "buttonCancel");
      this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.UseVisualStyleBackColor = true;
      // 
      // labelFadingLength
      // 
      resources.ApplyResources(this.labelFadingLength, "labelFadingLength");
      this.labelFadingLength.Name = "labelFadingLength";
      // 
      // labelFadingCurveType
      // 
      resources.ApplyResources(this.labelFadingCurveType, "labelFadingCurveType");
      this.labelFadingCurveType.Name = "labelFadingCurveType";
      // 
      // labelTrailingSilenceLength
      // 
      resources.ApplyResources(this.labelTrailingSilenceLength, "labelTrailingSilenceLength");
      this.labelTrailingSilenceLength.Name = "labelTrailingSilenceLength";
      // 
      // labelTotalLength
      // 
      resources.ApplyResources(this.labelTotalLength, "labelTotalLength");
      this.labelTotalLength.Name = "labelTotalLength";
      // 
      // labelFadingStart
      // 
      resources.ApplyResources(this.labelFadingStart, "labelFadingStart");
      this.labelFadingStart.Name = "labelFadingStart";
      // 
      // numericUpDownTimesToRepeat
      // 
      resources.ApplyResources(this.numericUpDownTimesToRepeat, "numericUpDownTimesToRepeat");
      this.numericUpDownTimesToRepeat.Name = "numericUpDownTimesToRepeat";
      // 
      // labelTimesToRepeat
      // 
      resources.ApplyResources(this.labelTimesToRepeat, "labelTimesToRepeat");
      this.labelTimesToRepeat.Name = "labelTimesToRepeat";
      // 
      // labelEffectLengthBasis
      // 
      resources.ApplyResources(this.labelEffectLengthBasis, "labelEffectLengthBasis");
      this.labelEffectLengthBasis.Name = "labelEffectLengthBasis";
      // 
      // panelEffectLengthBasis
      // 
      resources.ApplyResources(this.panelEffectLengthBasis, "panelEffectLengthBasis");
      this.panelEffectLengthBasis.Controls.Add(this.panelEffectLengthBasisEdit);
      this.panelEffectLengthBasis.Name = "panelEffectLengthBasis";
      // 
      // panelEffectLengthBasisEdit
      // 
      resources.ApplyResources(this.panelEffectLengthBasisEdit, "panelEffectLengthBasisEdit");
      this.panelEffectLengthBasisEdit.Controls.Add(this.numericUpDownTimesToRepeat);
      this.panelEffectLengthBasisEdit.Controls.Add(this.labelTotalLength);
      this.panelEffectLengthBasisEdit.Controls.Add(this.labelTimesToRepeat);
      this.panelEffectLengthBasisEdit.Controls.Add(this.timeSpanUpDownTotalLength);
      this.panelEffectLengthBasisEdit.Controls.Add(this.labelFadingStart);
      this.panelEffectLengthBasisEdit.Controls.Add(this.timeSpanUpDownFadingStart);
      this.panelEffectLengthBasisEdit.Name = "panelEffectLengthBasisEdit";
      // 
      // timeSpanUpDownTotalLength
      // 
      resources.ApplyResources(this.timeSpanUpDownTotalLength, "timeSpanUpDownTotalLength");
      this.timeSpanUpDownTotalLength.Increment = System.TimeSpan.Parse("00:01:00");
      this.timeSpanUpDownTotalLength.Maximum = System.TimeSpan.Parse("10675199.02:48:05.4775807");
      this.timeSpanUpDownTotalLength.Minimum = System.TimeSpan.Parse("-10675199.02:48:05.4775808");
      this.timeSpanUpDownTotalLength.Name = "timeSpanUpDownTotalLength";
      this.timeSpanUpDownTotalLength.Value = System.TimeSpan.Parse("00:00:00");
      // 
      // timeSpanUpDownFadingStart
      // 
      resources.ApplyResources(this.timeSpanUpDownFadingStart, "timeSpanUpDownFadingStart");
      this.timeSpanUpDownFadingStart.Increment = System.TimeSpan.Parse("00:01:00");
      this.timeSpanUpDownFadingStart.Maximum = System.TimeSpan.Parse("10675199.02:48:05.4775807");
      this.timeSpanUpDownFadingStart.Minimum = System.TimeSpan.Parse("-10675199.02:48:05.4775808");
      this.timeSpanUpDownFadingStart.Name = "timeSpanUpDownFadingStart";
      this.timeSpanUpDownFadingStart.Value = System.TimeSpan.Parse("00:00:00");
      // 
      // labelFadingOffset
      // 
      resources.ApplyResources(this.labelFadingOffset, "labelFadingOffset");
      this.labelFadingOffset.Name = "labelFadingOffset";
      // 
      // timeSpanUpDownFadingOffset
      // 
      resources.ApplyResources(this.timeSpanUpDownFadingOffset, "timeSpanUpDownFadingOffset");
      this.timeSpanUpDownFadingOffset.Increment = System.TimeSpan.Parse("00:01:00");
      this.timeSpanUpDownFadingOffset.Maximum = System.TimeSpan.Parse("10675199.02:48:05.4775807");
      this.timeSpanUpDownFadingOffset.Minimum = System.TimeSpan.Parse("-10675199.02:48:05.4775808");
      this.timeSpanUpDownFadingOffset.Name = "timeSpanUpDownFadingOffset";
      this.timeSpanUpDownFadingOffset.Value = System.TimeSpan.Parse("00:00:00");
      // 
      // effectLengthBasisDropDownList
      // 
      resources.ApplyResources(this.effectLengthBasisDropDownList, "effectLengthBasisDropDownList");
      this.effectLengthBasisDropDownList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.effectLengthBasisDropDownList.FormattingEnabled = true;
      this.effectLengthBasisDropDownList.Name = "effectLengthBasisDropDownList";
      this.effectLengthBasisDropDownList.SelectedItem = Selraren.Windows.Forms.ThbgmPlayer.EffectLengthBasis.FadingStart;
      // 
      // timeSpanUpDownFadingLength
      // 
      resources.ApplyResources(this.timeSpanUpDownFadingLength, "timeSpanUpDownFadingLength");
      this.timeSpanUpDownFadingLength.Increment = System.TimeSpan.Parse("00:01:00");
      this.timeSpanUpDownFadingLength.Maximum = System.TimeSpan.Parse("10675199.02:48:05.4775807");
      this.timeSpanUpDownFadingLength.Minimum = System.TimeSpan.Parse("-10675199.02:48:05.4775808");
      this.timeSpanUpDownFadingLength.Name = "timeSpanUpDownFadingLength";
      this.timeSpanUpDownFadingLength.Value = System.TimeSpan.Parse("00:00:00");
      // 
      // timeSpanUpDownTrailingSilenceLength
      // 
      resources.ApplyResources(this.timeSpanUpDownTrailingSilenceLength, "timeSpanUpDownTrailingSilenceLength");
      this.timeSpanUpDownTrailingSilenceLength.Increment = System.TimeSpan.Parse("00:01:00");
      this.timeSpanUpDownTrailingSilenceLength.Maximum = System.TimeSpan.Parse("10675199.02:48:05.4775807");
      this.timeSpanUpDownTrailingSilenceLength.Minimum = System.TimeSpan.Parse("-10675199.02:48:05.4775808");
      this.timeSpanUpDownTrailingSilenceLength.Name = "timeSpanUpDownTrailingSilenceLength";
      this.timeSpanUpDownTrailingSilenceLength.Value = System.TimeSpan.Parse("00:00:00");
      // 
      // fadingCurveTypeDropDownList
      // 
      resources.ApplyResources(this.fadingCurveTypeDropDownList, "fadingCurveTypeDropDownList");
      this.fadingCurveTypeDropDownList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.fadingCurveTypeDropDownList.FormattingEnabled = true;
      this.fadingCurveTypeDropDownList.Name = "fadingCurveTypeDropDownList";
      this.fadingCurveTypeDropDownList.SelectedItem = Selraren.Windows.Forms.ThbgmPlayer.FadingCurveType.Linear;
      // 
      // fadingOffsetDropDownList
      // 
      resources.ApplyResources(this.fadingOffsetDropDownList, "fadingOffsetDropDownList");
      this.fadingOffsetDropDownList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.fadingOffsetDropDownList.DropDownWidth = 160;
      this.fadingOffsetDropDownList.FormattingEnabled = true;
      this.fadingOffsetDropDownList.Name = "fadingOffsetDropDownList";
      this.fadingOffsetDropDownList.SelectedItem = 0;
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // numericUpDownFadingCurveCoefficient
      // 
      resources.ApplyResources(this.numericUpDownFadingCurveCoefficient, "numericUpDownFadingCurveCoefficient");
      this.numericUpDownFadingCurveCoefficient.DecimalPlaces = 2;
      this.numericUpDownFadingCurveCoefficient.Name = "numericUpDownFadingCurveCoefficient";
      // 
      // CollectiveEffectEditDialog
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.buttonCancel;
      this.Controls.Add(this.numericUpDownFadingCurveCoefficient);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.fadingOffsetDropDownList);
      this.Controls.Add(this.labelFadingOffset);
      this.Controls.Add(this.timeSpanUpDownFadingOffset);
      this.Controls.Add(this.panelEffectLengthBasis);
      this.Controls.Add(this.labelEffectLengthBasis);
      this.Controls.Add(this.effectLengthBasisDropDownList);
      this.Controls.Add(this.labelTrailingSilenceLength);
      this.Controls.Add(this.labelFadingCurveType);
      this.Controls.Add(this.labelFadingLength);
      this.Controls.Add(this.timeSpanUpDownFadingLength);
      this.Controls.Add(this.timeSpanUpDownTrailingSilenceLength);
      this.Controls.Add(this.fadingCurveTypeDropDownList);
      this.Controls.Add(this.buttonCancel);
      this.Controls.Add(this.buttonOK);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "CollectiveEffectEditDialog";
      this.ShowInTaskbar = false;
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTimesToRepeat)).EndInit();
      this.panelEffectLengthBasis.ResumeLayout(false);
      this.panelEffectLengthBasisEdit.ResumeLayout(false);
      this.panelEffectLengthBasisEdit.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.timeSpanUpDownTotalLength)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.timeSpanUpDownFadingStart)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.timeSpanUpDownFadingOffset)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.timeSpanUpDownFadingLength)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.timeSpanUpDownTrailingSilenceLength)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDownFadingCurveCoefficient)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
  }
}
