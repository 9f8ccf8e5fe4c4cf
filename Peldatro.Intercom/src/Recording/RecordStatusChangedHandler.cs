/*
 * Defines a callback that receives the record whose status changed.
 */
namespace Peldatro.Intercom.Recording
{
    public delegate void RecordStatusChangedHandler(BaseRecord rec);
}
