/*
 * Pools video frames for reuse. A caller asks GetVacantFrame for a frame shaped like a target and
 * gets either a matching idle frame or a new one from the factory. It hands the frame back through
 * SetVacantFrame when done. Each frame lives in a container that moves between a vacant list and a
 * busy list, with each list locked on itself, and the container records when it last moved. Every
 * get or return call also runs a sweep that disposes vacant frames idle too long, at most once per
 * interval. After Dispose destroys both lists, later get or return calls throw.
 */
using System;
using System.Collections.Generic;
using Peldatro.CameraStream;
using Peldatro.AudioVideoFormats;
using VideoSource;
using log4net;
using System.Reflection;

namespace Peldatro.VideoCamRecord.ReusableFramePool
{
    public class ReusableFramePool : IReusableFramePool, IDisposable
    {        
        /// <summary>
        /// Holds one frame plus the time it last changed lists. Dispose disposes the frame,
        /// swallows any exception and drops the reference, so a second Dispose does nothing.
        /// </summary>
        protected class FrameContainer: IDisposable
        {
            public BaseFrame Frame { get; protected set; }

            public bool IsPtrContent { get { return Frame.IsPtrContent; } }

            public int Length { get { return Frame.Length; } }
            public int ContentLength { get { return Frame.IsPtrContent ? Frame.ContentPtrLength : Frame.ContentLength; } }

            public DateTime LastUsedTime { get; set; }

            public FrameContainer(BaseFrame frame)
            {
                if (frame == null)
                    throw new ArgumentNullException("frame");
                Frame = frame;
                LastUsedTime = DateTimeProvider.Instance.Now;
            }

            #region IDisposable Members

            public void Dispose()
            {
                if (Frame != null)
                {
                    try
                    {
                        Frame.Dispose();                        
                    }
                    catch { }
                    finally { Frame = null; }
                }
            }

            #endregion
        }        

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        protected string typeFullName;
        protected bool isDisposed;

        protected IFrameFactory factory;
        /// <summary>
        /// Busy holds frames handed out and not yet returned, and vacant holds returned frames
        /// ready for reuse. Each list is also the lock object guarding it.
        /// </summary>
        protected List<FrameContainer> busyContainers, vacantContainers;

        protected DateTime lastRemovedOutdatedVacantContainers;
        /// <summary>
        /// One field serves two purposes: the minimum gap between sweeps and the idle age at which
        /// a vacant frame is disposed. It defaults to one minute in the constructor.
        /// </summary>
        protected TimeSpan intervalRemovedOutdatedVacantContainers;

        public TimeSpan IntervalRemovedOutdatedFrames { get { return intervalRemovedOutdatedVacantContainers; } set { intervalRemovedOutdatedVacantContainers = value; } }

        /// <summary>
        /// Capacity only presizes the two lists. It does not limit how many frames the pool can
        /// hold.
        /// </summary>
        public ReusableFramePool(IFrameFactory factory, UInt16 capacity = 20)
        {
            if (factory == null)
                throw new ArgumentNullException("factory");
            this.factory = factory;
            vacantContainers = new List<FrameContainer>(capacity);
            busyContainers = new List<FrameContainer>(capacity);            
            typeFullName = this.GetType().FullName;

            intervalRemovedOutdatedVacantContainers = new TimeSpan(0, 1, 0);
            lastRemovedOutdatedVacantContainers = DateTimeProvider.Instance.Now;
        }

        #region Добавление контейнеров в пул

        protected virtual void AddVacantContainer(FrameContainer container)
        {
            container.LastUsedTime = DateTimeProvider.Instance.Now;
            // Inserting at index 0 keeps the vacant list ordered from most to least recently
            // returned.
            lock (vacantContainers)
                vacantContainers.Insert(0, container);
        }

        protected virtual void AddBusyContainer(FrameContainer container)
        {
            container.LastUsedTime = DateTimeProvider.Instance.Now;
            lock (busyContainers)
                busyContainers.Add(container);
        }

        #endregion

        #region Поиск и удаление контейнеров из пула

        protected FrameContainer FindAndRemoveContainer(List<FrameContainer> containers, Predicate<FrameContainer> match)
        {
            FrameContainer res;
            lock (containers)
                res = containers.FindAndRemove(match);
            return res;
        }

        /// <summary>
        /// A vacant frame matches only if it has the same runtime class, the same Type and the same
        /// IsPtrContent as the given frame; lengths are not compared. The unlocked Count check is a
        /// shortcut taken before locking.
        /// </summary>
        protected virtual FrameContainer FindAndRemoveVacantContainer(BaseFrame frame)
        {
            if (vacantContainers.Count == 0)
                return null;

            Type frameType = frame.GetType();
            FrameType frmType = frame.Type;
            bool isPtrContent = frame.IsPtrContent;
            return FindAndRemoveContainer(vacantContainers, (container) =>
            {
                BaseFrame cFrame = container.Frame;
                return cFrame.GetType() == frameType &&
                    cFrame.Type == frmType &&
                    cFrame.IsPtrContent == isPtrContent;
            });
        }

