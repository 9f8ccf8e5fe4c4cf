namespace Peldatro.Camera.Settings
{
    // Система счисления
    public enum WiegandCardNumeralSystem
    {
        Undefined = 0, // Не определен
        DEC = 1, // Dec 
        HEX = 2, // Hex
    }

    // Получения числа карты
    public enum WiegandCardNumberInitMode
    {
        Undefined = 0, // Не определен
        PublicCardNumber = 1, //Взять реальное число
        AutomaticGeneration = 2, //Автоматическое генерирование
        ManualInput = 3, //Ручной ввод
        DoNotUse = 4, //Не использовать
    }
}
