using Peldatro.ApplicationEnviroment;
using Peldatro.AudioVideoFormats;
using Peldatro.VideoDisplay;
using log4net;
using NAudio.Wave;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using VideoSource;
using System.Linq;
using System.Runtime.CompilerServices;
using Peldatro.WaveWrapper;

namespace Peldatro.Player
{
  /// <summary>
  /// Sets a callback for all critical error.
  /// </summary>
  /// <remarks>All critical errors are automatically handled by player. Client has no need to handle this event.</remarks>
  public delegate void CriticalErrorHandler(IAMPlayer sender, Exception exception);

  /// <summary>
  /// Индикатор того, что стрим был остановлен и его необходимо запустить
  /// </summary>
  public delegate void PlayerEndDisposingHandler(IAMPlayer sender);
  /// <summary>
  /// The four stages of a volume fade: silent, ramping up, full, ramping down.
  /// </summary>
  enum FadeState
  {
    Silence,
    FadingIn,
    FullVolume,
    FadingOut
  }

  /// <summary>
  /// Interface for PELDATRO Media Player (Audio/Video Player)
  /// </summary>
  public interface IAMPlayer
  {
    #region public

    #region audio

    /// <summary>
    /// Включает/выключает звук
    /// </summary>
    bool IsAudioOn { get; set; }

    /// <summary>
    /// Громкость звука (от 0 до 10)
    /// </summary>
    /// <exception cref="ArgumentOutOfRangeException">"value" must be in range [0,10]</exception>
    int Volume { get; set; }

    /// <summary>
    /// Минимальное допустимое значение громкости
    /// </summary>
    int VolumeMin { get; }

    /// <summary>
    /// Максимальное допустимое значение громкости
    /// </summary>
    int VolumeMax { get; }

    /// <summary>
    /// Аудио устройство вывода звука
    /// </summary>
    AudioDeviceInfo AudioRenderDevice { get; set; }

    #endregion


    /// <summary>
    /// The argument is an untyped object, so the implementation decides which frame types it
    /// accepts.
    /// </summary>
    void PlayFrame(object frameData);

    /// <summary>
    /// Устанавливает параметры окна видео (канвы) для отображения видео.
    /// </summary>
    /// <param name="handle">(WPF) описатель (handle) окна родительской формы</param>
    /// <returns>
    /// <para>- <see cref="HHERR_CODE.HHERR_NOERROR"/> — Успешное выполнение</para>
    /// <para>-<see cref="HHERR_CODE.ERR_SDK_PARAM"/> — Неверный параметр</para>
    /// </returns>
    HHERR_CODE SetPlayWnd(IntPtr handle);

    /// <summary>
    /// Включает и выключает отображение видео в окне. При первом запуске видео отображение включено по умолчанию
    /// </summary>
    bool Visible { get; set; }

    /// <summary>
    /// Handle родительского окна для визуализации потока
    /// </summary>
    /// <value>Родительское окно для отображения потока</value>
    IntPtr ParentWindowHandle { get; }

    /// <summary>
    /// Статус воспроизведения потока
    /// </summary>
    PlayerStatus Status { get; }

    /// <summary>
    /// Приостанавливает воспроизведение потока
    /// </summary>
    void Pause();

    /// <summary>
    /// Возобновляет воспроизведение приостановленного потока
    /// </summary>
    void Resume();

    /// <summary>
    /// Позиция X верхней левой точки области видимости изображения
    /// </summary>
    uint PictureOffsetX { get; }

    /// <summary>
    /// Позиция Y верхней левой точки области видимости изображения
    /// </summary>
    uint PictureOffsetY { get; }

    /// <summary>
    /// Устанавливает обрезаются ли не вливающиеся границы изображения
    /// </summary>
    bool IsImageCropEnabled { get; set; }

    /// <summary>
    /// Switches zoomed display on or off; the viewed area is given by ZoomRect.
    /// </summary>
    bool IsZoomOn { get; set; }

    /// <summary>
    /// Событие критической ошибки
    /// </summary>
    event CriticalErrorHandler CriticalError;

    /// <summary>
    /// Останавливает поток
    /// </summary>
    void Stop();

    /// <summary>
    /// Запускает поток
    /// </summary>
    void Start();

    /// <summary>
    /// Освобождает ресурсы
    /// </summary>
    void Dispose();

    /// <summary>
    /// Получает сформированное декодерами изображение
    /// </summary>
    /// <param name="originalResolutionPreferred">Флаг, указывающий, зачем будет использоваться сделанный снимок.</param>
    /// Флаг используется для игнорирования постпроцессинга в случае использования сансора движения.
    /// Для других целей снимок получается с учетом всей постобработки по фильтрам plugin-треда.
    /// <returns>Изображение</returns>
    Bitmap GetPicture(bool originalResolutionPreferred = false);

    /// <summary>
    /// Устанавливает интересующую область отображения
    /// </summary>
    Rectangle ZoomRect { get; set; }

    /// <summary>
    /// Количество отображенных кадров в окно с момента старта потока
    /// </summary>
    long DisplayedFramesCount { get; }

    /// <summary>
    /// Событие отключения потока
    /// </summary>
    event PlayerEndDisposingHandler PlayerEndDisposing;

    /// <summary>
    /// Данные о разрешении потока
    /// </summary>
    VideoResolution Resolution { get; }

    /// <summary>
    /// Данные о разрешении потока из AM_OVERLAYINFO
    /// </summary>
    VideoResolution OverlayResolution { get; }

    /// <summary>
    /// Sets the overlay resolution by hand. Call it after recalculating OSD parameters when
    /// OverlayResolutionChanged fires, as that event's description requires.
    /// </summary>
    void ForceSetOverlayResolution(VideoResolution value);

    /// <summary>
    /// Event that is raised when the resolution of the displayed video is changed. Possibly fires from a non-UI thread.
    /// If such event is expected, it is necessary to re-calculate OSD parameters and then force overlay resolution
    /// using <see cref="ForceSetOverlayResolution"/> method.
    /// </summary>
    event EventHandler<VideoResolutionChangeEventArgs> OverlayResolutionChanged;

    /// <summary>
    /// May be raised when playback fails; no thread is promised, so handlers should not assume the
    /// UI thread.
    /// </summary>
    event EventHandler PlayerFailed;

    /// <summary>
    /// Applies new on-screen text settings to the player.
    /// </summary>
    void UpdateOSD(IAMTextOverlay opt);
    #endregion
  }
}
