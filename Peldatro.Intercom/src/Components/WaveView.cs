/*
 * Displays an audio recording as an amplitude envelope, with a seconds scale, a horizontal
 * scrollbar and a translucent selection window that can be dragged or resized with the mouse.
 * Assigning AudioData runs AnalyzeAudio, which averages the prepared samples into one value per
 * pixel column, scales them to the control height, sets up the scrollbar and places a five-second
 * window; the window's span is then sent to the audio object through SelectFragment. The column
 * offset _displayStartIndex, _samplesPerPixel and _pixelsInSecond are shared by painting,
 * scrolling and mouse handling, and the last two are derived in AnalyzeAudio, so the sizing
 * properties and control size have to be set before the audio. Scrolling and
 * CheckSlideWindowPosition convert window pixels to sample indexes and re-select, while the mouse
 * handlers move or resize the window and scroll one second at a time at the edges. Failures are
 * published and set an error flag that makes OnPaint show only an error message.
 */
namespace Peldatro.Intercom.Components {

    using System;
    using System.Windows.Forms;
    using System.Drawing;

    using System.Media;

    using Microsoft.ApplicationBlocks.ExceptionManagement;

    
    public class WaveView:UserControl 
    {
        /// <summary>
        /// Получает или задает дискретизацию аудио.
        /// </summary>
        public int SamplesPerSecond { get; set; }
        /// <summary>
        /// Получает или задает количество байт на сэмпл аудио.
        /// </summary>
        public int BytesPerSample { get; set; }
        /// <summary>
        /// Получает или задает максимальный размер обрабатываемого аудио.
        /// </summary>
        public int MaxAudioSize { get; set; }
        /// <summary>
        /// Получает или задает количество секунд аудио, отображающегося на полотне.
        /// </summary>
        public int SecondsInView { get; set; }

        /// <summary>
        /// Horizontal pixels per second of audio, computed by AnalyzeAudio as SamplesPerSecond
        /// divided by _samplesPerPixel. It spaces the second ticks, sets the one-second auto-scroll
        /// step and gives the minimum window width.
        /// </summary>
        private int _pixelsInSecond;
        /// <summary>
        /// Audio samples folded into one pixel column. Every pixel-to-sample conversion in the
        /// control multiplies by it.
        /// </summary>
        private int _samplesPerPixel;
        /// <summary>
        /// Height in pixels of the time scale strip above the selection window; the window paddings
        /// are offset from it.
        /// </summary>
        private int _scaleHeight = 19;
        /// <summary>
        /// Only every fifth second mark gets a numeric label.
        /// </summary>
        private int _scaleNumStep = 5;
        /// <summary>
        /// Inset of the amplitude drawing, 6 pixels further in vertically than the window area.
        /// </summary>
        private Padding _wavePadding;
        /// <summary>
        /// Inset of the selection window area. Its left value is the origin subtracted from window
        /// x coordinates when they are converted to columns and samples.
        /// </summary>
        private Padding _windowPadding;
        private Padding _scalePadding;
        private Font _scaleFontNormal;
        private Font _scaleFontBold;

        /// <summary>
        /// All drawing colours default to the system control colour.
        /// </summary>
        private Color _frameColor = SystemColors.Control;
        private Color _scaleColor = SystemColors.Control;
        private Color _waveColor = SystemColors.Control;
        private Color _windowColor = SystemColors.Control;
        /// <summary>
        /// Alpha of the window fill, out of 255, so the wave stays visible under the selection.
        /// </summary>
        private byte _windowAlpha = 25;

        /// <summary>
        /// Selection window in control coordinates. Its left and right edges, offset by
        /// _displayStartIndex, map to the selected sample range.
        /// </summary>
        private Rectangle _slideWindow;       
        /// <summary>
        /// Width bounds of the window in pixels, set by AnalyzeAudio to one second and to
        /// MaxAudioSize expressed in columns.
        /// </summary>
        private int _windowMinWidth;
        private int _windowMaxWidth;
        /// <summary>
        /// Drag mode flags, set on a left-button press and cleared on release; MouseDown sets at
        /// most one of them.
        /// </summary>
        private bool _windowSliding;
        private bool _windowLeftBorderSliding;
        private bool _windowRightBorderSliding;

