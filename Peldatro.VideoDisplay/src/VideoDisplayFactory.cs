/*
 * Hands out DisplayedRegion objects for window handles and manages the one multithreaded Direct2D
 * factory they share. Every create and remove runs under lockObject. The factory is built before
 * the first region and disposed once the set of live regions is empty, so each region must be
 * passed to RemoveDisplayedRegion for the factory to be released.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using Peldatro.AudioVideoFormats;
using Peldatro.Core;

using log4net;

using Microsoft.ApplicationBlocks.ExceptionManagement;

using SharpDX.Direct2D1;

namespace Peldatro.VideoDisplay {

    public static class VideoDisplayFactory {

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Latest display control can use only this pixel format.
        /// </summary>
        public const CommonPixelFormat PixelFormat = CommonPixelFormat.BGRA32;
        /// <summary>
        /// Four bytes per RGB32 pixel, matching PixelFormat.
        /// </summary>
        public const int BytesPerPixel = 4;

        private static readonly HashSet<DisplayedRegion> displayedRegions = new HashSet<DisplayedRegion>();
        private static readonly object lockObject = new object();

        /// <summary>
        /// Set and cleared only inside lockObject; it is null whenever no region is live.
        /// </summary>
        internal static Factory d2dFactory;

        public static DisplayedRegion CreateDisplayedRegion(IntPtr windowHandle, System.Drawing.Size windowClientSize) {
            lock (lockObject) {
                CreateDirect2DFactoryOnce();

                try {
                    var displayedRegion = new DisplayedRegion(windowHandle, windowClientSize);
                    displayedRegions.Add(displayedRegion);
                    if (log.IsDebugEnabled) {
                        log.DebugFormat(CommonLogMessages.TotalCreatedObjectsOfType, typeof(DisplayedRegion).Name, displayedRegions.Count);
                    }
                    return displayedRegion;
                } catch {
                    // If the region constructor fails, the factory is released again when no other
                    // region uses it, so a failed first creation leaves nothing behind.
                    DisposeDirect2DFactoryIfUnused();
                    throw;
                }
            }
        }

        internal static void RemoveDisplayedRegion(DisplayedRegion displayedRegion) {
            lock (lockObject) {
                displayedRegions.Remove(displayedRegion);

                if (log.IsDebugEnabled) {
                    log.DebugFormat(CommonLogMessages.TotalRemainingObjectsOfType, typeof(DisplayedRegion).Name, displayedRegions.Count);
                }

                // Once the last region leaves, the factory is released, and the next create builds
                // a new one.
                DisposeDirect2DFactoryIfUnused();
            }
        }

        private static void CreateDirect2DFactoryOnce() {
            if (d2dFactory != null) {
                return;
            }
            try {
                // MultiThreaded lets regions on different threads share the factory, with Direct2D
                // serializing access internally.
                d2dFactory = new Factory(FactoryType.MultiThreaded);
                if (log.IsDebugEnabled) {
                    log.DebugFormat(CommonLogMessages.ObjectCreated, typeof(Factory).FullName);
                }
            } catch (Exception e) {
                throw new ObjectCreatingException(typeof(Factory).FullName, e);
            }
        }

        private static void DisposeDirect2DFactoryIfUnused() {
            // Callers already hold lockObject, so the count cannot change between this check and
            // the disposal.
            if (displayedRegions.Count > 0) {
                return;
            }
            try {
                d2dFactory.Dispose();
                if (log.IsDebugEnabled) {
                    log.DebugFormat(CommonLogMessages.ObjectDisposed, typeof(Factory).FullName);
                }
            } catch (Exception e) {
                ExceptionManager.Publish(new DisposeException(typeof(Factory).FullName, e));
            } finally {
                // Cleared even when disposal fails, so CreateDirect2DFactoryOnce builds a fresh
                // factory instead of reusing a broken one.
                d2dFactory = null;
            }
        }
    }
}
