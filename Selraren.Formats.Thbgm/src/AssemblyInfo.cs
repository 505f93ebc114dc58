using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Permissions;

[assembly: AssemblyTitle(AssemblyInfo.Name)]
[assembly: ComVisible(false)]
[assembly: Guid("4984c352-abe4-4a5d-96c7-0609ae299e7b")]
[assembly: AssemblyProduct(AssemblyInfo.Name)]
[assembly: AssemblyVersion(AssemblyInfo.VersionString)]
[assembly: AssemblyFileVersion(AssemblyInfo.VersionString)]
[assembly: AssemblyInformationalVersion(AssemblyInfo.VersionString + AssemblyInfo.Suffix)]
#if SIGN_ASSEMBLY
[assembly: AssemblyKeyFile(@"..\..\Selraren.snk")]
#endif

[assembly: CLSCompliant(false)]
#if CS40
[assembly: PermissionSet(SecurityAction.RequestMinimum, Unrestricted = true)]
#else
[assembly: SecurityPermission(SecurityAction.RequestMinimum, UnmanagedCode = true)]
#endif

internal static class AssemblyInfo {
  public const string Name = "Selraren.Formats.Thbgm";
  public const string VersionString = "1.6.3";
  public const string Suffix = "-netfx4.0";
}
