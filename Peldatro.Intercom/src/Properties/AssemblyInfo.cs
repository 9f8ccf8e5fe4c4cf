using System.Reflection;

[assembly: AssemblyVersion(IntercomAssemblyInfo.Version)]
[assembly: AssemblyFileVersion(IntercomAssemblyInfo.Version)]
