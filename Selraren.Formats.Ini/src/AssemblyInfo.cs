internal static class AssemblyInfo {
  public const string Name = "Selraren.Formats.Ini";
  public const string VersionString = "0.22";
  public const string Suffix = "-netfx4.0";
}
