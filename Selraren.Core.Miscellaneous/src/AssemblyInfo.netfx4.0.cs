using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Permissions;

[assembly: AssemblyTitle (AssemblyInfo.Name + ".NET Framework 4.0")]
[assembly: AssemblyDescription ("")]
[assembly: AssemblyCompany ("Selraren Software")]
[assembly: AssemblyProduct ("")]
[assembly: AssemblyCopyright ("")]
[assembly: AssemblyTrademark ("")]
[assembly: AssemblyCulture ("")]

[assembly: ComVisible (false)]
