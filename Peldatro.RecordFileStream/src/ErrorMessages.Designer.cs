namespace Peldatro.RecordFileStream {
    /// <summary>
    ///   Класс ресурса со строкой, включенной в тип.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Для добавления или удаления члена измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ErrorMessages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ErrorMessages() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Peldatro.RecordFileStream.ErrorMessages", typeof(ErrorMessages).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгим типом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string AllocFrameMemoryException {
            get {
                return ResourceManager.GetString("AllocFrameMemoryException", resourceCulture);
            }
        }
        
        internal static string FileDeleteSubscribersProcessingException {
            get {
                return ResourceManager.GetString("FileDeleteSubscribersProcessingException", resourceCulture);
            }
        }
        
        internal static string FileNameByTimeException {
            get {
                return ResourceManager.GetString("FileNameByTimeException", resourceCulture);
            }
        }
        
        internal static string FileNameParsingException {
            get {
                return ResourceManager.GetString("FileNameParsingException", resourceCulture);
            }
        }
        
        internal static string FilesByPlaylistLoadingException {
            get {
                return ResourceManager.GetString("FilesByPlaylistLoadingException", resourceCulture);
            }
        }
        
        internal static string FileStartPlaySubscribersProcessingException {
            get {
                return ResourceManager.GetString("FileStartPlaySubscribersProcessingException", resourceCulture);
            }
        }
        
        internal static string FramerateDeterminationException {
            get {
                return ResourceManager.GetString("FramerateDeterminationException", resourceCulture);
            }
        }
        
        internal static string FrameStatisticObtainingException {
            get {
                return ResourceManager.GetString("FrameStatisticObtainingException", resourceCulture);
            }
        }
        
        internal static string FrameStreamDisposeException {
            get {
                return ResourceManager.GetString("FrameStreamDisposeException", resourceCulture);
            }
        }
        
        internal static string FrameStreamException {
            get {
                return ResourceManager.GetString("FrameStreamException", resourceCulture);
            }
        }
        
        internal static string FrameStreamPositionMismatchException {
            get {
                return ResourceManager.GetString("FrameStreamPositionMismatchException", resourceCulture);
            }
        }
        
        internal static string FrameTypeMismatchException {
            get {
                return ResourceManager.GetString("FrameTypeMismatchException", resourceCulture);
            }
        }
        
        internal static string FrameWaiterGetAndSendFramesException {
            get {
                return ResourceManager.GetString("FrameWaiterGetAndSendFramesException", resourceCulture);
            }
        }
        
        internal static string GetVideoStreamDurationException {
            get {
                return ResourceManager.GetString("GetVideoStreamDurationException", resourceCulture);
            }
        }
        
        internal static string GopGroupCalculationException {
            get {
                return ResourceManager.GetString("GopGroupCalculationException", resourceCulture);
            }
        }
        
        internal static string GopGroupDeterminationException {
            get {
                return ResourceManager.GetString("GopGroupDeterminationException", resourceCulture);
            }
        }
        
        internal static string LocalCopyFileException {
            get {
                return ResourceManager.GetString("LocalCopyFileException", resourceCulture);
            }
        }
        
        internal static string MP4AtomCreateException {
            get {
                return ResourceManager.GetString("MP4AtomCreateException", resourceCulture);
            }
        }
        
        internal static string MP4AtomHeadReadException {
            get {
                return ResourceManager.GetString("MP4AtomHeadReadException", resourceCulture);
            }
        }
        
        internal static string MP4SubatomParsingException {
            get {
                return ResourceManager.GetString("MP4SubatomParsingException", resourceCulture);
            }
        }
        
        internal static string NearIntraFrameFindException {
            get {
                return ResourceManager.GetString("NearIntraFrameFindException", resourceCulture);
            }
        }
        
        internal static string NoDecodingResultException {
            get {
                return ResourceManager.GetString("NoDecodingResultException", resourceCulture);
            }
        }
        
        internal static string NotSpecifyAudioFormatException {
            get {
                return ResourceManager.GetString("NotSpecifyAudioFormatException", resourceCulture);
            }
        }
        
        internal static string NullReferenceExceptionMessage {
            get {
                return ResourceManager.GetString("NullReferenceExceptionMessage", resourceCulture);
            }
        }
        
        internal static string OnChangeFrameStreamEventHandledExcetion {
            get {
                return ResourceManager.GetString("OnChangeFrameStreamEventHandledExcetion", resourceCulture);
            }
        }
        
        internal static string OnLoadCompleteSubscriberException {
            get {
                return ResourceManager.GetString("OnLoadCompleteSubscriberException", resourceCulture);
            }
        }
        
        internal static string OnLoadProgressChangedSubscriberException {
            get {
                return ResourceManager.GetString("OnLoadProgressChangedSubscriberException", resourceCulture);
            }
        }
        
        internal static string PlaylistAutoRefreshException {
            get {
                return ResourceManager.GetString("PlaylistAutoRefreshException", resourceCulture);
            }
        }
        
        internal static string PlaylistLoadException {
            get {
                return ResourceManager.GetString("PlaylistLoadException", resourceCulture);
            }
        }
        
        internal static string PreloadedPoolBeginLoadFileException {
            get {
                return ResourceManager.GetString("PreloadedPoolBeginLoadFileException", resourceCulture);
            }
        }
        
        internal static string PreloadedPoolPreloadingException {
            get {
                return ResourceManager.GetString("PreloadedPoolPreloadingException", resourceCulture);
            }
        }
        
        internal static string ReadMetaDataException {
            get {
                return ResourceManager.GetString("ReadMetaDataException", resourceCulture);
            }
        }
        
        internal static string SeekTimeInFrameStreamException {
            get {
                return ResourceManager.GetString("SeekTimeInFrameStreamException", resourceCulture);
            }
        }
        
        internal static string SetCurrentPositionException {
            get {
                return ResourceManager.GetString("SetCurrentPositionException", resourceCulture);
            }
        }
        
        internal static string SnapshotLoadException {
            get {
                return ResourceManager.GetString("SnapshotLoadException", resourceCulture);
            }
        }
        
        internal static string StreamForwardOpenException {
            get {
                return ResourceManager.GetString("StreamForwardOpenException", resourceCulture);
            }
        }
        
        internal static string StreamInfoNotFoundException {
            get {
                return ResourceManager.GetString("StreamInfoNotFoundException", resourceCulture);
            }
        }
        
        internal static string UnexpectedESDescriptorException {
            get {
                return ResourceManager.GetString("UnexpectedESDescriptorException", resourceCulture);
            }
        }
        
        internal static string UnknownContainerTypeException {
            get {
                return ResourceManager.GetString("UnknownContainerTypeException", resourceCulture);
            }
        }
        
        internal static string UnknownPlaylistNameException {
            get {
                return ResourceManager.GetString("UnknownPlaylistNameException", resourceCulture);
            }
        }
        
        internal static string UnknownRequestTypeException {
            get {
                return ResourceManager.GetString("UnknownRequestTypeException", resourceCulture);
            }
        }
        
        internal static string UnsupportedStreamFormatException {
            get {
                return ResourceManager.GetString("UnsupportedStreamFormatException", resourceCulture);
            }
        }
        
        internal static string VideoStreamNotFoundException {
            get {
                return ResourceManager.GetString("VideoStreamNotFoundException", resourceCulture);
            }
        }
    }
}
