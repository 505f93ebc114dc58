static class AssemblyInfo {
  public const string Name    = "Selraren.Core.Miscellaneous";
  public const string VersionString = "0.30";
  public const string Suffix = "-netfx4.0";
}
