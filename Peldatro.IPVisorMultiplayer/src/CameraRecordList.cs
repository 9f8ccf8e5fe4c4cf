/*
 * Holds the outcome of a record search on one source: the camera searched, the found frame
 * streams, a DataTable describing them and any exception raised. The public constructor sets all
 * four at once. Afterwards the streams, description and exception can still be replaced, while the
 * camera is fixed.
 */
using System;
using System.Collections.Generic;
using Peldatro.Camera;
using VideoSource;
using Peldatro.RecordFileStreamBase;
using System.Data;

namespace Peldatro.IPVisorMultiplayer
{
    /// <summary>
    /// Контейнер для хранения списка найденных в одном из
    /// источников записей
    /// </summary>
    public class CameraRecordList
    {
        private IAMCamera camera;

        private List<FrameStream> streams;

        public List<FrameStream> Streams
        {
            get { return streams; }
            set { streams = value; }
        }

        private DataTable description;

        public DataTable Description
        {
            get { return description; }
            set { description = value; }
        }

        private Exception searchException;

        public Exception SearchException
        {
            get { return searchException; }
            set { searchException = value; }
        }

        /// <summary>
        /// Read-only: the camera is assigned only in the constructor.
        /// </summary>
        public IAMCamera Camera
        {
            get { return camera; }
        }

        public CameraRecordList(IAMCamera camera,
                List<FrameStream> streams,
                DataTable descriptor,
                Exception searchException)
        {
            this.streams = streams;
            this.description = descriptor;
            this.searchException = searchException;
            this.camera = camera;
        }

        /// <summary>
        /// Private and empty, so code outside the class can't call it; an instance built with it
        /// has every field null.
        /// </summary>
        private CameraRecordList()
        {
        }
    }
}
