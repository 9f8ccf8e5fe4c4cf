/*
 * A dialog that lists the given actions as read-only grid rows and lets the user select several.
 * Each row holds the action's display name in a visible column and its type in a hidden one, so
 * the type can be read back from a selected row's colActionType cell. OK, a double-click on a row
 * or Enter closes the dialog with OK; Cancel or Escape closes it with Cancel.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace EventManager
{
    /// <summary>
    /// Выбор действий, добавляемых к событию: строки с колонками colAction (имя) и colActionType
    /// (SignalActionType, скрыта)
    /// </summary>
    public class AddEventForm : Form
    {
        private readonly DataGridView actionView;

        public AddEventForm(List<IEventAction> actions)
        {
            actionView = new DataGridView
            {
                Dock = DockStyle.Fill,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                AllowUserToResizeRows = false,
                ReadOnly = true,
                RowHeadersVisible = false,
                MultiSelect = true,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                BackgroundColor = Color.White,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill
            };
            actionView.Columns.Add(new DataGridViewTextBoxColumn { Name = "colAction", HeaderText = Messages.ColumnAction });
            // The hidden column keeps the action type beside each row, so a selected row maps back
            // to its type without matching display names.
            actionView.Columns.Add(new DataGridViewTextBoxColumn { Name = "colActionType", Visible = false });
            foreach (IEventAction action in actions)
            {
                // Rows.Add returns the new row's index, and the cells are then filled by column
                // name, so the order of the columns does not matter.
                int index = actionView.Rows.Add();
                actionView.Rows[index].Cells["colAction"].Value = action.Name;
                actionView.Rows[index].Cells["colActionType"].Value = action.Type;
            }
            actionView.CellDoubleClick += (sender, e) =>
            {
                // A double-click on the column header gives RowIndex -1 and is ignored. A
                // double-click on a data row sets DialogResult to OK, which closes the dialog just
                // as the OK button does.
                if (e.RowIndex >= 0)
                {
                    DialogResult = DialogResult.OK;
                }
            };

            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            var btCancel = new Button { Text = Messages.Cancel, DialogResult = DialogResult.Cancel };
            var btOk = new Button { Text = Messages.Ok, DialogResult = DialogResult.OK };
            buttons.Controls.Add(btCancel);
            buttons.Controls.Add(btOk);
            Controls.Add(actionView);
            Controls.Add(buttons);
            Text = Messages.AddEventFormTitle;
            ClientSize = new Size(320, 240);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AcceptButton = btOk;
            CancelButton = btCancel;
        }

        /// <summary>
        /// The grid's own selected-row collection rather than a copy. It is empty when nothing is
        /// selected, even if the dialog closed with OK.
        /// </summary>
        public DataGridViewSelectedRowCollection SelectedRows => actionView.SelectedRows;
    }
}
