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
        HiTag1 = 6, // HiTag 1
        HiTag2 = 7, // HiTag 2
        Mifare_Plus_EV1 = 8, // Mifare Plus EV1
        Mifare_Plus_EV2 = 9, // Mifare Plus EV2
        Mifare_Plus_SL3 = 10, // Mifare Plus, уровень безопасности SL3
        Mifare_Plus_SL1 = 11, // Mifare Plus, уровень безопасности SL1
        RfidKey624 = 12, // ключ rfid_cgi
        Clock = 13, // Clock
        iCode = 14, // iCode
        UniCode = 15, // UniCode
    }

    // Шифрование
    public enum CipherType
    {
        Undefined = 0, // Не определен
        None = 1, // Нет
        Crypto1KeyA = 2, // Типа Mifare Classic
        TwoKey3DES = 3, // 3DES
        AES128 = 4, //AES128
        RfidEM = 5, // код cipher_cgi: ключ EM-Marin
        RFIDMifareEM = 6, // код cipher_cgi: ключ Mifare, номер как у EM-Marin
        RFIDMifareHID = 7, // код cipher_cgi: ключ Mifare, номер как у HID
        PIN = 8, // код cipher_cgi: код с клавиатуры
        Clock = 9, // шифр ключа Clock
        ByUser = 10, // задаётся пользователем
    }
}
