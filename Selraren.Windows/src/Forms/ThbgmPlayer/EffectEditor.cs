/*
 * A user control that shows one Effect's fading settings and writes the user's edits back to it,
 * plus two drop-down lists that list and name enum values. Assigning Effect hooks the effect's
 * PropertyChanged and fills every control through UpdateValues. Each control's change handler
 * writes one property back to the effect. The shared updatingEffectProperty flag stops the control
 * writes and the effect notifications from echoing each other. While no effect is set, the control
 * is disabled and the handlers do nothing.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using Selraren.Windows.Forms.ThbgmPlayer;

namespace Selraren.Windows.Forms.ThbgmPlayer {
  public class EffectEditor : UserControl {
    /// <summary>
    /// The effect being edited, or null; only reached through the Effect property, so its
    /// PropertyChanged subscription stays paired with it.
    /// </summary>
    private Effect effect;
    public Effect Effect {
      get { return effect; }
      set {
        // Assigning the same effect again returns early, which keeps the handler from being
        // subscribed twice and skips a needless refresh.
        if (effect == value)
          return;

        // Unhooking the previous effect first means its later changes no longer reach this editor.
        if (effect != null)
          effect.PropertyChanged -= Effect_PropertyChanged;

        effect = value;

        if (effect != null)
          effect.PropertyChanged += Effect_PropertyChanged;

        OnEffectChanged();
      }
    }

    /// <summary>
    /// True while this editor is writing to the effect or filling its own controls. Control
    /// handlers return early while it is set, so filling a control never writes back.
    /// Effect_PropertyChanged then only refreshes the total length.
    /// </summary>
    private bool updatingEffectProperty = false;

    private IContainer components;
    private Label label1;
    private TimeSpanUpDown timeSpanUpDownFadingStart;
    private Label label2;
    private TimeSpanUpDown timeSpanUpDownFadingLength;
    private TimeSpanUpDown timeSpanUpDownTrailingSilenceLength;
    private Label label3;
    private Label label4;
    private FadingCurveTypeDropDownList fadingCurveTypeDropDownList;
    private Label label5;
    private Label labelTotalLength;
    private Label label6;
    private NumericUpDown numericUpDownFadingCurveCoefficient;

    public EffectEditor()
    {
      InitializeComponent();

      // A new curve type is written to the effect, and then the coefficient box is fitted to that
      // type. Setting its Value fires ValueChanged while the flag is set, so the clamped display
      // value is not pushed back into the effect.
      fadingCurveTypeDropDownList.SelectedIndexChanged += delegate(object sender, EventArgs e) {
        if (effect == null || updatingEffectProperty)
          return;

        updatingEffectProperty = true;

        effect.SetFadingCurve(
          (FadingCurveType)(sender as FadingCurveTypeDropDownList).SelectedItem,
          true
        );

        // The range goes first and the shown value is clamped into it, because NumericUpDown.Value
        // throws outside Minimum..Maximum. None and Linear keep a coefficient beyond their range.
        UpdateFadingCurveCoefficientRange(effect.FadingCurveType);
        numericUpDownFadingCurveCoefficient.Value = Math.Min(Math.Max((decimal)effect.FadingCurveCoefficient, numericUpDownFadingCurveCoefficient.Minimum), numericUpDownFadingCurveCoefficient.Maximum);

        updatingEffectProperty = false;
      };

      numericUpDownFadingCurveCoefficient.DecimalPlaces = 2;
      // Coefficient edits call the double overload of SetFadingCurve, which leaves the curve type
      // as it is.
      numericUpDownFadingCurveCoefficient.ValueChanged += delegate(object sender, EventArgs e) {
        if (effect == null || updatingEffectProperty)
          return;

        updatingEffectProperty = true;

        effect.SetFadingCurve(
          (double)(sender as NumericUpDown).Value,
          true
        );

        updatingEffectProperty = false;
      };

      // All three time fields share the Effect's converters, zero minimum and UI maximum, so they
      // format and parse alike. These values replace the designer's 1-second increment and larger
      // maximum.
      timeSpanUpDownFadingStart.TimeSpanToStringConverter = Effect.TimeSpanToStringConverter;
      timeSpanUpDownFadingStart.StringToTimeSpanConverter = Effect.StringToTimeSpanConverter;
      timeSpanUpDownFadingStart.Minimum = TimeSpan.Zero;
      timeSpanUpDownFadingStart.Maximum = Effect.TimeSpanUIMaxValue;
      timeSpanUpDownFadingStart.Increment = new TimeSpan(0, 0, 0, 0, 200);
      timeSpanUpDownFadingStart.ValueChanged += delegate(object sender, EventArgs e) {
        if (effect == null || updatingEffectProperty)
          return;

        updatingEffectProperty = true;
        effect.FadingStart = (sender as TimeSpanUpDown).Value;
        updatingEffectProperty = false;
      };

      timeSpanUpDownFadingLength.TimeSpanToStringConverter = Effect.TimeSpanToStringConverter;
      timeSpanUpDownFadingLength.StringToTimeSpanConverter = Effect.StringToTimeSpanConverter;
      timeSpanUpDownFadingLength.Minimum = TimeSpan.Zero;
      timeSpanUpDownFadingLength.Maximum = Effect.TimeSpanUIMaxValue;
      timeSpanUpDownFadingLength.Increment = new TimeSpan(0, 0, 0, 0, 200);
      timeSpanUpDownFadingLength.ValueChanged += delegate(object sender, EventArgs e) {
        if (effect == null || updatingEffectProperty)
          return;

        updatingEffectProperty = true;
        effect.FadingLength = (sender as TimeSpanUpDown).Value;
        updatingEffectProperty = false;
      };

      timeSpanUpDownTrailingSilenceLength.TimeSpanToStringConverter = Effect.TimeSpanToStringConverter;
      timeSpanUpDownTrailingSilenceLength.StringToTimeSpanConverter = Effect.StringToTimeSpanConverter;
      timeSpanUpDownTrailingSilenceLength.Minimum = TimeSpan.Zero;
      timeSpanUpDownTrailingSilenceLength.Maximum = Effect.TimeSpanUIMaxValue;
      timeSpanUpDownTrailingSilenceLength.Increment = new TimeSpan(0, 0, 0, 0, 200);
      timeSpanUpDownTrailingSilenceLength.ValueChanged += delegate(object sender, EventArgs e) {
        if (effect == null || updatingEffectProperty)
          return;

        updatingEffectProperty = true;
        effect.TrailingSilenceLength = (sender as TimeSpanUpDown).Value;
        updatingEffectProperty = false;
      };
    }

    private void OnEffectChanged()
    {
      // Disabling the control also disables its children, so no field can be edited while no
      // effect is set.
      Enabled = (effect != null);

      if (effect != null)
        UpdateValues();
    }

    /// <summary>
    /// Copies every effect property into the controls under the guard flag, so none of the
    /// resulting change events writes back to the effect.
    /// </summary>
    private void UpdateValues()
    {
      updatingEffectProperty = true;

      var fadingCurveCoefficient = (decimal)effect.FadingCurveCoefficient;

      for (int i = 0; i < fadingCurveTypeDropDownList.Items.Count; i++) {
        if (fadingCurveTypeDropDownList.Items[i] == effect.FadingCurveType)
          fadingCurveTypeDropDownList.SelectedIndex = i;
      }

      // The range is set before the value because NumericUpDown rejects values outside
      // Minimum..Maximum.
      UpdateFadingCurveCoefficientRange(effect.FadingCurveType);

      // Only the display is clamped; the effect keeps its own value. For example, with a Maximum
      // of 2.0, a coefficient of 3.5 shows as 2.0 but stays 3.5 in the effect.
      if (numericUpDownFadingCurveCoefficient.Maximum < fadingCurveCoefficient)
        numericUpDownFadingCurveCoefficient.Value = numericUpDownFadingCurveCoefficient.Maximum;
      else if (numericUpDownFadingCurveCoefficient.Minimum > fadingCurveCoefficient)
        numericUpDownFadingCurveCoefficient.Value = numericUpDownFadingCurveCoefficient.Minimum;
      else
        numericUpDownFadingCurveCoefficient.Value = fadingCurveCoefficient;

      timeSpanUpDownFadingStart.Value = effect.FadingStart;
      timeSpanUpDownFadingLength.Value = effect.FadingLength;
      timeSpanUpDownTrailingSilenceLength.Value = effect.TrailingSilenceLength;

      UpdateTotalLength();

      updatingEffectProperty = false;
    }

    /// <summary>
    /// Reads the coefficient bounds and step for the type from the Effect tables. The box is
    /// editable only for Exponential, Logarithmic and Trigonometrical; Linear, None and any other
    /// type disable it.
    /// </summary>
    private void UpdateFadingCurveCoefficientRange(FadingCurveType fadingCurveType)
    {
      numericUpDownFadingCurveCoefficient.Minimum = Effect.FadingCurveCoefficientUIMinValue[fadingCurveType];
      numericUpDownFadingCurveCoefficient.Maximum = Effect.FadingCurveCoefficientUIMaxValue[fadingCurveType];
      numericUpDownFadingCurveCoefficient.Increment = Effect.FadingCurveCoefficientUIIncrementValue[fadingCurveType];

      switch (fadingCurveType) {
        case FadingCurveType.Exponential:
        case FadingCurveType.Logarithmic:
        case FadingCurveType.Trigonometrical:
          numericUpDownFadingCurveCoefficient.Enabled = true;
          break;
        default:
          numericUpDownFadingCurveCoefficient.Enabled = false;
          break;
      }
    }

    /// <summary>
    /// Hours come from TotalHours, so they do not wrap at a day: 1 day, 2 h, 3 min, 4.005 s shows
    /// as 26:03:04.005.
    /// </summary>
    private void UpdateTotalLength()
    {
      labelTotalLength.Text = string.Format(
        @"{0:D}:{1:D2}:{2:D2}.{3:D3}",
        (int)effect.TotalLength.TotalHours,
        effect.TotalLength.Minutes,
        effect.TotalLength.Seconds,
        effect.TotalLength.Milliseconds
      );
    }

    private void Effect_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Events from any effect other than the current one are ignored.
      if (sender != effect)
        return;

      // A change that this editor made is already shown in its controls, but the derived total
      // length still has to be redrawn.
      if (updatingEffectProperty) {
        UpdateTotalLength();
        return;
      }

      UpdateValues();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      // The effect can outlive this editor, so it lets go of the editor's handler.
      if (disposing && effect != null)
        effect.PropertyChanged -= Effect_PropertyChanged;
      base.Dispose(disposing);
    }

    #region Component Designer generated code
    /// <summary>
    /// The coefficient range and increment set here are replaced by
    /// UpdateFadingCurveCoefficientRange whenever an effect is assigned.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EffectEditor));
      this.label1 = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.label3 = new System.Windows.Forms.Label();
      this.label4 = new System.Windows.Forms.Label();
      this.fadingCurveTypeDropDownList = new FadingCurveTypeDropDownList();
      this.timeSpanUpDownTrailingSilenceLength = new Selraren.Windows.Forms.ThbgmPlayer.TimeSpanUpDown();
      this.timeSpanUpDownFadingLength = new Selraren.Windows.Forms.ThbgmPlayer.TimeSpanUpDown();
      this.timeSpanUpDownFadingStart = new Selraren.Windows.Forms.ThbgmPlayer.TimeSpanUpDown();
      this.label5 = new System.Windows.Forms.Label();
      this.labelTotalLength = new System.Windows.Forms.Label();
      this.numericUpDownFadingCurveCoefficient = new System.Windows.Forms.NumericUpDown();
      this.label6 = new System.Windows.Forms.Label();
      ((System.ComponentModel.ISupportInitialize)(this.timeSpanUpDownTrailingSilenceLength)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.timeSpanUpDownFadingLength)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.timeSpanUpDownFadingStart)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDownFadingCurveCoefficient)).BeginInit();
      this.SuspendLayout();
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";
      // 
      // label3
      // 
      resources.ApplyResources(this.label3, "label3");
      this.label3.Name = "label3";
      // 
      // label4
      // 
      resources.ApplyResources(this.label4, "label4");
      this.label4.Name = "label4";
      // 
      // fadingCurveTypeDropDownList
      // 
      this.fadingCurveTypeDropDownList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.fadingCurveTypeDropDownList.FormattingEnabled = true;
      resources.ApplyResources(this.fadingCurveTypeDropDownList, "fadingCurveTypeDropDownList");
      this.fadingCurveTypeDropDownList.Name = "fadingCurveTypeDropDownList";
      this.fadingCurveTypeDropDownList.SelectedItem = Selraren.Windows.Forms.ThbgmPlayer.FadingCurveType.Linear;
      // 
      // timeSpanUpDownTrailingSilenceLength
      // 
      this.timeSpanUpDownTrailingSilenceLength.Increment = System.TimeSpan.Parse("00:00:01");
      resources.ApplyResources(this.timeSpanUpDownTrailingSilenceLength, "timeSpanUpDownTrailingSilenceLength");
      this.timeSpanUpDownTrailingSilenceLength.Maximum = System.TimeSpan.Parse("10675199.02:48:05.4775807");
      this.timeSpanUpDownTrailingSilenceLength.Minimum = System.TimeSpan.Parse("00:00:00");
      this.timeSpanUpDownTrailingSilenceLength.Name = "timeSpanUpDownTrailingSilenceLength";
      this.timeSpanUpDownTrailingSilenceLength.Value = System.TimeSpan.Parse("00:00:00");
      // 
      // timeSpanUpDownFadingLength
      // 
      this.timeSpanUpDownFadingLength.Increment = System.TimeSpan.Parse("00:00:01");
      resources.ApplyResources(this.timeSpanUpDownFadingLength, "timeSpanUpDownFadingLength");
      this.timeSpanUpDownFadingLength.Maximum = System.TimeSpan.Parse("10675199.02:48:05.4775807");
      this.timeSpanUpDownFadingLength.Minimum = System.TimeSpan.Parse("00:00:00");
      this.timeSpanUpDownFadingLength.Name = "timeSpanUpDownFadingLength";
      this.timeSpanUpDownFadingLength.Value = System.TimeSpan.Parse("00:00:00");
      // 
      // timeSpanUpDownFadingStart
      // 
      this.timeSpanUpDownFadingStart.Increment = System.TimeSpan.Parse("00:00:01");
      resources.ApplyResources(this.timeSpanUpDownFadingStart, "timeSpanUpDownFadingStart");
      this.timeSpanUpDownFadingStart.Maximum = System.TimeSpan.Parse("10675199.02:48:05.4775807");
      this.timeSpanUpDownFadingStart.Minimum = System.TimeSpan.Parse("00:00:00");
      this.timeSpanUpDownFadingStart.Name = "timeSpanUpDownFadingStart";
      this.timeSpanUpDownFadingStart.Value = System.TimeSpan.Parse("00:00:00");
      // 
      // label5
      // 
      resources.ApplyResources(this.label5, "label5");
      this.label5.Name = "label5";
      // 
      // labelTotalLength
      // 
      resources.ApplyResources(this.labelTotalLength, "labelTotalLength");
      this.labelTotalLength.Name = "labelTotalLength";
      // 
      // numericUpDownFadingCurveCoefficient
      // 
      this.numericUpDownFadingCurveCoefficient.Increment = new decimal(new int[] {
            5,
            0,
            0,
            131072});
      resources.ApplyResources(this.numericUpDownFadingCurveCoefficient, "numericUpDownFadingCurveCoefficient");
      this.numericUpDownFadingCurveCoefficient.Maximum = new decimal(new int[] {
            20,
            0,
            0,
            65536});
      this.numericUpDownFadingCurveCoefficient.Name = "numericUpDownFadingCurveCoefficient";
      this.numericUpDownFadingCurveCoefficient.Value = new decimal(new int[] {
            10,
            0,
            0,
            65536});
      // 
      // label6
      // 
      resources.ApplyResources(this.label6, "label6");
      this.label6.Name = "label6";
      // 
      // EffectEditor
      // 
      this.Controls.Add(this.numericUpDownFadingCurveCoefficient);
      this.Controls.Add(this.label6);
      this.Controls.Add(this.labelTotalLength);
      this.Controls.Add(this.label5);
      this.Controls.Add(this.fadingCurveTypeDropDownList);
      this.Controls.Add(this.label4);
      this.Controls.Add(this.label3);
      this.Controls.Add(this.timeSpanUpDownTrailingSilenceLength);
      this.Controls.Add(this.timeSpanUpDownFadingLength);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.timeSpanUpDownFadingStart);
      this.Controls.Add(this.label1);
      this.Name = "EffectEditor";
      resources.ApplyResources(this, "$this");
      ((System.ComponentModel.ISupportInitialize)(this.timeSpanUpDownTrailingSilenceLength)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.timeSpanUpDownFadingLength)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.timeSpanUpDownFadingStart)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDownFadingCurveCoefficient)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion

  }

  /// <summary>
  /// Offers the three EffectLengthBasis values in a fixed order and shows each through
  /// Texts.GetText.
  /// </summary>
  public class EffectLengthBasisDropDownList : FormattingDropDownList<EffectLengthBasis> {
    public EffectLengthBasisDropDownList()
      : base()
    {
      Items.Add(EffectLengthBasis.FadingStart);
      Items.Add(EffectLengthBasis.TotalLength);
      Items.Add(EffectLengthBasis.TimesToRepeat);

      StringFormatter = delegate(EffectLengthBasis basis) {
        return Texts.GetText(basis);
      };
    }
  }

  /// <summary>
  /// Lists the fading curve types with Linear first and selects it, so a new list starts on Linear.
  /// That matches the SelectedItem the designer sets on EffectEditor's list.
  /// </summary>
  public class FadingCurveTypeDropDownList : FormattingDropDownList<FadingCurveType> {
    public FadingCurveTypeDropDownList()
      : base()
    {
      Items.Add(FadingCurveType.Linear);
      Items.Add(FadingCurveType.Exponential);
      Items.Add(FadingCurveType.Logarithmic);
      Items.Add(FadingCurveType.Trigonometrical);
      Items.Add(FadingCurveType.None);

      StringFormatter = delegate(FadingCurveType type) {
        return Texts.GetText(type);
      };

      SelectedIndex = 0;
    }
  }
}
