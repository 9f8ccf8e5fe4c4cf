internal class IPVAssemblyInfo
{
	public const string Version = "1.140.0.45246";
}
