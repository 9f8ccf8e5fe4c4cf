using System;

namespace Peldatro.AlarmListeners
{
    /// <summary>
    /// Атрибут поддержки прослушкой событий соединения.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class AlarmListenerConnectionStatusChangedSupportedAttribute : Attribute
    {
    }
}
