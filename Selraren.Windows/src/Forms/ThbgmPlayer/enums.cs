/*
 * Enumerations for the parts of a BGM stream that an effect applies to, the basis for an effect's
 * length, and fade curve shapes.
 */
namespace Selraren.Windows.Forms.ThbgmPlayer {
  public enum EffectAppliedBgmStreamPart {
    Intro,
    Loop,
    FadeOut,
    TrailingSilence,
    EndOfStream,
  }

  public enum EffectLengthBasis {
    FadingStart,
    TotalLength,
    TimesToRepeat,
  }

  public enum FadingCurveType {
    None,
    Linear,
    Exponential,
    Logarithmic,
    Trigonometrical,
  }
}
