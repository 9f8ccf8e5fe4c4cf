/*
 * Describes one request to search a camera's records over a time interval in a given storage type,
 * along with a name to show for it. Unlike GetFrameStreamDescription, every value stays settable
 * after construction.
 */
using Peldatro.Camera;
using VideoSource;

namespace Peldatro.IPVisorMultiplayer
{
    /// <summary>
    /// Параметры поиска записей в одном из источников
    /// по одному соединению
    /// Задачи поиска в каждом из запросов выполняются
    /// асинхронно
    /// </summary>
    public class SearchRecordRequest
    {
        private IAMCamera camera;
        private TimeSpanBound interval;

        public IAMCamera Camera
        {
            get { return camera; }
            set { camera = value; }
        }

        public TimeSpanBound Interval
        {
            get { return interval; }
            set { interval = value; }
        }


        /// <summary>
        /// Both constructors overwrite this default with their recordsType argument.
        /// </summary>
        private StorageType recordsType = StorageType.Empty;

        public StorageType RecordsType
        {
            get { return recordsType; }
            set { recordsType = value; }
        }

        /// <summary>
        /// Typed as object, so any value can be assigned later; the constructors supply either the
        /// camera's ChannelName or a string.
        /// </summary>
        public object DisplayName { get; set; }

        public SearchRecordRequest(IAMCamera camera,
                TimeSpanBound interval,
                StorageType recordsType)
        {
            this.camera = camera;
            this.interval = interval;
            this.recordsType = recordsType;

            // Reads ChannelName, so this overload needs a non-null camera, and a null one throws
            // NullReferenceException here.
            this.DisplayName = camera.ChannelName;
        }

        /// <summary>
        /// Takes the display name as given and never dereferences the camera, so a null camera
        /// passes through without error.
        /// </summary>
        public SearchRecordRequest(IAMCamera camera,
                                                TimeSpanBound interval,
                                                StorageType recordsType,
                                                string displayName)
        {
            this.camera = camera;
            this.interval = interval;
            this.recordsType = recordsType;

            this.DisplayName = displayName;
        }
    }
}
