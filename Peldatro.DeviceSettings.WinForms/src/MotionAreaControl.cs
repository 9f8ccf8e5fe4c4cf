using System;
using System.Drawing;
using System.Windows.Forms;

namespace Peldatro.DeviceSettings.WinForms
{
    /// <summary>
    /// Settings of one detection area in the motion detection dialog: the check box turns the area
    /// on, trackBar1 is its sensitivity and trackBar2 its threshold in percent, numericUpDown1 its
    /// alarm delay in seconds. All but the check box start disabled; the dialog finds the controls
    /// by name inside groupBox1, with the check box last.
    /// </summary>
    public class MotionAreaControl : UserControl
    {
        public GroupBox groupBox1 = new GroupBox();
        public CheckBox checkBox1 = new CheckBox();
        public TrackBar trackBar1 = new TrackBar();
        public TrackBar trackBar2 = new TrackBar();
        public NumericUpDown numericUpDown1 = new NumericUpDown();

        public MotionAreaControl()
        {
            trackBar1.Name = "trackBar1";
            trackBar2.Name = "trackBar2";
            numericUpDown1.Name = "numericUpDown1";
            checkBox1.Name = "checkBox1";
            foreach (TrackBar track in new[] { trackBar1, trackBar2 })
            {
                track.Maximum = 100;
                track.AutoSize = false;
                track.Enabled = false;
            }
            trackBar1.SetBounds(90, 20, 130, 30);
            trackBar2.SetBounds(90, 55, 130, 30);
            numericUpDown1.Maximum = 600;
            numericUpDown1.Enabled = false;
            numericUpDown1.SetBounds(90, 92, 60, 20);
            checkBox1.Enabled = false;
            checkBox1.SetBounds(8, 0, 120, 18);

            groupBox1.Name = "groupBox1";
            groupBox1.Dock = DockStyle.Fill;
            groupBox1.Controls.Add(trackBar1);
            groupBox1.Controls.Add(trackBar2);
            groupBox1.Controls.Add(numericUpDown1);
            groupBox1.Controls.Add(new Label { Text = "Sensitivity", Location = new Point(8, 25), AutoSize = true });
            groupBox1.Controls.Add(new Label { Text = "Threshold", Location = new Point(8, 60), AutoSize = true });
            groupBox1.Controls.Add(new Label { Text = "Alarm delay, s", Location = new Point(8, 95), AutoSize = true });
            groupBox1.Controls.Add(checkBox1);
            Controls.Add(groupBox1);
            Size = new Size(230, 122);
        }
    }
}
