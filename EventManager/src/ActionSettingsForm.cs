/*
 * A fixed dialog that edits the given settings object through a property grid and gives back that
 * same object through Settings.
 */
using System.Drawing;
using System.Windows.Forms;

namespace EventManager
{
    /// <summary>
    /// Окно настроек действия: свойства настроек в таблице свойств
    /// </summary>
    public class ActionSettingsForm : Form
    {
        private readonly PropertyGrid propertyGrid;

        public ActionSettingsForm(string actionName, EventActionSettings settings)
        {
            Settings = settings;
            // The grid writes each edit straight into the object it is given, so a caller that may
            // cancel passes a copy, as BaseEventAction.EditSettings does.
            propertyGrid = new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = settings, ToolbarVisible = false, HelpVisible = false };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            var btCancel = new Button { Text = Messages.Cancel, DialogResult = DialogResult.Cancel };
            var btOk = new Button { Text = Messages.Ok, DialogResult = DialogResult.OK };
            // Right-to-left flow puts the first button added at the right edge, so Cancel sits to
            // the right of OK.
            buttons.Controls.Add(btCancel);
            buttons.Controls.Add(btOk);
            Controls.Add(propertyGrid);
            Controls.Add(buttons);
            Text = string.Format(Messages.EditSettingsFormTitle, actionName);
            ClientSize = new Size(400, 260);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AcceptButton = btOk;
            CancelButton = btCancel;
        }

        /// <summary>
        /// The object passed to the constructor, edits included, whichever button closed the
        /// dialog.
        /// </summary>
        public EventActionSettings Settings { get; }
    }
}
