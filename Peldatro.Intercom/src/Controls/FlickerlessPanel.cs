/*
 * A Panel that adds one extended window style bit to the parameters used when its window handle is
 * created.
 */
using System.Windows.Forms;

namespace Peldatro.Intercom.Controls
{
    public class FlickerlessPanel : Panel
    {
        private System.ComponentModel.IContainer components;

        public FlickerlessPanel()
        {
            InitializeComponent();
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                // The bit is ORed in, which keeps any extended styles the base Panel sets, and it
                // takes effect only when the handle is created or recreated.
                cp.ExStyle |= 0x02000000;
                return cp;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
    }
}
