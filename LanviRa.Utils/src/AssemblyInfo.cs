using System.Reflection;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("LanviRa.Utils")]
[assembly: AssemblyDescription("SELDAZO Tools Utilities")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("SELDAZO")]
[assembly: AssemblyProduct("LanviRa.Utils")]
[assembly: AssemblyCopyright("Copyright © SELDAZO 2018")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

[assembly: ComVisible(false)]

[assembly: Guid("4275729d-e200-446d-9e5e-0b7c72907917")]
