/*
 * Streams microphone audio to a camera's talk port. The constructor sets up DirectSound capture
 * into capturedSamples, an AudioEncoder and an RTPSender bound to a local port, then starts a send
 * thread and a capture thread. The capture thread wakes on captureSemaphore, takes chunks of
 * samplesSize bytes, encodes them under encoderLock and queues each result in sendSamples with one
 * sendSemaphore release. The send thread dequeues each frame, sends it over RTP and hands it to
 * every capturedFramePrepared subscriber that has not failed before. Dispose stops capture first,
 * then both threads, then releases the encoder, the sender and the port.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Peldatro.ApplicationEnviroment;
using Peldatro.Camera;
using Peldatro.DirectShowFilterInterfaces;
using Peldatro.FFmpegWrapper;
using Peldatro.RTP;
using DirectShowLib;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Microsoft.DirectX.DirectSound;
using VideoSource;
using Math = System.Math;
using WaveFormat = Microsoft.DirectX.DirectSound.WaveFormat;
using Peldatro.WaveWrapper;


namespace Peldatro.BDSeries
{
   public class TalkHandler:IDisposable
   {
      /// <summary>
      /// The accessors update the handler chain with a compare-and-swap loop instead of a lock: if
      /// another thread changed capturedFrameHandlers between the read and the exchange, the loop
      /// retries with the newer value, so no concurrent add or remove is lost.
      /// </summary>
      public event FrameRecivedHandler capturedFramePrepared
      {
         add
         {
            FrameRecivedHandler temp = capturedFrameHandlers;
            FrameRecivedHandler comparand;
            do
            {
               comparand = temp;
               FrameRecivedHandler value2 = (FrameRecivedHandler) Delegate.Combine(comparand, value);
               temp = Interlocked.CompareExchange(ref capturedFrameHandlers, value2, comparand);
            }
            while (temp != comparand);
         }
         remove
         {
            FrameRecivedHandler temp = capturedFrameHandlers;
            FrameRecivedHandler comparand;
            do
            {
               comparand = temp;
               FrameRecivedHandler value2 = (FrameRecivedHandler) Delegate.Remove(comparand, value);
               temp = Interlocked.CompareExchange(ref capturedFrameHandlers, value2, comparand);
            }
            while (temp != comparand);
         }
      }

      /// <summary>
      /// Subscribers that once threw from a frame callback; SendMethod skips them from then on, and
      /// nothing in this class removes them.
      /// </summary>
      private List<Delegate> defaulterCapturedFramePreparedSubscribers = new List<Delegate>();
      
      /// <summary>
      /// Byte count of one capture chunk, reset by the constructor from the camera's audio frame
      /// length.
      /// </summary>
      private int samplesSize = 1024;
      private readonly object encoderLock = new object();
      private AudioEncoder audioEncoder;
      private StreamFormat outAudioFormat = StreamFormat.PCMU;
      
      /// <summary>
      /// Setting a different format disposes the current encoder and builds a new one inside
      /// encoderLock; because CaptureMethod encodes under the same lock, it cannot use the encoder
      /// while it is being swapped. Errors from the old encoder's Dispose are ignored.
      /// </summary>
      public StreamFormat OutAudioFormat
      {
         get { return outAudioFormat; }
         set 
         {
            if (value != outAudioFormat)
            {
               lock (encoderLock)
               {
                  outAudioFormat = value;
                  if (audioEncoder != null)
                  {
                     try
                     {
                        audioEncoder.Dispose();
                     }
                     catch
                     {
                     }
                     finally
                     {
                        audioEncoder = null;
                     }
                  }
                  audioEncoder = new AudioEncoder(camera.StreamInfo.AudioFormat.ToFFmpeg52CodecID(), camera.StreamInfo.GetWaveFormat());
               }
            }
         }
      }

      /// <summary>
      /// Handed to DirectSoundCapturer for capture wake-ups and also released by Dispose to wake
      /// the capture thread; it holds at most 2500 pending releases.
      /// </summary>
      private Semaphore captureSemaphore = new Semaphore(0, 2500);
      private FrameRecivedHandler capturedFrameHandlers = null;
      private Camera camera;
      private DirectSoundCapturer directSoundCapturer;
      private SampleQueue capturedSamples;
      private Thread captureThread;
      /// <summary>
      /// Both stop flags start as true and are cleared just before their thread starts; Dispose
      /// sets them again to end the loops.
      /// </summary>
      private bool stopCapture = true;
      /// <summary>
      /// Encoded frames waiting to be sent, guarded by locking the queue itself.
      /// </summary>
      private Queue<byte[]> sendSamples = new Queue<byte[]>();
      private RTPSender sender;
      private Semaphore sendSemaphore = new Semaphore(0, 2500);
      private Thread sendThread;
      private bool stopSending = true;
      private int clientTalkPort;

      public TalkHandler(Camera camera, AudioVideoStreamParameters audioVideoParameters, int serverTalkPort, int payloadType)
      {
         try
         {
            this.camera = camera;
            // For PCMA and PCMU a chunk is twice the frame length, otherwise equal to it: a frame
            // length of 160 gives 320 bytes for PCMU and 160 for other formats.
            if (camera.StreamInfo.AudioFormat == Peldatro.AudioVideoFormats.StreamFormat.PCMA || camera.StreamInfo.AudioFormat == Peldatro.AudioVideoFormats.StreamFormat.PCMU)
            {
               samplesSize = camera.StreamInfo.AudioFrameLength * 2;   
            }
            else
            {
               samplesSize = camera.StreamInfo.AudioFrameLength;
            }
            capturedSamples = capturedSamples = new SampleQueue(1048576);
            // Capture is always 16-bit PCM; for one channel at 8000 Hz, BlockAlign is 2 and
            // AverageBytesPerSecond is 16000.
            WaveFormat format = new WaveFormat();
            format.FormatTag = WaveFormatTag.Pcm;
            format.Channels = (short)(audioVideoParameters.audioChannels);
            format.SamplesPerSecond = audioVideoParameters.audioSamplesPerSec;
            format.BitsPerSample = 16;
            format.BlockAlign = (short)(format.Channels * (format.BitsPerSample / 8));
            format.AverageBytesPerSecond = format.SamplesPerSecond * format.BlockAlign;

            directSoundCapturer = new DirectSoundCapturer(format, capturedSamples, samplesSize, 64, captureSemaphore);
            // Encoder format taken from the stream parameters; block align rounds bits up to whole
            // bytes per channel, so 8-bit mono gives 1 and 4-bit stereo gives 2.
            WaveFormatEx u_law = new WaveFormatEx();
            u_law.wFormatTag = (short) audioVideoParameters.audioFormatTag;
            u_law.nSamplesPerSec = audioVideoParameters.audioSamplesPerSec;
            u_law.wBitsPerSample = (short) audioVideoParameters.audioBitsPerSample;
            u_law.nChannels = (short) audioVideoParameters.audioChannels;
            u_law.nBlockAlign = (short) (Math.Ceiling((double)u_law.wBitsPerSample/8)*u_law.nChannels);

            this.outAudioFormat = camera.StreamInfo.AudioFormat;
            audioEncoder = new AudioEncoder(camera.StreamInfo.AudioFormat.ToFFmpeg52CodecID(),u_law);
            // The port from NetUtils becomes the local RTP port on every address and is returned
            // in Dispose.
            clientTalkPort = Net.NetUtils.GetFreePorts(6001, 10000);

            var listenerEndPoint = new System.Net.IPEndPoint(System.Net.IPAddress.Any, clientTalkPort);
            // IPAddress.Parse throws if conString.ip is not a literal address, which lands in the
            // catch below.
            var cameraEndPoint = new System.Net.IPEndPoint(System.Net.IPAddress.Parse(this.camera.conString.ip), serverTalkPort);
            sender = new RTPSender(listenerEndPoint, cameraEndPoint, payloadType);

            // The send thread starts before the capture thread, so a consumer is already waiting
            // when the first frame is queued.
            sendThread = new Thread(SendMethod);
            sendThread.Name = "отправка аудио на " + camera.conString.ip;
            sendThread.CurrentUICulture = sendThread.CurrentCulture = ApplicationEnviroment.ApplicationEnviroment.AppCulture;
            stopSending = false;
            sendThread.Start();

            captureThread = new Thread(CaptureMethod);
            captureThread.Name = "захват аудио для " + camera.conString.ip;
            captureThread.CurrentUICulture = captureThread.CurrentCulture = ApplicationEnviroment.ApplicationEnviroment.AppCulture;
            stopCapture = false;
            captureThread.Start();

         }
         catch (Exception ex)
         {
            // Dispose checks each field for null, so it releases only what was built before the
            // failure; the error is then rethrown wrapped with the camera's connection string, or
            // null when camera was never set.
            Dispose();
            throw new TalkHandlerInitException( this.camera == null ? null : camera.conString, ex);
         }
      }

      /// <summary>
      /// One sample buffer is reused; each wake-up consumes at most one chunk, and a wake-up with
      /// fewer than samplesSize bytes queued does nothing.
      /// </summary>
      private void CaptureMethod()
      {
         byte[] sample = new byte[samplesSize];
         while (!stopCapture)
         {
            captureSemaphore.WaitOne();
            try
            {
               // Dispose sets stopCapture and then releases the semaphore, so this check ends the
               // loop instead of reading after shutdown.
               if (stopCapture)
               {
                  break;
               }

               if ((capturedSamples.Size >= samplesSize) && (capturedSamples.Read(sample, 0, samplesSize) == samplesSize))
               {
                  // A fresh array each time because the frame is queued and read by other threads;
                  // EncodeFrame may replace it through ref.
                  byte[] encoded = new byte[1];
                  if (stopCapture)
                  {
                     break;
                  }
                  lock (encoderLock)
                  {
                     // Only a positive return queues the frame and adds one sendSemaphore release,
                     // keeping the semaphore count in step with the queue length.
                     if (audioEncoder.EncodeFrame(sample, ref encoded) > 0)
                     {
                        lock (sendSamples)
                        {
                           sendSamples.Enqueue(encoded);
                        }
                        sendSemaphore.Release();
                     }
                  }
               }

            }
            catch (ThreadAbortException)
            {
               break;
            }
            catch (Exception ex)
            {
               // Other errors are published and the loop waits for the next signal, so one bad
               // chunk does not end capture.
               ExceptionManager.Publish(new TalkHandlerException(camera.conString, ex));
            }
         }
      }

      /// <summary>
      /// Each semaphore release matches one queued frame; the Count check absorbs the extra release
      /// Dispose makes. Only this thread dequeues, so a positive Count cannot be emptied by another
      /// consumer before the Dequeue.
      /// </summary>
      private void SendMethod()
      {
         while (!stopSending)
         {
            sendSemaphore.WaitOne();
            try
            {
               if (stopSending)
               {
                  break;
               }
               if (sendSamples.Count > 0)
               {
                  byte[] packet;
                  lock (sendSamples)
                  {
                     packet = sendSamples.Dequeue();
                  }
                  if (sender != null)
                  {
                     sender.SendData(packet);
                  }

                  // The handler field is read once, so subscriptions changed during this frame
                  // take effect from the next one. Calls run in parallel through PLINQ, and ForAll
                  // returns only after all of them finish, so a slow subscriber delays the next
                  // frame.
                  FrameRecivedHandler temp = capturedFrameHandlers;
                  if (temp != null)
                  {
                     ((IEnumerable<Delegate>)temp.GetInvocationList().AsParallel()).ForAll( subscriber =>
                     {
                        lock (defaulterCapturedFramePreparedSubscribers)
                        {
                           if (defaulterCapturedFramePreparedSubscribers.Contains(subscriber))
                           {
                              return;
                           }
                        }
                        try
                        {
                           // The call goes through reflection, so an exception thrown by the
                           // subscriber arrives wrapped in TargetInvocationException and is caught
                           // below.
                           subscriber.Method.Invoke(subscriber.Target, new object[] { this, packet });
                        }
                        catch(ThreadAbortException)
                        {
                        }
                        catch (Exception ex)
                        {
                           // A subscriber that throws once is added to the list and skipped for
                           // every later frame; the others keep receiving the same packet array
                           // that was sent.
                           lock (defaulterCapturedFramePreparedSubscribers)
                           {
                              defaulterCapturedFramePreparedSubscribers.Add(subscriber);
                           }
                           ExceptionManager.Publish(new CapturedFramePreparedSubscriberException(subscriber.Target, camera.conString, ex));
                        }
                     });
                  }
               }
            }
            catch (ThreadAbortException)
            {
               break;
            }
            catch (Exception ex)
            {
               ExceptionManager.Publish(new TalkHandlerException(this.camera.conString, ex));
            }
         }
      }

      /// <summary>
      /// The capturer is disposed first so no new samples arrive; each thread is then woken by its
      /// flag and a semaphore release, aborted and joined, and the encoder is disposed only after
      /// the capture thread that uses it has ended. Each step publishes its own errors and nulls
      /// its field, so one failure does not stop the rest.
      /// </summary>
      public void Dispose()
      {
         if (directSoundCapturer != null)
         {
            try
            {
               directSoundCapturer.Dispose();
            }
            catch (Exception ex)
            {
               ExceptionManager.Publish(new TalkHandlerDisposeException(this.camera != null ? this.camera.conString : null,  ex));
            }
            finally
            {
               directSoundCapturer = null;
            }
         }

         if (captureThread != null)
         {
            try
            {
               stopCapture = true;
               captureSemaphore.Release();
            }
            catch (Exception ex)
            {
               ExceptionManager.Publish(new TalkHandlerDisposeException( this.camera != null ? this.camera.conString : null, ex));
            }
            finally
            {
               // Abort ends the thread even if it is still inside an encode or a send; Join then
               // waits until it has actually ended.
               captureThread.Abort();
               if (captureThread.IsAlive)
               {
                  captureThread.Join();
               }
               captureThread = null;
            }
         }

         if (sendThread != null)
         {
            try
            {
               stopSending = true;
               sendSemaphore.Release();
            }
            catch (Exception ex)
            {
               ExceptionManager.Publish(new TalkHandlerDisposeException(this.camera != null ? this.camera.conString : null,  ex));
            }
            finally
            {
               sendThread.Abort();
               if (sendThread.IsAlive)
               {
                  sendThread.Join();
               }
               sendThread = null;
            }
         }

         if (audioEncoder != null)
         {
            try
            {
               audioEncoder.Dispose();
            }
            catch (Exception ex)
            {
               ExceptionManager.Publish(new TalkHandlerDisposeException(this.camera != null ? this.camera.conString : null,  ex));
            }
            finally
            {
               audioEncoder = null;
            }
         }

         if (sender != null)
         {
            try
            {
               sender.Dispose();
            }
            catch (Exception ex)
            {
               ExceptionManager.Publish(new TalkHandlerDisposeException(this.camera != null ? this.camera.conString : null,  ex));
            }
            finally
            {
               sender = null;
            }
         }
         // A zero port means the constructor failed before a port was taken, so nothing is
         // returned to NetUtils.
         if (clientTalkPort != 0)
         {
            Net.NetUtils.ReleasePort(clientTalkPort);   
         }
      }
   }
}
