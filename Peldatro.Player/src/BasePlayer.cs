/*
 * Base class for video players: it tracks play, pause and stop status, binds to a host window and
 * works out where the picture sits inside that window so on-screen titles can be placed.
 * SetPlayWnd moves onto the host control's UI thread and hooks its Resize event. The Resize
 * handler recomputes the picture offsets through BaseDisplay.AdjustPictureSize, and those offsets
 * become the title margins. Titles come from an OsdSettings object along two paths:
 * SetTitleIntoFrame draws straight into a 32bpp premultiplied ARGB buffer, and SetStandardTitles
 * fills the Titles of a PostprocessImage event for DrawTitles to render. Both paths share
 * osdStrings, titleMakeCounter and lastFrameSize. Dispose stops playback, detaches the window,
 * notifies each PlayerEndDisposing handler and releases the title drawer.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

using Microsoft.ApplicationBlocks.ExceptionManagement;

using Peldatro.AudioVideoFormats;
using Peldatro.WaveWrapper;
using Peldatro.VideoDisplay;
using Peldatro.CameraStream;
using Peldatro.Core;

using Peldatro.ApplicationEnviroment;

using VideoSource;

using Marshal = System.Runtime.InteropServices.Marshal;
using MessageBox = System.Windows.Forms.MessageBox;

namespace Peldatro.Player
{
	#region Класс BasePlayer
	/// <summary>
	/// Базоовый класс относящийся к ff и player.
	/// </summary>
	public abstract class BasePlayer : IAMPlayer, IDisposable
	{
        #region Protected Fields

        /// <summary>
        /// Passed into the VideoPlayerDisposeException that Dispose publishes when detaching the
        /// window fails.
        /// </summary>
        protected string playerId = "";

        /// <summary>
		/// Указывает, были ли освобождены ресурсы,
		/// занятые описываемым объектом.
		/// </summary>
        protected object isDisposed = false;
        /// <summary>
        /// Элемент управления, в котором отображается видео.
        /// </summary>
        protected Control parentControl;
        /// <summary>
        /// Last handle SetPlayWnd accepted; a call with the same handle does nothing.
        /// </summary>
        protected IntPtr parentWindowHandle = IntPtr.Zero;
        /// <summary>
        /// Written only by Start, Stop and Pause; Resume goes through Start.
        /// </summary>
        protected PlayerStatus _status = PlayerStatus.Stop;
        
        /// <summary>
        /// Filled by CalcTitleOffsets: with crop on, left equals right and top equals bottom; with
        /// crop off, all four are zero. They become title margins.
        /// </summary>
        protected uint pictureOffsetRight;
        protected uint pictureOffsetBottom;
        protected uint pictureOffsetLeft;
        protected uint pictureOffsetTop;

		protected long displayedFramesCount;

        /// <summary>
        /// Created on the first title drawn by SetTitleIntoFrame, taking colour and font from
        /// osdSettings at that moment; Dispose releases it.
        /// </summary>
        protected RGBTitleDrawHelper titleDrawHelper;

        /// <summary>
        /// Slot 0 device title, 1 FPS and bitrate, 2 time, 3 date and weekday, 4 scale; this class
        /// never writes slot 4, so SetStandardTitles adds a Scale title only if a derived class
        /// fills it.
        /// </summary>
        protected string[] osdStrings = new string[] { "", "", "", "", "" };
        protected OsdSettings osdSettings;
		/// <summary>
		/// Margins DrawTitles passes to OnScreenTitlesRenderer; refreshed from the picture offsets
		/// only when SetStandardTitles rebuilds its strings.
		/// </summary>
		readonly System.Drawing.Printing.Margins titleIndents = new System.Drawing.Printing.Margins(0, 0, 0, 0);
		/// <summary>
		/// Counts frames since the strings were last rebuilt; zero forces a rebuild. With
		/// VideoFramerate 25, counter values 1 to 25 reuse the strings and 26 triggers a rebuild,
		/// so a rebuild happens every 26 frames; with 0, every frame.
		/// </summary>
		int titleMakeCounter = 0;
        /// <summary>
        /// Size of the previous titled frame; a different size forces the strings and margins to be
        /// rebuilt.
        /// </summary>
        VideoResolution lastFrameSize = new VideoResolution(0, 0);

        protected bool isImageCropEnabled = true;

		public abstract bool Visible { get; set; }

		public abstract void PlayFrame(object frameData);

        /// <summary>
        /// Включить/выключить обрезку видео (чтобы видеокартинка 
        /// полностью вмещалась в доступный размер, либо чтобы в нее
        /// плотно умещался доступный размер).
        /// </summary>
		public virtual bool IsImageCropEnabled
		{
			get { return isImageCropEnabled; }
            set 
			{
				// Offsets are recomputed at once only when stream info and a host control exist;
				// otherwise they wait for the next resize.
				isImageCropEnabled = value;
				if (streamInfo != null && parentControl != null)
				{
					CalcTitleOffsets(parentControl.ClientRectangle.Width, parentControl.ClientRectangle.Height, streamInfo.Resolution);
				}
			}
		}

        protected bool isZoomOn = true;
		/// <summary>
		/// Включить/выключить масштабирование видео.
		/// </summary>
        public bool IsZoomOn
        {
            get
            {
                return isZoomOn;
            }
            set
            {
                isZoomOn = value;
            }
        }

		/// <summary>
		/// Включить/выключить воспроизведение звука.
		/// </summary>
		protected bool isAudioOn = false;
		public virtual bool IsAudioOn
		{
			get { return isAudioOn; }
            set { isAudioOn = value; }
		}

		/// <summary>
		/// Устройство, на котором осуществляется воспроизведение.
		/// </summary>
		public AudioDeviceInfo AudioRenderDevice { get; set; }

		/// <summary>
		/// Its Resolution drives the offset calculation, while the Resolution property returns the
		/// separate resolution field.
		/// </summary>
		protected StreamInfo streamInfo;
		/// <summary>
		/// Информация о потоке (тип кодирования, разрешение и т. д.).
		/// </summary>
		public virtual VideoResolution Resolution
		{
			get { return resolution; }
		}

		protected VideoResolution resolution;

		protected VideoResolution overlayResolution;
		protected bool isOverlayResolutionForceSet = false;

		/// <summary>
		/// Разрешение окна для оверлея
		/// </summary>
		public virtual VideoResolution OverlayResolution
		{
			// Falls back to resolution until an overlay resolution has been set.
			get { return overlayResolution != null ? overlayResolution : resolution; }
			set
			{
				if (overlayResolution != value)
				{
					overlayResolution = value;
					// Raised on a thread-pool thread, so handlers run off the caller's thread and
					// possibly after the setter returns; the lambda reads the field when it runs,
					// so a later assignment may be what they receive.
					ThreadPool.QueueUserWorkItem(x => OnOverlayResolutionChanged(overlayResolution));
				}
			}
		}

		/// <summary>
		/// Принудительно устанавливает <see cref="OverlayResolution" />
		/// </summary>
		public void ForceSetOverlayResolution(VideoResolution value)
		{
			OverlayResolution = value;
			// The flag is set even when the assignment was ignored because the value had not
			// changed.
			isOverlayResolutionForceSet = true;
		}

		/// <summary>
		/// Имя изделия, вывода потоков с которого осуществляет плеер.
		/// </summary>
		public virtual string Name { get; set; }

		protected AudioDirectRenderer audioRenderer;

		/// <summary>
		/// Громкость.
		/// </summary>
		public virtual int Volume
		{
            get
            {
                // With no renderer the volume reads as DirectSoundPlayer.VolumeMin and writes are
                // dropped.
                return audioRenderer != null ? audioRenderer.Volume : DirectSoundPlayer.VolumeMin;
            }
            set
            {
                if (audioRenderer != null)
                    audioRenderer.Volume = value;
            }
		}

		/// <summary>
		/// Минимальное значение громкости.
		/// </summary>
		public virtual int VolumeMin
		{
            get
            {
                return (audioRenderer != null) ? audioRenderer.VolumeMin : DirectSoundPlayer.VolumeMin;
            }
		}

		/// <summary>
		/// Максимальное значение громкости.
		/// </summary>
		public virtual int VolumeMax
		{
            get
            {
                return (audioRenderer != null) ? audioRenderer.VolumeMax : DirectSoundPlayer.VolumeMax;
            }
		}

		#region IVideoPlayer Members

		protected CriticalErrorHandler criticalError;

		protected PlayerEndDisposingHandler playerEndDisposing;

		public virtual IntPtr ParentWindowHandle
		{
			get { return parentWindowHandle; }
		}

		public virtual PlayerStatus Status
		{
			get { return _status; }
		}

		/// <summary>
		/// Отступ по горизонтали
		/// </summary>
		public virtual uint PictureOffsetX
		{
			get { return pictureOffsetLeft; }
		}

		/// <summary>
		/// Отступ по вертикали
		/// </summary>
		public virtual uint PictureOffsetY
		{
			get { return pictureOffsetTop; }
		}

		/// <summary>
		/// Показанные кадры
		/// </summary>
		public virtual long DisplayedFramesCount
		{
			get { return displayedFramesCount; }
		}

		public OsdSettings OsdSettings
		{
			get { return osdSettings; }
			set { osdSettings = value; }
		}

		#endregion

		#region Constructor

		public BasePlayer() { }

		public BasePlayer(StreamInfo streamInfo, bool isAudioOn = false)
        {
            this.streamInfo = streamInfo;
			// Goes through the virtual setter, so an override in a derived class runs before that
			// class's constructor body.
			IsAudioOn = isAudioOn;
        }
		#endregion

		#region IPlayer Members
		
		public virtual void Start()
		{
			// Start and Pause do nothing after Dispose; Stop has no such check.
			lock (isDisposed)
			{
				if ((bool)isDisposed)
					return;
			}
			_status = PlayerStatus.Play;
		}

		public virtual void Stop()
		{
            _status = PlayerStatus.Stop;
		}

        public virtual void Pause()
        {
			lock (isDisposed)
			{
				if ((bool)isDisposed)
					return;
			}
			_status = PlayerStatus.Pause;
		}

        public virtual void Resume()
		{
			Start();
		}
		
		public virtual HHERR_CODE SetPlayWnd(IntPtr handle)
		{
			if (handle != parentWindowHandle)
			{
				// ThreadAbortException is rethrown by the runtime at the end of its empty catch,
				// so it escapes unwrapped; any escaping exception leaves parentWindowHandle
				// unchanged.
				try
				{
					Control parentHandle = null;
					if (handle != IntPtr.Zero)
					{
						// Null when the handle is zero or does not belong to a Windows Forms
						// control in this process.
						parentHandle = Control.FromHandle(handle);
					}
					if (parentHandle != null && parentHandle.InvokeRequired)
					{
						// SetPlayWndInvoke must run on the new control's thread because it hooks
						// events and reads its size.
						parentHandle.Invoke(new SetPlayWndHandler(SetPlayWndInvoke), new object[] { handle });
					}
					else
					{
						// если родительский взять не удалось,
						// но раньше она была, то выполняем вызов через invoke
						if (parentHandle == null && parentControl != null && parentControl.InvokeRequired)
						{
							// No control was found for the new handle (for example zero on
							// disconnect) but the old one needs a cross-thread call, so the old
							// control's thread is used instead.
							try
							{
								parentControl.Invoke(new SetPlayWndHandler(SetPlayWndInvoke), new object[] { handle });
							}
							catch(Exception e)
							{
								if (e is ObjectDisposedException || e is InvalidOperationException)
								{
									// A disposed or handle-less old control is forgotten and the
									// error is published rather than thrown, so the handle is
									// still recorded below.
									parentControl = null;
									ExceptionManager.Publish(new ParentControlInvokeException(handle == IntPtr.Zero ? "disconnect" : "connect", e));
								}
								else
								{
									throw;
								}
							}
						}
						else
						{
							SetPlayWndInvoke(handle);
						}
					}
					parentWindowHandle = handle;
				}
				catch (ThreadAbortException)
				{
					// если нас прервали, то пробрасываем дальше
				}
				catch (Exception ex)
				{
					// Other failures are wrapped, tagged "disconnect" for a zero handle and
					// "connect" otherwise.
					throw new ParentControlInvokeException(handle == IntPtr.Zero ? "disconnect" : "connect", ex);
				}
			}
			return HHERR_CODE.HHERR_NOERROR;
		}

		/// <summary>
		/// Unhooks Resize from the old control, hooks the new one and recomputes offsets when the
		/// control size changed; errors are published, not thrown.
		/// </summary>
		protected virtual void SetPlayWndInvoke(IntPtr handle)
		{
			try
			{
				if (parentControl != null && !parentControl.IsDisposed && !parentControl.Disposing && parentControl.Handle != handle)
				{
					parentControl.Resize -=new EventHandler(parentControl_Resize);
				}
				if (handle != IntPtr.Zero)
				{
					// запоминаем предыдущий размер окна
					Size currentSize = new Size(0, 0);
					// Size of the previous control, so offsets are recomputed only when the new
					// control is a different size.
					if (parentControl != null)
					{
						currentSize = parentControl.Size;
					}
					// Null when the handle is not a Windows Forms control; then no Resize handler
					// is hooked and the offsets keep their old values.
					parentControl = Control.FromHandle(handle);
					if (parentControl != null)
					{
						parentControl.Resize += new EventHandler(parentControl_Resize);
						// если размер окна изменился, то вызываем обработчик
						if (currentSize != parentControl.Size)
						{
							if (parentControl.InvokeRequired)
							{
								// Called directly when already on the control's thread; otherwise
								// invoked so CalcTitleOffsets reads the client rectangle on that
								// thread.
								parentControl.Invoke(
									new EventHandler(parentControl_Resize),
									new object[] { parentControl, null }
									);
							}
							else
							{
								parentControl_Resize(parentControl, null);
							}
						}
					}
				}
				else
				{
					// A zero handle means disconnect; the Resize handler was already removed
					// above.
					parentControl = null;
				}
			}
			catch (Exception ex)
			{
				ExceptionManager.Publish(new ParentControlInvokeException(handle == IntPtr.Zero ? "disconnect" : "connect", ex));
			}
		}

		protected virtual void parentControl_Resize(object sender, EventArgs e)
		{
			// Before stream info exists there is no resolution to fit, so resizes are ignored.
			if (streamInfo != null)
			{
				Control parentControl = (Control)sender;
				if (parentControl != null)
				{
					CalcTitleOffsets(parentControl.ClientRectangle.Width, parentControl.ClientRectangle.Height, streamInfo.Resolution);
				}
			}          
		} 
		#endregion

		#region Private
		/// <summary>
		/// Fits the video resolution into width by height; with crop on, the rectangle's X and Y
		/// become symmetric margins, so X 40 and Y 0 give left=right=40 and top=bottom=0.
		/// </summary>
		private void CalcTitleOffsets(int width, int height, VideoResolution resolution)
		{
			Rectangle pictureRect = BaseDisplay.AdjustPictureSize(resolution, width, height, isImageCropEnabled);
			if (isImageCropEnabled)
			{
				this.pictureOffsetLeft = pictureOffsetRight = (uint)pictureRect.X;
				this.pictureOffsetTop = pictureOffsetBottom = (uint)pictureRect.Y;
			}
			else
			{
				this.pictureOffsetRight = this.pictureOffsetLeft = 0;
				this.pictureOffsetBottom = this.pictureOffsetTop = 0;
			}
		} 
		#endregion

		#region Events
		public delegate void RemoveChildControlDelegate(Control child);

		private delegate void SetPlayWndHandler(IntPtr handle);

		protected void OnCriticalError(IAMPlayer sender, Exception exception)
		{
			if (criticalError != null)
			{
				// Each handler runs on its own, so one throwing handler does not stop the rest; a
				// thread abort ends the loop.
				foreach (CriticalErrorHandler handler in criticalError.GetInvocationList())
				{
					try
					{
						handler(sender, exception);
					}
					catch (ThreadAbortException)
					{
						break;
					}
					catch (Exception ex)
					{
						ExceptionManager.Publish(new CriticalErrorProcessingException(ex));
					}
				}
			}
		}
		#endregion
		#endregion

		/// <summary>
		/// Only 32bpp premultiplied ARGB frames are accepted, and only while OSD is on; any other
		/// format throws even if no title flag is set.
		/// </summary>
		protected virtual void SetTitleIntoFrame(VideoResolution frameResolution, PixelFormat framePixFormat, IntPtr frameData, int[] frameLineSize)
		{
			if (osdSettings != null && osdSettings.IsOsdOn)
			{
				if (framePixFormat != PixelFormat.Format32bppPArgb)
				{
					throw new NotSupportedException(string.Format(ErrorMessages.TitlePixFormatIsNotSupport, framePixFormat));
				}

				if (!IsNeedDrawTitle())
				{
					return;
				}

				if (titleDrawHelper == null)
				{
					titleDrawHelper = new RGBTitleDrawHelper();
					titleDrawHelper.TitleColor = osdSettings.TitleColor;
					titleDrawHelper.TitleFont = osdSettings.TitleFont;
				}

				// Uses the first plane's line size as the row stride; new parameters are built for
				// every frame.
				RGBTitleDrawParameters titleParams = new RGBTitleDrawParameters(frameData, frameLineSize[0], osdStrings, frameResolution);

                // Strings are rebuilt on the first frame, after more frames than VideoFramerate,
                // or when the frame size changes.
                if (titleMakeCounter > osdSettings.VideoFramerate || titleMakeCounter == 0 || lastFrameSize.Representation != frameResolution.Representation)
                {
                    if (osdSettings.IsDeviceTitleShow)
                    {
                        osdStrings[0] = osdSettings.DeviceTitle;
                    }
                    else
                    {
                        osdStrings[0] = string.Empty;
                    }

                    if (osdSettings.IsVideoFramerateShow)
                    {
                        osdStrings[1] = "FPS: " + osdSettings.VideoFramerate.ToString("F1") + " ";
                    }
                    else
                    {
                        osdStrings[1] = string.Empty;
                    }

                    if (osdSettings.IsVideoBitrateShow)
                    {
                        // Framerate 25 and bitrate 512.4 give "FPS: 25.0 Bitrate: 512"; the
                        // decimal separator follows the current culture.
                        osdStrings[1] += "Bitrate: " + osdSettings.VideoBitrate.ToString("F0");
                    }
                    else if (osdSettings.IsVideoFramerateShow)
                    {
                        osdStrings[1] = "FPS: " + osdSettings.VideoFramerate.ToString("F1") + " ";
                    }

                    // Read once, so time and date come from the same instant.
                    DateTime displayedTime = osdSettings.DisplayedTime;
                    if (osdSettings.IsTimeShow)
                    {
                        osdStrings[2] = displayedTime.ToLongTimeString();
                    }
                    else
                    {
                        osdStrings[2] = string.Empty;
                    }

                    if (osdSettings.IsDateShow)
                    {
                        // Date and weekday names follow the application culture; the weekday is
                        // appended in parentheses after the date.
                        osdStrings[3] = displayedTime.ToString("dd MMMM yyyy ", ApplicationEnviroment.ApplicationEnviroment.AppCulture.DateTimeFormat);
                    }
                    else
                    {
                        osdStrings[3] = string.Empty;
                    }

                    if (osdSettings.IsWeekDayShow)
                    {
                        osdStrings[3] += "(" + displayedTime.ToString("dddd", ApplicationEnviroment.ApplicationEnviroment.AppCulture.DateTimeFormat) + ")";
                    }
                    else if (osdSettings.IsDateShow)
                    {
                        osdStrings[3] = displayedTime.ToString("dd MMMM yyyy ", ApplicationEnviroment.ApplicationEnviroment.AppCulture.DateTimeFormat);
                    }
                    // Margins are taken from the current picture offsets only on a rebuild.
                    titleParams.top = pictureOffsetTop;
                    titleParams.left = pictureOffsetLeft;
                    titleParams.right = pictureOffsetRight;
                    titleParams.bottom = pictureOffsetBottom;
                    titleMakeCounter = 0;
                    titleParams.FillTitleStrings(osdStrings);
                }
                else if (titleDrawHelper.LastDrawParams != null)
                {
                    // Between rebuilds the margins from the previous draw are reused, keeping
                    // titles still while the offsets change.
                    titleParams.left = titleDrawHelper.LastDrawParams.left;
                    titleParams.top = titleDrawHelper.LastDrawParams.top;
                    titleParams.right = titleDrawHelper.LastDrawParams.right;
                    titleParams.bottom = titleDrawHelper.LastDrawParams.bottom;
                }
                titleMakeCounter++;
                // In this path frame sizes are compared by Representation, in SetStandardTitles by
                // Size.
                lastFrameSize = frameResolution;


				titleParams.TitleAlign = osdSettings.OsdAlign;

				titleDrawHelper.DrawStrings(titleParams);
			}
		}

		/// <summary>
		/// True if any of the six text flags is set; the scale slot does not count.
		/// </summary>
		protected virtual bool IsNeedDrawTitle()
		{
			return osdSettings != null &&
				(osdSettings.IsDateShow ||
				osdSettings.IsTimeShow ||
				osdSettings.IsWeekDayShow ||
				osdSettings.IsDeviceTitleShow ||
				osdSettings.IsVideoBitrateShow ||
				osdSettings.IsVideoFramerateShow);
		}

		/// <summary>
		/// Fills args.Titles without drawing; DrawTitles uses titleIndents, which is refreshed only
		/// here.
		/// </summary>
		protected void SetStandardTitles(PostprocessImageEventArgs args)
		{
			if (osdSettings == null || !osdSettings.IsOsdOn)
			{
				return;
			}

			if (args.PixelFormat != PixelFormat.Format32bppPArgb)
			{
				throw new NotSupportedException(string.Format(ErrorMessages.TitlePixFormatIsNotSupport, args.PixelFormat));
			}

			if (!IsNeedDrawTitle())
			{
				return;
			}

			// Same rebuild rule as SetTitleIntoFrame, but the frame size is compared as Size.
			if (titleMakeCounter > osdSettings.VideoFramerate || titleMakeCounter == 0 || (Size)lastFrameSize != args.Size)
			{
				if (osdSettings.IsDeviceTitleShow)
				{
					osdStrings[0] = osdSettings.DeviceTitle;
				}
				else
				{
					osdStrings[0] = string.Empty;
				}

				if (osdSettings.IsVideoFramerateShow)
				{
					osdStrings[1] = "FPS: " + osdSettings.VideoFramerate.ToString("F1") + " ";
				}
				else
				{
					osdStrings[1] = string.Empty;
				}

				if (osdSettings.IsVideoBitrateShow)
				{
					osdStrings[1] += "Bitrate: " + osdSettings.VideoBitrate.ToString("F0");
				}
				else if (osdSettings.IsVideoFramerateShow)
				{
					osdStrings[1] = "FPS: " + osdSettings.VideoFramerate.ToString("F1") + " ";
				}

				DateTime displayedTime = osdSettings.DisplayedTime;
				if (osdSettings.IsTimeShow)
				{
					osdStrings[2] = displayedTime.ToLongTimeString();
				}
				else
				{
					osdStrings[2] = string.Empty;
				}

				if (osdSettings.IsDateShow)
				{
					osdStrings[3] = displayedTime.ToString("dd MMMM yyyy ", ApplicationEnviroment.ApplicationEnviroment.AppCulture.DateTimeFormat);
				}
				else
				{
					osdStrings[3] = string.Empty;
				}

				if (osdSettings.IsWeekDayShow)
				{
					osdStrings[3] += "(" + displayedTime.ToString("dddd", ApplicationEnviroment.ApplicationEnviroment.AppCulture.DateTimeFormat) + ")";
				}
				else if (osdSettings.IsDateShow)
				{
					osdStrings[3] = displayedTime.ToString("dd MMMM yyyy ", ApplicationEnviroment.ApplicationEnviroment.AppCulture.DateTimeFormat);
				}

				titleIndents.Top = (int)pictureOffsetTop;
				titleIndents.Left = (int)pictureOffsetLeft;
				titleIndents.Right = (int)pictureOffsetRight;
				titleIndents.Bottom = (int)pictureOffsetBottom;
				titleMakeCounter = 0;
			}
			titleMakeCounter++;
			
			lastFrameSize = new VideoResolution(args.Size);

			// Only slots with text set a title, so entries already in args.Titles for empty slots
			// are left alone.
			if (!string.IsNullOrEmpty(osdStrings[0]))
			{
				// Device, FPS and bitrate, and scale titles go top left, or top right when
				// OsdAlign is Right.
				args.Titles[OnScreenTitleType.DeviceName] = new OnScreenTitle((osdSettings.OsdAlign == TitleAlign.Right) ? ContentAlignment.TopRight : ContentAlignment.TopLeft,
					osdStrings[0], osdSettings.TitleColor, osdSettings.TitleFont.Size, osdSettings.TitleFont.Style);
			}

			if (!string.IsNullOrEmpty(osdStrings[1]))
			{
				args.Titles[OnScreenTitleType.FpsBitrate] = new OnScreenTitle((osdSettings.OsdAlign == TitleAlign.Right) ? ContentAlignment.TopRight : ContentAlignment.TopLeft,
					osdStrings[1], osdSettings.TitleColor, osdSettings.TitleFont.Size, osdSettings.TitleFont.Style);
			}

			if (!string.IsNullOrEmpty(osdStrings[2]))
			{
				// Time and date always go bottom right, whatever OsdAlign says.
				args.Titles[OnScreenTitleType.Time] = new OnScreenTitle(ContentAlignment.BottomRight,
					osdStrings[2], osdSettings.TitleColor, osdSettings.TitleFont.Size, osdSettings.TitleFont.Style);
			}

			if (!string.IsNullOrEmpty(osdStrings[3]))
			{
				args.Titles[OnScreenTitleType.Date] = new OnScreenTitle(ContentAlignment.BottomRight,
					osdStrings[3], osdSettings.TitleColor, osdSettings.TitleFont.Size, osdSettings.TitleFont.Style);
			}

			if (!string.IsNullOrEmpty(osdStrings[4]))
			{
				args.Titles[OnScreenTitleType.Scale] = new OnScreenTitle((osdSettings.OsdAlign == TitleAlign.Right) ? ContentAlignment.TopRight : ContentAlignment.TopLeft,
					osdStrings[4], osdSettings.TitleColor, osdSettings.TitleFont.Size, osdSettings.TitleFont.Style);
			}
		}

		protected void DrawTitles(PostprocessImageEventArgs args)
		{
			OnScreenTitlesRenderer.DrawTitles(args, titleIndents);
		}

		public void UpdateOSD(IAMTextOverlay opt)
		{
			// Replaces the settings; an existing titleDrawHelper keeps the colour and font it was
			// created with.
			osdSettings = new GroundOsdSettings(opt, streamInfo);
		}
		#region IDisposable Members

		/// <summary>
		/// Runs only once: the flag is set under the lock before any teardown.
		/// </summary>
		public virtual void Dispose()
		{
			lock (isDisposed)
			{
				if ((bool)isDisposed)
					return;
				isDisposed = true;
			}

			if (_status != PlayerStatus.Stop)
			{
				// Stop is virtual, so a derived player's own stop runs here.
				Stop();
			}

			if (parentControl != null)
			{
				try
				{
					// Detaches through SetPlayWnd so the Resize handler is removed; a failure is
					// published and teardown continues.
					SetPlayWnd(IntPtr.Zero);
				}
				catch (Exception ex)
				{
					ExceptionManager.Publish(new VideoPlayerDisposeException(this.playerId, ex));
				}
			}

			if (playerEndDisposing != null)
			{
				// Handlers are called one by one so a throwing handler does not keep later ones
				// from running.
				foreach (PlayerEndDisposingHandler handler in playerEndDisposing.GetInvocationList())
				{
					try
					{
						handler(this);
					}
					catch (Exception ex)
					{
						ExceptionManager.Publish(new PlayerEndDisposingProcessingException(ex));
					}
				}
			}
			if (titleDrawHelper != null)
			{
				try
				{
					// Failures while releasing the title drawer are ignored; the reference is
					// cleared either way.
					titleDrawHelper.Dispose();
				}
				catch
				{
				}
				finally
				{
					titleDrawHelper = null;
				}
			}
        }

		#endregion
		#region IVideoPlayer Members

		public virtual Rectangle ZoomRect { get; set; }

		public virtual Bitmap GetPicture(bool originalResolutionPreferred = false)
		{
			// The base player has no picture to return.
			return null;
		}

		#endregion
        #region Events
		public event EventHandler<PostprocessImageEventArgs> PostprocessImage;

		protected void OnPostprocessImage(PostprocessImageEventArgs args)
		{
			var ppi = PostprocessImage;
			if (ppi != null)
			{
				// Each handler is isolated; its exception is published with the event name and the
				// rest still run.
				foreach (EventHandler<PostprocessImageEventArgs> handler in ppi.GetInvocationList())
				{
					try
					{
						handler(this, args);
					}
					catch (Exception ex)
					{
						ExceptionManager.Publish(new GeneralEventProcessingException("PostprocessImage", this, ex));
					}
				}
			}
		}
		/// <summary>
		/// Критическая ошибка (ошибки передачи, декодирования данных и т. д.).
		/// </summary>
		public event CriticalErrorHandler CriticalError
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				// Removing before adding means a delegate is subscribed at most once; Synchronized
				// locks the instance while subscriptions change.
				criticalError -= value;
				criticalError += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				criticalError -= value;
			}
		}

		/// <summary>
		/// Плеер закончил освобождать ресурсы (последнее событие, перед вызовом деструктора).
		/// </summary>
		public event PlayerEndDisposingHandler PlayerEndDisposing
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				playerEndDisposing -= value;
				playerEndDisposing += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				playerEndDisposing -= value;
			}
		}

		/// <summary>
		/// Разрешение окна для оверлея
		/// </summary>
		public event EventHandler<VideoResolutionChangeEventArgs> OverlayResolutionChanged;

		private void OnOverlayResolutionChanged(VideoResolution overlayResolution)
		{
			// Copied to a local so a concurrent unsubscribe cannot null it between the check and
			// the call.
			EventHandler<VideoResolutionChangeEventArgs> videoResolutionChanged = OverlayResolutionChanged;
			if (videoResolutionChanged != null)
			{
				videoResolutionChanged(this, new VideoResolutionChangeEventArgs(overlayResolution));
			}
		}

		public event EventHandler PlayerFailed;

		protected void OnPlayerFailed()
		{
			var playerFailed = PlayerFailed;
			if (playerFailed != null)
			{
				// Raised with a VideoResolutionChangeEventArgs created without arguments.
				playerFailed(this, new VideoResolutionChangeEventArgs());
			}
		}
		#endregion
	}
	#endregion

	/// <summary>
	/// Настройки для наложения текста на изображение
	/// </summary>
	public class OsdSettings : IDisposable
	{
		/// <summary>
		/// OSD is on by default while all text flags are off, so nothing is drawn until a flag is
		/// set.
		/// </summary>
		private bool isOsdOn = true;

        private bool isDeviceTitleShow;
        private bool isDateShow;
        private bool isTimeShow;
        private bool isWeekDayShow;
        private bool isVideoBitrateShow;
        private bool isVideoFramerateShow;

        private Color titleColor = Color.White;
        /// <summary>
        /// Default title font is Arial 9.
        /// </summary>
        private Font titleFont = new Font("Arial", 9);

		private TitleAlign osdAlign;

		public bool IsOsdOn
		{
			get { return isOsdOn; }
			set { isOsdOn = value; }
		}

		public virtual bool IsDeviceTitleShow
		{
			get { return isDeviceTitleShow; }
			set { isDeviceTitleShow = value; }
		}

		public virtual bool IsDateShow
		{
			get { return isDateShow; }
			set { isDateShow = value; }
		}

		public virtual bool IsTimeShow
		{
			get { return isTimeShow; }
			set { isTimeShow = value; }
		}

		public virtual bool IsWeekDayShow
		{
			get { return isWeekDayShow; }
			set { isWeekDayShow = value; }
		}

		public virtual bool IsVideoBitrateShow
		{
			get { return isVideoBitrateShow; }
			set { isVideoBitrateShow = value; }
		}

		public virtual bool IsVideoFramerateShow
		{
			get { return isVideoFramerateShow; }
			set { isVideoFramerateShow = value; }
		}

		/// <summary>
		/// Base values are empty text, zero rates and the current time; with framerate 0 the
		/// strings are rebuilt every frame.
		/// </summary>
		public virtual string DeviceTitle
		{
			get { return ""; }
		}

		public virtual double VideoBitrate
		{
			get { return 0; }
		}

		public virtual double VideoFramerate
		{
			get { return 0; }
		}

		public virtual DateTime DisplayedTime
		{
			get { return DateTime.Now; }
		}

		public Color TitleColor
		{
			get { return titleColor; }
			set { titleColor = value; }
		}

		public Font TitleFont
		{
			get { return titleFont; }
			set { titleFont = value; }
		}

		public TitleAlign OsdAlign
		{
			get { return osdAlign; }
			set { osdAlign = value; }
		}

		/// <summary>
		/// Releases nothing, including the title font.
		/// </summary>
		public virtual void Dispose()
		{
		}
	}
}
