/*
 * Defines four message box levels: message, confirmation, warning and error.
 */
namespace Peldatro.Intercom.Forms
{
    public enum MsgBoxLevel{Message, Confirmation, Warning, Error}
}
