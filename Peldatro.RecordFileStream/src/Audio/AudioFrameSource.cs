/*
 * Reads the audio frames of a media file through FrameStreamFFmpeg and hands each one to
 * subscribers as an event. The constructor builds the stream. Initialize opens it and reports the
 * channel count and sample rate through Got_format. ReadStream then walks from the first audio
 * frame to the last, raising AudioFrameRecivedEvent once per frame. Initialize and Dispose share
 * theLock and the isDisposed flag, so Initialize does nothing once the source is disposed.
 */
using System;
using System.Runtime.ExceptionServices; 
using System.Runtime.Remoting;
using System.IO;
using log4net;
using VideoSource;
using Peldatro.CameraStream;
using Peldatro.AudioVideoFormats;
using Peldatro.RecordFileStreamBase;

namespace Peldatro.RecordFileStream.Audio
{
    public sealed class AudioFrameSource : IDisposable
    {        
        private static readonly ILog logger = LogManager.GetLogger(typeof(AudioFrameSource));
	    /// <summary>
	    /// The pointer comes from a RawFrame that is handed back to GetNextFrame once every handler
	    /// has returned.
	    /// </summary>
	    public event Action<IntPtr /* audioFramePtr */, int /* framelength */,  int /* channels */, int /* samplerate */> AudioFrameRecivedEvent;
        public event Action<int /*channels*/, int /*samplerate*/> Got_format;
		private long framesRead;        
        private readonly object theLock = new object();
        private FrameStreamFFmpeg frameStream;
	  
        public AudioFrameSource(string fileName)
        {      
            if (String.IsNullOrWhiteSpace(fileName))
            {                
                // A null name gives ArgumentNullException, while an empty or all-whitespace name
                // gives ArgumentException.
                if (fileName == null) { throw new ArgumentNullException("fileName"); }
                throw new ArgumentException("fileName is WhiteSpace");
            }
			
			try
            {
                var dummyFileInfo = new FileInfo(fileName);
                var dummyDt = new DateTime(2014, 3, 11, 16, 24, 25);
			  
                frameStream = new FrameStreamFFmpeg(fileName);
            }
			catch (Exception)
            {
                // Dispose tolerates a null frameStream, so it is safe here even when the
                // FrameStreamFFmpeg constructor itself threw.
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// Initialize the frame stream
        /// </summary>
        /// <remarks>Initialization is considered as success if no errors were generated</remarks>
        public void Initialize()
        {
            lock (theLock)
            {
                if (isDisposed) 
                    return;

                frameStream.Open();
                
                if (Got_format != null)
                    Got_format(frameStream.WaveFormat.nChannels, frameStream.WaveFormat.nSamplesPerSec);
            }
        }
	    
        /// <summary>
        /// This attribute lets the catch below also receive corrupted-state exceptions raised from
        /// native code, so they are published instead of ending the process.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public void ReadStream()
        {
            RawFrame rawFrame = frameStream.GetFrameBlank();
            try
            {                
				bool gotFirstAudio = frameStream.GetFirstFrame(rawFrame, FrameType.Audio);
                while (gotFirstAudio)
                {
                    AudioFrameRecivedEventRaising(rawFrame.ContentPtr,  rawFrame.Length,  rawFrame.WaveFormat);
                    // The flag is set after the current frame has been delivered and before the
                    // next frame is fetched.
                    rawFrame.isExtraordinary = true;
                    gotFirstAudio = frameStream.GetNextFrame(rawFrame);
                }
            }
            catch (Exception ex)
            {
                Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(ex);
            }
        }

        private void AudioFrameRecivedEventRaising(IntPtr audioFramePtr, int framelength, WaveFormatEx in_WaveFormat)
        {            
            // Copying the delegate first means an unsubscribe between the null check and the call
            // cannot cause a null invocation.
            var localRef = AudioFrameRecivedEvent;
            if (null == localRef)
                return;
		
		    localRef(audioFramePtr, framelength, in_WaveFormat.nChannels, in_WaveFormat.nSamplesPerSec);
        }

        bool isDisposed;      // To detect redundant calls
        
        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            lock (theLock)
            {
                if (isDisposed)
                    return;
                // The flag is set under the lock, so a second or concurrent call returns early and
                // frameStream is disposed at most once.
                isDisposed = true;
            }
			
            if (frameStream != null)
                frameStream.Dispose();
        }
    }
}
