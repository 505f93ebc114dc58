internal static class AssemblyInfo {
  public const string Name = "Selraren.Core.BinaryFormats";
  public const string VersionString = "0.40";
  public const string Suffix       = "-netfx4.0";
}
