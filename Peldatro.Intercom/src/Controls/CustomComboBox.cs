/*
 * A ComboBox subclass that draws its own border and drop-down button over the native control.
 * WndProc lets the base class paint first, then draws the border, fills the button rectangle and
 * draws a downward triangle. The brushes it uses are held in fields. Each appearance setter stores
 * the value, swaps in a new brush where one is used, and invalidates, so the next paint picks up
 * the change.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace Peldatro.Intercom.Controls
{
  public class CustomComboBox : ComboBox
    {
        #region Basic implementation stuff

        private IContainer components;

        public CustomComboBox()
        {
            InitializeComponent();
        }

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);

            // Only WM_PAINT is handled, and only after base.WndProc has run, so the custom drawing
            // lands on top of the native painting.
            if (m.Msg == 0x0F)
            {
                // A Graphics is taken straight from the window handle on each paint and is
                // disposed at the end of this block.
                Graphics gr = Graphics.FromHwnd(this.Handle);
                Rectangle borderRect = new Rectangle(0, 0, this.Width, this.Height);
                ControlPaint.DrawBorder(gr, borderRect, _borderColor, _borderStyle);

                // The button is 17 pixels wide, starts 18 pixels from the right edge and is inset
                // by 1 pixel top and bottom; at the default 121x21 size it spans x 103 to 119 and
                // y 1 to 19.
                Rectangle dropDownRect = new Rectangle(this.Width - 18, 1, 17, this.Height - 2);
                gr.FillRectangle(_dropButtonBrush, dropDownRect);

                // For that 121x21 case, middle is 103+8=111 and vmiddle is 1+9=10, giving points
                // (108,8), (115,8) and (111,12), a triangle 7 pixels wide and 4 tall.
                int middle = dropDownRect.Left + dropDownRect.Width / 2;
                int vmiddle = dropDownRect.Top + dropDownRect.Height / 2;
                PointF pt1 = new PointF(middle - 3, vmiddle - 2);
                PointF pt2 = new PointF(middle + 4, vmiddle - 2);
                PointF pt3 = new PointF(middle, vmiddle + 2);

                GraphicsPath gp = new GraphicsPath();
                gp.AddLine(pt1, pt2);
                gp.AddLine(pt2, pt3);
                // FillPath closes the open two-line figure back to its start, so a third line is
                // not needed.
                gr.FillPath(_buttonGlyphBrush, gp);
                gp.Dispose();
                gr.Dispose();
            }
        }

        #endregion Basic implementation stuff

        #region Border Stuff

        private Color _borderColor = Color.Black;
        private ButtonBorderStyle _borderStyle = ButtonBorderStyle.Solid;

        [System.ComponentModel.Category("Appearance")]
        public Color BorderColor
        {
            get { return _borderColor; }
            set { _borderColor = value;
            // The old brush is disposed before it is replaced, so its GDI resource is released.
            _dropButtonBrush.Dispose();
            _dropButtonBrush = new SolidBrush(_borderColor);
                this.Invalidate(); }
        }

        [System.ComponentModel.Category("Appearance")]
        public ButtonBorderStyle BorderStyle
        {
            get { return _borderStyle; }
            set { _borderStyle = value; this.Invalidate(); }
        }

        #endregion Border Stuff

        #region DropDown Button Stuff

        private Color _buttonColor = SystemColors.Control;
        private Brush _dropButtonBrush = new SolidBrush(SystemColors.Control);

        [System.ComponentModel.Category("Appearance")]
        public Color ButtonColor
        {
            get { return _buttonColor; }
            set
            {
                _buttonColor = value;
                _dropButtonBrush.Dispose();
                _dropButtonBrush = new SolidBrush(ButtonColor);
                this.Invalidate();
            }
        }

        #endregion DropDown Button Stuff

        #region DropDown Button Glyph Stuff

        private Color _buttonGlyphColor = SystemColors.ControlText;
        private Brush _buttonGlyphBrush = new SolidBrush(SystemColors.ControlText);

        [System.ComponentModel.Category("Appearance")]
        public Color ButtonGlyphColor
        {
            get { return _buttonGlyphColor; }
            set
            {
                _buttonGlyphColor = value;
                _buttonGlyphBrush.Dispose();
                _buttonGlyphBrush = new SolidBrush(_buttonGlyphColor);
                this.Invalidate();
            }
        }

        #endregion DropDown Button Glyph Stuff
      
      /// <summary>
      /// Clean up any resources being used.
      /// </summary>
      protected override void Dispose( bool disposing )
      {
        if(disposing)
        {
          if (components != null) 
          {
            components.Dispose();
          }
          // Both brushes belong to the control and are released only when disposing is true.
          _dropButtonBrush.Dispose();
          _buttonGlyphBrush.Dispose();
        }
        base.Dispose( disposing );
      }

      #region Component Designer generated code
      /// <summary>
      /// Required method for Designer support - do not modify 
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
        this.SuspendLayout();
        // CustomComboBox
        this.Name = "CustomComboBox";
        this.Size = new System.Drawing.Size(121, 21);
        this.ResumeLayout(false);

      }
      #endregion
    }
}
