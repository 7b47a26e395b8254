using System;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

[assembly: ComVisible(false)]
[assembly: CLSCompliant(false)]
[assembly: NeutralResourcesLanguage("en-US")]
[assembly: AssemblyVersion("1.7.13.3598")]
[assembly: AssemblyFileVersion("1.7.13.3598")]
[assembly: AssemblyDescription("This assembly is part of the Gaze Selection project")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCompany("Tobii Peltemex")]
[assembly: AssemblyProduct("Gaze Selection")]

[assembly: TargetFramework(".NETFramework,Version=v4.5", FrameworkDisplayName = "")]
