/*
 * Fixes the parameters of one record search on a source: the camera, the time bounds and the
 * storage type to search. All values are set once in the constructor and exposed only through
 * getters, so an instance can't change after creation.
 */
using Peldatro.Camera;
using VideoSource;

namespace Peldatro.IPVisorMultiplayer
{
    public class GetFrameStreamDescription
    {
        #region Параметры задачи поиска записей на источнике
        private IAMCamera camera;

        public IAMCamera Camera
        {
          get { return camera; }
        }

        private TimeSpanBound tsbSearch;

        public TimeSpanBound TsbSearch
        {
            get { return tsbSearch; }
        }

        private StorageType searchSourceType;

        public StorageType SearchSourceType
        {
            get { return searchSourceType; }
        }
        #endregion

        /// <summary>
        /// No argument is checked; a null camera is stored as given.
        /// </summary>
        public GetFrameStreamDescription(IAMCamera camera,
                        TimeSpanBound tsbSearch,
                        StorageType searchSourceType)
        {
          this.camera = camera;
          this.tsbSearch = tsbSearch;
          this.searchSourceType = searchSourceType;
        }
    }
}
