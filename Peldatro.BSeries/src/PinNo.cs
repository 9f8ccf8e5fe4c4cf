namespace Peldatro.BSeries
{
    /// <summary>
    /// Номер входа, с которого прослушка тревог CGI считает индексы входящими вызовами;
    /// None - не разделять входы и вызовы
    /// </summary>
    public enum PinNo
    {
        None = 0
    }
}
