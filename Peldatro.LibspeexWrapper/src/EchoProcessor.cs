/*
 * Wraps the native Speex echo canceller and preprocessor so that each call takes one near-end
 * frame and one far-end frame and returns the cleaned near-end frame. The constructor and each
 * Update method build both native states and an output buffer, with the preprocessor linked to the
 * echo state. ProcessFrame runs echo cancellation and then preprocessing under a shared lock.
 * DeleteInside releases every native resource, and Dispose calls it.
 */
using System;
using System.Runtime.InteropServices;

namespace Peldatro.LibspeexWrapper
{
    public class EchoProcessor : IDisposable
    {
        /// <summary>
        /// Frame length in samples; changing it through UpdateFrameSize rebuilds all native state.
        /// </summary>
        public int FrameSize { get; private set; }
        public int FilterLength { get; private set; }
        public int SampleRate { get; private set; }
        public int BufferSize { get; private set; }

        /// <summary>
        /// Native handles owned by this instance; DeleteInside sets each back to zero once it has
        /// been released.
        /// </summary>
        IntPtr echoStatePtr = IntPtr.Zero;
        IntPtr preprocessStatePtr = IntPtr.Zero;

        /// <summary>
        /// Unmanaged buffers of BufferSize bytes each; inPtr and farPtr are only allocated on the
        /// first byte-array ProcessFrame call after creation or an update.
        /// </summary>
        IntPtr farPtr = IntPtr.Zero;
        IntPtr inPtr = IntPtr.Zero;
        IntPtr outPtr = IntPtr.Zero;

        object lockObject = new object();

        public EchoProcessor(int frameSize = 512, int filterLength = 2048, int sampleRate = 8000)
        {
            FrameSize = frameSize;
            FilterLength = filterLength;
            SampleRate = sampleRate;

            CreateInside();
        }

        private void CreateInside()
        {
            // Two bytes per 16-bit sample, so the default 512 samples gives 1024 bytes.
            BufferSize = 2 * FrameSize;

            echoStatePtr = Libspeex.speex_echo_state_init(FrameSize, FilterLength);
            // This goes through the int overload, which writes the rate into temporary native
            // memory and passes its address.
            Libspeex.speex_echo_ctl(echoStatePtr, Libspeex.SPEEX_ECHO_SET_SAMPLING_RATE, SampleRate);

            preprocessStatePtr = Libspeex.speex_preprocess_state_init(FrameSize, SampleRate);
            // The echo handle itself is passed, so the preprocessor uses this canceller's state
            // when it processes the output.
            Libspeex.speex_preprocess_ctl(preprocessStatePtr, Libspeex.SPEEX_PREPROCESS_SET_ECHO_STATE, echoStatePtr);

            outPtr = Marshal.AllocHGlobal(BufferSize);        
        }

        public void UpdateFrameSize(int frameSize)
        {
            FrameSize = frameSize;
            UpdateInside();
        }

        public void UpdateFilterLength(int filterLength)
        {
            FilterLength = filterLength;
            UpdateInside();
        }

        public void UpdateSamplerate(int sampleRate)
        {
            SampleRate = sampleRate;
            UpdateInside();
        }

        /// <summary>
        /// The lock is reentrant, so DeleteInside can take it again inside.
        /// </summary>
        private void UpdateInside()
        {
            lock (lockObject)
            {
                DeleteInside();
                CreateInside();
            }
        }

        public IntPtr ProcessFrame(byte[] inFrame, byte[] farFrame)
        {
            lock (lockObject)
            {
                if (inPtr == IntPtr.Zero)
                {
                    inPtr = Marshal.AllocHGlobal(BufferSize);      
                }
                // At most BufferSize bytes are copied; with a shorter array, the tail keeps
                // whatever the buffer already held.
                Marshal.Copy(inFrame, 0, inPtr, Math.Min(inFrame.Length, BufferSize));

                if (farPtr == IntPtr.Zero)
                {
                    farPtr = Marshal.AllocHGlobal(BufferSize);           
                }
                Marshal.Copy(farFrame, 0, farPtr, Math.Min(farFrame.Length, BufferSize));

                return ProcessFrame(inPtr, farPtr);
            }
        }

        /// <summary>
        /// The result is outPtr, which is preprocessed in place and overwritten by the next call.
        /// Callers must copy it before another call, an update or Dispose.
        /// </summary>
        public IntPtr ProcessFrame(IntPtr inPtr, IntPtr farPtr)
        {
            lock (lockObject)
            {
                Libspeex.speex_echo_cancellation(echoStatePtr, inPtr, farPtr, outPtr);
                Libspeex.speex_preprocess_run(preprocessStatePtr, outPtr);
                return outPtr;
            }           
        }

        /// <summary>
        /// Each handle is zeroed in finally even if release throws, so a second call skips it.
        /// </summary>
        private void DeleteInside()
        {
            lock (lockObject)
            {
                if (echoStatePtr != IntPtr.Zero)
                {
                    try { Libspeex.speex_echo_state_destroy(echoStatePtr); }
                    catch { }
                    finally { echoStatePtr = IntPtr.Zero; }
                }

                if (preprocessStatePtr != IntPtr.Zero)
                {
                    try { Libspeex.speex_preprocess_state_destroy(preprocessStatePtr); }
                    catch { }
                    finally { preprocessStatePtr = IntPtr.Zero; }
                }

                if (farPtr != IntPtr.Zero)
                {
                    try { Marshal.FreeHGlobal(farPtr); }
                    catch { }
                    finally { farPtr = IntPtr.Zero; }
                }

                if (inPtr != IntPtr.Zero)
                {
                    try { Marshal.FreeHGlobal(inPtr); }
                    catch { }
                    finally { inPtr = IntPtr.Zero; }
                }

                if (outPtr != IntPtr.Zero)
                {
                    try { Marshal.FreeHGlobal(outPtr); }
                    catch { }
                    finally { outPtr = IntPtr.Zero; }
                }
            }
        } 

        public void Dispose()
        {
            DeleteInside();
        }
    }   
}
