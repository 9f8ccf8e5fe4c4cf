/*
 * Edits the PTZ presets and preset tours of one camera through an in-memory DataSet whose Preset,
 * Tour, PresetTour and PresetTourView tables are defined in the designer part. Assigning Camera
 * loads these tables with PtzController.GetData, wraps each Tour row in a Tour item for the combo
 * box and selects the default tour. SelectToursPreset then copies that tour's PresetTour rows,
 * ordered by PresetOrder, into PresetTourView, which is the table the tour grid shows. Each
 * handler that changes data first edits rows in presetDataSet and then calls PtzController.SetData
 * followed by AcceptChanges. Two NumericUpDown controls float over grid cells as in-place editors,
 * and hiding buttonNumUpDown is what commits its value. ControlsEnabledUpdate recomputes button
 * states after each change and when the camera raises tour start or stop events, while isInitMode
 * keeps the checkbox handlers from writing during a load.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using OEMResources;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.Camera
{
    /// <summary>
    /// ∆д дл€ камер
    /// </summary>
    public partial class SetPreSet : Form
    {
        // хранит камеру, с которой взаимодействуем
        private bool isInitMode = true;
        /// <summary>
        /// Read by nearly every handler for its PtzController and ptzCtrl; set through the Camera
        /// property and set straight to null in FormClosing, which skips the setter's cleanup a
        /// second time.
        /// </summary>
        private IAMCamera camera;
        /// <summary>
        /// Wait time given to every preset appended to a tour by AddPresetToTour(int, int); it is
        /// not clamped to waitTimeUpDown's range of 3 to 300 from the designer.
        /// </summary>
        private int defaultWaitTime = 7;
        /// <summary>
        /// Grid index of the tour-preset row whose WaitTime cell was clicked last; it stays -1
        /// until the first such click, and while it is -1 a click on another column leaves
        /// waitTimeUpDown alone.
        /// </summary>
        private int editTourPresetRowNum = -1;
        /// <summary>
        /// Designer position of waitTimeUpDown, captured in the constructor before any cell click
        /// moves the editor over a grid cell.
        /// </summary>
        private Point initLocationWaitTimeUpDown;

        /// <summary>
        /// Row index in the Preset DataTable, not in the grid, of the preset whose button number is
        /// being edited; -1 means no edit is pending, and buttonNumUpDown_VisibleChanged resets it
        /// to -1 after committing.
        /// </summary>
        private int editPresetRowNum = -1;
        /// <summary>
        /// Designer position of buttonNumUpDown, captured before dataGridViewPreset_CellClick
        /// starts moving the editor over cells.
        /// </summary>
        private Point initLocationButtonNumUpDown;

        /// <summary>
        ///  онструктор
        /// </summary>
        public SetPreSet()
        {
            // Must run first: it creates the controls, the DataSet schema, the relations and the
            // event wiring that the following lines and every handler use.
            InitializeComponent();
            Icon = OEMResources.Items.FormIcon;

            // Replaces the tooltip the designer gave cmbTour with the localized Messages text.
            tourNameToolTip.SetToolTip(cmbTour, Messages.EditTourNameToolTip);

            // Read after InitializeComponent so the stored point is the layout position, not a
            // cell-relative one.
            initLocationWaitTimeUpDown = waitTimeUpDown.Location;

            initLocationButtonNumUpDown = buttonNumUpDown.Location;

        }


        #region ѕубличные проперти

        /// <summary>
        /// ”станавливает камеру, дл€ которой вызыввли форму настроек preset-ов
        /// </summary>
        public IAMCamera Camera
        {
            get
            {
                return camera;
            }
            set
            {
                // Assigning the camera that is already set does nothing, so the tables are
                // reloaded only when the camera actually changes.
                if (camera != value)
                {
                    if ((camera != null) || (value != null))
                    {
                        // Raised before the checkboxes and combo are reset below, so
                        // cbTourDefault_CheckedChanged and cbTourAutorun_CheckedChanged return
                        // early instead of writing to the old or new camera.
                        isInitMode = true;
                        if (camera != null)
                        {
                            // Detaches from the outgoing camera so that its tour events no longer
                            // refresh this form's buttons.
                            camera.TourStartedHandlers -= OnCameraTourStarted;
                            camera.TourStopedHandlers -= OnCameraTourStoped;

                            // The outgoing camera's PresetConfig is disposed and cleared, the same
                            // cleanup FormClosing does.
                            if (camera.PresetConfig != null)
                            {
                                camera.PresetConfig.Dispose();
                                camera.PresetConfig = null;
                            }
                        }
                        camera = value;
                        // With no camera the caption is Messages.SetPresetCaption; otherwise it is
                        // the channel name followed by the IP in parentheses, and a null IP gives
                        // "name ()".
                        Text = (camera == null) ? Messages.SetPresetCaption : camera.ChannelName + " (" + (camera.conString.ip != null? camera.conString.ip:"") + ")";
                        // Clearing the DataSet empties all four tables before the new camera's
                        // data is loaded, so nothing from the previous camera remains.
                        presetDataSet.Clear();
                        cmbTour.Items.Clear();
                        cmbTour.Text = "";
                        cbTourDefault.Checked = cbTourAutorun.Checked = false;

                        // Data is loaded and events are subscribed only when ptzCtrl is present;
                        // otherwise the form stays empty and ControlsEnabledUpdate disables the
                        // add buttons.
                        if ((camera != null) && (camera.ptzCtrl != null))
                        {
                            try
                            {
                                // Fills presetDataSet from the camera; everything below works on
                                // the rows this call produced.
                                camera.PtzController.GetData(presetDataSet, camera);

                                foreach (DataRow preset in presetDataSet.Tables["Preset"].Rows)
                                {
                                    // ButtonNumView is the text column the preset grid shows:
                                    // ButtonNum 0 becomes an empty cell, ButtonNum 3 becomes "3".
                                    preset["ButtonNumView"] = ((int)preset["ButtonNum"] == 0) ? "" : preset["ButtonNum"].ToString();

                                }

                                // With no Tour rows the combo stays empty and nothing is selected;
                                // otherwise the first tour is selected and then replaced by the
                                // first one whose byDefault is true.
                                if (presetDataSet.Tables["Tour"].Rows.Count > 0)
                                {
                                    foreach (DataRow tour in presetDataSet.Tables["Tour"].Rows)
                                        cmbTour.Items.Add(new Tour(tour));

                                    cmbTour.SelectedItem = cmbTour.Items[0];
                                    foreach (Tour tour in cmbTour.Items)
                                    {
                                        if (tour.IsDefault)
                                        {
                                            cmbTour.SelectedItem = tour;
                                            break;
                                        }
                                    }
                                    // Called directly because setting SelectedItem in code does
                                    // not raise SelectionChangeCommitted; this fills
                                    // PresetTourView and the two checkboxes for the chosen tour.
                                    cmbTour_SelectionChangeCommitted(cmbTour, null);
                                }

                            }
                            catch (Exception ex)
                            {
                                // A failure anywhere in the load is published with the camera's
                                // connection string; rows loaded before the failure remain in the
                                // tables and the form stays open.
                                ExceptionManager.Publish(new PresetConfigException(camera.conString, ex));
                            }

                            // Subscribed after the try block, so tour events are followed even
                            // when the load failed.
                            camera.TourStartedHandlers += OnCameraTourStarted;
                            camera.TourStopedHandlers += OnCameraTourStoped;

                        }
                        // Button states are recomputed while isInitMode is still true, and only
                        // then are the checkbox handlers allowed to write again.
                        ControlsEnabledUpdate();
                        isInitMode = false;
                    }
                }
            }
        }

        #endregion ѕубличные проперти

        /// <summary>
        /// Events from other cameras are ignored by comparing the IP of the connection strings; a
        /// matching event only refreshes the Start and Stop buttons through ControlsEnabledUpdate.
        /// </summary>
        private void OnCameraTourStarted(IAMCamera sender, int tourNum)
        {
            if ((camera != null) && (camera.conString.ip == sender.conString.ip))
            {
                ControlsEnabledUpdate();
            }
        }

        /// <summary>
        /// Same IP filter as for tour start; the buttons are refreshed so that Start reappears once
        /// the camera reports the tour stopped.
        /// </summary>
        private void OnCameraTourStoped(IAMCamera sender)
        {
            if ((camera != null) && (camera.conString.ip == sender.conString.ip))
            {
                ControlsEnabledUpdate();
            }
        }

        private void btnTourAdd_Click(object sender, EventArgs e)
        {
            AddTour();
        }
        private void btnTourDel_Click(object sender, EventArgs e)
        {
            DelTour();
        }

        /// <summary>
        /// Moves the selected tour entry one place later by swapping its PresetOrder with that of
        /// the next row, then persists and rebuilds the grid.
        /// </summary>
        private void btnPresetTourDown_Click(object sender, EventArgs e)
        {
            // Hides the floating wait-time editor first because the rows under it are about to be
            // rebuilt.
            if (waitTimeUpDown.Visible)
                waitTimeUpDown.Visible = false;

            DataGridView dgv = dataGridViewTourPreset;
            if (dgv.CurrentRow != null)
            {
                // The last row has no next row to swap with, so the button does nothing there.
                if (dgv.CurrentRow.Index != dgv.RowCount - 1)
                {
                    // Cell values are copied before any update, because the grid is bound to
                    // PresetTourView and its cells change as the PresetTour rows are rewritten.
                    int currentPresetOrder = (int)dgv.CurrentRow.Cells["PresetOrder"].Value;

                    var cur = new
                    {
                        PresetTourNUMT = dgv.CurrentRow.Cells["PresetTourNUMT"].Value,
                        PresetTourNUMP = dgv.CurrentRow.Cells["PresetTourNUMP"].Value,
                        PresetOrder = dgv.CurrentRow.Cells["PresetOrder"].Value,
                        WaitTime = dgv.CurrentRow.Cells["WaitTime"].Value
                    };

                    int index = dgv.Rows.IndexOf(dgv.CurrentRow) + 1;
                    var down = new
                    {
                        PresetTourNUMT = dgv.Rows[index].Cells["PresetTourNUMT"].Value,
                        PresetTourNUMP = dgv.Rows[index].Cells["PresetTourNUMP"].Value,
                        PresetOrder = dgv.Rows[index].Cells["PresetOrder"].Value,
                        WaitTime = dgv.Rows[index].Cells["WaitTime"].Value
                    };

                    // Three steps with -1 as a temporary order keep two rows of the same tour and
                    // preset from sharing a PresetOrder at any point. Example: entry (A, 2) and
                    // next entry (B, 3): A goes to -1, B goes from 3 to 2, then A goes from -1 to
                    // 3; when A and B are the same preset, a direct move to 3 would collide with
                    // the unique key on NUMT, NUMP and PresetOrder.
                    UpdatePresetTourTable((int)cur.PresetTourNUMT, (int)cur.PresetTourNUMP, (int)cur.PresetOrder, -1, (int)cur.WaitTime);
                    UpdatePresetTourTable((int)down.PresetTourNUMT, (int)down.PresetTourNUMP, (int)down.PresetOrder, currentPresetOrder, (int)down.WaitTime);
                    // The new order is currentPresetOrder + 1, which equals the next row's order
                    // when orders are contiguous as the renumbering in DelPresetFromTour and the
                    // double-click editor keep them.
                    UpdatePresetTourTable((int)cur.PresetTourNUMT, (int)cur.PresetTourNUMP, -1, currentPresetOrder + 1, (int)cur.WaitTime);

                    // The changed tables are handed to the camera first, and AcceptChanges then
                    // marks every row unchanged so the next edit starts from a clean state.
                    camera.PtzController.SetData(presetDataSet, camera);
                    presetDataSet.AcceptChanges();

                    // PresetTourView is rebuilt from PresetTour so the grid shows the rows in
                    // their new order.
                    SelectToursPreset((Tour)cmbTour.SelectedItem);

                    // After the rebuild, grid index equals order minus one, so the moved entry is
                    // at index and the selection follows it.
                    dgv.CurrentCell = dgv.Rows[index].Cells[0];
                    ControlsEnabledUpdate();
                }
            }

        }

        /// <summary>
        /// Mirror of btnPresetTourDown_Click: swaps the selected entry's PresetOrder with the
        /// previous row's.
        /// </summary>
        private void btnPresetTourUp_Click(object sender, EventArgs e)
        {
            if (waitTimeUpDown.Visible)
                waitTimeUpDown.Visible = false;

            if (dataGridViewTourPreset.CurrentRow != null)
            {
                // Row 0 has no predecessor, so nothing changes there.
                if (dataGridViewTourPreset.CurrentRow.Index != 0)
                {
                    int currentPresetOrder = (int)dataGridViewTourPreset.CurrentRow.Cells["PresetOrder"].Value;

                    var cur = new
                    {
                        PresetTourNUMT = dataGridViewTourPreset.CurrentRow.Cells["PresetTourNUMT"].Value,
                        PresetTourNUMP = dataGridViewTourPreset.CurrentRow.Cells["PresetTourNUMP"].Value,
                        PresetOrder = dataGridViewTourPreset.CurrentRow.Cells["PresetOrder"].Value,
                        WaitTime = dataGridViewTourPreset.CurrentRow.Cells["WaitTime"].Value
                    };

                    int index = dataGridViewTourPreset.Rows.IndexOf(dataGridViewTourPreset.CurrentRow) - 1;
                    var up = new
                    {
                        PresetTourNUMT = dataGridViewTourPreset.Rows[index].Cells["PresetTourNUMT"].Value,
                        PresetTourNUMP = dataGridViewTourPreset.Rows[index].Cells["PresetTourNUMP"].Value,
                        PresetOrder = dataGridViewTourPreset.Rows[index].Cells["PresetOrder"].Value,
                        WaitTime = dataGridViewTourPreset.Rows[index].Cells["WaitTime"].Value
                    };

                    // Same three-step swap through -1 as for moving down. Example: previous (B, 1)
                    // and current (A, 2): A goes to -1, B goes from 1 to 2, then A goes from -1 to
                    // 1.
                    UpdatePresetTourTable((int)cur.PresetTourNUMT, (int)cur.PresetTourNUMP, (int)cur.PresetOrder, -1, (int)cur.WaitTime);
                    UpdatePresetTourTable((int)up.PresetTourNUMT, (int)up.PresetTourNUMP, (int)up.PresetOrder, currentPresetOrder, (int)up.WaitTime);
                    UpdatePresetTourTable((int)cur.PresetTourNUMT, (int)cur.PresetTourNUMP, -1, currentPresetOrder - 1, (int)cur.WaitTime);

                    camera.PtzController.SetData(presetDataSet, camera);
                    presetDataSet.AcceptChanges();

                    SelectToursPreset((Tour)cmbTour.SelectedItem);
                    // index is the previous row's position, where the moved entry now sits after
                    // the rebuild.
                    dataGridViewTourPreset.CurrentCell = dataGridViewTourPreset.Rows[index].Cells[0];
                    ControlsEnabledUpdate();
                }
            }

        }

        /// <summary>
        /// Finds the first PresetTour row matching tour, preset and current order, and overwrites
        /// its order and wait time; with no match nothing changes. The order is part of the match
        /// because one preset can occur more than once in a tour, so it singles out one occurrence,
        /// and -1 finds a row parked by a swap.
        /// </summary>
        private void UpdatePresetTourTable(int numT, int numP, int curPresetOrder, int newPresetOrder, int waitTime)
        {
            foreach (DataRow presetTour in presetDataSet.Tables["PresetTour"].Rows)
            {
                if (((int)presetTour["NUMT"] == numT) &&
                    ((int)presetTour["NUMP"] == numP) &&
                    ((int)presetTour["PresetOrder"] == curPresetOrder))
                {
                    // The designer's PresetTourView foreign key cascades updates of NUMT, NUMP and
                    // PresetOrder, so the view row bound to the grid gets the new order as well.
                    presetTour["PresetOrder"] = newPresetOrder;
                    presetTour["WaitTime"] = waitTime;
                    // Stops at the first match so that only one occurrence is rewritten.
                    break;
                }


            }

        }

        private void dataGridViewPreset_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // Double-clicks on the column header row report RowIndex -1 and are ignored.
            if (e.RowIndex < 0)
                return;

            PresetForm presetForm = new PresetForm();
            DataGridView dgv = (DataGridView)sender;
            // Reads the Preset table row bound to the selected grid row. The grid allows a single
            // selection.
            DataRow presetRow = ((DataRowView)dgv.SelectedRows[0].DataBoundItem).Row;
            presetForm.PresetName = (string)(presetRow["PresetName"]);
            // The preset number is shown but locked, so this dialog can only rename the preset.
            presetForm.PresetNumber = (int)(presetRow["NUMP"]);
            presetForm.PresetNumberEnabled = false;
            if (presetForm.ShowDialog(this) == DialogResult.OK)
            {
                // Only the name is written back, and the change is persisted and accepted at once.
                presetRow["PresetName"] = presetForm.PresetName;
                camera.PtzController.SetData(presetDataSet, camera);
                presetDataSet.AcceptChanges();
            }

        }

        private void btnGoToPreset_Click(object sender, EventArgs e)
        {
            if (dataGridViewPreset.CurrentRow != null)
            {
                // Sends the camera to the preset whose number is in the PresetNUMP column of the
                // current row; without a current row nothing is sent.
                camera.ptzCtrl.GoToPreset((int)dataGridViewPreset.CurrentRow.Cells["PresetNUMP"].Value);
            }
        }

        private void btnPresetAdd_Click(object sender, EventArgs e)
        {
            AddPreset();
        }

        private void btnPresetDel_Click(object sender, EventArgs e)
        {
            DelPreset();
        }

        private void btnPresetTourAdd_Click(object sender, EventArgs e)
        {
            // The wait-time editor is hidden before the tour is changed so it does not stay over a
            // row that moves.
            if (waitTimeUpDown.Visible)
                waitTimeUpDown.Visible = false;

            AddPresetToTour();
        }

        private void btnPresetTourDel_Click(object sender, EventArgs e)
        {
            if (waitTimeUpDown.Visible)
                waitTimeUpDown.Visible = false;

            DelPresetFromTour();
        }

        /// <summary>
        /// Deletes the first PresetTour row matching tour, preset and order, and persists right
        /// away; with no match nothing is deleted and SetData is not called.
        /// </summary>
        private void DeleteFromPresetTourTable(int numT, int numP, int presetOrder)
        {
            foreach (DataRow presetTour in presetDataSet.Tables["PresetTour"].Rows)
            {
                if (((int)presetTour["NUMT"] == numT) &&
                    ((int)presetTour["NUMP"] == numP) &&
                    ((int)presetTour["PresetOrder"] == presetOrder))
                {
                    // The designer's PresetTourView foreign key has a cascading delete rule, so
                    // the matching view row, and with it the grid row, goes too.
                    presetTour.Delete();
                    camera.PtzController.SetData(presetDataSet, camera);
                    presetDataSet.AcceptChanges();
                    // Leaves the loop straight after Delete, so the enumeration does not go on
                    // over a collection that was just changed.
                    break;
                }
            }
        }

        /// <summary>
        /// Opens PresetTourForm for the double-clicked tour entry to change its wait time and its
        /// position; a new position shifts the entries in between by one.
        /// </summary>
        private void dataGridViewTourPreset_DoubleClick(object sender, EventArgs e)
        {
            DataGridView dgv = (DataGridView)sender;
            if (dgv.CurrentRow != null)
            {
                // Closes any gaps in the orders first, so that grid index i holds order i + 1.
                int orderIdx = 0;
                // Renumbers every entry 1..n in grid order before anything else, so grid index i
                // holds order i + 1, which the index arithmetic below relies on. Example: orders
                // 1, 3, 4 become 1, 2, 3.
                foreach (DataGridViewRow row in dgv.Rows)
                {
                    UpdatePresetTourTable((int)row.Cells["PresetTourNUMT"].Value, (int)row.Cells["PresetTourNUMP"].Value, (int)row.Cells["PresetOrder"].Value, ++orderIdx, (int)row.Cells["WaitTime"].Value);
                }

                int currentPresetOrder = (int)dgv.CurrentRow.Cells["PresetOrder"].Value;

                PresetTourForm presetTourForm = new PresetTourForm();
                presetTourForm.PresetWaitTime = (int)dgv.CurrentRow.Cells["WaitTime"].Value;
                presetTourForm.PresetOrder = currentPresetOrder;
                // Positions range from 1 to the number of entries in the tour.
                presetTourForm.PresetOrderMaximum = dgv.Rows.Count;

                if (presetTourForm.ShowDialog(this) == DialogResult.OK)
                {
                    // A changed wait time alone is enough to write; a changed position sets the
                    // flag below as well.
                    bool needUpdate = ((int)dgv.CurrentRow.Cells["WaitTime"].Value != (int)presetTourForm.PresetWaitTime);
                    var cur = new
                    {
                        PresetTourNUMT = dgv.CurrentRow.Cells["PresetTourNUMT"].Value,
                        PresetTourNUMP = dgv.CurrentRow.Cells["PresetTourNUMP"].Value,
                        PresetOrder = dgv.CurrentRow.Cells["PresetOrder"].Value
                    };

                    if (presetTourForm.PresetOrder > currentPresetOrder)
                    {
                        // Moving later: the entries between the old and new positions each move
                        // one place earlier. Example with five entries, order 2 moved to 4:
                        // indices 2 and 3 hold orders 3 and 4, which become 2 and 3, and the moved
                        // entry then takes 4.
                        for (int i = currentPresetOrder; i < presetTourForm.PresetOrder; i++)
                        {
                            UpdatePresetTourTable(
                                (int)dgv.Rows[i].Cells["PresetTourNUMT"].Value, 
                                (int)dgv.Rows[i].Cells["PresetTourNUMP"].Value, 
                                (int)dgv.Rows[i].Cells["PresetOrder"].Value, 
                                (int)dgv.Rows[i].Cells["PresetOrder"].Value - 1,
                                (int)dgv.Rows[i].Cells["WaitTime"].Value);
                        }
                        needUpdate = true;
                    }
                    else if (presetTourForm.PresetOrder < currentPresetOrder)
                    {
                        // Moving earlier: the entries between the new and old positions each move
                        // one place later, walked from the old position downwards. Example with
                        // order 4 moved to 2: indices 2 and 1 hold orders 3 and 2, which become 4
                        // and 3, and the moved entry then takes 2.
                        for (int i = currentPresetOrder - 2; i > presetTourForm.PresetOrder - 2; i--)
                        {
                            UpdatePresetTourTable(
                                (int)dgv.Rows[i].Cells["PresetTourNUMT"].Value, 
                                (int)dgv.Rows[i].Cells["PresetTourNUMP"].Value, 
                                (int)dgv.Rows[i].Cells["PresetOrder"].Value, 
                                (int)dgv.Rows[i].Cells["PresetOrder"].Value + 1,
                                (int)dgv.Rows[i].Cells["WaitTime"].Value);
                        }
                        needUpdate = true;
                    }

                    if (needUpdate)
                    {
                        // cur was captured before the shifting, so the moved entry is still found
                        // by its original order even though the grid cells have changed.
                        UpdatePresetTourTable((int)cur.PresetTourNUMT, (int)cur.PresetTourNUMP, (int)cur.PresetOrder, (int)presetTourForm.PresetOrder, (int)presetTourForm.PresetWaitTime);
                        camera.PtzController.SetData(presetDataSet, camera);
                        presetDataSet.AcceptChanges();
                        SelectToursPreset((Tour)cmbTour.SelectedItem);
                        // After the rebuild the entry with order k is at index k - 1, so the
                        // selection follows the moved entry.
                        dataGridViewTourPreset.CurrentCell = dataGridViewTourPreset.Rows[(int)presetTourForm.PresetOrder - 1].Cells[0];
                    }
                }


            }

        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }


        /// <summary>
        /// Also called directly with a null EventArgs after loading, adding or deleting tours, so
        /// it must not use e.
        /// </summary>
        private void cmbTour_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (((ComboBox)sender).SelectedItem != null)
            {
                Tour tour = ((Tour)cmbTour.SelectedItem);
                SelectToursPreset(tour);
                // When a checkbox value actually changes and isInitMode is false, its
                // CheckedChanged handler runs and writes the tour's own flag back through SetData.
                cbTourDefault.Checked = tour.IsDefault;
                cbTourAutorun.Checked = tour.IsAutorun;
                // Called directly to hide the wait-time editor and recompute the buttons for the
                // newly filled grid.
                dataGridViewTourPreset_SelectionChanged(dataGridViewTourPreset, null);
            }
            else
            {
                SelectToursPreset(null);
                cbTourDefault.Checked = cbTourAutorun.Checked = false;
            }

        }

        /// <summary>
        /// Rebuilds PresetTourView from scratch; a null tour just leaves it empty.
        /// </summary>
        private void SelectToursPreset(Tour tour)
        {
            presetDataSet.Tables["PresetTourView"].Rows.Clear();

            if (tour != null)
            {
                // Select filters by tour number and sorts ascending by PresetOrder, so the grid
                // shows the entries in tour order.
                foreach (DataRow presetTour in presetDataSet.Tables["PresetTour"].Select("NUMT=" + tour.NUMT.ToString(), "PresetOrder ASC"))
                {
                    // ImportRow copies the columns the two tables share; PresetName is not in
                    // PresetTour and is filled in the next loop.
                    presetDataSet.Tables["PresetTourView"].ImportRow(presetTour);
                }

                foreach (DataRow presetTourView in presetDataSet.Tables["PresetTourView"].Rows)
                {
                    // Looks up the preset's name by number; the PresetToPresetTour foreign key
                    // requires a Preset row to exist for each PresetTour NUMP, so the [0] lookup
                    // has a row to read.
                    presetTourView["PresetName"] = presetDataSet.Tables["Preset"].Select("NUMP=" + presetTourView["NUMP"].ToString())[0]["PresetName"];

                }
            }


        }

        private void cbTourDefault_CheckedChanged(object sender, EventArgs e)
        {
            // Skipped while the Camera setter resets the checkbox.
            if (isInitMode)
                return;

            if (cmbTour.SelectedItem != null)
            {
                bool checkBoxChecked = ((CheckBox)sender).Checked;
                Tour tour = (Tour)cmbTour.SelectedItem;
                // The Tour wrapper writes straight into its DataRow, so this is the same row
                // reached through the index lookup below.
                tour.IsDefault = checkBoxChecked;

                int index = presetDataSet.Tables["Tour"].Rows.IndexOf(tour.Content);

                presetDataSet.Tables["Tour"].Rows[index]["byDefault"] = checkBoxChecked;

                // Checking makes this the only default tour by clearing byDefault on all others;
                // unchecking leaves no tour as default.
                if (checkBoxChecked)
                {
                    foreach (DataRow tr in presetDataSet.Tables["Tour"].Rows)
                    {
                        if ((int)tr["NUMT"] != tour.NUMT)
                        {
                            tr["byDefault"] = false;
                        }
                    }

                }
                // Persisted immediately on each click.
                camera.PtzController.SetData(presetDataSet, camera);
                presetDataSet.AcceptChanges();

            }
        }

        private void cbTourAutorun_CheckedChanged(object sender, EventArgs e)
        {
            // Skipped while the Camera setter resets the checkbox.
            if (isInitMode)
                return;

            if (cmbTour.SelectedItem != null)
            {
                bool checkBoxChecked = ((CheckBox)sender).Checked;
                Tour tour = (Tour)cmbTour.SelectedItem;
                tour.IsAutorun = checkBoxChecked;

                int index = presetDataSet.Tables["Tour"].Rows.IndexOf(tour.Content);

                presetDataSet.Tables["Tour"].Rows[index]["autoRun"] = checkBoxChecked;

                // As with the default flag, at most one tour has autoRun set after a check, and
                // unchecking leaves none.
                if (checkBoxChecked)
                {
                    foreach (DataRow tr in presetDataSet.Tables["Tour"].Rows)
                    {
                        if ((int)tr["NUMT"] != tour.NUMT)
                        {
                            tr["autoRun"] = false;
                        }
                    }
                }
                camera.PtzController.SetData(presetDataSet, camera);
                presetDataSet.AcceptChanges();
            }
        }

        /// <summary>
        /// Opens the floating wait-time editor over the clicked WaitTime cell; a click elsewhere
        /// hides it.
        /// </summary>
        private void dataGridViewTourPreset_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            DataGridView dgv = (DataGridView)sender;

            // Header clicks report RowIndex -1 and are ignored.
            if (e.RowIndex < 0)
                return;

            if (dgv.CurrentCell.OwningColumn.DataPropertyName == "WaitTime")
            {
                editTourPresetRowNum = dgv.Rows.IndexOf(dgv.CurrentRow);
                Rectangle dgRect = dgv.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, true);
                // The cell rectangle is relative to the grid, so the grid's own position is added
                // to place the editor in the tab page that holds both controls.
                waitTimeUpDown.Location = new Point(dgRect.X + dgv.Location.X, dgRect.Y + dgv.Location.Y);
                waitTimeUpDown.Size = dgRect.Size;
                // Values below the editor's Minimum, which the designer sets to 3, are raised to
                // it; a stored 0 is shown as 3.
                waitTimeUpDown.Value = Convert.ToDecimal(dgv.CurrentRow.Cells["WaitTime"].Value) < waitTimeUpDown.Minimum ? waitTimeUpDown.Minimum : Convert.ToDecimal(dgv.CurrentRow.Cells["WaitTime"].Value);
                waitTimeUpDown.Visible = true;
            }
            else
            {
                // Once any WaitTime edit has started, a click on another column hides the editor.
                if (editTourPresetRowNum != -1)
                    waitTimeUpDown.Visible = false;
            }
        }



        /// <summary>
        /// Owner-draws each tour name: the default tour in red whether or not it is highlighted,
        /// other tours white when highlighted and black otherwise.
        /// </summary>
        private void cmbTour_DrawItem(object sender, DrawItemEventArgs e)
        {
            // Index -1 is the empty edit area with no item, so nothing is drawn for it.
            if (e.Index > -1)
            {
                Tour tour = (Tour)((ComboBox)sender).Items[e.Index];
                e.DrawBackground();

                Brush myBrush = (tour.IsDefault) ? Brushes.Red : ((e.State & DrawItemState.Selected) == DrawItemState.Selected) ? Brushes.White : Brushes.Black;

                e.Graphics.DrawString(tour.TourName, e.Font, myBrush, e.Bounds, StringFormat.GenericDefault);
                e.DrawFocusRectangle();

            }
        }

        private void btnTourStart_Click(object sender, EventArgs e)
        {
            if (cmbTour.SelectedItem != null)
            {
                // ƒелаем недоступной кнопку старта алгоритма
                btnTourStart.Visible = false;
                // Start is hidden and Stop shown at once, before the camera confirms; the
                // tour-start event then triggers ControlsEnabledUpdate, which sets the buttons
                // from camera.TourStarted.
                btnTourStart.Enabled = false;

                // ƒелаем доступной кнопку остановки алгоритма
                btnTourStop.Visible = true;
                btnTourStop.Enabled = true;

                // Starts the tour by its NUMT, the number the PresetTour rows use.
                camera.PtzController.StartTour(camera, ((Tour)cmbTour.SelectedItem).NUMT);


            }

        }

        private void btnTourStop_Click(object sender, EventArgs e)
        {
            // ƒелаем доступной кнопку старта алгоритма
            btnTourStart.Visible = true;
            // The buttons are switched back immediately, before the camera's stop event arrives.
            btnTourStart.Enabled = true;

            // ƒелаем недоступной кнопку остановки алгоритма
            btnTourStop.Visible = false;
            btnTourStop.Enabled = false;

            camera.PtzController.StopTour(camera);

        }

        private void dataGridViewPreset_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            DataGridView dgv = (DataGridView)sender;
        }

        /// <summary>
        /// Opens the floating button-number editor over the clicked ButtonNumView cell; a click on
        /// another column hides it.
        /// </summary>
        private void dataGridViewPreset_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            DataGridView dgv = (DataGridView)sender;

            if (e.RowIndex < 0)
                return;

            if (dgv.CurrentCell.OwningColumn.DataPropertyName == "ButtonNumView")
            {
                // The index is taken from the bound DataRow, so it points at the right Preset row
                // even when the grid's row order differs from the table's.
                editPresetRowNum = presetDataSet.Tables["Preset"].Rows.IndexOf(((DataRowView)dgv.CurrentRow.DataBoundItem).Row);
                Rectangle dgRect = dgv.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, true);
                buttonNumUpDown.Location = new Point(dgRect.Location.X + dgv.Location.X, dgRect.Location.Y + dgv.Location.Y);
                buttonNumUpDown.Size = dgRect.Size;
                // A preset that already has a button number starts with it in the editor.
                if ((int)dgv.CurrentRow.Cells["ButtonNum"].Value > 0)
                {
                    buttonNumUpDown.Value = Convert.ToDecimal(dgv.CurrentRow.Cells["ButtonNum"].Value);
                }
                else
                {
                    // A preset without a number is offered the lowest of 1..9 not used by any row,
                    // or 1 when all nine are taken. Example: used numbers 1, 2 and 4 give 3.
                    List<int> freeNums = new List<int>(new int[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 });
                    foreach (DataGridViewRow row in dgv.Rows)
                    {
                        if ((int)row.Cells["ButtonNum"].Value > 0)
                        {
                            freeNums.Remove((int)row.Cells["ButtonNum"].Value);
                        }
                    }
                    buttonNumUpDown.Value = (decimal)(freeNums.Count > 0 ? freeNums[0] : 1);
                }
                // Showing the editor has no side effect; hiding it later runs
                // buttonNumUpDown_VisibleChanged, which commits.
                buttonNumUpDown.Visible = true;

            }
            else
            {
                if (editPresetRowNum != -1)
                    buttonNumUpDown.Visible = false;
            }
        }

        private void dataGridViewPreset_SelectionChanged(object sender, EventArgs e)
        {
            // Hiding the editor commits the pending button number through
            // buttonNumUpDown_VisibleChanged.
            if (buttonNumUpDown.Visible)
                buttonNumUpDown.Visible = false;
        }

        /// <summary>
        /// Commits the button number typed into the floating editor when it is hidden.
        /// editPresetRowNum is the Preset table row index of the edited grid row.
        /// </summary>
        private void buttonNumUpDown_VisibleChanged(object sender, EventArgs e)
        {
            NumericUpDown numUpDown = (NumericUpDown)sender;

            // Runs only on hiding, with an edit pending and at least one preset row, so showing
            // the editor or hiding it twice writes nothing.
            if (!numUpDown.Visible && (editPresetRowNum != -1) && (dataGridViewPreset.Rows.Count > 0))
            {
                DataRow preset = presetDataSet.Tables["Preset"].Rows[editPresetRowNum];

                int buttonNumValue = Convert.ToInt32(numUpDown.Value);
                // A value of 0 clears this preset's button; any other value is taken from the
                // first other preset that holds it. Example: preset B has 3 and preset A is given
                // 3, so B is reset to 0 with an empty cell and A gets 3.
                if (buttonNumValue != 0)
                {
                    foreach (DataRow p in presetDataSet.Tables["Preset"].Rows)
                    {
                        if ((p != preset) && ((int)p["ButtonNum"] == buttonNumValue))
                        {
                            p["ButtonNum"] = 0;
                            p["ButtonNumView"] = "";
                            break;
                        }
                    }
                }
                preset["ButtonNum"] = buttonNumValue;
                // The display column follows ButtonNum: 0 shows empty, 5 shows "5".
                preset["ButtonNumView"] = buttonNumValue == 0 ? "" : buttonNumValue.ToString();

                camera.PtzController.SetData(presetDataSet, camera);
                presetDataSet.AcceptChanges();

                // Reset so that a later hide, from closing, scrolling or clicking, does not write
                // again.
                editPresetRowNum = -1;

            }
        }

        /// <summary>
        /// Also called directly from cmbTour_SelectionChangeCommitted with a null EventArgs.
        /// </summary>
        private void dataGridViewTourPreset_SelectionChanged(object sender, EventArgs e)
        {
            if (waitTimeUpDown.Visible)
                waitTimeUpDown.Visible = false;

            // Start and delete-from-tour depend on whether the tour grid has rows, so they are
            // recomputed here.
            ControlsEnabledUpdate();
        }

        private void dataGridViewTourPreset_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            // The grid gains rows each time PresetTourView is rebuilt or appended to, so the
            // buttons are recomputed.
            ControlsEnabledUpdate();
        }

        private void dataGridViewTourPreset_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            // Rows disappear when the view is cleared or a row is cascade-deleted, so the buttons
            // are recomputed.
            ControlsEnabledUpdate();
        }

        #region  ќбработчики событий контекстного меню

        private void toolStripMenuAddTour_Click(object sender, EventArgs e)
        {
            AddTour();
        }

        private void toolStripMenuDelTour_Click(object sender, EventArgs e)
        {
            DelTour();
        }

        private void toolStripMenuAddPreset_Click(object sender, EventArgs e)
        {
            AddPreset();
        }

        private void toolStripMenuDelPreset_Click(object sender, EventArgs e)
        {
            DelPreset();
        }


        /// <summary>
        /// Appends the selected preset to the selected tour; unlike the dialog path in
        /// AddPresetToTour(), which offers only presets not yet in the tour, this appends even when
        /// the preset is already there.
        /// </summary>
        private void toolStripMenuAddToTour_Click(object sender, EventArgs e)
        {
            if (dataGridViewPreset.SelectedRows.Count > 0)
                AddPresetToTour((int)(dataGridViewPreset.SelectedRows[0].Cells["PresetNUMP"].Value), (int)(((Tour)cmbTour.SelectedItem).Content["NUMT"]));
        }
        
        /// <summary>
        /// Renames the selected tour; SetData runs only when the name actually changed.
        /// </summary>
        private void toolStripMenuEditTour_Click(object sender, EventArgs e)
        {
            if (cmbTour.SelectedItem != null)
            {
                Tour tour = (Tour)cmbTour.SelectedItem;

                TourForm tourForm = new TourForm();
                tourForm.TourName = tour.TourName;

                if (tourForm.ShowDialog(this) == DialogResult.OK)
                {
                    if (tour.TourName != tourForm.TourName)
                    {
                        // The Tour setter writes into the Tour DataRow, which is what SetData then
                        // persists.
                        tour.TourName = tourForm.TourName;
                        camera.PtzController.SetData(presetDataSet, camera);
                        presetDataSet.AcceptChanges();
                    }
                }
            }
        }

        private void contextMenuStripPreset_Opening(object sender, CancelEventArgs e)
        {
            ContextMenuStrip cm = (ContextMenuStrip)sender;
            if (presetDataSet != null)
            {
                // The name "tour" resolves to the Tour table because DataTableCollection falls
                // back to a case-insensitive match when no exact-case name exists.
                if (presetDataSet.Tables["tour"].Rows.Count > 0)
                {
                    cm.Items["toolStripMenuAddToTour"].Enabled = true;
                }
                else
                {
                    cm.Items["toolStripMenuAddToTour"].Enabled = false;
                }
            }
            // Delete needs a camera and at least one preset; add needs the camera's ptzCtrl.
            cm.Items["toolStripMenuDelPreset"].Enabled = (camera != null) && (dataGridViewPreset.Rows.Count > 0);
            cm.Items["toolStripMenuAddPreset"].Enabled = (camera != null) && (camera.ptzCtrl != null);
        }

        private void contextMenuStripTour_Opening(object sender, CancelEventArgs e)
        {
            ContextMenuStrip cm = (ContextMenuStrip)sender;

            cm.Items["toolStripMenuDelTour"].Enabled = (camera != null) && (cmbTour.SelectedItem != null);
            // Edit shares Delete's condition: a camera and a selected tour.
            cm.Items["toolStripMenuEditTour"].Enabled = cm.Items["toolStripMenuDelTour"].Enabled;
            cm.Items["toolStripMenuRemovePresetFromTour"].Enabled = (camera != null) && (dataGridViewTourPreset.Rows.Count > 0);
            // Tables[0] is the Preset table, the first one added in the designer.
            cm.Items["toolStripMenuAddPresetToTour"].Enabled = (presetDataSet.Tables[0].Rows.Count > 0) && (cmbTour.SelectedItem != null);
            cm.Items["toolStripMenuAddTour"].Enabled = (camera != null) && (camera.ptzCtrl != null);
        }

        private void toolStripMenuAddPresetToTour_Click(object sender, EventArgs e)
        {
            AddPresetToTour();
        }

        private void toolStripMenuRemovePresetFromTour_Click(object sender, EventArgs e)
        {
            DelPresetFromTour();
        }

        #endregion  ќбработчики событий контекстного меню

        #region ‘ункции дл€ вызова из контекстного меню

        /// <summary>
        /// Proposes the lowest free preset number and a default name not yet used, lets the user
        /// edit them in PresetForm, then adds the row, registers the preset on the camera and
        /// persists.
        /// </summary>
        private void AddPreset()
        {
            List<int> numP = new List<int>();
            List<string> nameP = new List<string>();

            foreach (DataRow preset in presetDataSet.Tables["Preset"].Rows)
            {
                numP.Add((int)preset["NUMP"]);
                nameP.Add((string)preset["PresetName"]);
            }
            numP.Sort();
            int newNumP = 1;
            // Scans the sorted numbers for the first gap starting at 1. Example: 1, 2, 4 gives 3;
            // 2, 3 gives 1; no presets gives 1.
            foreach (int n in numP)
            {
                if (newNumP != n)
                    break;
                newNumP++;
            }

            int newIndex = 0;
            string newPresetName = "";
            // Counts k up from 1 until "default name № k" is not used by any existing preset.
            do
            {
                newIndex++;
                newPresetName = string.Format(Messages.NewPresetDefaultName + " № {0}", newIndex);
            } while (nameP.Contains(newPresetName));



            PresetForm presetForm = new PresetForm();
            presetForm.PresetName = newPresetName;
            presetForm.PresetNumber = newNumP;
            // The dialog receives the used numbers so it can check the number the user enters
            // against them.
            presetForm.usedNumbers = numP;
            if (presetForm.ShowDialog(this) == DialogResult.OK)
            {
                DataRow newPreset = presetDataSet.Tables["Preset"].NewRow();
                newPreset["NUMP"] = presetForm.PresetNumber;
                newPreset["PresetName"] = presetForm.PresetName;
                // The first preset ever added is marked as default; later ones keep the column
                // default of false.
                newPreset["presetByDefault"] = presetDataSet.Tables["Preset"].Rows.Count == 0 ? true : false;
                // Rows.Add enforces the NUMP primary key, so a duplicate number throws here,
                // before FixedPreset reaches the camera.
                presetDataSet.Tables["Preset"].Rows.Add(newPreset);
                // The camera call comes after the row was added and before the tables are handed
                // to SetData.
                camera.ptzCtrl.FixedPreset((int)newPreset["NUMP"]);
                camera.PtzController.SetData(presetDataSet, camera);
                presetDataSet.AcceptChanges();
                ControlsEnabledUpdate();
            }
        }

        /// <summary>
        /// Asks for confirmation, removes the preset on the camera, deletes its row and persists.
        /// </summary>
        private void DelPreset()
        {
            if (dataGridViewPreset.CurrentRow != null)
            {
                if (MessageBox.Show(this, Messages.OnDeletePreset, Messages.UserRequestTitle, MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    // Checked again because the modal message box can let the current row change.
                    if (dataGridViewPreset.CurrentRow != null)
                    {
                        camera.ptzCtrl.RemovePreset((int)dataGridViewPreset.CurrentRow.Cells["PresetNUMP"].Value);
                    }

                    ((DataRowView)dataGridViewPreset.CurrentRow.DataBoundItem).Row.Delete();
                    // The Preset-to-PresetTour foreign key has a cascading delete rule, so every
                    // tour entry for this preset, and its PresetTourView row, is deleted along
                    // with it.
                    camera.PtzController.SetData(presetDataSet, camera);
                    presetDataSet.AcceptChanges();
                    ControlsEnabledUpdate();
                    // Repaints the tour grid after the cascade removed rows from it.
                    dataGridViewTourPreset.Refresh();
                }
            }
        }

        private void AddTour()
        {
            // The new number is one more than the NUMT of the last row in table order, not the
            // maximum; an empty table gives 1. Example: rows with NUMT 1, 2, 5 in that order give
            // 6.
            int numT = ((presetDataSet.Tables["Tour"].Rows.Count == 0) ? 0 : (int)(presetDataSet.Tables["Tour"].Rows[presetDataSet.Tables["Tour"].Rows.Count - 1]["NUMT"])) + 1;

            TourForm tourForm = new TourForm();
            tourForm.TourName = Messages.NewTourDefaultName + " №" + numT.ToString();
            if (tourForm.ShowDialog(this) == DialogResult.OK)
            {
                DataRow newTour = presetDataSet.Tables["Tour"].NewRow();
                newTour["NUMT"] = numT;
                newTour["TourName"] = tourForm.TourName;
                // The first tour created becomes the default tour.
                if (presetDataSet.Tables["Tour"].Rows.Count == 0)
                {
                    newTour["byDefault"] = true;
                }
                presetDataSet.Tables["Tour"].Rows.Add(newTour);
                camera.PtzController.SetData(presetDataSet, camera);
                presetDataSet.AcceptChanges();

                // The new wrapper is appended, selected, and the grid refreshed through the
                // handler, since setting SelectedItem in code does not raise
                // SelectionChangeCommitted.
                cmbTour.Items.Add(new Tour(newTour));
                cmbTour.SelectedItem = cmbTour.Items[cmbTour.Items.Count - 1];
                cmbTour_SelectionChangeCommitted(cmbTour, null);

                ControlsEnabledUpdate();
            }


        }

        /// <summary>
        /// Asks for confirmation, then deletes the selected tour, moves the selection to a
        /// neighbour and persists.
        /// </summary>
        private void DelTour()
        {
            if (cmbTour.SelectedItem != null)
            {
                if (MessageBox.Show(this, Messages.OnDeleteTour, Messages.UserRequestTitle, MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    Tour tour = (Tour)cmbTour.SelectedItem;
                    // If the camera's alarm action points at this number, it is reset to 0 and
                    // NULL so that it does not refer to a removed tour.
                    if (camera.ActionOnPTZEvent.GoToIfAlarmNum == tour.NUMT)
                    {
                        camera.ActionOnPTZEvent.GoToIfAlarmNum = 0;
                        camera.ActionOnPTZEvent.GoToIfAlarmType = VideoSource.PresetTour.NULL;
                    }
                    // Tour-to-PresetTour has a cascading delete rule, so this tour's entries and
                    // their view rows are deleted with it.
                    tour.Content.Delete();

                    int currentIndex = cmbTour.Items.IndexOf(tour);
                    // Computed before Remove, because removal shifts the indices. Example: items
                    // A, B, C: deleting A selects B, deleting C selects B, deleting the only item
                    // selects nothing.
                    var sel = (cmbTour.Items.Count == 1)?null:cmbTour.Items[(currentIndex == 0) ? 1 : currentIndex - 1];
                    cmbTour.Items.Remove(tour);

                    camera.PtzController.SetData(presetDataSet, camera);
                    presetDataSet.AcceptChanges();
                    ControlsEnabledUpdate();

                    // The selection is set after SetData so the handler below rebuilds the grid
                    // from the accepted tables.
                    cmbTour.SelectedItem = sel;
                    if (sel == null)
                        cmbTour.Text = "";
                    // Called directly to refresh the grid and checkboxes for the new selection, or
                    // to clear them when none is left.
                    cmbTour_SelectionChangeCommitted(cmbTour, null);

                }
            }
        }

        private void AddPresetToTour()
        {
            if (cmbTour.SelectedItem != null)
            {
                // Works on a copy, so deleting rows here does not touch the form's Preset table.
                DataTable presetTable = presetDataSet.Tables["Preset"].Copy();
                // The added column has no type, so it holds NUMP as the default string type.
                presetTable.Columns.Add("PresetNum");
                string filterString = "NUMT=" + ((Tour)cmbTour.SelectedItem).NUMT.ToString();
                foreach (DataRow dr in presetTable.Rows)
                {
                    // Presets that already appear anywhere in the selected tour are dropped from
                    // the offer.
                    if (presetDataSet.Tables["PresetTour"].Select(filterString + " and NUMP=" + dr["NUMP"].ToString()).Length != 0)
                    {
                        dr.Delete();
                    }
                    else
                    {
                        dr["PresetNum"] = dr["NUMP"];
                    }
                }
                // AcceptChanges on the copy physically removes the rows just marked deleted, so
                // the dialog sees only presets not in the tour.
                presetTable.AcceptChanges();
                MissingPresetForm missingPresetForm = new MissingPresetForm(presetTable, presetDataSet.Tables["Preset"]);
                if (missingPresetForm.ShowDialog(this) == DialogResult.OK)
                {
                    // Each preset ticked in the dialog is appended in turn, and each call persists
                    // on its own.
                    foreach (int presetNum in missingPresetForm.MarkPreset)
                    {
                        AddPresetToTour(presetNum);
                    }
                }
            }
        }

        private void AddPresetToTour(int presetNum)
        {
            if (cmbTour.SelectedItem != null)
            {
                AddPresetToTour(presetNum, (int)((Tour)cmbTour.SelectedItem).Content["NUMT"]);
            }
        }

        /// <summary>
        /// Appends a preset at the end of the given tour and adds a matching PresetTourView row
        /// directly instead of rebuilding the view.
        /// </summary>
        private void AddPresetToTour(int presetNum, int tourNum)
        {
            DataRow newPresetTour = presetDataSet.Tables["PresetTour"].NewRow();
            newPresetTour["NUMT"] = tourNum;
            newPresetTour["NUMP"] = presetNum;
            newPresetTour["WaitTime"] = defaultWaitTime;

            DataRow[] drs = presetDataSet.Tables["PresetTour"].Select("NUMT=" + tourNum.ToString(), "PresetOrder ASC");

            // The new order is one past the highest order in the tour, or 1 for an empty tour.
            // Example: orders 1, 2, 4 give 5.
            newPresetTour["PresetOrder"] = (drs.Length == 0) ? 1 : ((int)drs[drs.Length - 1]["PresetOrder"] + 1);

            // The PresetTour row is added before the view row because PresetTourView's foreign key
            // needs this parent row to exist.
            presetDataSet.Tables["PresetTour"].Rows.Add(newPresetTour);

            DataRow newPresetTourView = presetDataSet.Tables["PresetTourView"].NewRow();
            newPresetTourView["NUMT"] = newPresetTour["NUMT"];
            newPresetTourView["NUMP"] = newPresetTour["NUMP"];
            newPresetTourView["WaitTime"] = newPresetTour["WaitTime"];
            newPresetTourView["PresetOrder"] = newPresetTour["PresetOrder"];
            // The name is copied from the Preset row with the same number; the view row is shown
            // with it straight away.
            foreach (DataRow row in presetDataSet.Tables["Preset"].Rows)
            {
                if ((int)row["NUMP"] == presetNum)
                {
                    newPresetTourView["PresetName"] = row["PresetName"];
                    break;
                }
            }
            presetDataSet.Tables["PresetTourView"].Rows.Add(newPresetTourView);
            camera.PtzController.SetData(presetDataSet, camera);
            presetDataSet.AcceptChanges();
        }

        /// <summary>
        /// Asks for confirmation, deletes the selected tour entry, then renumbers what is left so
        /// orders stay contiguous from 1.
        /// </summary>
        private void DelPresetFromTour()
        {
            if (dataGridViewTourPreset.CurrentRow != null)
            {
                if (MessageBox.Show(Messages.OnDeletePresetFromTour, Messages.UserRequestTitle, MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    // This call already deletes, persists and accepts; the view row goes by
                    // cascade, so the loop below sees only the remaining entries.
                    DeleteFromPresetTourTable(
                        (int)dataGridViewTourPreset.CurrentRow.Cells["PresetTourNUMT"].Value,
                        (int)dataGridViewTourPreset.CurrentRow.Cells["PresetTourNUMP"].Value,
                        (int)dataGridViewTourPreset.CurrentRow.Cells["PresetOrder"].Value);

                    if (cmbTour.Items.Count == 0)
                    {
                        btnPresetTourDel.Enabled = false;
                    }
                    else
                    {
                        // Renumbers the remaining grid rows 1..n in order. Example: orders 1, 2,
                        // 3, 4 with 2 deleted leave 1, 3, 4, which become 1, 2, 3.
                        int newOrderNumber = 0;
                        foreach (DataGridViewRow dgvr in dataGridViewTourPreset.Rows)
                        {
                            UpdatePresetTourTable(
                                (int)dgvr.Cells["PresetTourNUMT"].Value,
                                (int)dgvr.Cells["PresetTourNUMP"].Value,
                                (int)dgvr.Cells["PresetOrder"].Value,
                                ++newOrderNumber,
                                (int)dgvr.Cells["WaitTime"].Value);
                        }
                    }
                    // Persists the renumbering; this is a second SetData after the one inside
                    // DeleteFromPresetTourTable.
                    camera.PtzController.SetData(presetDataSet, camera);
                    presetDataSet.AcceptChanges();
                }
            }

        }

        #endregion ‘ункции дл€ вызова из контекстного меню

        /// <summary>
        /// Recomputes button states in three passes where later assignments override earlier ones:
        /// btnPresetTourAdd is set by the tour count and then again by the preset count, and
        /// btnPresetTourDel is decided in the end only by whether the tour grid has rows.
        /// </summary>
        private void ControlsEnabledUpdate()
        {
            // Without a camera or its ptzCtrl nothing can be added or started; Start stays visible
            // but disabled.
            if ((camera == null) || (camera.ptzCtrl == null))
            {
                btnPresetAdd.Enabled = false;
                btnPresetTourDel.Enabled = false;
                btnTourAdd.Enabled = false;
                btnTourStop.Enabled = false;
                btnTourStop.Visible = false;

                btnTourStart.Enabled = false;
                btnTourStart.Visible = true;
            }
            else
            {
                btnPresetAdd.Enabled = true;
                btnTourAdd.Enabled = true;
                // TourStarted of -1 shows Start, enabled only when the selected tour has entries;
                // any other value shows Stop instead.
                if (camera.TourStarted != -1)
                {
                    btnTourStop.Enabled = true;
                    btnTourStop.Visible = true;

                    btnTourStart.Enabled = false;
                    btnTourStart.Visible = false;
                }
                else
                {
                    btnTourStop.Enabled = false;
                    btnTourStop.Visible = false;

                    btnTourStart.Enabled = dataGridViewTourPreset.Rows.Count > 0;
                    btnTourStart.Visible = true;
                }

            }

            // With no tours, the tour combo, its checkboxes and the tour buttons are all disabled.
            if (cmbTour.Items.Count == 0)
            {
                btnTourDel.Enabled = false;
                btnPresetTourAdd.Enabled = false;
                btnPresetTourDel.Enabled = false;

                cmbTour.Enabled = false;
                cbTourDefault.Enabled = cbTourAutorun.Enabled = false;
            }
            else
            {
                btnTourDel.Enabled = true;
                btnPresetTourAdd.Enabled = true;
                btnPresetTourDel.Enabled = true;
                cmbTour.Enabled = true;
                cbTourDefault.Enabled = cbTourAutorun.Enabled = true;
            }

            // With no presets there is nothing to delete, go to or add to a tour.
            if (presetDataSet.Tables["Preset"].Rows.Count == 0)
            {
                btnPresetDel.Enabled = false;
                btnGoToPreset.Enabled = false;
                btnPresetTourAdd.Enabled = false;

                // Called on each refresh while the Preset table is empty and a camera is set.
                if (camera != null)
                    camera.DellWasherOptions();

            }
            else
            {
                btnPresetDel.Enabled = true;
                btnGoToPreset.Enabled = true;
                // Adding to a tour needs both a preset and a tour.
                btnPresetTourAdd.Enabled = cmbTour.Items.Count != 0;
            }

            btnPresetTourDel.Enabled = dataGridViewTourPreset.Rows.Count > 0;
        }

        private void waitTimeUpDown_VisibleChanged(object sender, EventArgs e)
        {
        }

        private void dataGridViewPreset_Click(object sender, EventArgs e)
        {
            // Hiding the editor here commits the pending button number.
            if (buttonNumUpDown.Visible)
                buttonNumUpDown.Visible = false;
        }

        private void dataGridViewPreset_DoubleClick(object sender, EventArgs e)
        {
            // Same commit-by-hiding as the single click.
            if (buttonNumUpDown.Visible)
                buttonNumUpDown.Visible = false;
        }

        /// <summary>
        /// Editors are hidden first, so buttonNumUpDown_VisibleChanged can still commit through the
        /// camera before it is cleared below.
        /// </summary>
        private void SetPreSet_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (waitTimeUpDown.Visible)
                waitTimeUpDown.Visible = false;

            if (buttonNumUpDown.Visible)
                buttonNumUpDown.Visible = false;

            if (camera != null)
            {
                camera.TourStartedHandlers -= OnCameraTourStarted;
                camera.TourStopedHandlers -= OnCameraTourStoped;
            }

            if ((camera != null) && (camera.PresetConfig != null))
            {
                camera.PresetConfig.Dispose();
                camera.PresetConfig = null;
            }
            // Set directly instead of through the setter, so the next Camera assignment compares
            // against null and reloads.
            camera = null;
        }

        /// <summary>
        /// A right click on the combo opens the rename dialog for the selected tour; SetData runs
        /// only when the name changed.
        /// </summary>
        private void cmbTour_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                ComboBox cb = (ComboBox)sender;

                Tour tour = (Tour)cb.Items[cb.SelectedIndex];

                TourForm tourForm = new TourForm();
                tourForm.TourName = tour.TourName;
                tourForm.StartPosition = FormStartPosition.CenterParent;

                if (tourForm.ShowDialog(this) == DialogResult.OK)
                {
                    if (tour.TourName != tourForm.TourName)
                    {
                        tour.TourName = tourForm.TourName;
                        camera.PtzController.SetData(presetDataSet, camera);
                        presetDataSet.AcceptChanges();
                    }
                }

            }



        }

        #region ¬ложенные классы

        /// <summary>
        /// Combo item wrapping one Tour DataRow; its properties read and write that row's columns
        /// directly, so changes made through it are what SetData persists.
        /// </summary>
        private class Tour
        {
            /// <summary>
            /// The wrapped row, exposed as Content for index lookups and for deletion in DelTour.
            /// </summary>
            private DataRow tour;
            public Tour(DataRow tour)
            {
                this.tour = tour;
            }

            public DataRow Content
            {
                get
                {
                    return tour;
                }
            }

            public int NUMT
            {
                get
                {
                    return (int)tour["NUMT"];
                }
            }

            public bool IsDefault
            {
                get
                {
                    return (bool)tour["byDefault"];
                }
                set
                {
                    tour["byDefault"] = value;
                }
            }

            public bool IsAutorun
            {
                get
                {
                    return (bool)tour["autoRun"];
                }
                set
                {
                    tour["autoRun"] = value;
                }
            }

            public string TourName
            {
                get
                {
                    return (string)tour["TourName"];
                }
                set
                {
                    tour["TourName"] = value;
                }
            }

            /// <summary>
            /// Returns TourName, which the combo shows as its text, while the drop-down list itself
            /// is drawn by cmbTour_DrawItem.
            /// </summary>
            public override string ToString()
            {
                return (string)tour["TourName"];
            }

        }


        #endregion ¬ложенные классы

        /// <summary>
        /// The editor is placed once at the cell's position and does not follow scrolling, so it is
        /// hidden.
        /// </summary>
        private void dataGridViewTourPreset_Scroll(object sender, ScrollEventArgs e)
        {
            if (waitTimeUpDown.Visible)
                waitTimeUpDown.Visible = false;
        }

        /// <summary>
        /// Hiding on scroll also commits the pending button number through
        /// buttonNumUpDown_VisibleChanged.
        /// </summary>
        private void dataGridViewPreset_Scroll(object sender, ScrollEventArgs e)
        {
            if (buttonNumUpDown.Visible)
                buttonNumUpDown.Visible = false;

        }

        private void buttonNumUpDown_Validating(object sender, CancelEventArgs e)
        {
            // An emptied editor is read as 0, which buttonNumUpDown_VisibleChanged treats as
            // clearing the preset's button.
            if (((Control)sender).Text == "")
            {
                buttonNumUpDown.Value = 0;
            }
        }

        /// <summary>
        /// Switching tabs recomputes the button states from the current data.
        /// </summary>
        private void presetTourTabCntrl_SelectedIndexChanged(object sender, EventArgs e)
        {
            // ѕоследние изменени€ вли€ющие на дос-ть контролов. более актуальное состо€ние
            ControlsEnabledUpdate();
        }

        /// <summary>
        /// Builds a text naming each context flag that is set and publishes it with the grid's
        /// exception.
        /// </summary>
        private void dataGridViewTourPreset_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            string context = string.Empty;
            if ((e.Context & DataGridViewDataErrorContexts.Formatting) == DataGridViewDataErrorContexts.Formatting)
                context = context + DataGridViewDataErrorContexts.Formatting.ToString() + ", ";

            if ((e.Context & DataGridViewDataErrorContexts.Display) == DataGridViewDataErrorContexts.Display)
                context = context + DataGridViewDataErrorContexts.Display.ToString() + ", ";

            if ((e.Context & DataGridViewDataErrorContexts.PreferredSize) == DataGridViewDataErrorContexts.PreferredSize)
                context = context + DataGridViewDataErrorContexts.PreferredSize.ToString() + ", ";

            if ((e.Context & DataGridViewDataErrorContexts.RowDeletion) == DataGridViewDataErrorContexts.RowDeletion)
                context = context + DataGridViewDataErrorContexts.RowDeletion.ToString() + ", ";

            if ((e.Context & DataGridViewDataErrorContexts.Parsing) == DataGridViewDataErrorContexts.Parsing)
                context = context + DataGridViewDataErrorContexts.Parsing.ToString() + ", ";

            if ((e.Context & DataGridViewDataErrorContexts.Commit) == DataGridViewDataErrorContexts.Commit)
                context = context + DataGridViewDataErrorContexts.Commit.ToString() + ", ";

            if ((e.Context & DataGridViewDataErrorContexts.InitialValueRestoration) == DataGridViewDataErrorContexts.InitialValueRestoration)
                context = context + DataGridViewDataErrorContexts.InitialValueRestoration.ToString() + ", ";

            if ((e.Context & DataGridViewDataErrorContexts.LeaveControl) == DataGridViewDataErrorContexts.LeaveControl)
                context = context + DataGridViewDataErrorContexts.LeaveControl.ToString() + ", ";

            if ((e.Context & DataGridViewDataErrorContexts.CurrentCellChange) == DataGridViewDataErrorContexts.CurrentCellChange)
                context = context + DataGridViewDataErrorContexts.CurrentCellChange.ToString() + ", ";

            if ((e.Context & DataGridViewDataErrorContexts.Scroll) == DataGridViewDataErrorContexts.Scroll)
                context = context + DataGridViewDataErrorContexts.Scroll.ToString() + ", ";

            if ((e.Context & DataGridViewDataErrorContexts.ClipboardContent) == DataGridViewDataErrorContexts.ClipboardContent)
                context = context + DataGridViewDataErrorContexts.ClipboardContent.ToString() + ", ";


            // Each flag adds its name followed by ", ", and Substring drops only the final
            // character. Example: Formatting and Display give "Formatting, Display, ", published
            // as "Formatting, Display,".
            context = context.Substring(0, context.Length - 1);
            ExceptionManager.Publish(new DataGridViewDataError(context, e.Exception));
        }

        /// <summary>
        /// Same flag-to-text reporting as for the tour grid, applied to the preset grid.
        /// </summary>
        private void dataGridViewPreset_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            string context = string.Empty;
            if ((e.Context & DataGridViewDataErrorContexts.Formatting) == DataGridViewDataErrorContexts.Formatting)
                context = context + DataGridViewDataErrorContexts.Formatting.ToString() + ", ";

            if ((e.Context & DataGridViewDataErrorContexts.Display) == DataGridViewDataErrorContexts.Display)
                context = context + DataGridViewDataErrorContexts.Display.ToString() + ", ";

            if ((e.Context & DataGridViewDataErrorContexts.PreferredSize) == DataGridViewDataErrorContexts.PreferredSize)
                context = context + DataGridViewDataErrorContexts.PreferredSize.ToString() + ", ";

            if ((e.Context & DataGridViewDataErrorContexts.RowDeletion) == DataGridViewDataErrorContexts.RowDeletion)
                context = context + DataGridViewDataErrorContexts.RowDeletion.ToString() + ", ";

            if ((e.Context & DataGridViewDataErrorContexts.Parsing) == DataGridViewDataErrorContexts.Parsing)
                context = context + DataGridViewDataErrorContexts.Parsing.ToString() + ", ";

            if ((e.Context & DataGridViewDataErrorContexts.Commit) == DataGridViewDataErrorContexts.Commit)
                context = context + DataGridViewDataErrorContexts.Commit.ToString() + ", ";

            if ((e.Context & DataGridViewDataErrorContexts.InitialValueRestoration) == DataGridViewDataErrorContexts.InitialValueRestoration)
                context = context + DataGridViewDataErrorContexts.InitialValueRestoration.ToString() + ", ";

            if ((e.Context & DataGridViewDataErrorContexts.LeaveControl) == DataGridViewDataErrorContexts.LeaveControl)
                context = context + DataGridViewDataErrorContexts.LeaveControl.ToString() + ", ";

            if ((e.Context & DataGridViewDataErrorContexts.CurrentCellChange) == DataGridViewDataErrorContexts.CurrentCellChange)
                context = context + DataGridViewDataErrorContexts.CurrentCellChange.ToString() + ", ";

            if ((e.Context & DataGridViewDataErrorContexts.Scroll) == DataGridViewDataErrorContexts.Scroll)
                context = context + DataGridViewDataErrorContexts.Scroll.ToString() + ", ";

            if ((e.Context & DataGridViewDataErrorContexts.ClipboardContent) == DataGridViewDataErrorContexts.ClipboardContent)
                context = context + DataGridViewDataErrorContexts.ClipboardContent.ToString() + ", ";


            // Drops the last character of the joined flag names, as in the tour-grid handler.
            context = context.Substring(0, context.Length - 1);

            ExceptionManager.Publish(new DataGridViewDataError(context, e.Exception));
        }
        
    }
}
