/*
 * Carries data for the periodic GET_PARAMETER exchange to event handlers. The send-side argument
 * is raised before the request and lets a handler supply the body through Data. The receive-side
 * argument reports the response text, or the exception thrown while sending.
 */
using System;

namespace Peldatro.RTSP
{
    public delegate void GetParameterReceiveDelegate(object sender, GetParameterReceiveEventArgs args);
    public delegate void GetParameterSendDelegate(object sender, GetParameterSendEventArgs args);

    public class GetParameterSendEventArgs : EventArgs
    {
        public string URI { get; private set; }
        public string Session { get; private set; }
        /// <summary>
        /// This is the only settable value on the send side; a non-empty Data replaces the
        /// session's default request body.
        /// </summary>
        public string Data { get; set; }
        public GetParameterSendEventArgs(string uri, string session)
        {
            URI = uri;
            Session = session;
        }
    }

    public class GetParameterReceiveEventArgs : EventArgs
    {
        public string URI { get; private set; }

        public string Session { get; private set; }

        public string ResponseText { get; set; }
        public Exception ReceiveException { get; private set; }
        public GetParameterReceiveEventArgs(string uri, string session, string responseText = "", Exception receiveException = null)
        {
            URI = uri;
            Session = session;
            ResponseText = responseText;
            ReceiveException = receiveException;
        }
    }
    
}
