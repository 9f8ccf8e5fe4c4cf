namespace Peldatro.BSeries.Xml
{
    /// <summary>
    /// Состояние постановки и снятия с охраны (параметр SecStatus в bezopasnost_cgi: 0 - снято с охраны, 1 - поставлено на охрану).
    /// </summary>
    public enum SecurityStatus
    {
        Unknown,
        Disarmed,
        Armed
    }
}
