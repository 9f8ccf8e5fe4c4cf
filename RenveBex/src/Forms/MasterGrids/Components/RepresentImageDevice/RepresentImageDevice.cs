/*
 * Shows one camera's picture in a grid cell as a colored border around an inset ImagePanel.
 * SetDevice gives the connection's Camera to a DeviceImage and requests an image. DeviceImage
 * reports back through ImageHandler and ErrorHandler, which put the image or the error text into
 * the panel and redraw. Mouse events from the inner panel, and DataGridViewRow drops on the
 * control, are passed on through the public Action fields together with PointInGrid. SetSelection
 * chooses the border pen. As in ImagePanel, drawing goes through a Graphics from CreateGraphics
 * that is rebuilt on resize, and _sync orders drawing against disposal.
 */
using RenveBex.Forms.MasterGrids.Core.Enums;
using RenveBex.Forms.MasterGrids.Core.Worker;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RenveBex.Forms.MasterGrids.Components.RepresentImageDevice
{
    //Внутренний Preview Дитя Master страницы
    public class RepresentImageDevice : UserControl
	{
        #region Члены класса

        /// <summary>
        /// Cell position passed with every forwarded mouse event except move, and with every row
        /// drop, so the receiver knows which cell it came from.
        /// </summary>
        public          Point                                             PointInGrid;

		private readonly object                                           _sync = new object();

        private          Graphics                                         _graphics   = null;
        private          ImagePanel.ImagePanel                            _panelImage = null;
        private          DeviceImage                                      _deviceImage;
        /// <summary>
        /// Border width in pixels. The panel is inset by half of it on each side and is smaller by
        /// the full width. Example: a 100x100 control gives a panel at (2,2) of size 96x96.
        /// </summary>
        private          int                                              _widthBorder= 4;
        private          Pen                                              _penError;
        private          Pen                                              _penMain;
        private          Pen                                              _penSelect;
        private          Pen                                              _penDefault;
        /// <summary>
        /// The pen RedrawSelectRect uses; only the constructor and SetSelection assign it.
        /// </summary>
        private          Pen                                              _currentPen;

        private          System.ComponentModel.IContainer                 components = null;

        public  ETypeSelection                                            TypeSelection
	    {
            get;
            internal set;
	    }


        #region События для Drag Drop

        /// <summary>
        /// These must be assigned before input arrives. The handlers below call Invoke without a
        /// null check, so an unassigned field throws NullReferenceException.
        /// </summary>
        public Action<Point, DataGridViewRow>                                    DragDropRowByDevice;
        public Action<object, MouseEventArgs>                                    MouseMoveByDevice;
        public Action<Point, object, MouseEventArgs>                             MouseDownByDevice;
        public Action<Point, object, MouseEventArgs>                             MouseUpByDevice;
        public Action<Point, object, MouseEventArgs>                             MouseClickByDevice;
        #endregion
        #endregion


        #region Конструктор класса

        public RepresentImageDevice(Point pointInGrid)
		{
            PointInGrid = pointInGrid;
            // Sets the size to 100x100, which the panel's bounds below are computed from.
            InitializeComponent();

            AllowDrop   = true;
            ResizeRedraw = true;

            

            //Создаем устройство получения изображений
            _deviceImage = new DeviceImage();
            // The only path by which images and errors reach the panel.
            _deviceImage.ImageHandler += DeviceImageHandler;
            _deviceImage.ErrorHandler += DeviceImageErrorHandler;

            TypeSelection = ETypeSelection.Default;

            _penError   = new Pen(Color.Red,   _widthBorder);
            _penMain    = new Pen(Color.Green, _widthBorder);
            _penSelect  = new Pen(Color.Blue,  _widthBorder);
            _penDefault = new Pen(Color.Gray,  _widthBorder);

            _currentPen = _penDefault;

            
            // Sized from the 100x100 designer size: location (2,2), size 96x96. SizeChangedHandler
            // keeps this 4-pixel margin afterwards.
            _panelImage = new ImagePanel.ImagePanel
            {
                Location  = new Point(_widthBorder/2, _widthBorder/2),
                Width     = Width - _widthBorder,
                Height    = Height - _widthBorder,
                BackColor = Color.Black
            };
            Controls.Add(_panelImage);

            DragEnter += RepresentVideoDeviceDragEnterHandler;
            DragDrop  += RepresentVideoDeviceDragDropHandler;
            SizeChanged += SizeChangedHandler;
            _panelImage.MouseDown += MouseDownHandler;
            _panelImage.MouseUp += MouseUpHandler;
            _panelImage.MouseMove += MouseMoveHandler;
            _panelImage.MouseClick += MouseClickHandler;

            // Taken after InitializeComponent so it matches the current size.
            BuildGraphics();

        }

        #endregion


        #region Переопределения

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            RedrawRepresent();
        }
        #endregion

        #region Методы класса

        public void RedrawSelectRect()
        {
            lock (_sync)
            {
                if (_graphics != null)
                _graphics.DrawRectangle(_currentPen, new Rectangle(0, 0, Width, Height));
            }
        }

        public void RedrawRepresent()
		{
            lock (_sync)
            {
                // The border is drawn first, then the panel's image. Monitor locks are reentrant,
                // so RedrawSelectRect taking _sync again inside this lock does not block.
                RedrawSelectRect(); 
                _panelImage.DrawImage();
            }

		}
        

        /// <summary>
        /// Устанавливает выбран или нет контрол
        /// </summary>
        /// <param name="typeSelection"></param>
        public void SetSelection(ETypeSelection typeSelection)
        {
            TypeSelection = typeSelection;
            switch (typeSelection)
            {
                case ETypeSelection.Default:
                    _currentPen = _penDefault;
                    break;
                case ETypeSelection.Selected:
                    _currentPen = _penSelect;
                    break;
                case ETypeSelection.Error:
                    _currentPen = _penError;
                    break;
                
            }

            // Repaints only the border; the image is left as it is.
            RedrawSelectRect();
        }


        public void SetDevice(Peldatro.CamManager.CamConnection camConnection)
        {
                _deviceImage.SetDevice = camConnection.Camera;

                // This text stays until DeviceImageHandler clears it or an error replaces it.
                _panelImage.StatusText = MainAppMessages.ConnectingToDevice;
                RedrawRepresent();
                // Requested after the redraw, so the connecting text is already visible.
                _deviceImage.GetImage();

        }


        public void Clear()
        {
            // Stops the device, then empties the status text and image, so the redraw shows only
            // black inside the border.
            _deviceImage.Stop();
            _panelImage.Clear();
            RedrawRepresent();
        }

		#endregion


        #region Private methods

        private void BuildGraphics()
        {
            _graphics?.Dispose();

            _graphics = CreateGraphics();
        }

        #endregion


        #region Освобождение ресурсов

        /// <summary>
        /// Runs only through a RepresentImageDevice-typed reference. base.Dispose() then calls
        /// Dispose(true), which removes the device handlers again; removing a handler that is not
        /// attached does nothing.
        /// </summary>
        public void Dispose()
        {
            _deviceImage.ImageHandler -= DeviceImageHandler;
            _deviceImage.ErrorHandler -= DeviceImageErrorHandler;

            DragEnter -= RepresentVideoDeviceDragEnterHandler;
            DragDrop  -= RepresentVideoDeviceDragDropHandler;

            SizeChanged -= SizeChangedHandler;
            _panelImage.MouseDown -= MouseDownHandler;
            _panelImage.MouseUp -= MouseUpHandler;
            _panelImage.MouseMove -= MouseMoveHandler;
            _panelImage.MouseClick -= MouseClickHandler;

            _panelImage.Dispose();

            base.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            if (disposing)
            {
                _deviceImage.ImageHandler -= DeviceImageHandler;
                _deviceImage.ErrorHandler -= DeviceImageErrorHandler;
                // Also reached by designer or container disposal, which does not call the public
                // Dispose().
                _deviceImage.Dispose();

                lock (_sync)
                {
                    _graphics?.Dispose();
                    _graphics = null;
                    _penError.Dispose();
                    _penMain.Dispose();
                    _penSelect.Dispose();
                    _penDefault.Dispose();
                }
            }

            base.Dispose(disposing);
        }
        #endregion


        #region Events Handlers

        /// <summary>
        /// Ownership of the image passes to the panel, which disposes the previous one.
        /// </summary>
        private void DeviceImageHandler(Image image)
        {
            _panelImage.StatusText = string.Empty;
            _panelImage.SetImage(image);
            RedrawRepresent();
        }

        private void DeviceImageErrorHandler(string error)
        {
            // Clear empties the status text, so the error must be set after it, or it would be
            // wiped.
            _panelImage.Clear();
            _panelImage.StatusText = error;
            RedrawRepresent();
        }


        private void SizeChangedHandler(object sender, EventArgs e)
        {
            // Keeps the panel inset by the border width after every resize.
            _panelImage.Size = new Size(Width - _widthBorder, Height - _widthBorder);
            BuildGraphics();
        }
        #endregion


        #region Обработка событий мыши

        private void MouseMoveHandler(object sender, MouseEventArgs e)
        {
            // Move events carry no grid point.
            MouseMoveByDevice.Invoke(sender, e);
        }

        private void MouseDownHandler(object sender, MouseEventArgs e)
        {
            MouseDownByDevice.Invoke(PointInGrid, sender, e);
        }

        private void MouseUpHandler(object sender, MouseEventArgs e)
        {
            MouseUpByDevice.Invoke(PointInGrid, sender, e);
        }

        private void MouseClickHandler(object sender, MouseEventArgs e)
        {
            MouseClickByDevice.Invoke(PointInGrid, sender, e);
        }

        #endregion


        #region Обработка событий Drag'n'drop

        void RepresentVideoDeviceDragEnterHandler(object sender, DragEventArgs e)
        {
            // Any drag is shown as a copy; only DataGridViewRow data is acted on in the drop
            // handler.
            e.Effect = DragDropEffects.Copy;
        }

        void RepresentVideoDeviceDragDropHandler(object sender, DragEventArgs e)
        {
            // Other data formats are dropped silently.
            if (e.Data.GetDataPresent(typeof(DataGridViewRow)))
                DragDropRowByDevice.Invoke(PointInGrid, (DataGridViewRow)e.Data.GetData(typeof(DataGridViewRow)));
        }
        #endregion


        #region Component Designer generated code

        private void InitializeComponent()
        {
            SuspendLayout();

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode       = AutoScaleMode.Font;
            Name                = "RepresentVideoDevice";
            Size                = new Size(100, 100);

            ResumeLayout(false);
        }

        #endregion

    }
}
