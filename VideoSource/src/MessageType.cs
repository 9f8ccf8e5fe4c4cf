using System;

namespace VideoSource
{
    //битовая маска
    [Flags]
    public enum MessageType
    {
        /// <summary>
        /// Flags; a Text message may be combined with a beep start or beep stop.
        /// </summary>
        None        = 0x00,
        BeepStart   = 0x01,                 //управление встроенным бипером включить
        BeepStop    = 0x02,                 //управление встроенным бипером выключить
        Text        = 0x04                  //сообщение, управление текст
    }
}
