/*
 * Event arguments that report a change in stream state, optionally with a note and the exception
 * behind it. The shorter constructors chain into the three-argument one, which sets all three
 * properties.
 */
using System;
using Peldatro.DeviceStreamReceptionInterface;

namespace Peldatro.CameraStream
{
    public class OnStreamStateChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Note defaults to an empty string here, not null.
        /// </summary>
        public OnStreamStateChangedEventArgs(StreamState streamState) : this(streamState, "")
        {

        }

        /// <summary>
        /// Exception defaults to null when only a note is given.
        /// </summary>
        public OnStreamStateChangedEventArgs(StreamState streamState, string note) : this(streamState, note, null)
        {

        }

        public OnStreamStateChangedEventArgs(StreamState streamState, string note, Exception exception)
        {
            StreamState = streamState;
            Note = note;
            Exception = exception;
        }

        /// <summary>
        /// Состояния видеопотока со значением.
        /// </summary>
        public StreamState StreamState { get; set; }

        /// <summary>
        /// Дополнительная информация
        /// </summary>
        public string Note { get; set; }

        /// <summary>
        /// Возникшее исключение
        /// </summary>
        public Exception Exception { get; set; }
    }
}
