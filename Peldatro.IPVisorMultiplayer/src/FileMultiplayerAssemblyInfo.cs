public class FileMultiplayerAssemblyInfo
{
    public const string Version = "0.7.1.45246";

    public const string ApplicationName = "Peldatro FileMultiplayer";

    public const string CompanyName = "Peldatro R&D Co., Ltd";

    public const string Copyright = "Copyright © 2009-2023 Peldatro R&D Co., Ltd";
}
