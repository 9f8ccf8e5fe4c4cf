namespace Peldatro.Camera.Settings
{
    // Тип ключа
    public enum RfidKeyType
    {
        Undefined = 0, // Не определен
        EmMarin = 1, // EM-Marin
        MifareUltralightC = 2, // Mifare UltralightC
        MifareClassic = 3, // Mifare Classic
        MifarePlusSE = 4, // Mifare Plus SE
        MifarePlusX = 5, // Mifare Plus X
    }

    // Шифрование
    public enum CipherType
    {
        Undefined = 0, // Не определен
        None = 1, // Нет
        Crypto1KeyA = 2, // Типа Mifare Classic
        TwoKey3DES = 3, // 3DES
        AES128 = 4, //AES128
    }
}
