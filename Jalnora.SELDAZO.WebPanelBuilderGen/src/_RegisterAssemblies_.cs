using System.Reflection;
using System.Runtime.CompilerServices;
using System.CodeDom.Compiler;

// this file was generated for the Register Assemblies task
// any changes to this file will be lost

[assembly: GeneratedCodeAttribute(tool: "Register Assemblies", version: "3.8.0.5")]
[assembly: AssemblyVersion(version: "12.2.1.11126")]
[assembly: AssemblyProduct(product: "Artech.K2B.WebPanelBuilderGen")]
[assembly: AssemblyTitle(title: "Artech.K2B.WebPanelBuilderGen")]
[assembly: AssemblyFileVersion(version: "12.2.1.11126")]
