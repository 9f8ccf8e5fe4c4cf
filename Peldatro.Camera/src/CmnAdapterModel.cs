namespace Peldatro.Camera
{
    /// <summary>
    /// Модель адаптеров коммутатора домофона: номер "adaptertype", как его сообщает устройство
    /// </summary>
    public enum CmnAdapterModel
    {
    }
}
