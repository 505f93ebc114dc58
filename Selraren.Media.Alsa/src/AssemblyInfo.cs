[assembly: System.Runtime.InteropServices.ComVisible(false)]

[assembly: System.Reflection.AssemblyDescription(AssemblyInfo.Name + " version " + AssemblyInfo.VersionString + AssemblyInfo.Suffix)]
[assembly: System.Reflection.AssemblyProduct(AssemblyInfo.Name + " version " + AssemblyInfo.VersionString + AssemblyInfo.Suffix)]
[assembly: System.Reflection.AssemblyVersion(AssemblyInfo.VersionString + ".0.0")]
[assembly: System.Reflection.AssemblyFileVersion(AssemblyInfo.VersionString + ".0.0")]

internal static class AssemblyInfo {
  public const string Name = "Selraren.Media.Alsa";
  public const string VersionString = "0.10";
  public const string Suffix = "-netfx4.0";
}
// vim:set ts=2 et:
