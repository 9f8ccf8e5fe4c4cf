using System.Reflection;

[assembly: AssemblyTitle("RenveBex")]
[assembly: AssemblyProduct("RenveBex")]
[assembly: AssemblyVersion(IPVAssemblyInfo.Version)]
[assembly: AssemblyFileVersion(IPVAssemblyInfo.Version)]
