/*
 * Generic event payload holding one received request of type T, assigned only in the constructor.
 */
using System;


namespace Peldatro.Net
{
    public class RequestReceivedEventArgs<T> : EventArgs
    {
        #region Конструкторы

        public RequestReceivedEventArgs(T request)
        {
            Request = request;
        }

        #endregion

        #region Свойства

        public T Request { get; private set; }

        #endregion
    }
}
