/*
 * Base class for a video display bound to a WinForms control. It holds the output resolution, the
 * attached control, visibility, picture and preset offsets and a zoom factor, and it has static
 * helpers that fit a frame into an area, with or without cropping. SetDisplayControl(IntPtr)
 * resolves the handle and marshals the call to the UI thread, and SetDisplayControl(Control) then
 * detaches from the old control and attaches to the new one. The isNotDisposed event serves as a
 * lock: connect, disconnect and the VideoScale setter wait up to 250 ms for it and do nothing on
 * timeout, while Dispose waits without limit.
 */
using System;
using log4net;
using VideoSource;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using DifferentPublishExceptions;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.DirectDraw
{
    public class BaseDisplay : IDisposable
    {
        #region Члены

        /// <summary>
        /// Size of the source video, assigned only by the constructor.
        /// </summary>
        protected VideoResolution resolution;
        /// <summary>
        /// Control currently attached. ConnectedToParentControl sets it and
        /// DisconnectedFromParentControl clears it.
        /// </summary>
        protected Control displayControl;

        /// <summary>
        /// Copied from the attached control's BackColor on connect, and reset to black when the
        /// connect is made with null.
        /// </summary>
        protected Color fillColor = Color.Black;

        /// <summary>
        /// Set at the end of Dispose so that later calls to Dispose do nothing.
        /// </summary>
        protected bool isDisposed;

        /// <summary>
        /// Starts signaled, and each WaitOne takes it exclusively until the matching Set. Dispose
        /// takes it and never sets it again, so every guarded operation after disposal times out.
        /// </summary>
        protected AutoResetEvent isNotDisposed = new AutoResetEvent(true);

        /// <summary>
        /// Включено/выключено отображение
        /// </summary>
        protected bool isVisible;

        /// <summary>
        /// Смещение в пикселах по горизонтали
        /// </summary>
        protected uint pictureOffsetX;

        /// <summary>
        /// Смещение в пикселах по вертикали
        /// </summary>
        protected uint pictureOffsetY;

        /// <summary>
        /// Смещение по горизонтали на которое смещено вывода изображения внутри экрана свойство требуется для перемещениия изображения при ptz управлении
        /// </summary>
        protected int presetOffsetX;

        /// <summary>
        /// Смещение по вертикали на которое смещено вывода изображения внутри экрана свойство требуется для перемещениия изображения при ptz управлении
        /// </summary>
        protected int presetOffsetY;

        /// <summary>
        /// Коэффициент масштабирования
        /// </summary>
        protected float videoScale = 1.0f;

        #endregion Члены

        #region Свойства

        /// <summary>
        /// Включено/выключено отображение
        /// </summary>
        public virtual bool Visible
        {
            get
            {
                return isVisible;
            }
            set
            {
                isVisible = value;
            }
        }

        #endregion Свойства

        #region Конструкторы

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="resolution">Разрешение выходного видео</param>
        public BaseDisplay(VideoResolution resolution)
        {
            this.resolution = resolution;
        }

        #endregion Конструкторы

        #region Свойства

        public virtual uint PictureOffsetX
        {
            get
            {
                return pictureOffsetX;
            }
        }

        public virtual uint PictureOffsetY
        {
            get
            {
                return pictureOffsetY;
            }
        }

        /// <summary>
        /// Values below 1 are ignored. A value of exactly 1 clears both preset offsets. The new
        /// scale is stored even if the lock wait below times out; only SetDisplayArea is skipped in
        /// that case.
        /// </summary>
        public float VideoScale
        {
            get
            {
                return videoScale;
            }
            set
            {
                if (value >= 1)
                {
                    if (value == 1)
                    {
                        presetOffsetX = presetOffsetY = 0;
                    }
                    else
                    {
                        if (presetOffsetX != 0)
                        {
                            // The offset is rescaled from the old zoom to the new one, and the int
                            // cast truncates toward zero. For example, offset 40 going from scale
                            // 2 to scale 3 gives 40/2*3 = 60, and offset -25 gives -37.5, which
                            // becomes -37.
                            presetOffsetX = (int)(presetOffsetX / videoScale * value);
                        }

                        if (presetOffsetY != 0)
                        {
                            presetOffsetY = (int)(presetOffsetY / videoScale * value);
                        }
                    }

                    videoScale = value;

                    // This runs after videoScale is updated, so SetDisplayArea always sees the new
                    // scale.
                    if (isNotDisposed.WaitOne(250, false))
                    {
                        try
                        {
                            if (displayControl != null)
                            {
                                SetDisplayArea();
                            }
                        }
                        finally
                        {
                            isNotDisposed.Set();
                        }
                    }
                }
            }
        }
        #endregion Свойства

        #region Методы

        /// <summary>
        /// Control.FromHandle returns null for a handle that is not a WinForms control. In that
        /// case, if the current control belongs to another thread, the null detach is marshalled to
        /// that thread. All failures except thread aborts are wrapped in ParentControlSetException.
        /// </summary>
        public virtual void SetDisplayControl(IntPtr controlHandle)
        {
            try
            {
                Control control = Control.FromHandle(controlHandle);

                if (control != null && control.InvokeRequired)
                {
                    // SetPlayWndHandler takes a Control, so the invoked delegate runs the Control
                    // overload on the control's own thread.
                    control.Invoke(new SetPlayWndHandler(SetDisplayControl), new object[] { control });
                }
                else
                {
                    if (control == null && displayControl != null && displayControl.InvokeRequired)
                    {
                        displayControl.Invoke(new SetPlayWndHandler(SetDisplayControl), new object[] { control });
                    }
                    else
                    {
                        SetDisplayControl(control);
                    }
                }
            }
            catch (ThreadAbortException)
            { }
            catch (Exception ex)
            {
                throw new ParentControlSetException("connect", ex);
            }
        }

        /// <summary>
        /// Passing the same control again does nothing. Detach and attach are wrapped separately,
        /// so the exception text says which phase failed. A disposed or disposing control is
        /// neither detached nor attached.
        /// </summary>
        public virtual void SetDisplayControl(Control control)
        {
            try
            {
                if (displayControl == control)
                    return;

                // если у control был какой-то предыдущий родитель
                if (displayControl != null && !displayControl.Disposing && !displayControl.IsDisposed)
                {
                    DisconnectedFromParentControlMethod(displayControl);
                }
            }
            catch (ThreadAbortException)
            { }
            catch (Exception ex)
            {
                throw new ParentControlSetException("disconnect", ex);
            }

            try
            {
                // если родителем устанавливаем не null
                if (control != null && !control.Disposing && !control.IsDisposed)
                {
                    ConnectedToParentControlMethod(control);
                }
            }
            catch (ThreadAbortException)
            { }
            catch (Exception ex)
            {
                throw new ParentControlSetException("connect", ex);
            }
        }

        /// <summary>
        /// Действия при подключении к родительскому компоненту - удаление и добавление обработчиков
        /// </summary>
        protected void ConnectedToParentControlMethod(Control parent)
        {
            // If the lock is not free within 250 ms, the attach is silently skipped.
            if (isNotDisposed.WaitOne(250, false))
            {
                try
                {
                    ConnectedToParentControl(parent);
                }
                finally
                {
                    isNotDisposed.Set();
                }
            }
        }

        /// <summary>
        /// The control gets Resize and Move handlers, and every ancestor up to the top-level form
        /// gets a Move handler. Moving any container therefore reaches parent_Move. displayControl
        /// is assigned even for a null or disposed parent; Dispose relies on this with null to
        /// clear it.
        /// </summary>
        protected virtual void ConnectedToParentControl(Control parent)
        {
            try
            {
                if (parent != null && !parent.IsDisposed && !parent.Disposing)
                {
                    parent.Resize += new System.EventHandler(parent_Resize);
                    parent.Move += new System.EventHandler(parent_Move);

                    Control ancestor = parent.Parent;

                    while (ancestor != null)
                    {
                        ancestor.Move += new System.EventHandler(parent_Move);

                        ancestor = ancestor.Parent;
                    }
                }

                // Assigned whether or not handlers were added above.
                displayControl = parent;

                fillColor = displayControl != null ? displayControl.BackColor : Color.Black;
            }
            catch (Exception ex)
            {
                // Any error, including one from the BackColor read, is wrapped in
                // VideoWindowSetException.
                throw new VideoWindowSetException(ex);
            }
        }

        /// <summary>
        /// Действия при отключении от родительского компонента
        /// </summary>
        /// <param name="parent"></param>
        protected void DisconnectedFromParentControlMethod(Control parent)
        {
            if (isNotDisposed.WaitOne(250, false))
            {
                try
                {
                    DisconnectedFromParentControl(parent);
                }
                finally
                {
                    isNotDisposed.Set();
                }
            }
        }

        /// <summary>
        /// Removing a new delegate instance works because delegate equality compares target and
        /// method, so the handlers added on connect are matched. The ancestor chain is the one the
        /// control has at the time of this call.
        /// </summary>
        protected virtual void DisconnectedFromParentControl(Control parent)
        {
            if (parent != null && !parent.IsDisposed && !parent.Disposing)
            {
                parent.Resize -= new System.EventHandler(parent_Resize);
                parent.Move -= new System.EventHandler(parent_Move);

                Control ancestor = parent.Parent;

                while (ancestor != null)
                {
                    ancestor.Move -= new System.EventHandler(parent_Move);

                    ancestor = ancestor.Parent;
                }

                // Cleared only when the parent is still alive. For a disposed parent,
                // displayControl keeps its old value.
                displayControl = null;
            }
        }

        /// <summary>
        /// Called by the VideoScale setter while it holds the lock. It is empty here.
        /// </summary>
        protected virtual void SetDisplayArea()
        { }

        public virtual void Clear()
        { }

        /// <summary>
        /// Вычисляет размеры и положение выводимого на экран изображения
        /// </summary>
        public static Rectangle AdjustPictureSize(VideoResolution resolution, int width, int height, bool isImageCropEnabled)
        {
            // Example for a 704x576 source in an 800x600 area without crop: the height scale
            // 600/576 is chosen, giving a 733x600 picture at (-34, 0).
            Size pictureSize = CalculateBasePictureSize(resolution, width, height, isImageCropEnabled);
            Point point = CalculateBaseLocationDisplayedArea(width, height, pictureSize);

            return new Rectangle(point, pictureSize);
        }

        public static Point CalculateBaseLocationDisplayedArea(int width, int height, Size size)
        {
            return new Point(CalculateBaseLocationDisplayedArea(width, size.Width), CalculateBaseLocationDisplayedArea(height, size.Height));
        }

        /// <summary>
        /// Returns half of (picture - area), which is negative when the picture is smaller.
        /// Math.Round uses banker's rounding, and any odd result is then raised by one: 35 becomes
        /// 36, -35 becomes -34, and -33.5 rounds to -34, which stays.
        /// </summary>
        private static int CalculateBaseLocationDisplayedArea(int areaSize, int pictureSize)
        {
            int yValue = (int)Math.Round((float)(pictureSize - areaSize) / (float)(2), 0);

            if (yValue / 2 * 2 != yValue)
            {
                yValue += 1;
            }

            return yValue;
        }

        public static Size CalculateBasePictureSize(VideoResolution resolution, int width, int height, bool isImageCropEnabled)
        {
            float scale = CalculateBasePictureScale(resolution, width, height, isImageCropEnabled);
            // Each side is rounded separately. Because of this, the aspect ratio can drift by a
            // pixel from the source.
            return new Size((int)Math.Round((double)resolution.Width * (double)scale, 0), (int)Math.Round((double)resolution.Height * (double)scale, 0));
        }

        public static float CalculateBasePictureScale(VideoResolution resolution, int width, int height, bool isImageCropEnabled)
        {
            if (isImageCropEnabled)
            {
                return CalculatePictureScaleWithCrop(resolution, width, height);
            }
            else
            {
                return CalculatePictureScaleWithoutCrop(resolution, width, height);
            }
        }

        /// <summary>
        /// The width scale is chosen when it already makes the height reach the area, which means
        /// the larger of the two scales. The picture then covers the whole area and overflows along
        /// one axis. For example, 704x576 into 800x600 gives 576*1.136 = 654.5, which is at least
        /// 600, so the result is 800x655.
        /// </summary>
        private static float CalculatePictureScaleWithCrop(VideoResolution resolution, int width, int height)
        {
            float widthScale = (float)width / (float)resolution.Width;
            float heightScale = (float)height / (float)resolution.Height;

            if (resolution.Height * widthScale >= height)
            {
                return widthScale;
            }
            else
            {
                return heightScale;
            }
        }

        /// <summary>
        /// The smaller scale is chosen, so the picture fits inside the area. For the same 704x576
        /// into 800x600, 654.5 exceeds 600, so the height scale applies and the result is 733x600.
        /// </summary>
        public static float CalculatePictureScaleWithoutCrop(VideoResolution resolution, int width, int height)
        {
            float widthScale = (float)width / (float)resolution.Width;
            float heightScale = (float)height / (float)resolution.Height;

            if (resolution.Height * widthScale <= height)
            {
                return widthScale;
            }
            else
            {
                return heightScale;
            }
        }

        /// <summary>
        /// The unguarded methods are called directly because this method already holds the lock.
        /// The guarded wrappers would wait on it again and time out. Errors are published instead
        /// of thrown, so disposal always reaches isDisposed = true. The connect with null clears
        /// displayControl and resets fillColor even when the disconnect left it set.
        /// </summary>
        public virtual void Dispose()
        {
            if (!isDisposed)
            {
                if (isNotDisposed.WaitOne(-1, false))
                {
                    if (displayControl != null)
                    {
                        try
                        {
                            DisconnectedFromParentControl(displayControl);
                        }
                        catch (Exception ex)
                        {
                            ExceptionManager.Publish(ex);
                        }

                        try
                        {
                            ConnectedToParentControl(null);
                        }
                        catch (Exception ex)
                        {
                            ExceptionManager.Publish(ex);
                        }
                    }

                    isDisposed = true;
                }
            }
        }

        #endregion Методы

        #region Обработчики

        /// <summary>
        /// Attached to the control's Resize event on connect. It is empty here.
        /// </summary>
        protected virtual void parent_Resize(object sender, System.EventArgs e)
        { }

        /// <summary>
        /// Attached to Move on the control and on every ancestor. It is empty here.
        /// </summary>
        protected virtual void parent_Move(object sender, System.EventArgs e)
        { }

        public virtual void SetDstRect(Rectangle dstRect, Rectangle srcRect)
        { }

        /// <summary>
        /// Stored without limits. The VideoScale setter rescales or clears this value.
        /// </summary>
        public virtual int PresetOffsetX
        {
            get
            {
                return presetOffsetX;
            }
            set
            {
                presetOffsetX = value;
            }
        }

        public int PresetOffsetY
        {
            get
            {
                return presetOffsetY;
            }
            set
            {
                presetOffsetY = value;
            }
        }

        #endregion Обработчики

        #region Делегаты

        /// <summary>
        /// Matches SetDisplayControl(Control), so Control.Invoke binds to that overload.
        /// </summary>
        private delegate void SetPlayWndHandler(Control displayControl);

        #endregion Делегаты
    }
}
