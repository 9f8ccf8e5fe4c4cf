namespace Peldatro.Camera.Settings
{
    // Ед.изм.
    public enum TemperatureUnit
    {
        Undefined = 0, // Не определен
        Celsius = 1, //Цельсий
        Fahrenheit = 2, //Фаренгейт
    }
}
