/*
 * Routes frame reuse requests to one pool per frame type, taken from each frame's Type and created
 * on first use. JPEG and video types get a ReusableVideoFramePool built with 20, audio and PCM get
 * a ReusableAudioFramePool built with 40, and any other type gets a plain ReusableFramePool built
 * with 20. Every get or set call also checks whether the purge interval (one minute by default)
 * has passed and, if so, asks every pool to remove its outdated frames. The dictionary serves as
 * the lock for creating, enumerating and clearing pools, and after Dispose the get and set calls
 * throw ObjectDisposedException.
 */
using System;
using System.Collections.Generic;
using Peldatro.CameraStream;
using Peldatro.AudioVideoFormats;
using VideoSource;

namespace Peldatro.VideoCamRecord.ReusableFramePool
{
    public class ReusableFramePoolCollection : IReusableFramePool
    {
        private string typeFullName;
        private bool isDisposed;

        private IFrameFactory factory;
        /// <summary>
        /// Holds one pool per frame type and is also the lock object for every pool lookup and
        /// enumeration in this class.
        /// </summary>
        private Dictionary<FrameType, ReusableFramePool> framePools;
        /// <summary>
        /// Time of the last purge pass, compared with the interval on every get and set.
        /// </summary>
        private DateTime lastRemovedOutdatedVacantContainers;
        private TimeSpan intervalRemovedOutdatedVacantContainers;
        /// <summary>
        /// Setting the interval pushes the new value to every existing pool, and pools created
        /// later copy it in CreateFramePool.
        /// </summary>
        public TimeSpan IntervalRemovedOutdatedFrames
        {
            get
            {
                return intervalRemovedOutdatedVacantContainers;
            }
            set
            {
                intervalRemovedOutdatedVacantContainers = value;
                UpdateIntervalRemovedOutdatedVacantContainers();
            }
        }

        public ReusableFramePoolCollection(IFrameFactory factory)
        {
            if (factory == null)
            {
                throw new ArgumentNullException("factory");
            }

            this.factory = factory;

            typeFullName = this.GetType().FullName;
            // The capacity of 2 is only an initial size, and the dictionary grows as new frame
            // types appear.
            framePools = new Dictionary<FrameType, ReusableFramePool>(2);
            intervalRemovedOutdatedVacantContainers = new TimeSpan(0, 1, 0);
            // The purge clock starts at construction, so the first purge pass can happen no sooner
            // than one interval later.
            lastRemovedOutdatedVacantContainers = DateTimeProvider.Instance.Now;
        }

        private ReusableFramePool CreateFramePool(FrameType frameType)
        {
            ReusableFramePool framePool;

            switch (frameType)
            {
                case FrameType.JPEG:
                case FrameType.Video:
                case FrameType.VideoI:
                case FrameType.VideoP:
                case FrameType.VideoB:
                case FrameType.VideoS:
                    framePool = new ReusableVideoFramePool(factory, 20);
                    break;
                case FrameType.Audio:
                case FrameType.PCM:
                    framePool = new ReusableAudioFramePool(factory, 40);
                    break;
                default:
                    framePool = new ReusableFramePool(factory, 20);
                    break;
            }

            // New pools take the current interval, so a value set before this pool existed still
            // applies to it.
            framePool.IntervalRemovedOutdatedFrames = IntervalRemovedOutdatedFrames;

            return framePool;
        }

        private ReusableFramePool GetOrCreateFramePool(FrameType frameType)
        {
            ReusableFramePool framePool;

            // The check and the insert run under one lock, so two threads asking for the same new
            // type end up sharing a single pool.
            lock (framePools)
            {
                if (framePools.ContainsKey(frameType))
                {
                    framePool = framePools[frameType];
                }
                else
                {
                    framePool = CreateFramePool(frameType);
                    framePools[frameType] = framePool;
                }
            }

            return framePool;
        }

        private void DestroyFramePool()
        {
            lock (framePools)
            {
                // Exceptions from a pool's Dispose are swallowed so that the remaining pools are
                // still disposed and the dictionary is still cleared.
                foreach (ReusableFramePool pool in framePools.Values)
                {
                    try
                    {
                        pool.Dispose();
                    }
                    catch
                    {
                    }
                }

                framePools.Clear();
            }
        }

