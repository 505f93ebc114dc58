using System;
using System.Reflection;
using System.Security;
using System.Runtime.InteropServices;

using Selraren;

[assembly: System.Reflection.AssemblyConfigurationAttribute("release")]
[assembly: System.Reflection.AssemblyCopyrightAttribute("Copyright (c) 2011 selraren")]
[assembly: System.Reflection.AssemblyCultureAttribute("")]
[assembly: System.Reflection.AssemblyVersionAttribute(AssemblyInfo.VersionString)]
[assembly: System.Reflection.AssemblyFileVersionAttribute("0.10.0.0")]
[assembly: System.Reflection.AssemblyInformationalVersionAttribute(AssemblyInfo.VersionString + AssemblyInfo.Suffix)]
#if !DELAYSIGN
[assembly: System.Reflection.AssemblyKeyFileAttribute("Selraren.Windows.Multimedia.snk")]
#endif //!DELAYSIGN

[assembly: System.CLSCompliant(true)]
[assembly: System.Diagnostics.Debuggable(
  System.Diagnostics.DebuggableAttribute.DebuggingModes.Default |
  System.Diagnostics.DebuggableAttribute.DebuggingModes.DisableOptimizations |
  System.Diagnostics.DebuggableAttribute.DebuggingModes.IgnoreSymbolStoreSequencePoints |
  System.Diagnostics.DebuggableAttribute.DebuggingModes.EnableEditAndContinue)]
[assembly: ComVisible(false)]
[assembly: AllowPartiallyTrustedCallers]

internal static class AssemblyInfo {
  public const string Name = "Selraren.Windows.Multimedia";
  public const string VersionString = "0.10";
  public const string Suffix = "-netfx4.0";
}
