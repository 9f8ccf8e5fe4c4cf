namespace Peldatro.Intercom.Forms
{
    /// <summary>
    /// Defines a callback that receives the IntercomForm that was unmaximized.
    /// </summary>
    public delegate void FormUnmaximizedHandler(IntercomForm form);
}
