using Karten = Peldatro.Camera;

namespace Peldatro.BDSeries
{
    /// <summary>
    /// Класс собственно писалки видеозаписей в файл.
    /// </summary>
    public class Recorder : WebSourceView.Recorder
    {
        /// <summary>
        /// Конструктор по умолчанию.
        /// </summary>
        /// <param name="camera">Камера, из которой записываем.</param>
        public Recorder(Karten.IAMCamera camera) :
            base(camera, false)
        {
            streamInfo = camera.StreamInfo;
        }

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="camera">Камера, из которой записываем.</param>
        /// <param name="isVideoEnabled">Флаг необходимости вывода видео на экран.</param>
        /// <param name="isAudioEnabled">Флаг необходимости вывода аудио на динамик ПК.</param>
        /// <param name="isNewAlignmentMethodFrameRate">Флаг необходимости запуска алгоритма выравнивания продолжительности видеопотока.</param>
        public Recorder(Karten.IAMCamera camera, bool isVideoEnabled, bool isAudioEnabled, bool isNewAlignmentMethodFrameRate = false)
            : base(camera, isVideoEnabled, isAudioEnabled, isNewAlignmentMethodFrameRate)
        {
            this.streamInfo = camera.StreamInfo;
        }

        /// <summary>
        /// Перегруженная базовая функция по специфической инициализации файлов записи (AVI). 
        /// </summary>
        /// <param name="writtenFile">Обрабатываемый файл.</param>
        protected override void SpecificInitWrittenFile(Karten.WrittenFile writtenFile)
        {
            if (this.camera.status == VideoSource.ConStatus.Connected)
                this.audioVideoParameters = this.camera.StreamInfo.GetStreamParameters();

            this.isAudioEnabled = this.camera.IsAudioEnabled;

            this.SpecificInitWrittenFile(writtenFile, writtenFile.containerFormat);
        }
    }
}
