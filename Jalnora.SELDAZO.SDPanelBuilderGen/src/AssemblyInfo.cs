using Artech.Packages.Patterns;
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// General Information about an assembly is controlled through the following 
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
[assembly: AssemblyDescription("")]
[assembly: AssemblyCompany("Example Software Ltd.")]
[assembly: AssemblyProduct("Artech.K2B.SDPanelBuilderGen")]
[assembly: AssemblyCopyright("Copyright © 2019 Example Software Ltd.")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]
[assembly: AssemblyVersion("13.0.2.13283")]
[assembly: ComVisible(false)]
[assembly: CLSCompliant(false)]
[assembly: AssemblyTitle("Artech.K2B.SDPanelBuilderGen")]

[assembly: KBVersionAsAssemblyVersion(5)]
