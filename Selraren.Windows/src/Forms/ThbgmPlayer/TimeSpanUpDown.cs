using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Selraren.Windows.Forms.ThbgmPlayer {
  /// <summary>
  /// An up-down box of a TimeSpan: the buttons step by Increment within Minimum..Maximum, and
  /// typed text is parsed by StringToTimeSpanConverter when it is validated.
  /// </summary>
  public class TimeSpanUpDown : UpDownBase, ISupportInitialize {
    public event EventHandler ValueChanged;

    private TimeSpan value = TimeSpan.Zero;
    private TimeSpan minimum = TimeSpan.MinValue;
    private TimeSpan maximum = TimeSpan.MaxValue;
    private bool initializing;
    private Converter<TimeSpan, string> timeSpanToStringConverter = (TimeSpan val) => val.ToString();
    private Converter<string, TimeSpan> stringToTimeSpanConverter = TimeSpan.Parse;

    public TimeSpanUpDown()
    {
      this.Increment = TimeSpan.FromSeconds(1);
      UpdateEditText();
    }

    /// <summary>
    /// Reading it takes in text that the user typed first. Values are kept in
    /// Minimum..Maximum.
    /// </summary>
    public TimeSpan Value {
      get {
        if (this.UserEdit)
          ValidateEditText();

        return this.value;
      }
      set {
        if (!this.initializing)
          value = Clamp(value);

        if (this.value != value) {
          this.value = value;
          OnValueChanged(EventArgs.Empty);
        }

        UpdateEditText();
      }
    }

    public TimeSpan Minimum {
      get { return this.minimum; }
      set {
        this.minimum = value;
        if (this.maximum < value)
          this.maximum = value;
        if (!this.initializing)
          this.Value = this.value;
      }
    }

    public TimeSpan Maximum {
      get { return this.maximum; }
      set {
        this.maximum = value;
        if (value < this.minimum)
          this.minimum = value;
        if (!this.initializing)
          this.Value = this.value;
      }
    }

    public TimeSpan Increment { get; set; }

    public Converter<TimeSpan, string> TimeSpanToStringConverter {
      get { return this.timeSpanToStringConverter; }
      set {
        this.timeSpanToStringConverter = value;
        UpdateEditText();
      }
    }

    public Converter<string, TimeSpan> StringToTimeSpanConverter {
      get { return this.stringToTimeSpanConverter; }
      set { this.stringToTimeSpanConverter = value; }
    }

    public void SelectAll()
    {
      this.Select(0, this.Text.Length);
    }

    public override void UpButton()
    {
      var current = this.Value;

      // Compared as distances, so that stepping near TimeSpan.MaxValue cannot overflow.
      this.Value = (this.maximum - current < this.Increment) ? this.maximum : current + this.Increment;
    }

    public override void DownButton()
    {
      var current = this.Value;

      this.Value = (current - this.minimum < this.Increment) ? this.minimum : current - this.Increment;
    }

    /// <summary>
    /// Text that does not parse puts the last good value back.
    /// </summary>
    protected override void ValidateEditText()
    {
      this.UserEdit = false;

      try {
        this.Value = this.stringToTimeSpanConverter(this.Text);
      }
      catch (FormatException) {
        UpdateEditText();
      }
      catch (OverflowException) {
        UpdateEditText();
      }
    }

    /// <summary>
    /// Takes in the text that the user typed when the focus leaves: Mono's UpDownBase does that
    /// on Enter only.
    /// </summary>
    protected override void OnLostFocus(EventArgs e)
    {
      base.OnLostFocus(e);

      if (this.UserEdit)
        ValidateEditText();
    }

    protected override void UpdateEditText()
    {
      this.Text = this.timeSpanToStringConverter(this.value);
      this.UserEdit = false;
    }

    protected virtual void OnValueChanged(EventArgs e)
    {
      var h = ValueChanged;

      if (h != null)
        h(this, e);
    }

    public void BeginInit()
    {
      this.initializing = true;
    }

    public void EndInit()
    {
      this.initializing = false;
      this.Value = this.value;
    }

    private TimeSpan Clamp(TimeSpan val)
    {
      if (val < this.minimum)
        return this.minimum;
      if (this.maximum < val)
        return this.maximum;
      return val;
    }
  }
}
