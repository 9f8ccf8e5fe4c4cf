/*
 * Defines a family of serializable exceptions derived from DifferentPublishException, each
 * carrying a message built from a resource text in ErrorMessages or Recording.ErrorMessages. Every
 * public constructor formats that text with its arguments, passes the result (and any inner
 * exception) to the base constructor, and then sets the inherited publishVariant to user_mode. The
 * protected constructors only forward SerializationInfo and StreamingContext to the base. Some
 * constructors fill in missing arguments themselves: an empty place becomes the calling method's
 * name, and empty old or new values become "none". The DirectX overloads append the DirectX error
 * text after the formatted message.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;
using Peldatro.DifferentPublishExceptions;
using Peldatro.Intercom;

namespace Peldatro.Intercom
{
    /// <summary>
    /// Reports a volume-correction failure; the message is
    /// ErrorMessages.AudioVolumeCorrectionException with place as its only format argument {0}.
    /// </summary>
    [Serializable]
    public class AudioVolumeCorrectionException: DifferentPublishException
    {
        /// <summary>
        /// String.Format writes a null argument as an empty string, so a null place gives the bare
        /// resource text rather than throwing.
        /// </summary>
        public AudioVolumeCorrectionException(string place): base (String.Format(ErrorMessages.AudioVolumeCorrectionException, place))
        {         
            // Assigned after the base constructor has run, so this value replaces whatever the
            // base stored in publishVariant; each public constructor in this file repeats the
            // assignment.
            publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.user_mode;     
        }

        /// <summary>
        /// Same message as the single-argument form; the original exception is kept as
        /// InnerException so its stack trace stays reachable.
        /// </summary>
        public AudioVolumeCorrectionException(string place, Exception inner) : base(String.Format(ErrorMessages.AudioVolumeCorrectionException, place), inner)
        {
            publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.user_mode; 
        }

        /// <summary>
        /// Restores state only through the base constructor; publishVariant is not assigned here,
        /// so after deserialization it holds whatever the base sets.
        /// </summary>
        protected AudioVolumeCorrectionException(SerializationInfo info, StreamingContext context) : base(info, context)
        {}
    }

    /// <summary>
    /// The message comes from the ErrorMessages.AudioPipeDeInitException text, with place as
    /// argument {0}, in both public constructors.
    /// </summary>
    [Serializable]
    public class AudioFragmentSaveException : DifferentPublishException
    {
        public AudioFragmentSaveException(string place) : base(String.Format(ErrorMessages.AudioPipeDeInitException, place))
        {
            publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.user_mode;
        }

        public AudioFragmentSaveException(string place, Exception inner) : base(String.Format(ErrorMessages.AudioPipeDeInitException, place), inner)
        {
            publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.user_mode;
        }

        protected AudioFragmentSaveException(SerializationInfo info, StreamingContext context) : base(info, context)
        {}
    }

    /// <summary>
    /// Carries the file name and intercom identifier both inside the message ({0} = file, {1} =
    /// intercom) and as separate read-only properties.
    /// </summary>
    [Serializable]
    public class UploadRingFileException : DifferentPublishException
    {
        /// <summary>
        /// Written only by the public constructors through the private setter, so a handler can
        /// read the file without parsing the message text.
        /// </summary>
        public string File { get; private set; }
        /// <summary>
        /// Holds the intercom argument exactly as passed, including null.
        /// </summary>
        public string Intercom { get; private set; }
        public UploadRingFileException(string file, string intercom) : base(String.Format(ErrorMessages.UploadFileError, file, intercom))
        {         
            publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.user_mode;
            // Set after the base call, once the message has already been built from the same
            // values.
            File=file;
            Intercom=intercom;
        }

        /// <summary>
        /// The inner-exception form keeps the same argument order as the two-argument form: file
        /// first, then intercom.
        /// </summary>
        public UploadRingFileException(string file, string intercom, Exception inner)
            : base(String.Format(ErrorMessages.UploadFileError, file, intercom), inner)
        {
            publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.user_mode;
            File = file;
            Intercom = intercom;
        }

        /// <summary>
        /// Assigns neither File nor Intercom; any restored state comes from what the base
        /// constructor reads from info.
        /// </summary>
        protected UploadRingFileException(SerializationInfo info, StreamingContext context) : base(info, context)
        {}
    }

    /// <summary>
    /// Reports a failed user update; when the caller gives no place, the message names the method
    /// that created the exception instead.
    /// </summary>
    [Serializable]
    public class HttpApiUpdateUserException : DifferentPublishException
    {
        /// <summary>
        /// new StackTrace(true) is built while this constructor runs, so frame 0 is the constructor
        /// and frame 1 is the method that wrote new; for example, a call with place "" from a
        /// method named SaveUser puts "SaveUser" into {0}.
        /// </summary>
        public HttpApiUpdateUserException(string place) : base(
            String.Format(ErrorMessages.HttpApiUpdateUserException, string.IsNullOrEmpty(place) ? new StackTrace(true).GetFrame(1).GetMethod().Name : place))
        {         
            publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.user_mode;     
        }

        /// <summary>
        /// Uses the same fallback as the single-argument form; a non-empty place is used unchanged
        /// and no stack trace is created for it.
        /// </summary>
        public HttpApiUpdateUserException(string place, Exception inner)
            : base(
            String.Format(ErrorMessages.HttpApiUpdateUserException, string.IsNullOrEmpty(place) ? new StackTrace(true).GetFrame(1).GetMethod().Name : place), inner)
        {
            publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.user_mode;
        }

        protected HttpApiUpdateUserException(SerializationInfo info, StreamingContext context) : base(info, context)
        {}
    }
    
    /// <summary>
    /// Formats ErrorMessages.HttpApiGetNetworkAndRtspParametersException with ip as {0} and webPort
    /// as {1}.
    /// </summary>
    [Serializable]
    public class HttpApiGetNetworkParametersException : DifferentPublishException
    {
        /// <summary>
        /// webPort is a short here, so only values up to 32767 can be passed through this overload;
        /// the number is formatted in decimal.
        /// </summary>
        public HttpApiGetNetworkParametersException(string ip, short webPort) : base(String.Format(ErrorMessages.HttpApiGetNetworkAndRtspParametersException, ip, webPort))
        {
            publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.user_mode;
        }

        /// <summary>
        /// This overload takes a ushort port, covering 0 to 65535, and attaches the inner
        /// exception.
        /// </summary>
        public HttpApiGetNetworkParametersException(string ip, ushort webPort, Exception inner) : base(String.Format(ErrorMessages.HttpApiGetNetworkAndRtspParametersException, ip, webPort), inner)
        {
            publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.user_mode;
        }

        protected HttpApiGetNetworkParametersException(SerializationInfo info, StreamingContext context) : base(info, context)
        {}
    }

    /// <summary>
    /// Names the command the device firmware rejected; it has only a message constructor and no
    /// overload that takes an inner exception.
    /// </summary>
    [Serializable]
    public class HttpApiCommandNotSupportedException : DifferentPublishException
    {
        /// <summary>
        /// command fills {0} of ErrorMessages.CommandNotSupportedByFirmware; a null command formats
        /// as an empty string.
        /// </summary>
        public HttpApiCommandNotSupportedException(string command)
            : base(String.Format(ErrorMessages.CommandNotSupportedByFirmware, command))
        {
            publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.user_mode;
        }

        protected HttpApiCommandNotSupportedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {}
    }

    /// <summary>
    /// Reports a failed network-settings update with three format arguments: where it happened, the
    /// old values and the new values.
    /// </summary>
    [Serializable]
    public class HttpApiUpdateNetworkParametersException : DifferentPublishException
    {
        /// <summary>
        /// Each empty argument is replaced before formatting: with place "", oldVals null and
        /// newVals "dhcp", the arguments become the caller's method name, "none" and "dhcp".
        /// </summary>
        public HttpApiUpdateNetworkParametersException(string place, string oldVals, string newVals)
            : base(String.Format(ErrorMessages.HttpApiUpdateNetworkParametersException,
                                 string.IsNullOrEmpty(place) ? new StackTrace(true).GetFrame(1).GetMethod().Name : place,
                                 string.IsNullOrEmpty(oldVals) ? "none" : oldVals,
                                 string.IsNullOrEmpty(newVals) ? "none" : newVals))
        {         
            publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.user_mode;     
        }

        /// <summary>
        /// Applies the same three substitutions as the constructor above and then attaches the
        /// inner exception.
        /// </summary>
        public HttpApiUpdateNetworkParametersException(string place, string oldVals, string newVals, Exception inner)
            : base(String.Format(ErrorMessages.HttpApiUpdateNetworkParametersException,
                                 string.IsNullOrEmpty(place) ? new StackTrace(true).GetFrame(1).GetMethod().Name : place,
                                 string.IsNullOrEmpty(oldVals) ? "none" : oldVals,
                                 string.IsNullOrEmpty(newVals) ? "none" : newVals), inner)
        {
            publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.user_mode;
        }

        protected HttpApiUpdateNetworkParametersException(SerializationInfo info, StreamingContext context) : base(info, context)
        {}
    }
}

namespace Peldatro.Intercom
{
    #region Audio Wave Control Exceptions

    /// <summary>
    /// Wave-view failure while the view is being created; place fills {0} of
    /// ErrorMessages.WaveViewCreateException.
    /// </summary>
    [Serializable]
    public class WaveViewCreateException : DifferentPublishException
    {
        public WaveViewCreateException(string place) : base(String.Format(ErrorMessages.WaveViewCreateException, place))
        {
            publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.user_mode;
        }

        public WaveViewCreateException(string place, Exception inner): base(String.Format(ErrorMessages.WaveViewCreateException, place), inner)
        {
            publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.user_mode;
        }

    	protected WaveViewCreateException(SerializationInfo info, StreamingContext context) : base(info, context)
        {}
    }

    /// <summary>
    /// Wave-view failure while audio data is handed to the view; place fills {0} of
    /// ErrorMessages.WaveViewSetAudioDataException.
    /// </summary>
    [Serializable]
    public class WaveViewSetAudioDataException : DifferentPublishException
    {
        public WaveViewSetAudioDataException(string place) : base(String.Format(ErrorMessages.WaveViewSetAudioDataException, place))
        {
            publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.user_mode;
        }

        public WaveViewSetAudioDataException(string place, Exception inner) : base(String.Format(ErrorMessages.WaveViewSetAudioDataException, place), inner)
        {
            publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.user_mode;
        }

        protected WaveViewSetAudioDataException(SerializationInfo info, StreamingContext context) : base(info, context)
        {}
    }
    
    /// <summary>
    /// Wave-view failure tied to ErrorMessages.WaveViewSWPosException; place is its only format
    /// argument.
    /// </summary>
    [Serializable]
    public class WaveViewSWPosException : DifferentPublishException
    {
        public WaveViewSWPosException(string place) : base(String.Format(ErrorMessages.WaveViewSWPosException, place))
        {
            publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.user_mode;
        }

        public WaveViewSWPosException(string place, Exception inner) : base(String.Format(ErrorMessages.WaveViewSWPosException, place), inner)
        {
            publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.user_mode;
        }

    	protected WaveViewSWPosException(SerializationInfo info, StreamingContext context): base(info, context)
        {}
    }
    
    /// <summary>
    /// Wave-view failure during painting; place fills {0} of ErrorMessages.WaveViewPaintException.
    /// </summary>
    [Serializable]
    public class WaveViewPaintException : DifferentPublishException
    {
        public WaveViewPaintException(string place) : base(String.Format(ErrorMessages.WaveViewPaintException, place))
        {
            publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.user_mode;
        }

        public WaveViewPaintException(string place, Exception inner) : base(String.Format(ErrorMessages.WaveViewPaintException, place), inner)
        {
            publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.user_mode;
        }

    	protected WaveViewPaintException(SerializationInfo info, StreamingContext context): base(info, context)
        {}
    }
    
    /// <summary>
    /// Wave-view failure while audio is analysed; place fills {0} of
    /// ErrorMessages.WaveViewAnalyzeAudioException.
    /// </summary>
    [Serializable]
    public class WaveViewAnalyzeAudioException : DifferentPublishException
    {
        public WaveViewAnalyzeAudioException(string place) : base(String.Format(ErrorMessages.WaveViewAnalyzeAudioException, place))
        {
            publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.user_mode;
        }

        public WaveViewAnalyzeAudioException(string place, Exception inner) : base(String.Format(ErrorMessages.WaveViewAnalyzeAudioException, place), inner)
        {
            publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.user_mode;
        }

    	protected WaveViewAnalyzeAudioException(SerializationInfo info, StreamingContext context): base(info, context)
        {}
    }
    
    /// <summary>
    /// Wave-view failure while scrolling; place fills {0} of ErrorMessages.WaveViewScrollException.
    /// </summary>
    [Serializable]
    public class WaveViewScrollException : DifferentPublishException
    {
        public WaveViewScrollException(string place) : base(String.Format(ErrorMessages.WaveViewScrollException, place))
        {
            publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.user_mode;
        }

        public WaveViewScrollException(string place, Exception inner) : base(String.Format(ErrorMessages.WaveViewScrollException, place), inner)
        {
            publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.user_mode;
        }

    	protected WaveViewScrollException(SerializationInfo info, StreamingContext context): base(info, context)
        {}
    }
    
    /// <summary>
    /// Wave-view failure in mouse-down handling; place fills {0} of
    /// ErrorMessages.WaveViewMouseDownException.
    /// </summary>
    [Serializable]
    public class WaveViewMouseDownException : DifferentPublishException
    {
        public WaveViewMouseDownException(string place) : base(String.Format(ErrorMessages.WaveViewMouseDownException, place))
        {
            publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.user_mode;
        }

        public WaveViewMouseDownException(string place, Exception inner) : base(String.Format(ErrorMessages.WaveViewMouseDownException, place), inner)
        {
            publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.user_mode;
        }

    	protected WaveViewMouseDownException(SerializationInfo info, StreamingContext context): base(info, context)
        {}
    }
    
    /// <summary>
    /// Wave-view failure in mouse-move handling; place fills {0} of
    /// ErrorMessages.WaveViewMouseMoveException.
    /// </summary>
    [Serializable]
    public class WaveViewMouseMoveException : DifferentPublishException
    {
        public WaveViewMouseMoveException(string place) : base(String.Format(ErrorMessages.WaveViewMouseMoveException, place))
        {
            publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.user_mode;
        }

        public WaveViewMouseMoveException(string place, Exception inner) : base(String.Format(ErrorMessages.WaveViewMouseMoveException, place), inner)
        {
            publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.user_mode;
        }

    	protected WaveViewMouseMoveException(SerializationInfo info, StreamingContext context): base(info, context)
        {}
    }
    #endregion
}

namespace Peldatro.Intercom
{
    /// <summary>
    /// File-player failure during creation; place fills {0} of
    /// ErrorMessages.FileAudioPlayerCreateException.
    /// </summary>
    [Serializable]
    public class FileAudioPlayerCreateException : DifferentPublishException
    {
        public FileAudioPlayerCreateException(string place)
            : base(String.Format(ErrorMessages.FileAudioPlayerCreateException, place))
        {
            publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.user_mode;
        }

        public FileAudioPlayerCreateException(string place, Exception inner)
            : base(string.Format(ErrorMessages.FileAudioPlayerCreateException, place), inner)
        {
            publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.user_mode;
        }

        protected FileAudioPlayerCreateException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
    
    /// <summary>
    /// File-player failure when playback starts, with three public forms: place only, place plus
    /// file with an inner exception, and the same plus DirectX error text.
    /// </summary>
    [Serializable]
    public class FileAudioPlayerStartPlayingException : DifferentPublishException
    {
        /// <summary>
        /// Passes only place, so {0} is filled and no file name reaches String.Format.
        /// </summary>
        public FileAudioPlayerStartPlayingException(string place)
            : base(String.Format(ErrorMessages.FileAudioPlayerStartPlayingException, place))
        {
            publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.user_mode;
        }

        /// <summary>
        /// place fills {0} and file fills {1} of the resource text.
        /// </summary>
        public FileAudioPlayerStartPlayingException(string place, string file, Exception inner)
            : base(string.Format(ErrorMessages.FileAudioPlayerStartPlayingException, place, file), inner)
        {
            publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.user_mode;
        }

        /// <summary>
        /// The resource text, the literal " DirectXEception.ErrorString = " and dxExceptionString
        /// are joined into one format string before formatting; for example, with dxExceptionString
        /// "E_FAIL" the message ends in "DirectXEception.ErrorString = E_FAIL".
        /// </summary>
        public FileAudioPlayerStartPlayingException(string place, string file, string dxExceptionString, Exception inner)
            : base(
            string.Format(
                ErrorMessages.FileAudioPlayerStartPlayingException + " DirectXEception.ErrorString = " + dxExceptionString,
                place, file), inner)
        {
            publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.user_mode;
        }

        protected FileAudioPlayerStartPlayingException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
    
    /// <summary>
    /// File-player failure while interrupting playback; the DirectX form appends the error text in
    /// the same way as the start-playing exception.
    /// </summary>
    [Serializable]
    public class FileAudioPlayerTryInterruptException : DifferentPublishException
    {
        public FileAudioPlayerTryInterruptException(string place)
            : base(String.Format(ErrorMessages.FileAudioPlayerTryInterruptException, place))
        {
            publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.user_mode;
        }

        public FileAudioPlayerTryInterruptException(string place, Exception inner)
            : base(string.Format(ErrorMessages.FileAudioPlayerTryInterruptException, place), inner)
        {
            publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.user_mode;
        }

        /// <summary>
        /// The DirectX text is appended after the resource text, and place is then applied as {0}.
        /// </summary>
        public FileAudioPlayerTryInterruptException(string place, string dxExceptionString, Exception inner)
            : base(
            string.Format(
                ErrorMessages.FileAudioPlayerTryInterruptException + " DirectXEception.ErrorString = " + dxExceptionString,
                place), inner)
        {
            publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.user_mode;
        }

        protected FileAudioPlayerTryInterruptException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
    
    /// <summary>
    /// File-player failure during fade-out; the message and DirectX handling follow the same
    /// pattern as the interrupt exception.
    /// </summary>
    [Serializable]
    public class FileAudioPlayerFadeOutException : DifferentPublishException
    {
        public FileAudioPlayerFadeOutException(string place)
            : base(String.Format(ErrorMessages.FileAudioPlayerFadeOutException, place))
        {
            publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.user_mode;
        }

        public FileAudioPlayerFadeOutException(string place, Exception inner)
            : base(string.Format(ErrorMessages.FileAudioPlayerFadeOutException, place), inner)
        {
            publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.user_mode;
        }

        /// <summary>
        /// Joins the resource text and the DirectX error text into one format string, then formats
        /// it with place as {0}.
        /// </summary>
        public FileAudioPlayerFadeOutException(string place, string dxExceptionString, Exception inner)
            : base(
           string.Format(
               ErrorMessages.FileAudioPlayerFadeOutException + " DirectXEception.ErrorString = " + dxExceptionString,
               place), inner)
        {
            publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.user_mode;
        }

        protected FileAudioPlayerFadeOutException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
    
    /// <summary>
    /// File-player failure in the timer-elapsed step; place fills {0}, with an optional DirectX
    /// error text appended.
    /// </summary>
    [Serializable]
    public class FileAudioPlayerTimerElapsedException : DifferentPublishException
    {
        public FileAudioPlayerTimerElapsedException(string place)
            : base(String.Format(ErrorMessages.FileAudioPlayerTimerElapsedException, place))
        {
            publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.user_mode;
        }

        public FileAudioPlayerTimerElapsedException(string place, Exception inner)
            : base(string.Format(ErrorMessages.FileAudioPlayerTimerElapsedException, place), inner)
        {
            publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.user_mode;
        }

        public FileAudioPlayerTimerElapsedException(string place, string dxExceptionString, Exception inner)
            : base(
           string.Format(
               ErrorMessages.FileAudioPlayerTimerElapsedException + " DirectXEception.ErrorString = " + dxExceptionString,
               place), inner)
        {
            publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.user_mode;
        }

        protected FileAudioPlayerTimerElapsedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
    
    /// <summary>
    /// File-player failure when audio ends; place fills {0}, with an optional DirectX error text
    /// appended.
    /// </summary>
    [Serializable]
    public class FileAudioPlayerAudioEndingException : DifferentPublishException
    {
        public FileAudioPlayerAudioEndingException(string place)
            : base(String.Format(ErrorMessages.FileAudioPlayerAudioEndingException, place))
        {
            publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.user_mode;
        }

        public FileAudioPlayerAudioEndingException(string place, Exception inner)
            : base(string.Format(ErrorMessages.FileAudioPlayerAudioEndingException, place), inner)
        {
            publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.user_mode;
        }

        public FileAudioPlayerAudioEndingException(string place, string dxExceptionString, Exception inner)
            : base(
           string.Format(
               ErrorMessages.FileAudioPlayerAudioEndingException + " DirectXEception.ErrorString = " + dxExceptionString,
               place), inner)
        {
            publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.user_mode;
        }

        protected FileAudioPlayerAudioEndingException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
    
    /// <summary>
    /// File-player failure while reading a file's duration; unlike the other types here, the file
    /// argument rather than place comes first in the format.
    /// </summary>
    [Serializable]
    public class FileAudioPlayerGetFileDurationException : DifferentPublishException
    {
        /// <summary>
        /// Passes the resource text to the base unformatted, so any placeholders in it appear
        /// literally in the message.
        /// </summary>
        public FileAudioPlayerGetFileDurationException()
            : base(ErrorMessages.FileAudioPlayerGetFileDurationException)
        {
            publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.user_mode;
        }

        /// <summary>
        /// Takes the inner exception first and the file second; file fills {0}.
        /// </summary>
        public FileAudioPlayerGetFileDurationException(Exception inner, string file)
            : base(string.Format(ErrorMessages.FileAudioPlayerGetFileDurationException, file), inner)
        {
            publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.user_mode;
        }

        /// <summary>
        /// Formats with file as {0} and place as {1}, the reverse of the parameter order, after
        /// appending the DirectX error text.
        /// </summary>
        public FileAudioPlayerGetFileDurationException(string place, string file, string dxExceptionString, Exception inner)
            : base(
           string.Format(
               ErrorMessages.FileAudioPlayerGetFileDurationException + " DirectXEception.ErrorString = " + dxExceptionString,
               file, place), inner)
        {
            publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.user_mode;
        }

        protected FileAudioPlayerGetFileDurationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }

    /// <summary>
    /// File-player failure during disposal; place fills {0}, with an optional DirectX error text
    /// appended.
    /// </summary>
    [Serializable]
    public class FileAudioPlayerDisposeException : DifferentPublishException
    {
        public FileAudioPlayerDisposeException(string place)
            : base(String.Format(ErrorMessages.FileAudioPlayerDisposeException, place))
        {
            publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.user_mode;
        }

        public FileAudioPlayerDisposeException(string place, Exception inner)
            : base(string.Format(ErrorMessages.FileAudioPlayerDisposeException, place), inner)
        {
            publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.user_mode;
        }

        /// <summary>
        /// The DirectX text follows the formatted resource message, and place is applied as {0}.
        /// </summary>
        public FileAudioPlayerDisposeException(string place, string dxExceptionString, Exception inner)
            : base(
           string.Format(
               ErrorMessages.FileAudioPlayerDisposeException + " DirectXEception.ErrorString = " + dxExceptionString,
               place), inner)
        {
            publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.user_mode;
        }

        protected FileAudioPlayerDisposeException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}

namespace Peldatro.Intercom
{
    /// <summary>
    /// Reports an archive record that could not be parsed; its text comes from
    /// Recording.ErrorMessages, not the ErrorMessages class used above, with file as {0} and
    /// failureParam as {1}.
    /// </summary>
    [Serializable]
    public class ArchiveRecordParseException : DifferentPublishException
    {   
        public ArchiveRecordParseException(string file, string failureParam)
            : base(String.Format(Recording.ErrorMessages.ArchiveRecordParseError, file, failureParam))
        {
            publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.user_mode;
        }

        public ArchiveRecordParseException(string file, string failureParam, Exception inner)
            : base(String.Format(Recording.ErrorMessages.ArchiveRecordParseError, file, failureParam), inner)
        {
            // PublishVariants is reached through the using directive for
            // Peldatro.DifferentPublishExceptions, so this is the same user_mode value the other
            // constructors assign with the full name.
            publishVariant = PublishVariants.user_mode;
        }

    	protected ArchiveRecordParseException(SerializationInfo info, StreamingContext context) : base(info, context)
        {}
    }
}
