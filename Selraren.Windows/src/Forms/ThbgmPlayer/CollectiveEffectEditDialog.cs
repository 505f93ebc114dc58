/*
 * Lets the user edit fade settings: which value sets the effect's length (fading start, total
 * length or repeat count), a fade offset, the fade length, the curve type with its coefficient,
 * and trailing silence. Each public property reads or writes one control directly, so nothing is
 * copied until the caller reads it, usually after ShowDialog returns OK. The constructor narrows
 * the designer's wide time ranges and sets defaults. It then wires two SelectedIndexChanged
 * handlers and flips each drop-down's index so that both handlers run once.
 */
using System;
using System.Windows.Forms;

namespace Selraren.Windows.Forms.ThbgmPlayer {
  public partial class CollectiveEffectEditDialog : Form {
    public EffectLengthBasis EffectLengthBasis {
      get { return this.effectLengthBasisDropDownList.SelectedItem; }
      set { this.effectLengthBasisDropDownList.SelectedItem = value; }
    }

    public TimeSpan FadingStart {
      get { return this.timeSpanUpDownFadingStart.Value; }
      set { this.timeSpanUpDownFadingStart.Value = value; }
    }

    public TimeSpan TotalLength {
      get { return this.timeSpanUpDownTotalLength.Value; }
      set { this.timeSpanUpDownTotalLength.Value = value; }
    }

    /// <summary>
    /// The getter truncates the control's decimal to int. Because the constructor sets Minimum to
    /// 0, NumericUpDown rejects a negative value in the setter with ArgumentOutOfRangeException.
    /// </summary>
    public int TimesToRepeat {
      get { return (int)this.numericUpDownTimesToRepeat.Value; }
      set { this.numericUpDownTimesToRepeat.Value = value; }
    }

    /// <summary>
    /// The signed offset is split into a magnitude held in the up-down and a sign held in the
    /// drop-down (+1 after, -1 before). For example, setting -3 s selects -1 and stores 3 s, and
    /// reading it back negates 3 s to give -3 s again.
    /// </summary>
    public TimeSpan FadingOffset {
      get {
        return (0 < this.fadingOffsetDropDownList.SelectedItem)
          ? this.timeSpanUpDownFadingOffset.Value
          : -this.timeSpanUpDownFadingOffset.Value; // before repeat
      }
      set {
        // Zero falls into the else branch, so it selects the -1 "before" entry with a magnitude of
        // zero.
        if (TimeSpan.Zero < value) {
          this.fadingOffsetDropDownList.SelectedItem = +1;
          this.timeSpanUpDownFadingOffset.Value = value;
        }
        else {
          this.fadingOffsetDropDownList.SelectedItem = -1;
          this.timeSpanUpDownFadingOffset.Value = -value;
        }
      }
    }

    public TimeSpan FadingLength {
      get { return this.timeSpanUpDownFadingLength.Value; }
      set { this.timeSpanUpDownFadingLength.Value = value; }
    }

    /// <summary>
    /// This property has no setter; set the curve type through SetFadingCurveValues so that the
    /// type and the coefficient stay consistent.
    /// </summary>
    public FadingCurveType FadingCurveType {
      get { return this.fadingCurveTypeDropDownList.SelectedItem; }
    }

    public double FadingCurveCoefficient {
      get { return (double)this.numericUpDownFadingCurveCoefficient.Value; }
    }

    public TimeSpan TrailingSilenceLength {
      get { return this.timeSpanUpDownTrailingSilenceLength.Value; }
      set { this.timeSpanUpDownTrailingSilenceLength.Value = value; }
    }

    /// <summary>
    /// The type is selected first because the curve-type handler, when it runs, resets the
    /// coefficient's range and default value. The coefficient is written afterwards so the caller's
    /// value wins over that default. The double-to-decimal cast throws OverflowException for NaN,
    /// infinity or very large magnitudes.
    /// </summary>
    public void SetFadingCurveValues(FadingCurveType fadingCurveType, double fadingCurveCoefficient)
    {
      this.fadingCurveTypeDropDownList.SelectedItem = fadingCurveType;

      var coefficient = (decimal)fadingCurveCoefficient;

      // The value is clamped to the range of the current type, since NumericUpDown throws when
      // given a value outside it. For example, with a Maximum of 20, an input of 50 is stored as
      // 20.
      if (this.numericUpDownFadingCurveCoefficient.Maximum < coefficient)
        this.numericUpDownFadingCurveCoefficient.Value = this.numericUpDownFadingCurveCoefficient.Maximum;
      else if (this.numericUpDownFadingCurveCoefficient.Minimum > coefficient)
        this.numericUpDownFadingCurveCoefficient.Value = this.numericUpDownFadingCurveCoefficient.Minimum;
      else
        this.numericUpDownFadingCurveCoefficient.Value = coefficient;
    }

