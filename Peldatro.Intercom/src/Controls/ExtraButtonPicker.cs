/*
 * Lets the user configure one extra button tied to an output pin, using an enable checkbox, a
 * caption box limited to eight characters, and up/down buttons that cycle through the parallel
 * Images and Captions arrays. A picture box shows a preview made by drawing the current caption
 * over a copy of the selected image. User changes update the private fields first, then rebuild
 * the preview, then raise one of three events carrying this control, the pin number and the new
 * value. Images and Captions must be arrays of equal length that contain the current index before
 * any setter or click redraws the preview.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using Peldatro.ApplicationEnviroment;
using Peldatro.Intercom.Components;
using Peldatro.Intercom.Properties;


namespace Peldatro.Intercom.Controls
{
    public partial class ExtraButtonPicker : UserControl
    {
        #region Events and dalegates

        /// <summary>
        /// Each of the three events is raised only by the matching On... method below, and each
        /// passes the sender, _pinNumber and the changed value.
        /// </summary>
        public event ExtraButtonEnabledChangedHandler ExtraButtonEnabledChanged;

        public event ExtraButtonCaptionChangedHandler ExtraButtonCaptionChanged;

        public event ExtraButtonImageSetChangedHandler ExtraButtonImageSetChanged;

        private void OnExtraButtonEnabledChanged()
        {
            if (ExtraButtonEnabledChanged != null)
                ExtraButtonEnabledChanged(this, _pinNumber, _buttonEnabled);
        }

        private void OnExtraButtonCaptionChanged()
        {
            if (ExtraButtonCaptionChanged != null)
                ExtraButtonCaptionChanged(this, _pinNumber, _curCaption);
        }

        private void OnExtraButtonImageSetChanged()
        {
            // The stored index is cast back to ButtonsImageSets, so positions in Images are read
            // as values of that enum.
            if (ExtraButtonImageSetChanged != null)
                ExtraButtonImageSetChanged(this, _pinNumber, (ButtonsImageSets)_curImageIndex);
        }

        private bool _editEnabled = true;

        #endregion

        #region Properties

        public System.Drawing.Image[] Images { get; set; }

        public string[] Captions { get; set; }

        /// <summary>
        /// Определяет может ли пользователь изменять параметры кнопки (набор изображений, подпись).
        /// </summary>
        [Browsable(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        [Description("Определяет, может ли пользователь изменять свойства кнопки (набор изображений, подпись, добавлять/удалять кнопку).")]
        [Category("Behavior")]
        public bool EditEnabled
        {
            get { return _editEnabled; }
            set
            {
                _editEnabled = value;
                // Applying the flag at once hides or disables the editing controls, as done in
                // OnEditEnabledChanged.
                OnEditEnabledChanged();
            }
        }

        /// <summary>
        /// Задает номер выходного контакта для которого настраивается кнопка в данном элементе управления.
        /// </summary>
        [Browsable(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        [Category("Appearance")]
        [Description("Задает номер выходного контакта для которого настраивается кнопка в данном элементе управления.")]
        public int PinNumber
        {
            get { return _pinNumber; }
            set
            {
                _pinNumber = value;
                // The culture is reset before Messages.Contact is read so the label uses the
                // application culture. The label is one-based, so pin 0 shows Messages.Contact
                // followed by 1.
                Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture = Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture;
                label.Text = Messages.Contact + (value + 1);
            }
        }

        /// <summary>
        /// Определяет, включена ли кнопка, настраиваемая в данном элементве управления.
        /// </summary>
        [Browsable(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        [Category("Appearance")]
        [Description("Определяет, включена ли кнопка, настраиваемая в данном элементве управления.")]
        public bool ButtonEnabled
        {
            get { return _buttonEnabled; }
            // Setting cbEnable.Checked raises CheckedChanged when the state actually changes, so a
            // change made in code also fires ExtraButtonEnabledChanged.
            set { cbEnable.Checked = _buttonEnabled = value; }
        }

        public ButtonsImageSets SelectedImageSet
        {
            get { return (ButtonsImageSets)_curImageIndex; }
            // The enum value is used directly as an index into Images when the preview is redrawn.
            set { _curImageIndex = (int)value; UpdatePreview(); }
        }

        [Localizable(true)]
        public string SelectedCaption
        {
            get { return _curCaption; }
            set
            {
                // Assigning tbCaption.Text runs tbCaption_TextChanged when the text differs, which
                // trims it to eight characters and raises ExtraButtonCaptionChanged.
                tbCaption.Text = _curCaption = value;
                UpdatePreview();
            }
        }

        #endregion

        private Font _previewFont;
        private StringFormat _stringFmt;

        private int _curImageIndex;
        private string _curCaption;
        private int _pinNumber;
        private bool _buttonEnabled;

        public ExtraButtonPicker()
        {
            // The culture is applied before InitializeComponent so the resource lookups there and
            // the Messages strings below resolve in the application culture.
            Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture = Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture;
            InitializeComponent();
            _previewFont = new Font("Segoe UI", 10.5f, FontStyle.Regular);
            _stringFmt = new StringFormat();
            // The font and string format live as long as the control and are released through its
            // Disposed event.
            Disposed += (s, e) => { _previewFont.Dispose(); _stringFmt.Dispose(); };
            _stringFmt.Alignment = StringAlignment.Center;
            _stringFmt.LineAlignment = StringAlignment.Center;
            // Default single-entry arrays, so the picker starts on the Open image set at index 0.
            Captions = new string[] { Messages.btOpenText };
            Images = new Image[] { ButtonImageSet.GetExtraButtonPreview(ButtonsImageSets.Open) };
            tbCaption.Text = _curCaption = Captions[_curImageIndex];
            UpdatePreview();
        }

        private void OnEditEnabledChanged()
        {
            cbEnable.Enabled = _editEnabled;
            // With editing off, the checkbox stays visible but greyed out, while the caption box
            // and cycling buttons are hidden.
            tbCaption.Visible = _editEnabled;
            btDown.Visible = btUp.Visible = _editEnabled;
        }

        private void UpdatePreview()
        {
            int TextInterval = 5;

            // Drawing happens on a copy, so the source image in Images is left unchanged.
            Image img = new Bitmap(Images[_curImageIndex]);
            Graphics g = Graphics.FromImage(img);
            SizeF textsize = g.MeasureString(_curCaption, _previewFont);
            // The text band spans the full image width and is centred both ways. Its top sits the
            // text height plus TextInterval above the bottom, so a 100-pixel-high image with
            // 20-pixel text gives a band from y=75 to y=95.
            textsize.Width = Images[_curImageIndex].Width;
            g.DrawString(_curCaption, _previewFont, SystemBrushes.ControlLightLight, new RectangleF(new PointF(0, Images[_curImageIndex].Height - textsize.Height - TextInterval), textsize), _stringFmt);
            g.Dispose();
            // The previous preview bitmap is disposed before it is replaced, so repeated redraws
            // do not pile up undisposed images.
            if (pb.Image != null)
                pb.Image.Dispose();
            pb.Image = img;
        }

        private void btUp_Click(object sender, EventArgs e)
        {
            // Steps backward with wrap-around, so with three images index 0 goes to 2.
            _curImageIndex = _curImageIndex == 0 ? Images.Length - 1 : _curImageIndex - 1;
            // Changing the text box also runs tbCaption_TextChanged, so a caption event can be
            // raised before the image-set event and the preview is redrawn twice.
            tbCaption.Text = _curCaption = Captions[_curImageIndex];
            UpdatePreview();
            OnExtraButtonImageSetChanged();
        }

        private void btDown_Click(object sender, EventArgs e)
        {
            // Steps forward with wrap-around, so with three images index 2 goes back to 0.
            _curImageIndex = _curImageIndex + 1 == Images.Length ? 0 : _curImageIndex + 1;
            tbCaption.Text = _curCaption = Captions[_curImageIndex];
            UpdatePreview();
            OnExtraButtonImageSetChanged();
        }

        private void tbCaption_TextChanged(object sender, EventArgs e)
        {
            const int max = 8;
            if (tbCaption.Text.Length > max)
            {
                // Assigning Text resets the caret, so its position is saved and restored. The
                // assignment re-enters this handler with at most eight characters, and that second
                // pass stores the caption and raises the event, so returning here avoids doing
                // both twice. Typing a ninth character therefore yields one event carrying the
                // first eight.
                var l = tbCaption.SelectionStart;
                tbCaption.Text = tbCaption.Text.Substring(0, max);
                tbCaption.SelectionStart = l;
                return;
            }
            _curCaption = (sender as TextBox).Text;
            UpdatePreview();
            OnExtraButtonCaptionChanged();
        }

        private void cbEnable_CheckedChanged(object sender, EventArgs e)
        {
            // The checkbox state is stored before the event is raised, so handlers that read
            // ButtonEnabled see the new value.
            _buttonEnabled = cbEnable.Checked;
            OnExtraButtonEnabledChanged();
        }
    }
}
