namespace Peldatro.CamManager
{
    /// <summary>
    /// Represents the method that handles searchEnd
    /// </summary>
    /// <remarks>
    /// This delegate is used with SearchEnd event <br/>
    /// For more information, see Handling and Raising Events
    /// </remarks>
    public delegate void SearchEndedHandler();
}
