namespace Peldatro.CamManager
{
    /// <summary>
    /// Called when network scan is finished
    /// </summary>
    public delegate void SearchEnded();
}
