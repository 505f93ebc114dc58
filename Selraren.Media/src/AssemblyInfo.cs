internal static class AssemblyInfo {
  public const string Name = "Selraren.Media";
  public const string VersionString = "0.10";
  public const string Suffix = "-netfx4.0";
}