        /// <summary>
        /// One averaged amplitude per pixel column, scaled so the largest value equals half the
        /// wave area height, and drawn symmetrically around the centre line.
        /// </summary>
        private short[] _displayData;
        /// <summary>
        /// Number of visible columns: the control width less the wave paddings.
        /// </summary>
        private int _displaySampleCount;
        /// <summary>
        /// Columns that hold real audio, counted by AnalyzeAudio. Entries after it stay zero when
        /// the audio is shorter than one view.
        /// </summary>
        private int _actualDisplaySampleCount;
        /// <summary>
        /// Index of the first visible column, kept in step with the scrollbar value. Adding a
        /// window x coordinate and subtracting the window left padding gives an absolute column.
        /// </summary>
        private int _displayStartIndex;

        /// <summary>
        /// When true, OnPaint draws only the error text. It is set by caught exceptions and
        /// whenever SelectFragment returns false.
        /// </summary>
        private bool _controlError = false;
        /// <summary>
        /// Возвращает состояние активности ошибок в работе компонента.
        /// </summary>
        public bool HasError
        {
            get
            {
                return _controlError;
            }
        }

        /// <summary>
        /// Source of the prepared samples and receiver of every selected sample range.
        /// </summary>
        private IntercomAudioPrepair _audioData;
        /// <summary>
        /// Задает обрабатываемое аудио, содержащееся в <see cref="IntercomAudioPrepair"/>.
        /// </summary>
        public IntercomAudioPrepair AudioData
        {
            set
            {
                // A null value makes AnalyzeAudio return early and the following call throw. That
                // exception, like any other here, is only published, and the error flag keeps its
                // previous value.
                try
                {
                    _audioData = value;
                    AnalyzeAudio();
                    // Selects the samples under the initial window, each edge mapped as
                    // (_displayStartIndex + x - left padding) * _samplesPerPixel. For example,
                    // start 0, window left 10 and width 70 with 539 samples per column give 0 to
                    // 37730. A false result switches the control to its error display.
                    _controlError = !(_audioData.SelectFragment(
                                (_displayStartIndex + _slideWindow.Left - _windowPadding.Left) * _samplesPerPixel,
                                (_displayStartIndex + _slideWindow.Right - _windowPadding.Left) * _samplesPerPixel,
                                false)
                            );
                }
                catch (Exception wvsdExc)
                {
                    ExceptionManager.Publish(
                        new WaveViewSetAudioDataException(
                            "WaveView.AudioData",
                            wvsdExc));
                }
            }
        }

        /// <summary>
        /// Mouse position at the press, and the window's left edge, right edge or location at that
        /// moment; both are null when no drag is in progress.
        /// </summary>
        private Point? _mDownCoord = null;
        private Point? _moveStartCoord = null;

        /// <summary>
        /// Создает новый экземпляр объекта <see cref="WaveView"/> без подготовленного аудио.
        /// </summary>
        public WaveView()
        {
            try
            {
                // Defaults: 8000 samples per second, 2 bytes each, 30 seconds across the view, and
                // 102400 bytes, which bounds the window width.
                SamplesPerSecond = 8000;
                BytesPerSample = 2;
                SecondsInView = 30;
                MaxAudioSize = 1024 * 100;

                InitializeComponent();
                // User painting with double buffering means every Refresh redraws the whole
                // control off-screen in OnPaint before showing it.
                SetStyle(ControlStyles.UserPaint, true);
                SetStyle(ControlStyles.AllPaintingInWmPaint, true);
                SetStyle(ControlStyles.OptimizedDoubleBuffer, true);

                // The paddings read the scrollbar height, so they must follow InitializeComponent.
                // With the 21-pixel scrollbar, the window area is inset 22 from the top and 24
                // from the bottom, and the wave a further 6 on each side.
                _windowPadding = new Padding(10, _scaleHeight + 3, 10, scroll.Height + 3);
                _wavePadding = new Padding(10, _windowPadding.Top + 6, 10, _windowPadding.Bottom + 6);
                _scalePadding = new Padding(10, 0, 10, _scaleHeight);

                _scaleFontNormal = new Font(new FontFamily("Segoe UI"), 8, FontStyle.Regular, GraphicsUnit.Point, 0);
                _scaleFontBold = new Font(new FontFamily("Segoe UI"), 9, FontStyle.Bold, GraphicsUnit.Point, 0);

                // With the designer width of 465, this gives 445 columns.
                _displaySampleCount = Width - _wavePadding.Left - _wavePadding.Right;
            }
            catch (Exception newWvExc)
            {
                // The control stays in error display until a later SelectFragment call succeeds
                // and clears the flag.
                _controlError = true;
                ExceptionManager.Publish(new WaveViewCreateException("WaveView.WaveView", newWvExc));
            }
        }

        
        /// <summary>
        /// Gets or sets the size of the control.
        /// </summary>
        /// <value>The size of the control.</value>
        /// <returns>A <see cref="T:System.Drawing.Size"/> that represents the height and width of the control in pixels.</returns>
        public new Size Size
        {
            get
            {
                return base.Size;
            }
            set
            {
                base.Size = value;
                // The column count is recomputed only when the size is assigned through this
                // member, because it hides the base property rather than overriding it.
                // AnalyzeAudio derives the scale from this count, so sizing should come before
                // setting the audio.
                _displaySampleCount = Width - _wavePadding.Left - _wavePadding.Right;
            }
        }

