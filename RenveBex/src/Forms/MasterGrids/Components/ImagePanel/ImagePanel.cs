/*
 * Draws an image, scaled to the panel's size, on a black background, with a centered gray status
 * text on top. It draws through a Graphics object taken from CreateGraphics rather than the one
 * passed to the paint event, and rebuilds that object on every size change. SetImage and Clear
 * dispose the previous image before replacing or dropping it, so the panel owns any image handed
 * to it. Changes appear only when DrawImage runs, either from OnPaint or when called by the owner.
 * Drawing and Dispose(bool) share one lock.
 */
using RenveBex.Forms.MasterGrids.Core.Worker;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RenveBex.Forms.MasterGrids.Components.ImagePanel
{
    public class ImagePanel : Panel
    {
        #region Члены класса

        /// <summary>
        /// Held by DrawImage and Dispose(bool), so the graphics and image are not released while a
        /// frame is being drawn.
        /// </summary>
        private readonly object _sync = new object();

        private Image           _image = null;
        private Graphics        _graphics = null;
        private StringFormat    _stringFormat;

        #region Свойства

        /// <summary>
        /// Текстовое сообщение, выводится, если нет картинки
        /// </summary>
        public string StatusText;

        #endregion

        #endregion

        #region Конструктор класса

        public ImagePanel()
        {
            // A resize then invalidates the whole control, so OnPaint rescales the image to the
            // new size.
            ResizeRedraw = true;

            StatusText = String.Empty;

            _stringFormat = new StringFormat
            {
                LineAlignment = StringAlignment.Center,
                Alignment     = StringAlignment.Center
            };
            
            SizeChanged += SizeChangedHandler;


            // Graphics for the initial size; SizeChangedHandler replaces it whenever the size
            // changes.
            BuildGraphics();
        }

        #endregion


        #region Переопределения

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // Draws on _graphics, not e.Graphics.
            DrawImage();
        }
        #endregion


        #region Методы класса


        public void Clear()
        {
            StatusText = String.Empty;
            DisposeImage();
        }

        /// <summary>
        /// The panel takes ownership: a later SetImage, Clear or Dispose disposes this image.
        /// </summary>
        public void SetImage(Image image)
        {
            DisposeImage();
            _image = image;
        }

        public void SetImage(Bitmap image)
        {
            DisposeImage();
            // The converted result is what the panel keeps and later disposes.
            _image = ImageWorker.CovertBitmapToImage(image);
        }

        public void DrawImage()
        {
            lock (_sync)
            {
                if (_graphics != null)
                {
                    // Order matters: the opaque black fill erases the previous frame, then the
                    // image is drawn, then the text on top of it.
                    using (var brush = new SolidBrush(Color.FromArgb(255, Color.Black)))
                        _graphics.FillRectangle(brush, new Rectangle(0, 0, Width, Height));
                    // With no image, only black and the status text appear. The scaled copy is
                    // disposed after each draw, so scaling is repeated on every paint.
                    if (_image != null)
                    using (var scaled = ImageWorker.ScalePicture(_image, Width, Height))
                        _graphics.DrawImage(scaled, new Point(0, 0));

                    _graphics.DrawString(StatusText, Font, Brushes.Gray, ClientRectangle, _stringFormat);
                }

            }
        }
        #endregion


        #region Private methods

        private void BuildGraphics()
        {
            // Releases the Graphics tied to the old size before taking a new one.
            _graphics?.Dispose();

            _graphics = CreateGraphics();
        }

        private void DisposeImage()
        {
            if (_image != null)
            {
                _image.Dispose();
                // Setting the field to null makes repeated calls do nothing.
                _image = null;
            }
        }
        #endregion


        #region Освобождение ресурсов

        /// <summary>
        /// Runs only when called through an ImagePanel-typed reference. It releases the image,
        /// detaches the size handler, then base.Dispose() runs Dispose(true).
        /// </summary>
        public void Dispose()
        {
            DisposeImage();

            SizeChanged -= SizeChangedHandler;
            base.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                lock (_sync)
                {
                    DisposeImage();
                    _graphics?.Dispose();
                    // After disposal, a null _graphics makes DrawImage skip all drawing.
                    _graphics = null;
                    _stringFormat?.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Обработка событий

        private void SizeChangedHandler(object sender, EventArgs e) { BuildGraphics(); }

        #endregion
    }
}
