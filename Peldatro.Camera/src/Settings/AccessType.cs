namespace Peldatro.Camera.Settings
{
    // Типы доступов
    public enum AccessType
    {
        Undefined = 0, // Не определен
        Permanent = 1, // Постоянный
        TimePeriod = 2, // В виде временного периода
        DailyTimePeriod = 3, // В рамках недельного расписания
        FixedNumber = 4, // В виде одноразового ключа
    }
}
