namespace Selraren.Formats.Thbgm {
  public static class Repeat {
    /// <summary>
    /// As timesToRepeat: the loop repeats for ever.
    /// </summary>
    public const int Infinite = -1;
  }
}
