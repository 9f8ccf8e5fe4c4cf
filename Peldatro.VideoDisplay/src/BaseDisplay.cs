using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Peldatro.AudioVideoFormats;
using Microsoft.ApplicationBlocks.ExceptionManagement;


namespace Peldatro.VideoDisplay
  {
  public class BaseDisplay : IDisposable
    {
    public virtual bool Visible
      {
      get { return isVisible; }
      set
        {
        isVisible = value;
        }
      }


    public virtual uint PictureOffsetX
      {
      get { return pictureOffsetX; }
      }


    public virtual uint PictureOffsetY
      {
      get { return pictureOffsetY; }
      }


    /// <summary>
    /// Цвет заливки: цвет фона родительского элемента либо чёрный, если элемент не задан.
    /// </summary>
    protected Color FillColor
      {
      get
        {
        if (displayControl != null)
          {
          return displayControl.BackColor;
          }
        return Color.Black;
        }
      }


    /// <summary>
    /// Масштаб видеоизображения.
    /// </summary>
    public float VideoScale
      {
      get { return videoScale; }
      set
        {
        if (value >= 1.0f)
          {
          if (value == 1.0f)
            {
            presetOffsetX = presetOffsetY = 0;
            }
          else
            {
            if (presetOffsetX != 0)
              {
              presetOffsetX = (int)((float)presetOffsetX / videoScale * value);
              }
            if (presetOffsetY != 0)
              {
              presetOffsetY = (int)((float)presetOffsetY / videoScale * value);
              }
            }

          videoScale = value;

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


    /// <summary>
    /// Смещение расположения видеоизображения относительно левого края управляющего элемента.
    /// </summary>
    public virtual int PresetOffsetX
      {
      get { return presetOffsetX; }
      set { presetOffsetX = value; }
      }


    /// <summary>
    /// Смещение расположения видеоизображения относительно верхнего края управляющего элемента.
    /// </summary>
    public int PresetOffsetY
      {
      get { return presetOffsetY; }
      set { presetOffsetY = value; }
      }


    public virtual void SetDisplayControl(IntPtr controlHandle)
      {
      try
        {
        Control control = Control.FromHandle(controlHandle);

        if (control != null && control.InvokeRequired)
          {
          control.Invoke(new SetPlayWndHandler(SetDisplayControl), new object[] { control });
          }
        else if (control == null && displayControl != null && displayControl.InvokeRequired)
          {
          displayControl.Invoke(new SetPlayWndHandler(SetDisplayControl), new object[] { control });
          }
        else
          {
          SetDisplayControl(control);
          }
        }
      catch (ThreadAbortException) { }
      catch (Exception exception)
        {
        throw new ParentControlSetException("connect", exception);
        }
      }


    public virtual void SetDisplayControl(Control control)
      {
      try
        {
        if (displayControl == control)
          {
          return;
          }

        if (displayControl != null && !displayControl.Disposing && !displayControl.IsDisposed)
          {
          DisconnectedFromParentControlMethod(displayControl);
          }
        }
      catch (ThreadAbortException) { }
      catch (Exception exception)
        {
        throw new ParentControlSetException("disconnect", exception);
        }

      try
        {
        if (control != null && !control.Disposing && !control.IsDisposed)
          {
          ConnectedToParentControlMethod(control);
          }
        }
      catch (ThreadAbortException) { }
      catch (Exception exception)
        {
        throw new ParentControlSetException("connect", exception);
        }
      }


    protected void ConnectedToParentControlMethod(Control parent)
      {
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
    /// Подключение обработчиков событий к родительскому элементу и событий сдвига ко всем его контейнерам.
    /// </summary>
    protected virtual void ConnectedToParentControl(Control parent)
      {
      try
        {
        if (parent != null && !parent.IsDisposed && !parent.Disposing)
          {
          parent.Resize += parent_Resize;
          parent.Move += parent_Move;
          parent.BackColorChanged += parent_BackColorChanged;

          // Регистрируем отслеживание событий сдвига для всех родительских элементов формы.
          Control parentContainer = parent.Parent;
          while (parentContainer != null)
            {
            parentContainer.Move += parent_Move;
            parentContainer = parentContainer.Parent;
            }
          }

        displayControl = parent;
        }
      catch (Exception exception)
        {
        throw new VideoWindowSetException(exception);
        }
      }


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
    /// Отключение события сдвига от всех родительских элементов.
    /// </summary>
    protected virtual void DisconnectedFromParentControl(Control parent)
      {
      if (parent != null && !parent.IsDisposed && !parent.Disposing)
        {
        parent.Resize -= parent_Resize;
        parent.Move -= parent_Move;
        parent.BackColorChanged -= parent_BackColorChanged;

        // Исключаем отслеживание событий сдвига для всех родительских элементов формы.
        Control parentContainer = parent.Parent;
        while (parentContainer != null)
          {
          parentContainer.Move -= parent_Move;
          parentContainer = parentContainer.Parent;
          }

        displayControl = null;
        }
      }


    protected virtual void SetDisplayArea()
      {
      }


    /// <summary>
    /// Обработчик события изменения цвета родительского элемента отображения.
    /// </summary>
    /// <param name="newColor">Новый цвет родительского элемента.</param>
    protected virtual void OnFillColorChanged(Color newColor)
      {
      }


    /// <summary>
    /// Очистка области отображения.
    /// </summary>
    public virtual void Clear()
      {
      }


    /// <summary>
    /// Задание прямоугольников отображения и источника видеоизображения.
    /// </summary>
    /// <param name="dstRect">Прямоугольник отображения.</param>
    /// <param name="srcRect">Прямоугольник источника.</param>
    public virtual void SetDstRect(Rectangle dstRect, Rectangle srcRect)
      {
      }


    protected virtual void parent_Resize(object sender, EventArgs e)
      {
      }


    protected virtual void parent_Move(object sender, EventArgs e)
      {
      }


    private void parent_BackColorChanged(object sender, EventArgs e)
      {
      OnFillColorChanged(displayControl.BackColor);
      }


    /// <summary>
    /// Вычисление геометрических параметров изображения с учётом кадрирования.
    /// </summary>
    /// <param name="isImageCropEnabled">Признак необходимости кадрирования исходного видеоизображения.</param>
    /// <param name="width">Ширина видимой области.</param>
    /// <param name="height">Высота видимой области.</param>
    /// <returns>Прямоугольник, в соответствии с которым видеоизображение теоретически должно размещаться в видимой части дисплея.</returns>
    public static Rectangle AdjustPictureSize(VideoResolution resolution, int width, int height, bool isImageCropEnabled)
      {
      // Определяем размер картинки, с которым она должна грузиться для активного режима кадрирования (либо с кадрированием, либо без).
      Size pictureSize = CalculateBasePictureSize(resolution, width, height, isImageCropEnabled);

      // Определяем положение рабочей области в картинке.
      return new Rectangle(CalculateBaseLocationDisplayedArea(width, height, pictureSize), pictureSize);
      }


    public static Point CalculateBaseLocationDisplayedArea(int width, int height, Size size)
      {
      return new Point(CalculateBaseLocationDisplayedArea(width, size.Width), CalculateBaseLocationDisplayedArea(height, size.Height));
      }


    private static int CalculateBaseLocationDisplayedArea(int areaSize, int pictureSize)
      {
      int shift = (int)Math.Round((pictureSize - areaSize) / (float)2);
      if (shift / 2 * 2 != shift)
        {
        shift += 1;
        }

      return shift;
      }


    public static Size CalculateBasePictureSize(VideoResolution resolution, int width, int height, bool isImageCropEnabled)
      {
      SizeF pictureScale = CalculateBasePictureScale(resolution, width, height, isImageCropEnabled);

      // Вычисление размера видеоизображения.
      return new Size((int)Math.Round((double)resolution.Width * pictureScale.Width, 0), (int)Math.Round((double)resolution.Height * pictureScale.Height, 0));
      }


    public static SizeF CalculateBasePictureScale(VideoResolution resolution, int width, int height, bool isImageCropEnabled)
      {
      if (isImageCropEnabled)
        {
        return CalculatePictureScaleWithCrop(resolution, width, height);
        }

      return CalculatePictureScaleWithoutCrop(resolution, width, height);
      }


    public static SizeF CalculateBasePictureScale(VideoResolution resolution, int width, int height, VideoSource.ImageCrop imageMode)
      {
      switch (imageMode)
        {
        case VideoSource.ImageCrop.Crop:
          {
          return CalculatePictureScaleWithCrop(resolution, width, height);
          }
        case VideoSource.ImageCrop.Field:
          {
          return CalculatePictureScaleWithoutCrop(resolution, width, height);
          }
        case VideoSource.ImageCrop.FULL_FRAME:
          {
          return CalculatePictureScaleInscribed(resolution, width, height);
          }
        default:
          {
          throw new FormatException($"imageMode = {imageMode}");
          }
        }
      }


    private static SizeF CalculatePictureScaleWithCrop(VideoResolution resolution, int width, int height)
      {
      // Необходимо проверить, чтобы была заполнена вся видимая область дисплея. Причём, каждая её сторона касалась соответствующей стороны изображения.
      float scaleX = width / (float)resolution.Width;
      float scaleY = height / (float)resolution.Height;

      if (resolution.Height * scaleX >= height)
        {
        return new SizeF(scaleX, scaleX);
        }
      return new SizeF(scaleY, scaleY);
      }


    public static SizeF CalculatePictureScaleWithoutCrop(VideoResolution resolution, int width, int height)
      {
      // Необходимо проверить, чтобы весь объём картинки попадал в видимую область. И хотя бы одна из сторон изображения касалась соответствующей стороны видимой области дисплея.
      float scaleX = width / (float)resolution.Width;
      float scaleY = height / (float)resolution.Height;

      if (resolution.Height * scaleX <= height)
        {
        return new SizeF(scaleX, scaleX);
        }
      return new SizeF(scaleY, scaleY);
      }


    /// <summary>
    /// Масштабы по осям, при которых изображение растягивается на всю видимую область без сохранения пропорций.
    /// </summary>
    public static SizeF CalculatePictureScaleInscribed(VideoResolution resolution, int width, int height)
      {
      float scaleY = width / (float)resolution.Width;
      float scaleX = height / (float)resolution.Height;

      return new SizeF(scaleY, scaleX);
      }

    #region IDisposable

    /// <summary>Находится в сигнальном состоянии, пока объект доступен для работы и не удаляется.</summary>
    protected AutoResetEvent isNotDisposed = new AutoResetEvent(true);


    public virtual void Dispose()
      {
      if (!isDisposed && isNotDisposed.WaitOne(-1, false))
        {
        if (displayControl != null)
          {
          try
            {
            DisconnectedFromParentControl(displayControl);
            }
          catch (Exception exception)
            {
            ExceptionManager.Publish(exception);
            }

          try
            {
            ConnectedToParentControl(null);
            }
          catch (Exception exception)
            {
            ExceptionManager.Publish(exception);
            }
          }

        isDisposed = true;
        }
      }
    #endregion


    #region Вспомогательные классы и методы

    protected bool isDisposed;

    protected bool isVisible;


    /// <summary>
    /// Смещение готового видеоизображения.
    /// </summary>
    protected uint pictureOffsetX;

    /// <summary>
    /// Смещение готового видеоизображения.
    /// </summary>
    protected uint pictureOffsetY;


    /// <summary>
    /// Масштаб видеоизображения.
    /// </summary>
    protected float videoScale = 1.0f;


    /// <summary>
    /// Смещение расположения видеоизображения по х-координате.
    /// </summary>
    protected int presetOffsetX;

    /// <summary>
    /// Смещение расположения видеоизображения по у-координате.
    /// </summary>
    protected int presetOffsetY;


    /// <summary>
    /// Родительский элемент дисплея.
    /// </summary>
    protected Control displayControl;


    /// <summary>Delegate SetPlayWndHandler</summary>
    /// <param name="displayControl">Видеоэлемент.</param>
    private delegate void SetPlayWndHandler(Control displayControl);

    #endregion
    }
  }