        protected virtual FrameContainer  FindAndRemoveBusyContainer(BaseFrame frame)
        {
            if (busyContainers.Count == 0)
                return null;
            // Busy frames are matched by reference, so only the exact object this pool handed out
            // is found.
            return FindAndRemoveContainer(busyContainers, (container) => { return Object.ReferenceEquals(container.Frame, frame); });
        }

        #endregion

        #region Уничтожение контейнеров
        
        /// <summary>
        /// An exception from one container's Dispose is swallowed so the remaining containers are
        /// still disposed. The list is then cleared under the same lock.
        /// </summary>
        protected void DestroyContainers(List<FrameContainer> containers)
        {
            lock (containers)
            {
                foreach (FrameContainer container in containers)
                {
                    try { container.Dispose(); }
                    catch {}
                }
                containers.Clear();
            }
        }

        protected virtual void DestroyVacantContainers()
        {
            DestroyContainers(vacantContainers);
        }

        protected virtual void DestroyBusyContainers()
        {
            DestroyContainers(busyContainers);
        }

        protected virtual void RemoveOutdatedVacantContainers()
        {
            // The sweep returns early until a full interval has passed since the last one. For
            // example, with the one-minute default, a call made 30 seconds after the previous
            // sweep does nothing.
            if (DateTimeProvider.Instance.Now - lastRemovedOutdatedVacantContainers < intervalRemovedOutdatedVacantContainers)
                return;

            List<FrameContainer> containers;
            lock (vacantContainers)
            {
                // Selects vacant containers idle for at least the interval. With one minute, a
                // frame returned 90 seconds ago is removed, while one returned 40 seconds ago
                // stays.
                containers = vacantContainers.FindAll((container) =>
                {
                    return DateTimeProvider.Instance.Now - container.LastUsedTime >= IntervalRemovedOutdatedFrames;
                });
                if (containers.Count > 0)
                {
                    foreach (FrameContainer container in containers)
                        vacantContainers.Remove(container);
                    // The removed containers are already out of vacantContainers, so only that
                    // separate list is disposed and cleared.
                    DestroyContainers(containers);
                }
            }

            // The timestamp is updated even when nothing was removed, so the next sweep waits a
            // full interval.
            lastRemovedOutdatedVacantContainers = DateTimeProvider.Instance.Now;
        }

        #endregion

        #region IReusableFramePool Members

        public virtual BaseFrame GetVacantFrame(BaseFrame target)
        {
            if (isDisposed)
                throw new ObjectDisposedException(typeFullName);

            if (target == null)
                throw new ArgumentNullException("target");

            // When no vacant frame matches, the factory builds a fresh frame of the target's
            // runtime class. Either way, the frame is registered as busy before it is returned.
            FrameContainer container = FindAndRemoveVacantContainer(target);            
            if (container == null)
            {
                Type dataType = target.GetType();
                BaseFrame rawFrame = factory.CreateFrame(dataType);
                container = new FrameContainer(rawFrame);
            }            

            AddBusyContainer(container);

            RemoveOutdatedVacantContainers();
            return container.Frame;            
        }

        public virtual void SetVacantFrame(BaseFrame reuse)
        {
            if (isDisposed)
                throw new ObjectDisposedException(typeFullName);

            if (reuse == null)
                throw new ArgumentNullException("reuse");

            // A frame the pool does not find among its busy frames is disposed rather than pooled.
            FrameContainer container = FindAndRemoveBusyContainer(reuse);
            if (container != null)            
                AddVacantContainer(container);
            else
            {
                try { reuse.Dispose(); }
                catch { }
            }

            RemoveOutdatedVacantContainers();
        }

        /// <summary>
        /// Runs the same throttled sweep, so calling it before the interval has elapsed does
        /// nothing.
        /// </summary>
        public virtual void RemoveOutdatedFrames()
        {
            RemoveOutdatedVacantContainers();
        }

        #endregion

        #region IDisposable Members
        
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);            
        }

        protected virtual void Dispose(bool disposing)
        {
            if (isDisposed)
                return;
            // Setting the flag first makes repeated calls no-ops. Both lists are destroyed whether
            // or not disposing is true, including frames callers still hold.
            isDisposed = true;            

            DestroyVacantContainers();
            DestroyBusyContainers();
        }

        /// <summary>
        /// Runs the same cleanup if Dispose was never called.
        /// </summary>
        ~ReusableFramePool()
        {
            Dispose(false);
        }

        #endregion
    }
}
