/*
 * When the form loads, walks every control nested under it and sets a gray background on each one
 * except combo boxes, buttons, text boxes, numeric up-downs and tree views.
 */
using System;
using System.Windows.Forms;

namespace VisualComponents
{
    public class IPVForm : Form
    {
        public IPVForm()
        {
            Load += IPVForm_Load;
        }

        void DrawComponent()
        {
            Recurse(Controls);
        }

        void Recurse(System.Windows.Forms.Control.ControlCollection Controls)
        {
            foreach (Control c in Controls)
            {
                if ((c is ComboBox == false) &&
                    (c is Button == false) &&
                    (c is TextBox == false) &&
                    (c is NumericUpDown == false) &&
                    (c is TreeView == false)
                    )
                {
                    c.BackColor = System.Drawing.Color.FromArgb(124, 124, 124);
                }
                // Recursion runs for every control, excluded ones too, so children inside a
                // skipped control still get the gray.
                Recurse(c.Controls);
            }
        }

        void IPVForm_Load(object sender, System.EventArgs e)
        {
            DrawComponent();
        }
    }
}
