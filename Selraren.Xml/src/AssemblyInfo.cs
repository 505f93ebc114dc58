using System.Reflection;

[assembly: AssemblyTitle(AssemblyInfo.Name)]
[assembly: AssemblyProduct(AssemblyInfo.Name)]
[assembly: AssemblyVersion(AssemblyInfo.VersionString)]
[assembly: AssemblyInformationalVersion(AssemblyInfo.VersionString + AssemblyInfo.Suffix)]

internal static class AssemblyInfo {
  public const string Name = "Selraren.Xml";
  public const string VersionString = "0.10";

  public const string Suffix = "-netfx4.0";
}
