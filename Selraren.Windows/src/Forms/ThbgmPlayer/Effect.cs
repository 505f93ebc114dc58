/*
 * Holds a track's fade-out settings: where the fade starts, how long it lasts, the silence after
 * it, and the curve that shapes the volume. Each settable property checks its value, ignores an
 * assignment of the current value, and raises PropertyChanged so bound controls can follow. The
 * static helpers convert times to and from text and map a linear volume of 0..1 onto the chosen
 * curve; EffectAppliedBgmStream calls them for each sample frame. The Set methods work out the
 * fade start from a wanted total length or from a repeat position given by TrackInfo, and they
 * clamp that start at zero.
 */
using System;
using System.Globalization;

using Selraren.Collections;
using Selraren.Formats.Thbgm;

namespace Selraren.Windows.Forms.ThbgmPlayer {
  public class Effect : System.ICloneable, System.ComponentModel.INotifyPropertyChanged {
    #region "class methods"
    public static readonly TimeSpan TimeSpanUIMaxValue = TimeSpan.FromHours(6);

    /// <summary>
    /// Hours come from TotalHours, so a span over a day stays in the hour field: 26 h 5 m 3.25 s
    /// gives "26:05:03.250".
    /// </summary>
    public static string TimeSpanToStringConverter(TimeSpan val)
    {
      return string.Format("{0}:{1:D2}:{2:D2}.{3:D3}",
                           (int) val.TotalHours,
                           val.Minutes,
                           val.Seconds,
                           val.Milliseconds);
    }

    /// <summary>
    /// Accepts "s", "m:s" or "h:m:s", split on the current culture's time separator. With ":" as
    /// the separator, "1:30.5" gives 60 + 30.5 = 90.5 seconds. Four or more parts throw
    /// FormatException, and minutes are not capped, so "90:00" gives 90 minutes.
    /// </summary>
    public static TimeSpan StringToTimeSpanConverter(string val)
    {
      var tokens = val.Split(new string[] {CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator}, StringSplitOptions.None);
      if (tokens.Length == 0)
        throw new FormatException();
      // The last part is the seconds for every accepted form, so it is parsed before the switch.
      // An empty string arrives here as one empty part, and double.Parse throws.
      var seconds = double.Parse(tokens[tokens.Length - 1]);
      switch (tokens.Length) {
        case 1:
          return TimeSpan.FromSeconds(seconds);
        case 2:
          return TimeSpan.FromSeconds(int.Parse(tokens[0]) * 60.0 + seconds);
        case 3:
          var hours = int.Parse(tokens[0]);
          var minutes = int.Parse(tokens[1]);
          return TimeSpan.FromSeconds(hours * (60.0 * 60.0) + minutes * 60.0 + seconds);
      }
      throw new FormatException();
    }

    /// <summary>
    /// Maps 0 to 0 and 1 to 1 along base^volume. With base 2, a volume of 0.5 gives (1.414 - 1) / 1
    /// ≈ 0.414, which is below linear. A base of 1 or less returns the volume unchanged, which also
    /// avoids dividing by zero at exactly 1.
    /// </summary>
    public static double CalculateVolumeExponential(double volume, double @base)
    {
      if (@base <= 1.0)
        return volume;
      else
        return ((Math.Pow(@base, volume) - 1) / (@base - 1));
    }

    /// <summary>
    /// Inverse of the exponential shape, still mapping 0 to 0 and 1 to 1. With base 2, a volume of
    /// 0.5 gives log2(1.5) ≈ 0.585, which is above linear.
    /// </summary>
    public static double CalculateVolumeLogarithmic(double volume, double @base)
    {
      if (@base <= 1.0)
        return volume;
      else
        return Math.Log(volume * (@base - 1) + 1, @base);
    }

    /// <summary>
    /// cos(pi * volume) runs from 1 to -1, so (1 - c) / 2 runs from 0 to 1 and gives 0.5 at the
    /// midpoint. The coefficient is used as an exponent on the cosine's magnitude, and exponent 1
    /// gives the plain half cosine.
    /// </summary>
    public static double CalculateVolumeTrigonometical(double volume, double exponent)
    {
      volume = Math.Cos(System.Math.PI * volume);
      // The sign is split off before Pow because Pow of a negative base with a fractional exponent
      // is NaN. For example, c = -0.5 with exponent 2 gives -0.25.
      volume = (0 < volume) ? Math.Pow(volume, exponent) : -Math.Pow(-volume, exponent);
      return (1 - volume) * 0.5;
    }
    #endregion

    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
    {
      var ev = PropertyChanged;
      if (ev != null)
        ev(this, e);
    }

    #region "properties"
    private TimeSpan fadingStart;
    /// <summary>
    /// All three length properties work the same way: a negative value throws before anything
    /// changes, and the current value returns without an event.
    /// </summary>
    public TimeSpan FadingStart {
      get { return fadingStart; }
      set {
        if (value < TimeSpan.Zero)
          throw new ArgumentOutOfRangeException("FadingStart", "must be zero or positive value");
        if (fadingStart == value)
          return;
        fadingStart = value;
        OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("FadingStart"));
      }
    }