    /// <summary>
    /// Holds exactly two items, -1 and +1, and these are the only sign values that FadingOffset
    /// writes. Any value of zero or below is shown with the "before repeat finished" text.
    /// </summary>
    private class FadingOffsetDropDownList : FormattingDropDownList<int>
    {
      public FadingOffsetDropDownList() : base()
      {
        this.Items.Add(-1);
        this.Items.Add(+1);

        this.StringFormatter = (int val) => {
          return (0 >= val)
            ? Texts.GetText("FadingOffset_BeforeRepeatFinished")
            : Texts.GetText("FadingOffset_AfterRepeatFinished");
        };
      }
    }

    /// <summary>
    /// These defaults replace the designer's values: fading start and total length 5 min, fade
    /// length 20 s, offset and silence zero, and 2 repeats. For each up-down, Minimum and Maximum
    /// are set before Value.
    /// </summary>
    public CollectiveEffectEditDialog()
    {
      this.InitializeComponent();

      this.timeSpanUpDownFadingStart.TimeSpanToStringConverter = new Converter<TimeSpan, string>(Effect.TimeSpanToStringConverter);
      this.timeSpanUpDownFadingStart.StringToTimeSpanConverter = new Converter<string, TimeSpan>(Effect.StringToTimeSpanConverter);
      this.timeSpanUpDownFadingStart.Minimum = TimeSpan.Zero;
      this.timeSpanUpDownFadingStart.Maximum = Effect.TimeSpanUIMaxValue;
      this.timeSpanUpDownFadingStart.Increment = TimeSpan.FromSeconds(10);
      this.timeSpanUpDownFadingStart.Value = TimeSpan.FromMinutes(5);

      this.timeSpanUpDownFadingLength.TimeSpanToStringConverter = new Converter<TimeSpan, string>(Effect.TimeSpanToStringConverter);
      this.timeSpanUpDownFadingLength.StringToTimeSpanConverter = new Converter<string, TimeSpan>(Effect.StringToTimeSpanConverter);
      this.timeSpanUpDownFadingLength.Minimum = TimeSpan.Zero;
      this.timeSpanUpDownFadingLength.Maximum = Effect.TimeSpanUIMaxValue;
      this.timeSpanUpDownFadingLength.Increment = TimeSpan.FromSeconds(0.2);
      this.timeSpanUpDownFadingLength.Value = TimeSpan.FromSeconds(20);

      this.timeSpanUpDownFadingOffset.TimeSpanToStringConverter = new Converter<TimeSpan, string>(Effect.TimeSpanToStringConverter);
      this.timeSpanUpDownFadingOffset.StringToTimeSpanConverter = new Converter<string, TimeSpan>(Effect.StringToTimeSpanConverter);
      this.timeSpanUpDownFadingOffset.Minimum = TimeSpan.Zero;
      this.timeSpanUpDownFadingOffset.Maximum = Effect.TimeSpanUIMaxValue;
      this.timeSpanUpDownFadingOffset.Increment = TimeSpan.FromSeconds(0.2);
      this.timeSpanUpDownFadingOffset.Value = TimeSpan.Zero;

      this.timeSpanUpDownTrailingSilenceLength.TimeSpanToStringConverter = new Converter<TimeSpan, string>(Effect.TimeSpanToStringConverter);
      this.timeSpanUpDownTrailingSilenceLength.StringToTimeSpanConverter = new Converter<string, TimeSpan>(Effect.StringToTimeSpanConverter);
      this.timeSpanUpDownTrailingSilenceLength.Minimum = TimeSpan.Zero;
      this.timeSpanUpDownTrailingSilenceLength.Maximum = Effect.TimeSpanUIMaxValue;
      this.timeSpanUpDownTrailingSilenceLength.Increment = TimeSpan.FromSeconds(0.5);
      this.timeSpanUpDownTrailingSilenceLength.Value = TimeSpan.Zero;

      this.timeSpanUpDownTotalLength.TimeSpanToStringConverter = new Converter<TimeSpan, string>(Effect.TimeSpanToStringConverter);
      this.timeSpanUpDownTotalLength.StringToTimeSpanConverter = new Converter<string, TimeSpan>(Effect.StringToTimeSpanConverter);
      this.timeSpanUpDownTotalLength.Minimum = TimeSpan.Zero;
      this.timeSpanUpDownTotalLength.Maximum = Effect.TimeSpanUIMaxValue;
      this.timeSpanUpDownTotalLength.Increment = TimeSpan.FromSeconds(10);
      this.timeSpanUpDownTotalLength.Value = TimeSpan.FromMinutes(5);

      this.numericUpDownTimesToRepeat.Minimum = 0;
      this.numericUpDownTimesToRepeat.Maximum = int.MaxValue;
      this.numericUpDownTimesToRepeat.Increment = 1;
      this.numericUpDownTimesToRepeat.Value = 2;

      // The inner panel is shifted up by the Top of the chosen row, so that row sits at the top of
      // the outer panel. The Fading Start row is shown first.
      this.panelEffectLengthBasisEdit.Left = 0;
      this.panelEffectLengthBasisEdit.Top = -this.timeSpanUpDownFadingStart.Top;
      // Only the TimesToRepeat basis enables the offset controls, so they start out disabled.
      this.timeSpanUpDownFadingOffset.Enabled = false;
      this.labelFadingOffset.Enabled = false;
      this.fadingOffsetDropDownList.Enabled = false;
      // Index 0 is the -1 item, so the offset starts as "before repeat finished".
      this.fadingOffsetDropDownList.SelectedIndex = 0;

      // Selecting a basis moves the matching row into view. The offset controls are enabled only
      // for TimesToRepeat; the other two choices leave repeat false and disable them.
      this.effectLengthBasisDropDownList.SelectedIndexChanged += delegate {
        var repeat = false;

        switch (this.effectLengthBasisDropDownList.SelectedItem) {
          case EffectLengthBasis.FadingStart:
            this.panelEffectLengthBasisEdit.Top = -this.timeSpanUpDownFadingStart.Top;
            break;
          case EffectLengthBasis.TotalLength:
            this.panelEffectLengthBasisEdit.Top = -this.timeSpanUpDownTotalLength.Top;
            break;
          case EffectLengthBasis.TimesToRepeat:
            this.panelEffectLengthBasisEdit.Top = -this.numericUpDownTimesToRepeat.Top;
            repeat = true;
            break;
        }

        this.timeSpanUpDownFadingOffset.Enabled = repeat;
        this.fadingOffsetDropDownList.Enabled = repeat;
        this.labelFadingOffset.Enabled = repeat;
      };

      this.fadingCurveTypeDropDownList.SelectedIndexChanged += delegate
      {
        // The range and step come from Effect tables keyed by curve type, and they are set before
        // Value so that the default can be accepted.
        this.numericUpDownFadingCurveCoefficient.Minimum = Effect.FadingCurveCoefficientUIMinValue[this.fadingCurveTypeDropDownList.SelectedItem];
        this.numericUpDownFadingCurveCoefficient.Maximum = Effect.FadingCurveCoefficientUIMaxValue[this.fadingCurveTypeDropDownList.SelectedItem];
        this.numericUpDownFadingCurveCoefficient.Increment = Effect.FadingCurveCoefficientUIIncrementValue[this.fadingCurveTypeDropDownList.SelectedItem];

        // Exponential and Logarithmic default to 10, Trigonometrical defaults to 1.0, and every
        // other type disables the coefficient box.
        switch (this.fadingCurveTypeDropDownList.SelectedItem) {
          case FadingCurveType.Exponential:
          case FadingCurveType.Logarithmic:
            this.numericUpDownFadingCurveCoefficient.Enabled = true;
            this.numericUpDownFadingCurveCoefficient.Value = 10m;
            break;
          case FadingCurveType.Trigonometrical:
            this.numericUpDownFadingCurveCoefficient.Enabled = true;
            this.numericUpDownFadingCurveCoefficient.Value = 1.0m;
            break;
          default:
            this.numericUpDownFadingCurveCoefficient.Enabled = false;
            break;
        }
      };

      // Each index is set away from 0 and then back to it. This makes SelectedIndexChanged fire
      // for index 0 even if 0 was already selected, which applies the layout and coefficient range
      // for the defaults.
      this.effectLengthBasisDropDownList.SelectedIndex = 1;
      this.effectLengthBasisDropDownList.SelectedIndex = 0;
      this.fadingCurveTypeDropDownList.SelectedIndex = 1;
      this.fadingCurveTypeDropDownList.SelectedIndex = 0;
    }

    /// <summary>
    /// Cancel gets its result from its DialogResult and the form's CancelButton, while OK sets the
    /// result here before closing.
    /// </summary>
    private void buttonOK_Click(object sender, EventArgs e) {
      this.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.Close();
    }
  }
}