        private void RemoveOutdatedVacantContainers()
        {
            // With a one-minute interval, a call 59 seconds after the last purge skips the pass,
            // and a call at 60 seconds or later runs it.
            bool isRemoveOutdatedVacantContainersTime = (DateTimeProvider.Instance.Now - lastRemovedOutdatedVacantContainers) >= intervalRemovedOutdatedVacantContainers;

            if (isRemoveOutdatedVacantContainersTime)
            {
                lock (framePools)
                {
                    foreach (ReusableFramePool pool in framePools.Values)
                    {
                        pool.RemoveOutdatedFrames();
                    }
                }

                // The timestamp is taken after the pass, so the next interval counts from the end
                // of this purge.
                lastRemovedOutdatedVacantContainers = DateTimeProvider.Instance.Now;
            }
        }

        private void UpdateIntervalRemovedOutdatedVacantContainers()
        {
            lock (framePools)
            {
                foreach (ReusableFramePool pool in framePools.Values)
                {
                    pool.IntervalRemovedOutdatedFrames = IntervalRemovedOutdatedFrames;
                }
            }
        }

        public BaseFrame GetVacantFrame(BaseFrame target)
        {
            if (isDisposed)
            {
                throw new ObjectDisposedException(typeFullName);
            }
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            // A Type with no pool yet gets its pool created here, before the frame is requested.
            ReusableFramePool framePool = GetOrCreateFramePool(target.Type);
            BaseFrame frame = framePool.GetVacantFrame(target);

            // No timer drives purging; it runs only when regular get, set or RemoveOutdatedFrames
            // calls arrive.
            RemoveOutdatedVacantContainers();

            return frame;
        }

        public void SetVacantFrame(BaseFrame reuse)
        {
            if (isDisposed)
            {
                throw new ObjectDisposedException(typeFullName);
            }
            if (reuse == null)
            {
                throw new ArgumentNullException("reuse");
            }

            // Returning a frame of a type that was never requested still creates a pool for that
            // type.
            ReusableFramePool framePool = GetOrCreateFramePool(reuse.Type);
            framePool.SetVacantFrame(reuse);

            RemoveOutdatedVacantContainers();
        }

        /// <summary>
        /// This public entry still honours the interval and does nothing until the interval has
        /// passed.
        /// </summary>
        public void RemoveOutdatedFrames()
        {
            RemoveOutdatedVacantContainers();
        }

        #region IDisposable Members

        /// <remarks>
        /// Implementing IDisposable Interface
        ///     See http://msdn.microsoft.com/library/default.asp?url=/library/en-us/cpguide/html/cpconimplementingdisposemethod.asp
        /// Do not make this method virtual.
        /// A derived class should not be able to override this method.
        /// </remarks>
        public void Dispose()
        {
            Dispose(true);
            // The pools are already destroyed at this point, so the finalizer has nothing left to
            // do.
            GC.SuppressFinalize(this);
        }

        /// <remarks>
        /// Implementing IDisposable Interface
        ///     See http://msdn.microsoft.com/library/default.asp?url=/library/en-us/cpguide/html/cpconimplementingdisposemethod.asp
        /// 
        /// Protected implementation of Dispose pattern. 
        /// </remarks>
        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls return early. The disposing flag is not consulted, so the finalizer
            // path also destroys the pools.
            if (isDisposed)
            {
                return;
            }


            DestroyFramePool();


            // The flag is set only after the pools are destroyed, and GetVacantFrame and
            // SetVacantFrame check it first.
            isDisposed = true;
        }

        /// <summary>
        /// This destructor will run only if the Dispose method 
        /// does not get called.
        /// Do not provide destructors in types derived from this class.
        /// </summary>
        /// <remarks>
        /// Implementing IDisposable Interface
        ///     See http://msdn.microsoft.com/library/default.asp?url=/library/en-us/cpguide/html/cpconimplementingdisposemethod.asp
        /// </remarks>
        ~ReusableFramePoolCollection()
        {
            // Do not re-create Dispose clean-up code here.
            // Calling Dispose(false) is optimal for readability and maintainability.
            Dispose(false);
        }

        #endregion

        /// <summary>
        /// Logger named after the declaring type.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
