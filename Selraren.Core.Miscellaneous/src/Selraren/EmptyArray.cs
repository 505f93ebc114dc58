namespace Selraren {
  /// <summary>
  /// One shared empty array a type, so that empty results allocate nothing.
  /// </summary>
  public static class EmptyArray<T> {
    public static readonly T[] Instance = new T[0];
  }
}