    private TimeSpan fadingLength;
    public TimeSpan FadingLength {
      get { return fadingLength; }
      set {
        if (value < TimeSpan.Zero)
          throw new ArgumentOutOfRangeException("FadingLength", "must be zero or positive value");
        if (fadingLength == value)
          return;
        fadingLength = value;
        OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("FadingLength"));
      }
    }

    private TimeSpan trailingSilenceLength;
    public TimeSpan TrailingSilenceLength {
      get { return trailingSilenceLength; }
      set {
        if (value < TimeSpan.Zero)
          throw new ArgumentOutOfRangeException("TrailingSilenceLength", "must be zero or positive value");
        if (trailingSilenceLength == value)
          return;
        trailingSilenceLength = value;
        OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("TrailingSilenceLength"));
      }
    }

    private FadingCurveType fadingCurveType;
    public FadingCurveType FadingCurveType {
      get { return fadingCurveType; }
      set {
        if (fadingCurveType == value)
          return;
        fadingCurveType = value;
        OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("FadingCurveType"));
      }
    }

    /// <summary>
    /// The default of 1 is the lowest coefficient the tables allow for Exponential and Logarithmic,
    /// and for Trigonometrical it gives the plain cosine.
    /// </summary>
    private double fadingCurveCoefficient = 1;
    public double FadingCurveCoefficient {
      get { return fadingCurveCoefficient; }
      set {
        if (fadingCurveCoefficient == value)
          return;
        fadingCurveCoefficient = value;
        OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("FadingCurveCoefficient"));
      }
    }

    /// <summary>
    /// For example, a start of 2:35 with a 20 s fade and 5 s of silence gives 3:00. The stream
    /// derives its Length from this value.
    /// </summary>
    public TimeSpan TotalLength {
      get { return (fadingStart + fadingLength + trailingSilenceLength); }
    }
    #endregion

    #region "methods"
    /// <summary>
    /// The start is the repeat position that TrackInfo gives for two repeats, moved 20 s earlier
    /// and clamped at zero. The fade lasts 20 s, so it ends at that position, and no silence
    /// follows.
    /// </summary>
    public static Effect CreateDefault(TrackInfo track)
    {
      if (track == null)
        throw new ArgumentNullException("track");

      var effect = new Effect();

      effect.SetLength(track,
                       DefaultTimesToRepeat,
                       DefaultFadingLength,
                       DefaultFadingOffset,
                       DefaultTrailingSilenceLength);

      effect.FadingCurveType = DefaultFadingCurveType;
      effect.FadingCurveCoefficient = 1.0;

      return effect;
    }

    /// <summary>
    /// Per-curve coefficient limits, which SetFadingCurve also uses for clamping. Exponential and
    /// Logarithmic span 1 to 100 and the other curves span 0 to 1.
    /// </summary>
    public static readonly System.Collections.Generic.IDictionary<FadingCurveType, decimal> FadingCurveCoefficientUIMaxValue = new System.Collections.Generic.Dictionary<FadingCurveType, decimal>() {
      {FadingCurveType.None,              10000M * 0.0001M},
      {FadingCurveType.Linear,            10000M * 0.0001M},
      {FadingCurveType.Exponential,     1000000M * 0.0001M},
      {FadingCurveType.Logarithmic,     1000000M * 0.0001M},
      {FadingCurveType.Trigonometrical,   10000M * 0.0001M},
    }.AsReadOnly();

    /// <summary>
    /// Exponential and Logarithmic stop at 1 because their curve functions fall back to linear at a
    /// base of 1 or less.
    /// </summary>
    public static readonly System.Collections.Generic.IDictionary<FadingCurveType, decimal> FadingCurveCoefficientUIMinValue = new System.Collections.Generic.Dictionary<FadingCurveType, decimal>() {
      {FadingCurveType.None,              0 * 0.0001M},
      {FadingCurveType.Linear,            0 * 0.0001M},
      {FadingCurveType.Exponential,   10000M * 0.0001M},
      {FadingCurveType.Logarithmic,   10000M * 0.0001M},
      {FadingCurveType.Trigonometrical,   0 * 0.0001M},
    }.AsReadOnly();

    public static readonly System.Collections.Generic.IDictionary<FadingCurveType, decimal> FadingCurveCoefficientUIIncrementValue = new System.Collections.Generic.Dictionary<FadingCurveType, decimal>() {
      {FadingCurveType.None,             10 * 0.01M},
      {FadingCurveType.Linear,           10 * 0.01M},
      {FadingCurveType.Exponential,      25 * 0.01M},
      {FadingCurveType.Logarithmic,      25 * 0.01M},
      {FadingCurveType.Trigonometrical,   5 * 0.01M},
    }.AsReadOnly();

    public static readonly int DefaultTimesToRepeat = 2;
    public static readonly TimeSpan DefaultFadingLength = TimeSpan.FromSeconds(20.0);
    public static readonly TimeSpan DefaultFadingOffset = -DefaultFadingLength;
    public static readonly TimeSpan DefaultTrailingSilenceLength = TimeSpan.Zero;
    public static readonly FadingCurveType DefaultFadingCurveType = FadingCurveType.Linear;

    object System.ICloneable.Clone()
    {
      return Clone();
    }

    public virtual Effect Clone()
    {
      // MemberwiseClone also copies the event delegate. Without clearing it, changes made on the
      // clone would notify the original's subscribers.
      var clone = (Effect)MemberwiseClone();

      clone.PropertyChanged = null; // detach all events handler

      return clone;
    }

    /// <summary>
    /// Each property raises its own event. A negative argument throws only when its turn comes,
    /// after the earlier properties have already been set.
    /// </summary>
    public void SetLength(TimeSpan fadingStart,
                          TimeSpan fadingLength,
                          TimeSpan trailingSilenceLength)
    {
      this.FadingStart = fadingStart;
      this.FadingLength = fadingLength;
      this.TrailingSilenceLength = trailingSilenceLength;
    }

    /// <summary>
    /// For example, a total of 3:00 with a 20 s fade and 5 s of silence starts the fade at 2:35. If
    /// the fade and silence together exceed the total, the start clamps to zero and TotalLength
    /// comes out longer than requested.
    /// </summary>
    public void SetTotalLength(TimeSpan totalLength,
                               TimeSpan fadingLength,
                               TimeSpan trailingSilenceLength)
    {
      var newFadingStart = totalLength - fadingLength - trailingSilenceLength;
      if (newFadingStart < TimeSpan.Zero)
        newFadingStart = TimeSpan.Zero;
      this.FadingStart = newFadingStart;
      this.FadingLength = fadingLength;
      this.TrailingSilenceLength = trailingSilenceLength;
    }

    public void SetTimesToRepeat(TrackInfo track, int timesToRepeat)
    {
      // Finds how far the fade start sits from the repeat position that matches the current
      // TotalLength (for example -20 s). That offset, the fade length and the silence are then
      // applied again at the new count.
      var oldFadingOffset = fadingStart - track.CalculateRepeatPosition(track.CalculateRepeatedTimes(this.TotalLength));
      SetLength(track, timesToRepeat, fadingLength, oldFadingOffset, trailingSilenceLength);
    }

    public void SetLength(TrackInfo track,
                          int timesToRepeat,
                          TimeSpan fadingLength,
                          TimeSpan fadingOffset,
                          TimeSpan trailingSilenceLength)
    {
      // A large negative offset on a short track clamps the start to zero instead of throwing.
      var newFadingStart = track.CalculateRepeatPosition(timesToRepeat) + fadingOffset;
      if (newFadingStart < TimeSpan.Zero)
        newFadingStart = TimeSpan.Zero;
      this.FadingStart = newFadingStart;
      this.FadingLength = fadingLength;
      this.TrailingSilenceLength = trailingSilenceLength;
    }

    public void SetFadingCurve(FadingCurveType newCurveType, bool roundCoefficientToAppropriateRange)
    {
      this.SetFadingCurve(newCurveType, FadingCurveCoefficient, roundCoefficientToAppropriateRange);
    }

    public void SetFadingCurve(double newCurveCoefficient, bool roundCoefficientToAppropriateRange)
    {
      this.SetFadingCurve(this.FadingCurveType, newCurveCoefficient, roundCoefficientToAppropriateRange);
    }

    public void SetFadingCurve(FadingCurveType newCurveType, double newCurveCoefficient, bool roundCoefficientToAppropriateRange)
    {
      this.FadingCurveType = newCurveType;

      // Without rounding the coefficient is stored as given.
      if (!roundCoefficientToAppropriateRange) {
        this.FadingCurveCoefficient = newCurveCoefficient;
        return;
      }

      // Clamping covers only the shaped curves. With rounding on, None and Linear keep their old
      // coefficient and the given value is dropped.
      switch (newCurveType) {
        case FadingCurveType.Exponential:
        case FadingCurveType.Logarithmic:
        case FadingCurveType.Trigonometrical:
          // NaN and the infinities become finite extremes so the checks below can place them: NaN
          // and negative infinity end at the minimum, and positive infinity ends at the maximum.
          if (double.IsNaN(newCurveCoefficient))
            newCurveCoefficient = double.MinValue;
          else if (double.IsNegativeInfinity(newCurveCoefficient))
            newCurveCoefficient = double.MinValue;
          else if (double.IsPositiveInfinity(newCurveCoefficient))
            newCurveCoefficient = double.MaxValue;

          // For example, Exponential with 250 becomes 100, and Exponential with 0.5 becomes 1.
          if ((double)FadingCurveCoefficientUIMaxValue[newCurveType] < newCurveCoefficient)
            this.FadingCurveCoefficient = (double)FadingCurveCoefficientUIMaxValue[newCurveType];
          else if (newCurveCoefficient < (double)FadingCurveCoefficientUIMinValue[newCurveType])
            this.FadingCurveCoefficient = (double)FadingCurveCoefficientUIMinValue[newCurveType];
          else
            this.FadingCurveCoefficient = newCurveCoefficient;
          break;
      }
    }
    #endregion

  }
}
