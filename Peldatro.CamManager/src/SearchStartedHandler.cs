namespace Peldatro.CamManager
{
    /// <summary>
    /// Represents the method that handles searchBegin
    /// </summary>
    /// <remarks>
    /// This delegate is used with SearchBegin event <br/>
    /// For more information, see Handling and Raising Events
    /// </remarks>
    public delegate void SearchStartedHandler();
}
