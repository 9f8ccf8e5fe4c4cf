/*
 * Builds the dialog in code as a two-column table with labels, a resolution list, a frame-rate
 * box, and OK and Cancel buttons. The constructor fills the controls from the options object. OK
 * writes the values back into that same object and then asks for it to be saved.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.Camera;

namespace Peldatro.NSeries
{
    /// <summary>
    /// Video settings of a camera that is not megapixel (Camera.TryGetForm): the resolution, from the
    /// ones the camera offers (PossibleResolution), and the frame rate of the current profile.
    /// </summary>
    public class VideoSetForm : BaseDeviceSettingsForm
    {
        private readonly NSeriesVideoOptions options;
        private readonly ComboBox cbResolution = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 120 };
        private readonly NumericUpDown nudFrameRate = new NumericUpDown { Minimum = 1, Maximum = 60 };

        public VideoSetForm(NSeriesVideoOptions options, IAMCamera camera)
        {
            this.options = options;
            Text = camera.CamModel;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;

            // Splits the comma-separated list, trims each entry and drops blank ones, so "640x480,
            // ,320x240" gives two items; a null list gives none.
            cbResolution.Items.AddRange((options.PossibleResolution ?? "").Split(',').Select(r => r.Trim()).Where(r => r != "").ToArray());
            // If the current value is not among the items, the drop-down list is left with nothing
            // selected.
            cbResolution.SelectedItem = options.ResolutionRepresentation;
            // Clamps the stored rate to the box's 1–60 range, so 0 shows as 1 and 75 as 60.
            nudFrameRate.Value = Math.Min(nudFrameRate.Maximum, Math.Max(nudFrameRate.Minimum, (decimal)options.FrameRate));

            Button btOk = new Button { Text = "OK" };
            // Cancel closes the form through its DialogResult. OK has none, so the form closes
            // only when its click handler sets the result.
            Button btCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            btOk.Click += btOk_Click;
            TableLayoutPanel table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoSize = true };
            table.Controls.AddRange(new Control[] {
                new Label { Text = "Resolution", AutoSize = true }, cbResolution,
                new Label { Text = "Frame rate", AutoSize = true }, nudFrameRate,
                btOk, btCancel });
            AcceptButton = btOk;
            CancelButton = btCancel;
            Controls.Add(table);
        }

        private void btOk_Click(object sender, EventArgs e)
        {
            // On a read-only form, OK does nothing and the dialog stays open.
            if (ReadOnly)
                return;
            try
            {
                // With nothing selected, the previous resolution is kept.
                if (cbResolution.SelectedItem != null)
                    options.ResolutionRepresentation = (string)cbResolution.SelectedItem;
                options.FrameRate = (float)nudFrameRate.Value;

                // The options are already changed at this point, so if saving throws, the error is
                // published, the dialog stays open and the changed values remain.
                OnSaveSettingsNeeded(options, SettingsCategory.VideoOptions);
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
            }
        }
    }
}