        /// <summary>
        /// Проверяет позицию окна выделения на граничное выделение аудио.
        /// </summary>
        public void CheckSlideWindowPosition()
        {
            try
            {
                // Sample index of the window's left edge: the absolute column times the samples
                // per column.
                int computedStartIndex = (_displayStartIndex + _slideWindow.Left - _windowPadding.Left) * _samplesPerPixel;
                int copmutedEndIndex = (_displayStartIndex + _slideWindow.Right - _windowPadding.Left) * _samplesPerPixel;

                // If the window starts past the end of the audio, it is moved so its left edge
                // sits one second before the last real column, keeping its width. For example,
                // with 186 real columns, no scroll and 14 pixels per second, the new left is 186 -
                // 0 - 14 + 10 = 182.
                if (computedStartIndex > (_audioData.TotalBytes / BytesPerSample))
                {
                    _slideWindow = new Rectangle(
                                        _actualDisplaySampleCount - _displayStartIndex - _pixelsInSecond + _windowPadding.Left,
                                        _slideWindow.Top,
                                        _slideWindow.Width,
                                        _slideWindow.Height
                                    );
                }
                // Recomputed after the possible move, so the selection matches the window as
                // drawn.
                computedStartIndex = (_displayStartIndex + _slideWindow.Left - _windowPadding.Left) * _samplesPerPixel;
                copmutedEndIndex = (_displayStartIndex + _slideWindow.Right - _windowPadding.Left) * _samplesPerPixel;
                _controlError = !(_audioData.SelectFragment(
                                    computedStartIndex,
                                    copmutedEndIndex,
                                    false)
                                );

                Refresh();
            }
            catch (Exception cswpExc)
            {
                _controlError = true;
                ExceptionManager.Publish(
                    new WaveViewSWPosException(
                        "WaveView.CheckSlideWindowPosition",
                        cswpExc));
            }
        }

        /// <summary>
        /// Draws the frame, then either the error text alone, or the wave, the selection window
        /// with its edge captions, and the time scale. Before AnalyzeAudio has produced
        /// _displayData, only the frame is drawn.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                Pen framePen = new Pen(_frameColor);
                // The frame starts just below the time scale strip.
                e.Graphics.DrawRectangle(framePen, 0, _scalePadding.Bottom, Width - 1, Height - 1);
                framePen.Dispose();

                if (_controlError)
                {
                    Brush wvDisplayErrorBrush = new SolidBrush(SystemColors.Control);
                    Font wvDisplayErrorFont = new Font(new FontFamily("Segoe UI"), 16, FontStyle.Regular, GraphicsUnit.Point, 0);
                    RectangleF wvDisplayErrorRect = new RectangleF(
                        0,
                        0,
                        Width,
                        Height);
                    StringFormat wvErrorStringFormat = StringFormat.GenericDefault;
                    wvErrorStringFormat.Alignment = StringAlignment.Center;
                    wvErrorStringFormat.LineAlignment = StringAlignment.Center;

                    e.Graphics.DrawString(ErrorMessages.WaveViewDisplayError,
                        wvDisplayErrorFont,
                        wvDisplayErrorBrush,
                        wvDisplayErrorRect,
                        wvErrorStringFormat);

                    wvDisplayErrorBrush.Dispose();
                    wvDisplayErrorFont.Dispose();
                    return;
                }

