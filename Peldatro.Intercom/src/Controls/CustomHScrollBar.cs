/*
 * Implements a horizontal scroll bar built from two bitmap buttons, a track panel and a thumb
 * panel, keeping an integer Value between Minimum and Maximum. UpdateScrollInfo turns the range,
 * LargeChange and track width into a thumb width and a pixels-per-unit factor. MoveSlider then
 * places the thumb for a value, clamps values that left the range and raises ValueChanged.
 * Dragging, track clicks, arrow buttons, the wheel and a repeating timer all change _value first
 * and then call MoveSlider. Holding a button or the track starts the timer, whose ticks repeat the
 * step until release or until the thumb reaches the pointer.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;
using System.Timers;

namespace Peldatro.Intercom.Controls
{
    public partial class CustomHScrollBar : UserControl
    {
        #region variables

        #region default scrollbar propertys

        /// <summary>
        /// Range and step sizes behind the public properties; internal code reads these fields
        /// directly, so the clamping in the LargeChange and SmallChange getters does not apply to
        /// it.
        /// </summary>
        private int _max = 100;
        private int _min = 0;
        private int _smallChange = 1;
        private int _largeChange = 10;
        private int _value = 0;

        #endregion

        #region CustomScrollBar propertys

        /// <summary>
        /// Number of value units the thumb can travel, recomputed by UpdateScrollInfo as Maximum
        /// minus Minimum and used by FindValueOnPosition to map pixels back to values.
        /// </summary>
        private int _stepCount = 100;
        /// <summary>
        /// Auto-repeat delays: every press starts the timer at the large delay, and while the track
        /// is held the later ticks switch to the small one.
        /// </summary>
        private int _scrollLargeIntervalMs = 200;
        private int _scrollSmallIntevalMs = 100;
        /// <summary>
        /// Pixels the thumb's left edge can travel, track width minus thumb width, so the thumb's
        /// right edge meets the track's end when Value equals Maximum.
        /// </summary>
        private int _moveSpaceWidthPix = 400;
        /// <summary>
        /// Holds the wheel delta only inside this_MouseWheel, where it is set and then brought back
        /// to zero.
        /// </summary>
        private int _wheelDelta = 0;
        private bool _allowScrollWheel = true;
        private Color _sliderColorMouseOver = Color.FromArgb(140, 140, 140);
        private Color _sliderColorNormal = Color.FromArgb(45, 45, 45);
        private int _changesOnWheel = 1;

        #endregion

        /// <summary>
        /// MoveSlider sends every thumb move through this context so it runs on the thread that
        /// created the control.
        /// </summary>
        private SynchronizationContext _syncContext;

        /// <summary>
        /// Shared by two gestures: during a thumb drag it holds the grab offset inside the thumb,
        /// and during track paging it holds the pointer's x in the track, which the timer uses to
        /// stop once the thumb reaches it.
        /// </summary>
        private int _mouseClickPositionPix = 0;
        /// <summary>
        /// Direction of timer auto-repeat: true adds _autoScrollChange on each tick, false
        /// subtracts it.
        /// </summary>
        private bool _isRight = false;
        /// <summary>
        /// Set only while the left button is held on the track; it makes the timer speed up and
        /// stop at the pointer, which button repeats do not do.
        /// </summary>
        private bool _isMoveSpaceDown = false;
        /// <summary>
        /// Elapsed is raised on the control's thread because the constructor makes this control the
        /// timer's synchronizing object.
        /// </summary>
        private System.Timers.Timer _scrollTimer;
        /// <summary>
        /// Step per timer tick: SmallChange for the arrow buttons, LargeChange for the track.
        /// </summary>
        private int _autoScrollChange = 0;
        /// <summary>
        /// Pixels per value unit after UpdateScrollInfo, 1.44 for the default range 0..100 on a
        /// 160-pixel track.
        /// </summary>
        private double _smallChangePix;
        #endregion

        #region events

        /// <summary>
        /// Происходит, когда значение полосы прокрутки изменяется.
        /// </summary>
        public event ScrollEventHandler ValueChanged;

        /// <summary>
        /// Вызывает событие ValueChanged.
        /// </summary>
        /// <param name="type">Одно из ScrollEventType значений (SmallDecrement, SmallIncrement, LargeDecrement, LargeIncrement, ThumbTrack, ThumbPosition, First and Last).</param>
        /// <param name="value">Новое значение.</param>
        private void OnValueChanged(ScrollEventType type, int value)
        {
            // Any exception thrown by a subscriber is caught and discarded here, so a failing
            // handler never breaks the scrolling code that raised the event.
            try
            {
                // The range test uses the value argument while the event arguments carry the
                // current _value; when MoveSlider clamps, its recursive call reports the clamped
                // value and this test keeps the outer, unclamped report from firing.
                if (this.ValueChanged != null && value >= this._min && value <= this._max)
                {
                    // Если есть обработчик, посылаем в него событие
                    this.ValueChanged(this, new ScrollEventArgs(type, this._value, System.Windows.Forms.ScrollOrientation.HorizontalScroll));
                }
            }
            catch { }
        }

        #endregion

        #region properties

        /// <summary>
        /// Возвращает или задает значение максимума.
        /// </summary>
        [DefaultValue(100),
        RefreshProperties(RefreshProperties.Repaint),
        Description("Возвращает или задает значение максимума."),
        Browsable(true),
        EditorBrowsable(EditorBrowsableState.Always)]
        public int Maximum
        {
            get
            {
                return this._max;
            }

            set
            {
                // Lowers Minimum if needed so the range never inverts, then pulls Value down
                // through the Value property, which already redraws against the old maximum before
                // the new maximum is stored and the layout is computed again.
                if (_max != value)
                {
                    if (_min > value)
                    {
                        _min = value;
                    }
                    if (value < _value)
                    {
                        Value = value;
                    }
                    _max = value;
                    UpdateScrollInfo();
                }
            }
        }

        /// <summary>
        /// Возвращает или задает значение минимума.
        /// </summary>
        [DefaultValue(0),
        RefreshProperties(RefreshProperties.Repaint),
        Description("Возвращает или задает значение минимума."),
        Browsable(true),
        EditorBrowsable(EditorBrowsableState.Always)]
        public int Minimum
        {
            get
            {
                return this._min;
            }

            set
            {
                // Raises Maximum if needed and raises _value directly when it falls below the new
                // minimum; the closing UpdateScrollInfo then moves the thumb and reports the
                // position as ThumbPosition.
                if (_min != value)
                {
                    if (_max < value)
                    {
                        _max = value;
                    }
                    if (value > _value)
                    {
                        _value = value;
                    }
                    this._min = value;
                    UpdateScrollInfo();
                }

            }
        }

        /// <summary>
        /// Возвращает или задает значение большого шага.
        /// </summary>
        [DefaultValue(10),
        RefreshProperties(RefreshProperties.Repaint),
        Description("Возвращает или задает значение большого шага."),
        Browsable(true),
        EditorBrowsable(EditorBrowsableState.Always)]
        public int LargeChange
        {
            get
            {
                // Never larger than the whole range counted inclusively: with Minimum 0 and
                // Maximum 5, a stored 10 reads back as 6.
                return Math.Min(this._largeChange, this._max - this._min + 1);
            }
            set
            {
                if (_largeChange != value)
                {
                    // Only positive values are stored; a stored change resizes the thumb, whose
                    // width is proportional to this step.
                    if (value <= 0)
                    {
                        throw new ArgumentOutOfRangeException("LargeChange", value.ToString(System.Globalization.CultureInfo.CurrentCulture));
                    }
                    else
                    {
                        _largeChange = value;
                        UpdateScrollInfo();
                    }
                }
            }
        }

        /// <summary>
        /// Возвращает или задает значение малого шага.
        /// </summary>
        [DefaultValue(1),
        RefreshProperties(RefreshProperties.Repaint),
        Description("Возвращает или задает значение малого шага."),
        Browsable(true),
        EditorBrowsable(EditorBrowsableState.Always)]
        public int SmallChange
        {
            get
            {
                // Capped by the effective LargeChange, so a small step never exceeds a page.
                return Math.Min(this._smallChange, this.LargeChange);
            }
            set
            {
                if (_smallChange != value)
                {
                    // Zero is accepted here, unlike LargeChange; only negative values throw.
                    if (value < 0)
                    {
                        throw new ArgumentOutOfRangeException("SmallChange", value.ToString(System.Globalization.CultureInfo.CurrentCulture));
                    }
                    else
                    {
                        _smallChange = value;
                        UpdateScrollInfo();
                    }
                }
            }
        }

        /// <summary>
        /// Возвращает или задает значение соответствующее расположению слайдера.
        /// </summary>
        [DefaultValue(0),
        RefreshProperties(RefreshProperties.Repaint),
        Description("Возвращает или задает значение соответствующее расположению слайдера."),
        Browsable(true),
        EditorBrowsable(EditorBrowsableState.Always)]
        public int Value
        {
            get
            {
                return this._value;
            }
            set
            {
                // Проверяем вхождение нового значения в диапозон,
                // и если оно соответствует условию, то вносим в базу
                // и производим перерисовку
                if (this._value != value)
                {
                    // An in-range value repositions the slider and raises ThumbPosition through
                    // UpdateScrollInfo. An out-of-range value is clamped into _value and then
                    // handled the same way.
                    if (value >= this._min && value <= this._max)
                    {
                        this._value = value;

                        // Обновляем
                        UpdateScrollInfo();
                    }
                    if (value < this._min)
                    {
                        this._value = this._min;
                        UpdateScrollInfo();
                    }
                    if (value > this._max)
                    {
                        this._value = this._max;
                        UpdateScrollInfo();
                    }
                }
            }
        }

        /// <summary>
        /// Возвращает или задает возможность скрола колесиком мыши на компоненте.
        /// </summary>
        [DefaultValue(true),
        Description("Возвращает или задает возможность скрола колесиком мыши на компоненте."),
        Browsable(true),
        EditorBrowsable(EditorBrowsableState.Always)]
        public bool AllowScrollWheel
        {
            get
            {
                return _allowScrollWheel;
            }
            set
            {
                _allowScrollWheel = value;
            }
        }

        /// <summary>
        /// Возвращает или задает видимость кнопки перемешения вправо.
        /// </summary>
        [DefaultValue(true),
        Description("Возвращает или задает видимость кнопки перемешения вправо."),
        Browsable(true),
        EditorBrowsable(EditorBrowsableState.Always)]
        public bool BtRightVisible
        {
            get
            {
                // Visibility is read and written straight on the button, so these properties keep
                // no state of their own.
                return btRight.Visible;
            }
            set
            {
                btRight.Visible = value;
            }
        }

        /// <summary>
        /// Возвращает или задает видимость кнопки перемешения влево.
        /// </summary>
        [DefaultValue(true),
        Description("Возвращает или задает видимость кнопки перемешения влево."),
        Browsable(true),
        EditorBrowsable(EditorBrowsableState.Always)]
        public bool BtLeftVisible
        {
            get
            {
                return btLeft.Visible;
            }
            set
            {
                btLeft.Visible = value;
            }
        }

        /// <summary>
        /// Возвращает или задает цвет слайдера при наведении мыши.
        /// </summary>
        [Description("Возвращает или задает цвет слайдера при наведении мыши."),
        Browsable(true),
        EditorBrowsable(EditorBrowsableState.Always)]
        public Color SliderColorMouseOver
        {
            get
            {
                return _sliderColorMouseOver;
            }
            set
            {
                // Only stored; the thumb takes this colour on its next mouse move.
                _sliderColorMouseOver = value;
            }
        }

        /// <summary>
        /// Возвращает или задает цвет слайдера по умолчанию.
        /// </summary>
        [Description("Возвращает или задает цвет слайдера по умолчанию."),
        Browsable(true),
        EditorBrowsable(EditorBrowsableState.Always)]
        public Color SliderColorNormal
        {
            get
            {
                return _sliderColorNormal;
            }
            set
            {
                // The new colour appears on the thumb's next mouse leave; the constructor applies
                // the initial one.
                _sliderColorNormal = value;
            }
        }

        /// <summary>
        /// Возвращает или задает высоту слайдера.
        /// </summary>
        [DefaultValue(16),
        Description("Возвращает или задает высоту слайдера."),
        Browsable(true),
        EditorBrowsable(EditorBrowsableState.Always)]
        public int SliderThickness
        {
            get
            {
                return pSlider.Height;
            }
            set
            {
                // The thumb is not re-centred vertically; its minimum width follows this height on
                // the next UpdateScrollInfo, since SetSliderWidthPix keeps it at least as wide as
                // it is tall.
                pSlider.Height = value;
            }
        }

        /// <summary>
        /// Возвращает или задает количество шагов (изменений) при вращении колеса мышки.
        /// </summary>
        [DefaultValue(1),
        Description("Возвращает или задает количество шагов (изменений) при вращении колеса мышки."),
        Browsable(true),
        EditorBrowsable(EditorBrowsableState.Always)]
        public int СhangesOnWheel
        {
            get
            {
                return _changesOnWheel;
            }
            set
            {
                // Values not smaller than the range width are ignored without error: for 0..100,
                // 99 is kept and 100 is dropped.
                if (value < _max - _min)
                {
                    _changesOnWheel = value;
                }
            }
        }

        #endregion

        #region ctor

        public CustomHScrollBar()
        {
            // Read before InitializeComponent, so it is the context of the thread that constructs
            // the control.
            _syncContext = SynchronizationContext.Current;

            InitializeComponent();

            pSlider.Height = SliderThickness;

            // Both arrow buttons are made square with the control's height, 20 by 20 at the
            // designer size.
            this.btRight.Height = this.Height;
            this.btRight.Width = this.btRight.Height;
            this.btLeft.Height = this.Height;
            this.btLeft.Width = this.btLeft.Height;

            // Centres the thumb vertically in the track: (20 - 16) / 2 = 2 pixels from the top.
            pSlider.Location = new Point(pSlider.Left, (pMoveSpace.Height - SliderThickness) / 2);
            pSlider.BackColor = _sliderColorNormal;

            _scrollTimer = new System.Timers.Timer();
            _scrollTimer.SynchronizingObject = this;
            _scrollTimer.Elapsed += new ElapsedEventHandler(_scrollTimer_Elapsed);

            // Runs after the child controls exist, because it reads the track and thumb sizes.
            UpdateScrollInfo();

            pSlider.MouseLeave += new EventHandler(pSlider_MouseLeave);

            this.MouseWheel += new MouseEventHandler(this_MouseWheel);

        }

        #endregion

        #region other methods

        /// <summary>
        /// Обновление информации и контролов 
        /// </summary>
        private void UpdateScrollInfo()
        {
            // Worked for the defaults 0..100, LargeChange 10 and a 160 px track: 110 units give
            // 160 / 110 ≈ 1.45 px each, the thumb gets round(14.5) = 15 px, raised to its 16 px
            // height, leaving 144 px of travel; 100 steps then give 1.44 px per unit.
            _stepCount = _max + _largeChange - _min;
            // A zero total would divide the track by zero, so the layout is left unchanged.
            if (_stepCount == 0)
                return;
            _smallChangePix = pMoveSpace.Width / (double) _stepCount;
            // Removing the thumb's share leaves Maximum minus Minimum, the number of units the
            // thumb moves through.
            _stepCount -= _largeChange;
            this.SetSliderWidthPix((int)Math.Round(_smallChangePix * _largeChange));
            this._moveSpaceWidthPix = this.pMoveSpace.Width - this.pSlider.Width;
            // When Minimum equals Maximum there is nowhere to move, so every value maps to
            // position 0.
            _smallChangePix = _stepCount == 0 ? 0 : _moveSpaceWidthPix / (double) _stepCount;
            // Reapplies the current value to the new geometry, which also raises ValueChanged with
            // ThumbPosition.
            MoveSlider(_value, ScrollEventType.ThumbPosition);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // The track fills the space between the buttons, so its width, and with it the thumb
            // width and pixel scale, changes with the control.
            UpdateScrollInfo();
        }

        /// <summary>
        /// Установка размеров слайдера 
        /// </summary>
        /// <param name="value">величина слайдера в пикселях</param>
        private void SetSliderWidthPix(int value)
        {
            // Keeps the thumb at least as wide as it is tall, so a large range cannot shrink it
            // below a square.
            if (value < this.pSlider.Height)
            {
                this.pSlider.Width = this.pSlider.Height;
            }
            else
            {
                this.pSlider.Width = value;
            }
        }

        private void MoveSlider(int value, ScrollEventType eventType = ScrollEventType.ThumbPosition)
        {
            if ((value >= _min) && (value <= _max))
            {
                // The position is the offset from the minimum times pixels per unit, e.g. 50 * 1.44 = 72 px.
                int setPosition = (int)Math.Round(_smallChangePix * (value - _min));
                // The move is sent synchronously to the UI thread through the captured context.
                _syncContext.Send(delegate(object obj)
                {
                    this.pSlider.Left = setPosition;
                }, null);
            }
            else
            {
                // An out-of-range value is clamped into _value and the recursive call puts the
                // thumb at the end, reporting Last or First; the outer OnValueChanged below then
                // sees the unclamped value and raises nothing.
                if (value > _max)
                {
                    _value = _max;
                    MoveSlider(_max, ScrollEventType.Last);
                }
                else if (value < _min)
                {
                    _value = _min;
                    MoveSlider(_min, ScrollEventType.First);
                }
            }
            OnValueChanged(eventType, value);
        }

        /// <summary>
        /// Нахождение значений по расположению слайдера 
        /// </summary>
        /// <param name="position">ткущее расположение слайдера в пикселях</param>
        /// <returns>значения соответствующие расположению слайдера в долях</returns>
        private int FindValueOnPosition(int position)
        {
            // Inverse of MoveSlider's mapping: 72 px × 100 steps / 144 px = 50, plus Minimum.
            // Dragging past an edge can give a value outside the range, which MoveSlider clamps.
            double value = Math.Round((double)(position * _stepCount) / _moveSpaceWidthPix) + _min;
            return (int)value;
        }

        #endregion

        #region slider events
        private void pSlider_MouseDown(object sender, MouseEventArgs e)
        {
            // Remembers where inside the thumb the button went down, so the drag keeps that point
            // under the pointer.
            _mouseClickPositionPix = e.Location.X;
        }

        private void pSlider_MouseLeave(object sender, System.EventArgs e)
        {
            pSlider.BackColor = _sliderColorNormal;
        }

        private void pSlider_MouseMove(object sender, MouseEventArgs e)
        {
            // Every move over the thumb paints it in the hover colour; MouseLeave restores the
            // normal one.
            pSlider.BackColor = _sliderColorMouseOver;
            if (e.Button == MouseButtons.Left)
            {
                Point point = e.Location;
                int Xpoint = point.X;

                // Pointer coordinates are relative to the thumb, so left edge + pointer x - grab
                // offset gives the new left edge in track coordinates: left 72, pointer 10, grab 5
                // gives 77 px, and 77 × 100 / 144 rounds to value 53.
                _value = FindValueOnPosition(this.pSlider.Location.X + Xpoint - _mouseClickPositionPix);
                MoveSlider(_value, ScrollEventType.ThumbTrack);
            }

        }

        #endregion

        #region MoveSpace events

        private void pMoveSpace_MouseClick(object sender, MouseEventArgs e)
        {
            Point point = e.Location;
            int x = point.X;
            // A click right of the thumb pages forward and one left of it pages back; a click on
            // the thumb's span changes nothing.
            if (x > this.pSlider.Location.X + this.pSlider.Width)
            {
                // The raw _largeChange is added, and MoveSlider clamps any overshoot to Maximum.
                _value += _largeChange;
                MoveSlider(_value, ScrollEventType.LargeIncrement);
            }
            if (x < this.pSlider.Location.X)
            {
                _value -= _largeChange;
                MoveSlider(_value, ScrollEventType.LargeDecrement);
            }
        }

        private void pMoveSpace_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // The second click of a fast pair arrives as a double click, so it is routed here to
            // page again.
            this.pMoveSpace_MouseClick(sender, e);
        }

        private void pMoveSpace_MouseDown(object sender, MouseEventArgs e)
        {
            // Paging repeats while the button is held: the first timer tick comes after the large
            // delay, and the direction is fixed by which side of the thumb was pressed.
            _isMoveSpaceDown = true;
            _autoScrollChange = _largeChange;
            _mouseClickPositionPix = e.Location.X;
            if (_mouseClickPositionPix > this.pSlider.Location.X + this.pSlider.Width)
                _isRight = true;
            else
                _isRight = false;

            if (!_scrollTimer.Enabled)
            {
                _scrollTimer.Interval = _scrollLargeIntervalMs;
                _scrollTimer.Start();
            }
        }

        private void pMoveSpace_MouseUp(object sender, MouseEventArgs e)
        {
            // Clearing the flag keeps later button repeats from using the track's stop and
            // speed-up rules.
            _isMoveSpaceDown = false;
            _scrollTimer.Stop();
        }

        private void pMoveSpace_MouseMove(object sender, MouseEventArgs e)
        {
            // Tracks the pointer so the timer's stop test follows it; with the left button still
            // held and the timer stopped, paging restarts toward the pointer once it leaves the
            // thumb's span.
            _autoScrollChange = _largeChange;
            _mouseClickPositionPix = e.Location.X;
            if (e.Button == MouseButtons.Left)
            {
                if (!_scrollTimer.Enabled)
                {
                    if (_mouseClickPositionPix > this.pSlider.Location.X + this.pSlider.Width)
                        _isRight = true;
                    else if (_mouseClickPositionPix < this.pSlider.Location.X)
                        _isRight = false;
                    else
                        return;

                    _scrollTimer.Interval = _scrollLargeIntervalMs;
                    _scrollTimer.Start();
                }
            }
        }

        #endregion

        #region custom events

        private void this_MouseWheel(object sender, MouseEventArgs e)
        {
            if (_allowScrollWheel)
            {
                // Math.Abs(delta) > delta holds only for a negative delta, the wheel turned toward
                // the user, which raises the value, e.g. -120 adds СhangesOnWheel; a positive or
                // zero delta lowers it. Both branches bring _wheelDelta back to zero.
                _wheelDelta = e.Delta;
                if (Math.Abs(_wheelDelta) > e.Delta)
                {
                    _wheelDelta -= e.Delta;
                    _value += _changesOnWheel;
                }
                else
                {
                    _wheelDelta -= e.Delta;
                    _value -= _changesOnWheel;
                }
                // Reported with the default ThumbPosition type; MoveSlider clamps at the ends.
                MoveSlider(_value);
            }

        }

        #endregion

        #region btRight events

        private void btRight_Click(object sender, EventArgs e)
        {
            // Steps only while below Maximum; an overshoot by the raw _smallChange is clamped by
            // MoveSlider.
            if (_value < _max)
            {
                _value += _smallChange;
                MoveSlider(_value, ScrollEventType.SmallIncrement);
            }
        }

        #endregion

        #region btLeft events

        private void btLeft_Click(object sender, EventArgs e)
        {
            // Mirror of btRight_Click, stepping down only while above Minimum.
            if (_value > _min)
            {
                _value -= _smallChange;
                MoveSlider(_value, ScrollEventType.SmallDecrement);
            }
        }

        #endregion

        #region btRight events from mouse

        private void btRight_MouseDown(object sender, MouseEventArgs e)
        {
            // Holding the button repeats SmallChange steps at the large delay on every tick, since
            // _isMoveSpaceDown stays false and the interval is never shortened; the Click handler
            // gives the single step of a short press.
            _isRight = true;
            _autoScrollChange = _smallChange;
            if (!_scrollTimer.Enabled)
            {
                _scrollTimer.Interval = _scrollLargeIntervalMs;
                _scrollTimer.Start();
            }
        }

        private void btRight_MouseUp(object sender, MouseEventArgs e)
        {
            // Release ends the repetition; the Click handler still handles the press itself.
            _scrollTimer.Stop();
        }

        #endregion

        #region btLeft events from mouse

        private void btLeft_MouseDown(object sender, MouseEventArgs e)
        {
            // Mirror of btRight_MouseDown with the direction reversed.
            _isRight = false;
            _autoScrollChange = _smallChange;
            if (!_scrollTimer.Enabled)
            {
                _scrollTimer.Interval = _scrollLargeIntervalMs;
                _scrollTimer.Start();
            }
        }

        private void btLeft_MouseUp(object sender, MouseEventArgs e)
        {
            _scrollTimer.Stop();
        }

        #endregion

        #region timer events

        private void _scrollTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // A tick already queued when Stop ran can still arrive, so ticks from a disabled timer
            // are ignored.
            if (!_scrollTimer.Enabled)
                return;

            if ((_value <= _max) && (_value >= _min))
            {
                if (_isRight)
                {
                    _value += _autoScrollChange;
                    // The event type comes from comparing the step with SmallChange, so when
                    // SmallChange equals LargeChange, track paging is reported as small
                    // increments.
                    if (_autoScrollChange == _smallChange)
                    {
                        MoveSlider(_value, ScrollEventType.SmallIncrement);
                    }
                    else
                    {
                        MoveSlider(_value, ScrollEventType.LargeIncrement);
                    }
                }
                else
                {
                    _value -= _autoScrollChange;
                    if (_autoScrollChange == _smallChange)
                    {
                        MoveSlider(_value, ScrollEventType.SmallDecrement);
                    }
                    else
                    {
                        MoveSlider(_value, ScrollEventType.LargeDecrement);
                    }
                }
            }
            if (_isMoveSpaceDown)
            {
                // Stops once the thumb has reached the pointer: moving left, when its left edge is
                // left of the pointer; moving right, when its right edge is past it.
                if (((this.pSlider.Location.X < _mouseClickPositionPix) && !_isRight) ||
                    ((this.pSlider.Location.X + this.pSlider.Width > _mouseClickPositionPix) && _isRight))
                {
                    _scrollTimer.Stop();
                    return;
                }
                // Later track ticks repeat at the shorter delay, 100 ms instead of 200 ms.
                _scrollTimer.Interval = _scrollSmallIntevalMs;
            }
        }

        #endregion
    }
}
