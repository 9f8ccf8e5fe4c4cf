using System;
using System.Runtime.InteropServices; 

namespace Peldatro.LibspeexWrapper
{
    /// <summary>
    /// P/Invoke declarations for libspeexdsp, with helpers that pass scalar or pointer control
    /// values by reference as the native ctl functions expect.
    /// </summary>
    public class Libspeex
    {
        public const float MIN_LEAK = 0.005f;
        public const float VAR1_SMOOTH = 0.36f;
        public const float VAR2_SMOOTH = 0.7225f;
        public const float VAR1_UPDATE = 0.5f;
        public const float VAR2_UPDATE = 0.25f;
        public const float VAR_BACKTRACK = 4.0f;

        /// <summary>
        /// Both requests share the number 24, but each belongs to its own ctl function, so they
        /// never meet in one call.
        /// </summary>
        public const int SPEEX_ECHO_SET_SAMPLING_RATE = 24;
        public const int SPEEX_PREPROCESS_SET_ECHO_STATE = 24;

        /// <summary>
        /// Returns an opaque handle that must later go to speex_echo_state_destroy.
        /// </summary>
        [DllImport("libspeexdsp.dll", EntryPoint = "speex_echo_state_init", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr speex_echo_state_init(int frameSize, int filterLength);

        [DllImport("libspeexdsp.dll", EntryPoint = "speex_echo_state_destroy", CallingConvention = CallingConvention.Cdecl)]
        public static extern void speex_echo_state_destroy(IntPtr st);

        /// <summary>
        /// recorded is the microphone frame, played the matching playback frame; echoRemoved
        /// receives the result and may not be either input.
        /// </summary>
        [DllImport("libspeexdsp.dll", EntryPoint = "speex_echo_cancellation", CallingConvention = CallingConvention.Cdecl)]
        public static extern void speex_echo_cancellation(IntPtr st, IntPtr recorded, IntPtr played, IntPtr echoRemoved);

        /// <summary>
        /// playback and capture are the split form of speex_echo_cancellation, for feeding the two
        /// sides at different times; they are not mixed with it on one state here.
        /// </summary>
        [DllImport("libspeexdsp.dll", EntryPoint = "speex_echo_playback", CallingConvention = CallingConvention.Cdecl)]
        public static extern void speex_echo_playback(IntPtr st, IntPtr played);

        [DllImport("libspeexdsp.dll", EntryPoint = "speex_echo_capture", CallingConvention = CallingConvention.Cdecl)]
        public static extern void speex_echo_capture(IntPtr st, IntPtr recorded, IntPtr echoRemoved);    


        /// <summary>
        /// ptr must point at memory whose type matches the request id.
        /// </summary>
        [DllImport("libspeexdsp.dll", EntryPoint = "speex_echo_ctl", CallingConvention = CallingConvention.Cdecl)]
        public static extern int speex_echo_ctl(IntPtr st, int id, IntPtr ptr);

        
        /// <summary>
        /// Boxes an int into a short-lived unmanaged block because the native ctl reads its value
        /// through a pointer; the block is freed even if the native call throws.
        /// </summary>
        public static int speex_echo_ctl(IntPtr st, int id, int val)
        {
            IntPtr ptr = IntPtr.Zero;
            try
            {
                PTR_INT valuePtr = new PTR_INT(val);
                ptr = Marshal.AllocHGlobal(Marshal.SizeOf(valuePtr));
                // The final argument asks for the old contents of ptr to be released first; the
                // block holds only an int, so there is nothing to release.
                Marshal.StructureToPtr(valuePtr, ptr, true);

                int result = speex_echo_ctl(st, id, ptr);
                return result;
            }
            finally
            {
                if (ptr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(ptr);
                }
            }
        }

        /// <summary>
        /// Holds a pointer so that a pointer value itself can be written into unmanaged memory and
        /// passed by reference.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct PTR_PTR
        {
            public IntPtr value;

            public PTR_PTR(IntPtr value)
            {
                this.value = value;
            }
        }

        /// <summary>
        /// Holds an int in sequential layout so that its marshalled size and position match a
        /// native int.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct PTR_INT
        {
            public int value;

            public PTR_INT(int value)
            {
                this.value = value;
            }
        }     

        [StructLayout(LayoutKind.Sequential)]
        public struct FilterBank
        {
            IntPtr bank_left;   /**< Filterbank for left band */
            IntPtr bank_right;  /**< Filterbank for right band */
            IntPtr filter_left; /**< Filter Left Pointer */
            IntPtr filter_right; /**< Filter Right Pointer */
            int nb_banks;      /**< Number of Critical Bank used (you can change that) */
            int len;           /**< Number of samples in the signal */
        } 

        /// <summary>
        /// Managed mirror of the native echo state in sequential order; reading a native handle
        /// through it is only meaningful if field types and order match the loaded library exactly.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct SpeexEchoState
        {
            public int frame_size;           /** Number of samples processed each time */
            public int window_size;
            public int M;
            public int cancel_count;
            public int adapted;
            public int saturated;
            public int screwed_up;
            public int C;                    /** Number of input channels */
            public int K;                    /** Number of output channels */
            public int sampling_rate;
            public short spec_average;
            public short beta0;
            public short beta_max;
            public int sum_adapt;
            public short leak_estimate;
            public IntPtr e;               /* scratch pad */
            public IntPtr x;               /* Far-end input buffer (2N samples) */
            public IntPtr X;
            public IntPtr input;           /* scratch pad */
            public IntPtr y;               /* scratch pad */
            public IntPtr last_y;
            public IntPtr Y;               /* scratch pad */
            public IntPtr E;
            public IntPtr PHI;
            public IntPtr W;               /* Cross-correlations and filter estimate in frequency domain FLOAT or spx_word32_t */
            public IntPtr foreground;      /* Filter estimate for foreground (learned) signal in frequency domain FLOAT or spx_word32_t */
            public int Davg1;                /* 1st recursive average of the residual power difference */
            public int Davg2;                /* 2nd recursive average of the residual power difference */
            public Single Dvar1;               /* Estimated variance of 1st estimator */
            public Single Dvar2;               /* Estimated variance of 2nd estimator */
            public IntPtr power;           /** Power of the far-end signal */
            public IntPtr power_1;         /** Inverse power of far-end */
            public IntPtr wtmp;            /** Temporary scratch copy */
            public IntPtr Rf;              /* Sum of far-end energy*/
            public IntPtr Yf;              /* For debugging only */
            public IntPtr Xf;              /* For debugging only */
            public IntPtr Eh;
            public IntPtr Yh;
            public IntPtr Pey;
            public IntPtr Pyy;
            public IntPtr window;          /* Temporal window (2N samples) */
            public IntPtr prop;            /* Proportional adaption rate */
            public IntPtr fft_table;       /* Table of values for the FFT */
            public IntPtr memX;
            public IntPtr memD;
            public IntPtr memE;
            public short preemph;
            public short notch_radius;
            public IntPtr notch_mem;       /* Notch filter memory: 2 for input (spx_mem_t) and 4 for output (spx_word16_t) */

            /* Buffer used for keeping far-end buffer history when correcting far/near-end clock drift */
            public IntPtr play_buf;
            public int play_buf_pos;
            public int play_buf_started;          
        }

        /// <summary>
        /// Managed mirror of the native preprocessor state, with the same layout dependence as
        /// SpeexEchoState.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct SpeexPreprocessState
        {
            public int frame_size;           /**< Number of samples processed each time */
            public int ps_size;              /**< Number of points in the power spectrum */
            public int sampling_rate;        /**< Sampling rate of the input/output */
            public int nbands;               /**< Number of bands for the filterbank */
            public IntPtr bank;                     /**< Filterbank state */
            public int denoise_enabled;      /**< Denoising enabled */
            public int vad_enabled;          /**< Voice Activity Detection enabled */
            public int dereverb_enabled;     /**< Reverberation removal enabled */
            public short reverb_decay;
            public short reverb_level;
            public short speech_prob_start;
            public short speech_prob_continue;
            public int noise_suppress;       /**< Total noise suppression in dB (negative value) */
            public int echo_suppress;        /**< Total echo suppression in dB (negative value) */
            public int echo_suppress_active; /**< Active echo suppression (negative value) */
            public IntPtr echo_state;               /**< Associated echo-cancellation state */
            public IntPtr frame;                    /**< Processing frame (2*ps_size) */
            public IntPtr ft;                       /**< Float version of the frame */
            public IntPtr ps;                       /**< Current power spectrum */
            public IntPtr gain2;                    /**< Adjusted gains */
            public IntPtr gain_floor;               /**< Minimum gain allowed */
            public IntPtr window;                   /**< Analysis/Synthesis window */
            public IntPtr noise;                    /**< Noise estimate */
            public IntPtr reverb_estimate;          /**< Estimate of reverb energy */
            public IntPtr old_ps;                   /**< Previous power spectrum */
            public IntPtr gain;                     /**< Ephraim and Malah gain */
            public IntPtr prior;                    /**< A-priori SNR */
            public IntPtr post;                     /**< A-posteriori SNR */
            public IntPtr S;                        /**< Smoothed power spectrum */
            public IntPtr Smin;                     /**< See Cohen's paper */
            public IntPtr Stmp;                     /**< See Cohen's paper */
            public IntPtr update_prob;              /**< Probability of speech presence for noise update */
            public IntPtr zeta;                     /**< Smoothed SNR estimate */
            public IntPtr echo_noise;
            public IntPtr residual_echo;
            public IntPtr inbuf;                    /**< Input buffer (for FFT) */
            public IntPtr outbuf;                   /**< Output buffer (for FFT) */
            public int nb_adapt;             /**< Number of frames used for adaptation */
            public int was_speech;
            public int min_count;            /**< Number of frames processed since startup */
            public IntPtr fft_lookup;
            public int frame_shift;          /**< Number of new samples in input frame */
        }

        [DllImport("libspeexdsp.dll", EntryPoint = "speex_preprocess_state_init", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr speex_preprocess_state_init(int frameSize, int sampleRate);

        [DllImport("libspeexdsp.dll", EntryPoint = "speex_preprocess_ctl", CallingConvention = CallingConvention.Cdecl)]
        public static extern int speex_preprocess_ctl(IntPtr st, int id, IntPtr val);

        /// <summary>
        /// Same boxing pattern as the int overload of speex_echo_ctl, for preprocessor requests.
        /// </summary>
        public static int speex_preprocess_ctl(IntPtr st, int id, int val)
        {
            IntPtr ptr = IntPtr.Zero;
            try
            {
                PTR_INT valuePtr = new PTR_INT(val);
                ptr = Marshal.AllocHGlobal(Marshal.SizeOf(valuePtr));
                Marshal.StructureToPtr(valuePtr, ptr, true);

                int result = speex_preprocess_ctl(st, id, ptr);
                return result;
            }
            finally
            {
                if (ptr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(ptr);
                }
            }
        }

        /// <summary>
        /// The unused byte only gives this overload a signature distinct from the IntPtr extern;
        /// without it the two would clash. The pointer value is written into a temporary block and
        /// that block's address is passed, except for the echo state, whose handle the native side
        /// keeps and which is therefore passed as is.
        /// </summary>
        public static int speex_preprocess_ctl(IntPtr st, int id, IntPtr val, byte dummy)
        {
            if (id == SPEEX_PREPROCESS_SET_ECHO_STATE)
            {
                return speex_preprocess_ctl(st, id, val);
            }
            IntPtr ptr = IntPtr.Zero;
            try
            {
                PTR_PTR valuePtr = new PTR_PTR(val);
                ptr = Marshal.AllocHGlobal(Marshal.SizeOf(valuePtr));
                Marshal.StructureToPtr(valuePtr, ptr, true);

                int result = speex_preprocess_ctl(st, id, ptr);
                return result;
            }
            finally
            {
                if (ptr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(ptr);
                }
            }           
        }

        /// <summary>
        /// Works in place: recorded is overwritten with the processed frame.
        /// </summary>
        [DllImport("libspeexdsp.dll", EntryPoint = "speex_preprocess_run", CallingConvention = CallingConvention.Cdecl)]
        public static extern int speex_preprocess_run(IntPtr st, IntPtr recorded);

        [DllImport("libspeexdsp.dll", EntryPoint = "speex_preprocess_state_destroy", CallingConvention = CallingConvention.Cdecl)]
        public static extern void speex_preprocess_state_destroy(IntPtr st);

        /// <summary>
        /// Returns its argument unchanged.
        /// </summary>
        public static int TOP16(int x) { return x; }
    }
}