                if (_displayData != null)
                {
                    StringFormat scaleStringFormat = StringFormat.GenericDefault;
                    scaleStringFormat.Alignment = StringAlignment.Center;
                    scaleStringFormat.LineAlignment = StringAlignment.Center;

                    Pen axeAndWavePen = new Pen(_waveColor);

                    // Vertical centre of the wave area. Each column is drawn as a vertical line
                    // extending its scaled amplitude above and below this line.
                    int offsetY = _wavePadding.Top + ((Height - _wavePadding.Top - _wavePadding.Bottom) / 2);
                    e.Graphics.DrawLine(axeAndWavePen, _wavePadding.Left - 5, offsetY, Width - _wavePadding.Right + 5, offsetY);

                    // Only the visible slice of _displayData is drawn. The scrollbar maximum of
                    // samplesDataCount - _displaySampleCount keeps this range inside the array.
                    for (int i = _displayStartIndex; i < _displayStartIndex + _displaySampleCount; i++)
                    {
                        Point p1 = new Point(i - _displayStartIndex + _wavePadding.Left, offsetY - _displayData[i]);
                        Point p2 = new Point(i - _displayStartIndex + _wavePadding.Left, offsetY + _displayData[i]);

                        e.Graphics.DrawLine(axeAndWavePen, p1, p2);
                    }
                    axeAndWavePen.Dispose();

                    Pen windowBorderPen = new Pen(_windowColor);
                    Brush windowBorderBrush = new SolidBrush(_windowColor);
                    // Fills with the window colour at _windowAlpha transparency.
                    Brush windowFillBrush = new SolidBrush(Color.FromArgb(_windowAlpha, _windowColor.R, _windowColor.G, _windowColor.B));
                    float caption_divider;
                    // Seconds at the window's left edge: the scroll offset in whole seconds of
                    // columns, plus the window offset converted through samples. For example,
                    // start 140, left 80, 14 pixels per second and 539 samples per column give 10
                    // + 70 * 539 / 8000 = 10 + 4 = 14.
                    int caption_seconds = (_displayStartIndex / _pixelsInSecond) + (_slideWindow.Left - _windowPadding.Left) * _samplesPerPixel / SamplesPerSecond;
                    string caption_string = "";
                    TimeSpan caption_timeSpan = new TimeSpan(0, 0, caption_seconds);
                    // Minutes are shown only from one minute on, and only when the window is at
                    // least two seconds wide. The divider sets the caption box half-width in
                    // seconds of pixels: 0.9 for mm:ss and 0.5 for ss.
                    if (caption_timeSpan.TotalMinutes >= 1 && _slideWindow.Width >= (_pixelsInSecond * 2))
                    {
                        caption_string = caption_timeSpan.ToString("mm\\:ss");
                        caption_divider = 0.9f;
                    }
                    else
                    {
                        caption_string = caption_timeSpan.ToString("ss");
                        caption_divider = 0.5f;
                    }
                    // Caption box centred on the left edge, in the top strip, 12 pixels high with
                    // the 19-pixel scale height.
                    RectangleF cwp_l_r = new RectangleF(
                                    _slideWindow.Left - _pixelsInSecond * caption_divider,
                                    0,
                                    _pixelsInSecond * caption_divider * 2,
                                    _scalePadding.Bottom - 7);
                    // Same computation for the right edge.
                    caption_seconds = (_displayStartIndex / _pixelsInSecond) + (_slideWindow.Right - _windowPadding.Left) * _samplesPerPixel / SamplesPerSecond;
                    string caption_r_string = "";
                    caption_timeSpan = new TimeSpan(0, 0, caption_seconds);
                    if (caption_timeSpan.TotalMinutes >= 1 && _slideWindow.Width >= (_pixelsInSecond * 2))
                    {
                        caption_r_string = caption_timeSpan.ToString("mm\\:ss");
                        caption_divider = 0.9f;
                    }
                    else
                    {
                        caption_r_string = caption_timeSpan.ToString("ss");
                        caption_divider = 0.5f;
                    }
                    RectangleF cwp_r_r = new RectangleF(
                                    _slideWindow.Right - _pixelsInSecond * caption_divider,
                                    0,
                                    _pixelsInSecond * caption_divider * 2,
                                    _scalePadding.Bottom - 7);

                    // The fill is drawn first, so the border and captions stay on top.
                    e.Graphics.FillRectangle(windowFillBrush, _slideWindow);
                    e.Graphics.DrawRectangle(windowBorderPen, _slideWindow);

                    e.Graphics.DrawString(
                        caption_string,
                        _scaleFontBold,
                        windowBorderBrush,
                        cwp_l_r,
                        scaleStringFormat);
                    e.Graphics.DrawString(
                        caption_r_string,
                        _scaleFontBold,
                        windowBorderBrush,
                        cwp_r_r,
                        scaleStringFormat);
                    windowBorderPen.Dispose();
                    windowBorderBrush.Dispose();
                    windowFillBrush.Dispose();


                    Pen scalePen = new Pen(_scaleColor);
                    Brush scaleBrush = new SolidBrush(_scaleColor);

                    // First whole second at or after the visible start, with the quotient rounded
                    // up. For example, start 20 at 14 pixels per second gives 1, which is raised
                    // to 2, so the first tick is at x = 10 + 28 - 20 = 18.
                    int startSec = _displayStartIndex / _pixelsInSecond;
                    if (startSec * _pixelsInSecond < _displayStartIndex)
                    {
                        startSec++;
                    }
                    int StartX = _scalePadding.Left + startSec * _pixelsInSecond - _displayStartIndex;
                    // Draws one short tick per second until the right scale padding.
                    while (StartX < (Width - _scalePadding.Right))
                    {
                        e.Graphics.DrawLine(
                            scalePen,
                            StartX, _scalePadding.Bottom - 2,
                            StartX, _scalePadding.Bottom - 4);

                        // Labels every _scaleNumStep seconds, using a box of 0.8 seconds
                        // half-width for mm:ss labels.
                        if (startSec % _scaleNumStep == 0)
                        {
                            string cap_string = "";
                            caption_timeSpan = new TimeSpan(0, 0, startSec);
                            if (caption_timeSpan.TotalMinutes >= 1)
                            {
                                cap_string = caption_timeSpan.ToString("mm\\:ss");
                                caption_divider = 0.8f;
                            }
                            else
                            {
                                cap_string = caption_timeSpan.ToString("ss");
                                caption_divider = 0.5f;
                            }
                            RectangleF caption_rect = new RectangleF(
                                StartX - _pixelsInSecond * caption_divider,
                                2,
                                _pixelsInSecond * caption_divider * 2,
                                _scalePadding.Bottom - 9);
                            // A label overlapping either window caption is skipped. The counters
                            // still advance before continue, so the loop moves on to the next
                            // second.
                            if (caption_rect.IntersectsWith(cwp_l_r) || caption_rect.IntersectsWith(cwp_r_r))
                            {
                                startSec++;
                                StartX += _pixelsInSecond;
                                continue;
                            }

                            e.Graphics.DrawString(
                                cap_string,
                                _scaleFontNormal,
                                scaleBrush,
                                caption_rect,
                                scaleStringFormat);
                        }

                        startSec++;
                        StartX += _pixelsInSecond;
                    }
                    scalePen.Dispose();
                    scaleBrush.Dispose();
                }
            }
            catch (Exception wvopExc)
            {
                // After any paint failure, the next paint shows only the error text.
                _controlError = true;
                ExceptionManager.Publish(
                    new WaveViewPaintException(
                        "WaveView.OnPaint",
                        wvopExc));
            }
        }
        /// <summary>
        /// Rebuilds _displayData from the prepared samples and resets scrolling and the selection
        /// window. It must run after the size and audio properties are final.
        /// </summary>
        private void AnalyzeAudio()
        {
            if (_audioData == null)
            {
                return;
            }

            try
            {
                short[] data = _audioData.GetPreparedAudio_short();

                int samplesInView = SamplesPerSecond * SecondsInView;
                // With 30 seconds at 8000 Hz over 445 columns: 240000 / 445 = 539 samples per
                // column, and 8000 / 539 = 14 pixels per second, both by integer division.
                _samplesPerPixel = samplesInView / _displaySampleCount;
                _pixelsInSecond = SamplesPerSecond / _samplesPerPixel;
                // At least one full view of columns. For example, 100000 samples give ceil(185.5)
                // = 186, which is raised to 445, while 500000 samples give 928 columns.
                int samplesDataCount = (int)Math.Max(Math.Ceiling((double)data.Length / _samplesPerPixel), _displaySampleCount);
                _displayData = new short[samplesDataCount];
                _actualDisplaySampleCount = 0;

                for (int i = 0; i < samplesDataCount; i++)
                {
                    int end = Math.Min((i + 1) * _samplesPerPixel, data.Length);
                    int sum = 0;
                    for (int j = i * _samplesPerPixel; j < end; j++)
                    {
                        // Math.Abs throws OverflowException for short.MinValue, so such samples
                        // are first raised by one, writing back into data.
                        if (data[j] == short.MinValue)
                        {
                            data[j]++;
                        }
                        // The sum of up to 539 absolute values, at most 539 * 32767, fits in an
                        // int.
                        sum += Math.Abs(data[j]);
                    }
                    // Mean absolute amplitude, divided by the full bucket size even for a short
                    // final bucket.
                    _displayData[i] = (short)((double)sum / _samplesPerPixel);

                    // From i = 3 on, the previous column is replaced by the mean of its neighbours
                    // when it is above 1.25 times both, or below 1.25 times both. Columns 0 and 1
                    // are never changed.
                    if (i > 2)
                    {
                        if ((_displayData[i - 1] > (_displayData[i - 2] * 1.25) && _displayData[i - 1] > (_displayData[i] * 1.25)) ||
                            (_displayData[i - 1] < (_displayData[i - 2] * 1.25) && _displayData[i - 1] < (_displayData[i] * 1.25)))
                        {
                            _displayData[i - 1] = (short)((_displayData[i - 2] + _displayData[i]) / 2);
                        }
                    }

                    _actualDisplaySampleCount++;
                    // A bucket with fewer than _samplesPerPixel - 1 samples means the data has run
                    // out, so the loop stops. With 100000 samples, column 185 holds 285 samples,
                    // so the loop ends with 186 real columns and the rest zero.
                    if ((end - (i * _samplesPerPixel)) < (_samplesPerPixel - 1))
                    {
                        break;
                    }

                }
                short max = short.MinValue;
                for (int i = 0; i < _displayData.Length; i++)
                {
                    if (max < _displayData[i])
                    {
                        max = _displayData[i];
                    }
                }
                // Scales the largest column to half the wave area height. At the designer height
                // of 81, the area is 81 - 28 - 30 = 23 pixels, so the peak is drawn 11 pixels
                // above and below the centre.
                double coef = ((double)(Height - _wavePadding.Top - _wavePadding.Bottom) / (double)max) / 2;
                for (int i = 0; i < _displayData.Length; i++)
                {
                    _displayData[i] = (short)(_displayData[i] * coef);
                }

                // Scroll range in columns. It is zero for audio that fits in one view, which
                // disables the bar; LargeChange is half a view, capped by the range.
                scroll.Minimum = 0;
                scroll.Value = 0;
                // Reset together with scroll.Value, because scroll_Scroll only adds deltas.
                _displayStartIndex = 0;
                scroll.Maximum = samplesDataCount - _displaySampleCount;
                scroll.SmallChange = Math.Min(samplesDataCount - _displaySampleCount, 1);
                scroll.LargeChange = Math.Min(samplesDataCount - _displaySampleCount, _displaySampleCount / 2);
                if (scroll.Minimum == scroll.Maximum)
                {
                    scroll.Enabled = false;
                }
                else
                {
                    scroll.Enabled = true;
                }

                // Initial window: five seconds wide (70 pixels at 14 pixels per second) at the
                // left of the window area, spanning its full height.
                _slideWindow = new Rectangle(
                    _windowPadding.Left,
                    _windowPadding.Top,
                    5 * _pixelsInSecond,
                    Height - _windowPadding.Top - _windowPadding.Bottom);
                _windowMinWidth = _pixelsInSecond;
                // Maximum width is MaxAudioSize in samples expressed in columns: 102400 / 2 / 539
                // = 94 pixels with the defaults.
                _windowMaxWidth = MaxAudioSize / BytesPerSample / _samplesPerPixel;

                Refresh();
            }
            catch (Exception wvaaExc)
            {
                _controlError = true;
                ExceptionManager.Publish(
                    new WaveViewAnalyzeAudioException(
                        "WaveView.AnalyzeAudio",
                        wvaaExc));
            }
        }

        private void scroll_Scroll(object sender, System.Windows.Forms.ScrollEventArgs e)
        {
            try
            {
                // Adding the delta keeps _displayStartIndex following the bar. The window keeps
                // its screen position, so the selected samples move with the content and are
                // re-selected.
                _displayStartIndex += e.NewValue - e.OldValue;
                _controlError = !(_audioData.SelectFragment(
                                (_displayStartIndex + _slideWindow.Left - _windowPadding.Left) * _samplesPerPixel,
                                (_displayStartIndex + _slideWindow.Right - _windowPadding.Left) * _samplesPerPixel,
                                false)
                            );

                Refresh();
            }
            catch (Exception wvsExc)
            {
                _controlError = true;
                ExceptionManager.Publish(
                    new WaveViewScrollException(
                        "WaveView.scroll_Scroll",
                        wvsExc));
            }
        }

        /// <summary>
        /// A left press within 2 pixels of the left edge starts left-border resizing; otherwise,
        /// near the right edge it starts right-border resizing. The press point and the starting
        /// edge are stored.
        /// </summary>
        private void WaveView_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.Button == MouseButtons.Left)
                {
                    if (e.Location.Y >= _slideWindow.Top && e.Location.Y <= _slideWindow.Bottom)
                    {
                        if (e.Location.X >= _slideWindow.Left - 2 && e.Location.X <= _slideWindow.Left + 2)
                        {
                            _mDownCoord = e.Location;
                            _moveStartCoord = new Point(_slideWindow.Left, _slideWindow.Y);
                            _windowLeftBorderSliding = true;
                        }
                        else
                            if (e.Location.X >= _slideWindow.Right - 2 && e.Location.X <= _slideWindow.Right + 2)
                            {
                                _mDownCoord = e.Location;
                                _moveStartCoord = new Point(_slideWindow.Right, _slideWindow.Y);
                                _windowRightBorderSliding = true;
                            }
                    }
                    // A press inside the window that is not on a border starts moving it.
                    // Rectangle.Contains excludes the right edge, and the border checks come
                    // first.
                    if (_slideWindow.Contains(e.Location) && (!_windowLeftBorderSliding) && (!_windowRightBorderSliding))
                    {
                        _mDownCoord = e.Location;
                        _moveStartCoord = _slideWindow.Location;
                        _windowSliding = true;
                    }
                }
            }
            catch (Exception wvmdExc)
            {
                _controlError = true;
                ExceptionManager.Publish(
                    new WaveViewMouseDownException(
                        "WaveView.WaveView_MouseDown",
                        wvmdExc));
            }
        }

        private void WaveView_MouseUp(object sender, MouseEventArgs e)
        {
            // Ends any drag by clearing the stored points and all three mode flags.
            _mDownCoord = null;
            _moveStartCoord = null;
            _windowSliding = false;
            _windowLeftBorderSliding = false;
            _windowRightBorderSliding = false;
        }

        private void WaveView_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                // Shows the resize cursor over either vertical border, within the window's
                // vertical span.
                if (e.Location.Y >= _slideWindow.Top && e.Location.Y <= _slideWindow.Bottom)
                {
                    if (e.Location.X >= _slideWindow.Left - 2 && e.Location.X <= _slideWindow.Left + 2)
                    {
                        Cursor.Current = Cursors.SizeWE;
                    }
                    else
                        if (e.Location.X >= _slideWindow.Right - 2 && e.Location.X <= _slideWindow.Right + 2)
                        {
                            Cursor.Current = Cursors.SizeWE;
                        }
                }

                if (_mDownCoord != null)
                {
                    if (_windowSliding)
                    {
                        // The shift is measured from the press point and applied to the window
                        // location saved at that moment.
                        int shiftX = e.Location.X - _mDownCoord.Value.X;
                        Point nextPos = new Point(_moveStartCoord.Value.X + shiftX, _moveStartCoord.Value.Y);

                        // Past the left inner edge, the window stays put and the content scrolls
                        // back one second instead, if the scrollbar range allows. Setting
                        // scroll.Value in code does not raise Scroll, so _displayStartIndex is
                        // adjusted here as well. Each further move while past the edge scrolls
                        // another second.
                        if (nextPos.X < _windowPadding.Left)
                        {
                            shiftX = -_pixelsInSecond;
                            if (scroll.Value + shiftX >= scroll.Minimum && scroll.Value + shiftX <= scroll.Maximum)
                            {
                                scroll.Value += shiftX;
                                _displayStartIndex += shiftX;
                            }
                        }
                        else
                            if (nextPos.X + _slideWindow.Width > Width - _windowPadding.Right)
                            {
                                // Same at the right inner edge, scrolling forward one second.
                                shiftX = _pixelsInSecond;
                                if (scroll.Value + shiftX >= scroll.Minimum && scroll.Value + shiftX <= scroll.Maximum)
                                {
                                    scroll.Value += shiftX;
                                    _displayStartIndex += shiftX;
                                }
                            }
                            else
                            {
                                _slideWindow.Location = nextPos;
                            }
                    }
                    else
                        if (_windowLeftBorderSliding)
                        {
                            int shiftX = e.Location.X - _mDownCoord.Value.X;
                            Point nextPos = new Point(_moveStartCoord.Value.X + shiftX, _moveStartCoord.Value.Y);

                            // The new left edge is clamped so the width stays between
                            // _windowMinWidth and _windowMaxWidth, with the right edge fixed.
                            if (_slideWindow.Right - nextPos.X > _windowMaxWidth)
                            {
                                nextPos = new Point(_slideWindow.Right - _windowMaxWidth, _slideWindow.Y);
                            }
                            else
                                if (_slideWindow.Right - nextPos.X < _windowMinWidth)
                                {
                                    nextPos = new Point(_slideWindow.Right - _windowMinWidth, _slideWindow.Y);
                                }

                            // Beyond the left inner edge, the content scrolls back one second and
                            // the window widens by that amount on screen. Its right edge stays on
                            // the same audio column, since (start - 14) + (right + 14) is
                            // unchanged.
                            if (nextPos.X < _windowPadding.Left)
                            {
                                shiftX = -_pixelsInSecond;
                                if (scroll.Value + shiftX >= scroll.Minimum && scroll.Value + shiftX <= scroll.Maximum)
                                {
                                    scroll.Value += shiftX;
                                    _displayStartIndex += shiftX;
                                    _slideWindow = new Rectangle(
                                        _slideWindow.Left,
                                        _slideWindow.Top,
                                        _slideWindow.Width - shiftX,
                                        _slideWindow.Height);
                                }
                            }
                            else
                            {
                                _slideWindow = new Rectangle(nextPos, new Size(_slideWindow.Right - nextPos.X, _slideWindow.Height));
                            }

                        }
                        else
                            if (_windowRightBorderSliding)
                            {
                                int shiftX = e.Location.X - _mDownCoord.Value.X;
                                Point nextPos = new Point(_moveStartCoord.Value.X + shiftX, _moveStartCoord.Value.Y);

                                // Same clamping for the right edge, with the left edge fixed.
                                if (nextPos.X - _slideWindow.Left > _windowMaxWidth)
                                {
                                    nextPos = new Point(_slideWindow.Left + _windowMaxWidth, _slideWindow.Y);
                                }
                                else
                                    if (nextPos.X - _slideWindow.Left < _windowMinWidth)
                                    {
                                        nextPos = new Point(_slideWindow.Left + _windowMinWidth, _slideWindow.Y);
                                    }

                                // Beyond the right inner edge, the content scrolls forward one
                                // second and the window shifts left by that amount, keeping its
                                // left edge on the same audio column. The width uses the old left
                                // edge, because all arguments are read before the new rectangle is
                                // assigned.
                                if (nextPos.X > Width - _windowPadding.Right)
                                {
                                    shiftX = _pixelsInSecond;
                                    if (scroll.Value + shiftX >= scroll.Minimum && scroll.Value + shiftX <= scroll.Maximum)
                                    {
                                        scroll.Value += shiftX;
                                        _displayStartIndex += shiftX;
                                        _slideWindow = new Rectangle(
                                            _slideWindow.Left - shiftX,
                                            _slideWindow.Top,
                                            nextPos.X - _slideWindow.Left,
                                            _slideWindow.Height);
                                    }
                                }
                                else
                                {
                                    _slideWindow = new Rectangle(_slideWindow.Location, new Size(nextPos.X - _slideWindow.Left, _slideWindow.Height));
                                }
                            }

                    // Redraws only while a press is being tracked.
                    Refresh();
                }

            }
            catch (Exception wvmmExc)
            {
                _controlError = true;
                ExceptionManager.Publish(
                    new WaveViewMouseMoveException(
                        "WaveView.WaveView_MouseMove",
                        wvmmExc));
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Horizontal bar docked at the bottom; its value counts columns, like _displayStartIndex.
        /// </summary>
        private HScrollBar scroll;

        private void InitializeComponent()
        {
            this.scroll = new System.Windows.Forms.HScrollBar();
            this.SuspendLayout();
            // 
            // scroll
            // 
            this.scroll.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.scroll.Location = new System.Drawing.Point(0, 60);
            this.scroll.Name = "scroll";
            this.scroll.Size = new System.Drawing.Size(465, 21);
            this.scroll.TabIndex = 0;
            this.scroll.Scroll += new System.Windows.Forms.ScrollEventHandler(this.scroll_Scroll);
            // 
            // WaveView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.scroll);
            this.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.Name = "WaveView";
            this.Size = new System.Drawing.Size(465, 81);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.WaveView_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.WaveView_MouseMove);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.WaveView_MouseUp);
            this.ResumeLayout(false);
        }
    }
}
