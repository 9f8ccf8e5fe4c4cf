/*
 * Makes a bitmap button latch: each click toggles Pressed, which swaps the normal and pressed
 * images so the button keeps its pressed look after release, and swaps the hover image in step.
 */
using XCtrls;

namespace VisualComponents
{
    /// <summary>
    /// Кнопка, которая при нажатии остается нажатой
    /// </summary>
    public class PressableBitmapButton : BitmapButton
    {
        /// <summary>
        /// Keeps the hover image while the button is pressed, so it can be restored when it is
        /// released.
        /// </summary>
        private System.Drawing.Image ImageMouseOverPressed;
        bool pressed = false;
        public bool Pressed
        {
            get { return pressed; }
            set
            {
                if (pressed != value)
                {
                    if (value)
                    {
                        this.ImageMouseOverPressed = this.ImageMouseOver;
                        // This runs before the swap below, so hovering a pressed button shows the
                        // original pressed image.
                        this.ImageMouseOver = this.ImagePressed;
                    }
                    else
                    {
                        this.ImageMouseOver = this.ImageMouseOverPressed;
                    }
                    System.Drawing.Image img = this.ImageNormal;
                    this.ImageNormal = this.ImagePressed;
                    this.ImagePressed = img;
                    pressed = value;
                    this.Invalidate();
                }
            }
        }

        public PressableBitmapButton() : base() { }

        protected override void OnClick(System.EventArgs e)
        {
            // Pressed is toggled before base.OnClick, so Click subscribers already see the new
            // state.
            Pressed = !Pressed;
            base.OnClick(e);
        }

        System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
