using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: AssemblyVersion (AssemblyInfo.VersionString + ".0")]
#if DEBUG
[assembly: AssemblyFileVersion (AssemblyInfo.VersionString + ".0" + AssemblyInfo.Suffix + "-DEBUG")]
#else
[assembly: AssemblyFileVersion (AssemblyInfo.VersionString + ".0" + AssemblyInfo.Suffix)]
#endif
[assembly: AssemblyInformationalVersion (AssemblyInfo.VersionString + ".0")]
[assembly: InternalsVisibleTo (AssemblyInfo.Name + ".Test")]
