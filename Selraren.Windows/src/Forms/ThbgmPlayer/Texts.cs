/*
 * Supplies localized display strings from the embedded resource table named after this class, both
 * for the fading-curve and effect-length-basis enums and for any resource key.
 */
using System.Resources;
using System.Globalization;

namespace Selraren.Windows.Forms.ThbgmPlayer {
  public static class Texts {
    /// <summary>
    /// Null, the starting value, makes the resource manager use the current UI culture for each
    /// lookup.
    /// </summary>
    public static CultureInfo Culture {
      get { return Texts.resourceCulture; }
      set { Texts.resourceCulture = value; }
    }

    /// <summary>
    /// Each known value maps to a key made of the enum name, an underscore and the member name,
    /// such as FadingCurveType_Linear. Any value outside the switch falls back to its own ToString.
    /// </summary>
    public static string GetText(FadingCurveType type)
    {
      switch (type) {
        case FadingCurveType.Linear: return Texts.resourceManager.GetString("FadingCurveType_Linear", Texts.resourceCulture);
        case FadingCurveType.Exponential: return Texts.resourceManager.GetString("FadingCurveType_Exponential", Texts.resourceCulture);
        case FadingCurveType.Logarithmic: return Texts.resourceManager.GetString("FadingCurveType_Logarithmic", Texts.resourceCulture);
        case FadingCurveType.Trigonometrical: return Texts.resourceManager.GetString("FadingCurveType_Trigonometrical", Texts.resourceCulture);
        case FadingCurveType.None: return Texts.resourceManager.GetString("FadingCurveType_None", Texts.resourceCulture);
      }

      return type.ToString();
    }

    /// <summary>
    /// Uses the same key scheme and ToString fallback as the curve overload.
    /// </summary>
    public static string GetText(EffectLengthBasis basis)
    {
      switch (basis) {
        case EffectLengthBasis.FadingStart: return Texts.resourceManager.GetString("EffectLengthBasis_FadingStart", Texts.resourceCulture);
        case EffectLengthBasis.TotalLength: return Texts.resourceManager.GetString("EffectLengthBasis_TotalLength", Texts.resourceCulture);
        case EffectLengthBasis.TimesToRepeat: return Texts.resourceManager.GetString("EffectLengthBasis_TimesToRepeat", Texts.resourceCulture);
      }

      return basis.ToString();
    }

    /// <summary>
    /// Returns null when the key is missing from the resources.
    /// </summary>
    public static string GetText(string name)
    {
      return Texts.resourceManager.GetString(name, Texts.resourceCulture);
    }

    #region "Fields"
    private static ResourceManager resourceManager = new ResourceManager("Selraren.Windows.Forms.ThbgmPlayer.Texts", typeof(Texts).Assembly);
    private static CultureInfo resourceCulture = null;
    #endregion // "Fields"
  }
}
