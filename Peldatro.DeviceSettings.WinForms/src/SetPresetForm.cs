/*
 * Edits a PTZ camera's presets, tours and the ordered list of presets in each tour, all held in
 * the designer-built presetDataSet. Assigning Camera clears the set, fills it through
 * PtzController.GetData, loads tours into cmbTour and picks the default tour. Each edit then
 * changes rows, pushes the whole set with PtzController.SetData and only then calls AcceptChanges.
 * PresetTourView is a display copy rebuilt by SelectToursPreset; foreign keys with cascade rules
 * keep it in step with PresetTour between rebuilds. ControlsEnabledUpdate recomputes button states
 * after each change, and two NumericUpDown editors float over grid cells, with buttonNumUpDown
 * committing its value when it is hidden.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using VideoSource;
using Peldatro.Camera;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.DeviceSettings.WinForms
{
    /// <summary>
    /// Форма настроек PresetTour
    /// </summary>
    public class SetPresetForm : Form
    {
        /// <summary>
        /// Wraps one Tour table row so the row can be a cmbTour item. Setters write straight into
        /// the wrapped row, so a change marks that row Modified and reaches the camera on the next
        /// SetData. The getters cast without null checks; the designer declares every Tour column
        /// AllowDBNull = false, which keeps those casts valid.
        /// </summary>
        private class Tour
        {
            private DataRow tour;
            public Tour(DataRow tour)
            {
                this.tour = tour;
            }
            public DataRow Content
            {
                get { return tour; }
            }
            /// <summary>
            /// Tour key, used to filter PresetTour ("NUMT=" + NUMT) and to match other tours when
            /// default or autorun flags are cleared.
            /// </summary>
            public int NUMT
            {
                get { return (int)tour["NUMT"]; }
            }
            public bool IsDefault
            {
                get { return (bool)tour["byDefault"]; }
                set { tour["byDefault"] = value; }
            }
            public bool IsAutorun
            {
                get { return (bool)tour["autoRun"]; }
                set { tour["autoRun"] = value; }
            }
            public string TourName
            {
                get { return (string)tour["TourName"]; }
                set { tour["TourName"] = value; }
            }
            /// <summary>
            /// Gives the item its text wherever cmbTour shows it as a string; the drop-down list
            /// itself is owner-drawn in cmbTour_DrawItem.
            /// </summary>
            public override string ToString()
            {
                return (string)tour["TourName"];
            }
        }

        /// <summary>
        /// Camera being edited; null before the Camera property is first set and again after the
        /// form closes.
        /// </summary>
        private IAMCamera camera;
        /// <summary>
        /// Starts true, so the checkbox CheckedChanged handlers ignore changes made by code. The
        /// Camera setter sets it back to true while it loads and to false when it finishes.
        /// </summary>
        private bool isInitMode = true;
        /// <summary>
        /// Wait time given to each preset newly added to a tour; 7 lies inside waitTimeUpDown's
        /// 3..300 range.
        /// </summary>
        private int defaultWaitTime = 7;
        /// <summary>
        /// Designer positions of the two floating editors, captured in the constructor before any
        /// cell click moves them.
        /// </summary>
        private Point initLocationWaitTimeUpDown;
        private Point initLocationButtonNumUpDown;
        /// <summary>
        /// Grid row index where waitTimeUpDown was last opened; -1 until the first WaitTime cell
        /// click.
        /// </summary>
        private int editTourPresetRowNum = -1;
        /// <summary>
        /// Preset table row index, not grid index, whose ButtonNum is being edited; -1 means no
        /// edit is pending. buttonNumUpDown_VisibleChanged commits to this row and resets it to -1.
        /// </summary>
        private int editPresetRowNum = -1;

        private System.Windows.Forms.Button btnClose;

        /// <summary>
        /// Конструктор формы
        /// </summary>
        public SetPresetForm()
        {
            // Must run first: the following lines read controls that InitializeComponent creates.
            InitializeComponent();

            Icon = OEMResources.Items.FormIcon;

            tourNameToolTip.SetToolTip(cmbTour, Messages.EditTourNameToolTip);

            // Saved before any handler repositions the editors over grid cells.
            initLocationWaitTimeUpDown = waitTimeUpDown.Location;
            initLocationButtonNumUpDown = buttonNumUpDown.Location;
        }

        #region Свойства формы

        /// <summary>
        /// Текущая выбранная камера
        /// </summary>
        public IAMCamera Camera
        {
            get
            {
                return camera;
            }
            // Reference comparison, so assigning the same camera again does nothing. From null to
            // null nothing happens, and isInitMode stays at its current value.
            set
            {
                // При открытии формы камера равна NULL
                if (camera != value)
                {
                    // Если камера была не равна NULL и значение присвоили другое (в том числе и NULL)
                    if ((camera != null) || (value != null))
                    {
                        // Чтобы при инициализации в обработчик события не лезли
                        isInitMode = true;

                        // Отпишемся от событий и освободим ресурсы предыдущей камеры, если таковая была
                        if (camera != null)
                        {
                            // Unsubscribed before the field changes, so tour events of the
                            // previous camera stop refreshing this form.
                            camera.TourStartedHandlers -= OnCameraTourStarted;
                            camera.TourStopedHandlers -= OnCameraTourStoped;

                            // Releases the previous camera's PresetConfig and clears the
                            // reference, matching the cleanup in SetPreSet_FormClosing.
                            if (camera.PresetConfig != null)
                            {
                                camera.PresetConfig.Dispose();
                                camera.PresetConfig = null;
                            }
                        }

                        // Закэшируем установленное значение
                        camera = value;

                        // Текущее имя камеры в заголовок
                        Text = (camera == null) ? Messages.SetPresetCaption : camera.ChannelName + " (" + ((camera.conString.ip != null) ? camera.conString.ip : "") + ")";

                        // DataSet.Clear empties all four tables, so no rows of the previous camera
                        // survive into the next load or into a later SetData.
                        presetDataSet.Clear();
                        cmbTour.Items.Clear();
                        cmbTour.Text = "";
                        // Runs while isInitMode is true, so the checkbox handlers return at once
                        // instead of writing false into a tour row.
                        cbTourDefault.Checked = cbTourAutorun.Checked = false;

                        // Если камера была назначена
                        if ((camera != null) && (camera.ptzCtrl != null))
                        {
                            // A failure anywhere in loading is published with the connection
                            // string; the handlers below are still attached and
                            // ControlsEnabledUpdate still runs, using whatever rows loaded before
                            // the failure.
                            try
                            {
                                // Загружаем данные о пресетах, турах и привязках пресетов к турам
                                camera.PtzController.GetData(presetDataSet, camera);

                                // ButtonNumView is the string form shown in the grid: null or 0
                                // gives "", so no button is shown, and any other value gives its
                                // digits, e.g. 3 gives "3".
                                foreach (DataRow preset in presetDataSet.Tables["Preset"].Rows)
                                {
                                    preset["ButtonNumView"] = (preset.IsNull("ButtonNum") || (int)preset["ButtonNum"] == 0) ? "" : preset["ButtonNum"].ToString();
                                }

                                // Если в камере были туры
                                if (presetDataSet.Tables["Tour"].Rows.Count > 0)
                                {
                                    // Подгружаем туры в ComboBox-список
                                    foreach (DataRow tour in presetDataSet.Tables["Tour"].Rows)
                                    {
                                        cmbTour.Items.Add(new Tour(tour));
                                    }

                                    // First tour is the fallback; the loop then replaces it with
                                    // the first tour in table order whose byDefault is true, if
                                    // there is one.
                                    cmbTour.SelectedItem = cmbTour.Items[0];
                                    foreach (Tour tour in cmbTour.Items)
                                    {
                                        if (tour.IsDefault)
                                        {
                                            cmbTour.SelectedItem = tour;
                                            break;
                                        }
                                    }
                                    // Called by hand because SelectionChangeCommitted is raised
                                    // only by user selection; this fills PresetTourView and the
                                    // two checkboxes for the chosen tour.
                                    cmbTour_SelectionChangeCommitted(cmbTour, null);
                                }
                            }
                            catch (Exception e)
                            {
                                // Reports the error through ExceptionManager instead of throwing,
                                // so the form still opens.
                                ExceptionManager.Publish(new PresetConfigException(camera.conString, e));
                            }

                            // Подпишемся на события
                            camera.TourStartedHandlers += OnCameraTourStarted;
                            // Subscribed only when a camera with a PTZ controller is assigned,
                            // which mirrors the unsubscription at the top of the setter.
                            camera.TourStopedHandlers += OnCameraTourStoped;
                        }

                        // В любом случае обновляем состояние управляющих элементов
                        ControlsEnabledUpdate();

                        // Режим инициализации закончен
                        isInitMode = false;
                    }
                }
            }
        }

        private System.ComponentModel.IContainer components;
        private System.Data.DataSet presetDataSet;
        private System.Data.DataTable dataTablePreset;
        private System.Data.DataTable dataTableTour;
        private System.Data.DataTable dataTablePresetTour;
        private System.Data.DataColumn dataColumnPresetWaitTime;
        private System.Data.DataColumn dataColumnPresetMacAddress;
        private System.Data.DataColumn dataColumnPresetPID;
        private System.Data.DataColumn dataColumnTourTID;
        private System.Data.DataColumn dataColumnByDefault;
        private System.Data.DataColumn dataColumnTourMacAddress;
        private System.Data.DataColumn dataColumnPresetTourWaitTime;
        private System.Data.DataColumn dataColumnPresetNUMP;
        private System.Data.DataColumn dataColumnTourNUMT;
        private System.Data.DataColumn dataColumnPresetTourNUMP;
        private System.Data.DataColumn dataColumnPresetTourNUMT;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripPreset;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuAddToTour;
        private System.Data.DataColumn dataColumnPresetOrder;
        private System.Data.DataTable dataTablePresetTourView;
        private System.Data.DataColumn dataColumnPresetNameView;
        private System.Data.DataColumn dataColumnPresetTWaitTimeView;
        private System.Data.DataColumn dataColumnPresetOrderView;
        private System.Data.DataColumn dataColumnPresetTourNUMPView;
        private System.Data.DataColumn dataColumnPresetTourNUMTView;
        private System.Data.DataColumn NUMP;
        private System.Data.DataColumn NUMT;
        private System.Data.DataColumn dataColumn4;
        private System.Data.DataColumn dataColumn5;
        private System.Data.DataColumn dataColumn6;
        private System.Data.DataColumn dataColumn7;
        private System.Data.DataColumn dataColumn3;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuAddPreset;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuDelPreset;
        private System.Windows.Forms.Button btnPresetTourUp;
        private System.Windows.Forms.Button btnPresetTourDown;
        private System.Windows.Forms.Button btnPresetTourDel;
        private System.Windows.Forms.DataGridView dataGridViewTourPreset;
        private System.Windows.Forms.Button btnPresetTourAdd;
        private System.Data.DataColumn dataColumn8;
        private System.Windows.Forms.TabControl presetTourTabCntrl;
        private System.Windows.Forms.TabPage presetTabPage;
        private System.Windows.Forms.Button btnGoToPreset;
        private System.Windows.Forms.Button btnPresetDel;
        private System.Windows.Forms.DataGridView dataGridViewPreset;
        private System.Windows.Forms.Button btnPresetAdd;
        private System.Windows.Forms.TabPage tourTabPage;
        private System.Windows.Forms.Button btnTourDel;
        private System.Windows.Forms.Button btnTourAdd;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripTour;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuAddTour;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuDelTour;
        private System.Windows.Forms.CheckBox cbTourDefault;
        private System.Windows.Forms.Button btnTourStart;
        private System.Windows.Forms.Button btnTourStop;
        private System.Data.DataColumn dataColumn1;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuAddPresetToTour;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuRemovePresetFromTour;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuEditTour;
        private System.Windows.Forms.NumericUpDown waitTimeUpDown;
        private System.Data.DataColumn dataColumnPresetButtonNum;
        private System.Windows.Forms.NumericUpDown buttonNumUpDown;
        private System.Data.DataColumn dataColumnButtonNumView;
        private System.Windows.Forms.CheckBox cbTourAutorun;
        private System.Data.DataColumn dataColumn2;
        #endregion

        /// <summary>
        /// Events are matched by conString.ip, not by reference, so an event raised by any
        /// IAMCamera with the same ip also refreshes the Start and Stop buttons.
        /// </summary>
        private void OnCameraTourStarted(IAMCamera sender, int tourNum)
        {
            if ((camera != null) && (camera.conString.ip == sender.conString.ip))
            {
                ControlsEnabledUpdate();
            }
        }

        private void OnCameraTourStoped(IAMCamera sender)
        {
            if ((camera != null) && (camera.conString.ip == sender.conString.ip))
            {
                ControlsEnabledUpdate();
            }
        }

        #region Обработчики событий
        /// <summary>
        /// Добавление нового тура
        /// </summary>
        private void btnTourAdd_Click(object sender, EventArgs e)
        {
            AddTour();
        }

        /// <summary>
        /// Удаление тура
        /// </summary>
        private void btnTourDel_Click(object sender, EventArgs e)
        {
            DelTour();
        }

        /// <summary>
        /// Понизить приоритет пресета в туре
        /// </summary>
        private void btnPresetTourDown_Click(object sender, EventArgs e)
        {
            // Hides the wait-time editor first, so it does not float over a row that is about to
            // move.
            if (waitTimeUpDown.Visible)
            {
                waitTimeUpDown.Visible = false;
            }

            DataGridView dg = dataGridViewTourPreset;

            // The last row cannot move down; with no current row nothing happens.
            if ((dg.CurrentRow != null) && (dg.CurrentRow.Index != dg.RowCount - 1))
            {
                int curPresetOrder = (int)dg.CurrentRow.Cells["PresetOrder"].Value;

                // Values are copied out before any update, because updating PresetTour cascades
                // into the view rows the grid reads.
                object[] curRow =
                {
                    dg.CurrentRow.Cells["PresetTourNUMT"].Value,  // curRow[0]
                    dg.CurrentRow.Cells["PresetTourNUMP"].Value,  // curRow[1]
                    dg.CurrentRow.Cells["PresetOrder"].Value,     // curRow[2]
                    dg.CurrentRow.Cells["WaitTime"].Value,        // curRow[3]
                };

                int nextIndex = dg.Rows.IndexOf(dg.CurrentRow) + 1;

                object[] nextRow =
                {
                    dg.Rows[nextIndex].Cells["PresetTourNUMT"].Value,       // nextRow[0]
                    dg.Rows[nextIndex].Cells["PresetTourNUMP"].Value,       // nextRow[1]
                    dg.Rows[nextIndex].Cells["PresetOrder"].Value,          // nextRow[2]
                    dg.Rows[nextIndex].Cells["WaitTime"].Value,             // nextRow[3]
                };

                // Swaps the orders in three steps, parking the current row at -1. Trace: current
                // order 2, next order 3: current 2 becomes -1, next 3 becomes 2, current -1
                // becomes 3. Each step finds its row by (NUMT, NUMP, order), and the parking keeps
                // that key unique even if both rows hold the same preset. With a gap such as 2 and
                // 4, the next row gets 2 and the current row gets 3.
                UpdatePresetTourTable((int)curRow[0], (int)curRow[1], (int)curRow[2], -1, (int)curRow[3]);
                UpdatePresetTourTable((int)nextRow[0], (int)nextRow[1], (int)nextRow[2], curPresetOrder, (int)nextRow[3]);
                UpdatePresetTourTable((int)curRow[0], (int)curRow[1], -1, curPresetOrder + 1, (int)curRow[3]);

                // AcceptChanges comes after SetData, so SetData is handed rows that still carry
                // their Added, Modified or Deleted states.
                camera.PtzController.SetData(presetDataSet, camera);
                presetDataSet.AcceptChanges();

                // Rebuilding PresetTourView sorts it by the new orders; after the rebuild,
                // nextIndex is where the moved row now sits, so it stays selected.
                SelectToursPreset((Tour)cmbTour.SelectedItem);
                dg.CurrentCell = dg.Rows[nextIndex].Cells[0];

                ControlsEnabledUpdate();
            }
        }

        /// <summary>
        /// Повысить приоритет пресета в туре
        /// </summary>
        private void btnPresetTourUp_Click(object sender, EventArgs e)
        {
            if (waitTimeUpDown.Visible)
            {
                waitTimeUpDown.Visible = false;
            }

            // The first row cannot move up.
            if ((dataGridViewTourPreset.CurrentRow != null) && (dataGridViewTourPreset.CurrentRow.Index != 0))
            {
                int curPresetOrder = (int)dataGridViewTourPreset.CurrentRow.Cells["PresetOrder"].Value;

                object[] curRow =
                {
                    dataGridViewTourPreset.CurrentRow.Cells["PresetTourNUMT"].Value,  // curRow[0]
                    dataGridViewTourPreset.CurrentRow.Cells["PresetTourNUMP"].Value,  // curRow[1]
                    dataGridViewTourPreset.CurrentRow.Cells["PresetOrder"].Value,     // curRow[2]
                    dataGridViewTourPreset.CurrentRow.Cells["WaitTime"].Value,        // curRow[3]
                };

                int prevIndex = dataGridViewTourPreset.Rows.IndexOf(dataGridViewTourPreset.CurrentRow) - 1;

                object[] prevRow =
                {
                    dataGridViewTourPreset.Rows[prevIndex].Cells["PresetTourNUMT"].Value,       // prevRow[0]
                    dataGridViewTourPreset.Rows[prevIndex].Cells["PresetTourNUMP"].Value,       // prevRow[1]
                    dataGridViewTourPreset.Rows[prevIndex].Cells["PresetOrder"].Value,          // prevRow[2]
                    dataGridViewTourPreset.Rows[prevIndex].Cells["WaitTime"].Value,             // prevRow[3]
                };

                UpdatePresetTourTable((int)curRow[0], (int)curRow[1], (int)curRow[2], -1, (int)curRow[3]);
                UpdatePresetTourTable((int)prevRow[0], (int)prevRow[1], (int)prevRow[2], curPresetOrder, (int)prevRow[3]);
                // Mirror of the Down swap: with current order 3 and previous order 2, current goes
                // to -1, previous becomes 3 and current becomes 2.
                UpdatePresetTourTable((int)curRow[0], (int)curRow[1], -1, curPresetOrder - 1, (int)curRow[3]);

                camera.PtzController.SetData(presetDataSet, camera);
                presetDataSet.AcceptChanges();

                SelectToursPreset((Tour)cmbTour.SelectedItem);
                dataGridViewTourPreset.CurrentCell = dataGridViewTourPreset.Rows[prevIndex].Cells[0];

                ControlsEnabledUpdate();
            }
        }

        /// <summary>
        /// Обновить запись в таблице PresetTour
        /// </summary>
        private void UpdatePresetTourTable(int numT, int numP, int curPresetOrder, int newPresetOrder, int waitTime)
        {
            // С помощью Select не получилось, т.к. новая запись временная)
            foreach (DataRow row in presetDataSet.Tables["PresetTour"].Rows)
            {
                // Changes only the first row matching all three key values; if none matches,
                // nothing changes. WaitTime is always overwritten, so callers pass the row's
                // current wait time when they only mean to reorder. Because PresetTourView has a
                // foreign key on these columns with UpdateRule Cascade, a new PresetOrder also
                // appears in the matching view row and in the grid.
                if (((int)row["NUMT"] == numT) && ((int)row["NUMP"] == numP) && ((int)row["PresetOrder"] == curPresetOrder))
                {
                    row["PresetOrder"] = newPresetOrder;
                    row["WaitTime"] = waitTime;
                    break;
                }
            }
        }

        /// <summary>
        /// Переименовать пресет
        /// </summary>
        private void dataGridViewPreset_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // RowIndex is -1 for a header double-click.
            if (e.RowIndex < 0)
                return;
            // The preset grid has MultiSelect false and full-row selection, so SelectedRows[0] is
            // the clicked row.
            PresetForm pf = new PresetForm();
            DataGridView dg = (DataGridView)sender;
            // Reads the Preset table row bound to the selected grid row.
            DataRow presetRow = ((DataRowView)dg.SelectedRows[0].DataBoundItem).Row;
            pf.PresetName = presetRow["PresetName"] as string;
            pf.PresetNumber = (int)(presetRow["NUMP"]);
            // Only the name can change: NUMP is the Preset primary key and PresetTour rows refer
            // to it.
            pf.PresetNumberEnabled = false;

            if (pf.ShowDialog(this) == DialogResult.OK)
            {
                // Only PresetName changes, and the whole set is pushed to the camera.
                presetRow["PresetName"] = pf.PresetName;
                camera.PtzController.SetData(presetDataSet, camera);
                presetDataSet.AcceptChanges();
            }
        }

        /// <summary>
        /// Зумить на пресет
        /// </summary>
        private void btnGoToPreset_Click(object sender, EventArgs e)
        {
            if (dataGridViewPreset.CurrentRow != null)
            {
                // Sends the camera to the preset number in the PresetNUMP column (bound to NUMP);
                // no data changes.
                camera.ptzCtrl.GoToPreset((int)dataGridViewPreset.CurrentRow.Cells["PresetNUMP"].Value);
            }
        }

        /// <summary>
        /// Добавление нового пресета
        /// </summary>
        private void btnPresetAdd_Click(object sender, EventArgs e)
        {
            AddPreset();
        }

        /// <summary>
        /// Удаление пресета
        /// </summary>
        private void btnPresetDel_Click(object sender, EventArgs e)
        {
            DelPreset();
        }

        /// <summary>
        /// Добавление пресета в тур
        /// </summary>
        private void btnPresetTourAdd_Click(object sender, EventArgs e)
        {
            // Hides the floating wait-time editor before the preset picker opens.
            if (waitTimeUpDown.Visible)
            {
                waitTimeUpDown.Visible = false;
            }

            this.AddPresetToTour();
        }

        /// <summary>
        /// Удаление пресета из тура
        /// </summary>
        private void btnPresetTourDel_Click(object sender, EventArgs e)
        {
            if (waitTimeUpDown.Visible)
            {
                waitTimeUpDown.Visible = false;
            }

            DelPresetFromTour();
        }

        /// <summary>
        /// Удаление пресета из строки таблицы preset_tour
        /// </summary>
        private void DeleteFromPresetTourTable(int numT, int numP, int presetOrder)
        {
            // Deletes the first matching link and pushes at once. The immediate return also stops
            // the foreach, whose Rows collection AcceptChanges has just changed. The delete
            // cascades to the matching PresetTourView row, which removes it from the grid.
            foreach (DataRow row in presetDataSet.Tables["PresetTour"].Rows)
            {
                if (((int)row["NUMT"] == numT) && ((int)row["NUMP"] == numP) && ((int)row["PresetOrder"] == presetOrder))
                {
                    row.Delete();

                    camera.PtzController.SetData(presetDataSet, camera);
                    presetDataSet.AcceptChanges();

                    return;
                }
            }
        }

        /// <summary>
        /// Переустановить пресет значение времени ожидания в туре
        /// </summary>
        private void dataGridViewTourPreset_DoubleClick(object sender, EventArgs e)
        {
            // Opens PresetTourForm to change the current row's wait time and position.
            DataGridView dgv = (DataGridView)sender;

            if (dgv.CurrentRow != null)
            {
                // Closes any gaps in the orders first, so that grid index i holds order i + 1.
                int orderIdx = 0;
                foreach (DataGridViewRow row in dgv.Rows)
                {
                    UpdatePresetTourTable((int)row.Cells["PresetTourNUMT"].Value, (int)row.Cells["PresetTourNUMP"].Value, (int)row.Cells["PresetOrder"].Value, ++orderIdx, (int)row.Cells["WaitTime"].Value);
                }

                // After renumbering, grid index i holds order i + 1, so the loops below can use an
                // order as a row index.
                int curPresetOrder = (int)dgv.CurrentRow.Cells["PresetOrder"].Value;

                PresetTourForm ptForm = new PresetTourForm();
                ptForm.PresetWaitTime = (int)dgv.CurrentRow.Cells["WaitTime"].Value;
                ptForm.PresetOrder = curPresetOrder;
                // Allowed positions are 1 to the number of rows in the tour.
                ptForm.PresetOrderMaximum = dgv.Rows.Count;

                if (ptForm.ShowDialog(this) == DialogResult.OK)
                {
                    // A changed wait time alone is enough to save; a changed position forces a
                    // save below.
                    bool isChanged = ((int)dgv.CurrentRow.Cells["WaitTime"].Value == (int)ptForm.PresetWaitTime) ? false : true;

                    // Нужные данные, нувуали...
                    // Заведомо строки Листы сделал, чтобы позднее индексировать их
                    object[] cur =
                    {
                        dgv.CurrentRow.Cells["PresetTourNUMT"].Value,
                        dgv.CurrentRow.Cells["PresetTourNUMP"].Value,
                        dgv.CurrentRow.Cells["PresetOrder"].Value,
                    };

                    // Если понизили приоритет (ответ на кнопку Down)
                    if (ptForm.PresetOrder > curPresetOrder)
                    {
                        // Moving down: rows between the old and new position move up by one. Trace
                        // with 5 rows, current at order 2, new order 4: i = 2 and 3 pick the rows
                        // with orders 3 and 4, which become 2 and 3, and the current row is then
                        // set to 4.
                        for (int i = curPresetOrder; i < ptForm.PresetOrder; i++)
                        {
                            UpdatePresetTourTable(
                                (int)dgv.Rows[i].Cells["PresetTourNUMT"].Value,
                                (int)dgv.Rows[i].Cells["PresetTourNUMP"].Value,
                                (int)dgv.Rows[i].Cells["PresetOrder"].Value,
                                (int)dgv.Rows[i].Cells["PresetOrder"].Value - 1,
                                (int)dgv.Rows[i].Cells["WaitTime"].Value);
                        }

                        isChanged = true;
                    }

                    // Если повысили приоритет (ответ на кнопку Up)
                    else if (ptForm.PresetOrder < curPresetOrder)
                    {
                        // Moving up: rows between the new and old position move down by one. Trace
                        // with current at order 4, new order 2: i = 2 then 1 pick the rows with
                        // orders 3 and 2, which become 4 and 3, and the current row is then set to
                        // 2.
                        for (int i = curPresetOrder - 2; i > ptForm.PresetOrder - 2; i--)
                        {
                            UpdatePresetTourTable((int)dgv.Rows[i].Cells["PresetTourNUMT"].Value,
                                (int)dgv.Rows[i].Cells["PresetTourNUMP"].Value,
                                (int)dgv.Rows[i].Cells["PresetOrder"].Value,
                                (int)dgv.Rows[i].Cells["PresetOrder"].Value + 1,
                                (int)dgv.Rows[i].Cells["WaitTime"].Value);
                        }

                        isChanged = true;
                    }

                    if (isChanged == true)
                    {
                        // Finds the current row by the key copied before the loops; the loops
                        // never touch that row, so its old order still matches. The new order and
                        // wait time are written in one step.
                        UpdatePresetTourTable((int)cur[0], (int)cur[1], (int)cur[2], (int)ptForm.PresetOrder, (int)ptForm.PresetWaitTime);

                        camera.PtzController.SetData(presetDataSet, camera);
                        presetDataSet.AcceptChanges();

                        SelectToursPreset((Tour)cmbTour.SelectedItem);
                        // After the rebuild, the row at order n sits at index n - 1.
                        dataGridViewTourPreset.CurrentCell = dataGridViewTourPreset.Rows[(int)ptForm.PresetOrder - 1].Cells[0];
                    }
                }
            }
        }

        /// <summary>
        /// Закрыть форму настроек
        /// </summary>
        private void btnClose_Click(object sender, EventArgs e)
        {
            // btnClose is also the form's CancelButton, so Esc gives the same result.
            Close();
        }

        /// <summary>
        /// Выбор тура в выпадающем меню
        /// </summary>
        private void cmbTour_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // Also called by code with null EventArgs after loads, adds and deletes; only the
            // combo's SelectedItem is read.
            if (((ComboBox)sender).SelectedItem != null)
            {
                Tour tour = (Tour)cmbTour.SelectedItem;

                SelectToursPreset(tour);

                cbTourDefault.Checked = tour.IsDefault;
                cbTourAutorun.Checked = tour.IsAutorun;
                // Hides the wait-time editor and refreshes the buttons, because PresetTourView now
                // holds a different tour.
                dataGridViewTourPreset_SelectionChanged(dataGridViewTourPreset, null);
            }
            else
            {
                SelectToursPreset(null);
                cbTourDefault.Checked = cbTourAutorun.Checked = false;
            }
        }

        /// <summary>
        /// Заполнение данных в таблице пресетов тура
        /// </summary>
        private void SelectToursPreset(Tour tour)
        {
            // The view is rebuilt from scratch each time; with a null tour it stays empty.
            presetDataSet.Tables["PresetTourView"].Rows.Clear();

            if (tour != null)
            {
                // Выбираем из PresetTour все пресеты, которые включены в этот тур и сортируем по
                // порядку значений приоритетов
                foreach (DataRow row in presetDataSet.Tables["PresetTour"].Select("NUMT=" + tour.NUMT, "PresetOrder ASC"))
                {
                    presetDataSet.Tables["PresetTourView"].ImportRow(row);
                }

                // Подставляем имена пресетов вместо своих номеров
                foreach (DataRow row in presetDataSet.Tables["PresetTourView"].Rows)
                {
                    // The foreign key from PresetTour to Preset keeps a Preset row for every
                    // linked NUMP, so the [0] lookup has a row to read.
                    row["PresetName"] = presetDataSet.Tables["Preset"].Select("NUMP=" + row["NUMP"])[0]["PresetName"];
                }
            }
        }

        /// <summary>
        /// Выбор тура по умолчанию
        /// </summary>
        private void cbTourDefault_CheckedChanged(object sender, EventArgs e)
        {
            // Skips changes made by the Camera setter.
            if (isInitMode)
                return;

            if (cmbTour.SelectedItem != null)
            {
                bool isAuto = ((CheckBox)sender).Checked;
                Tour curTour = (Tour)cmbTour.SelectedItem;

                // IsDefault already writes into curTour.Content; the index lookup writes the same
                // value into the same row.
                curTour.IsDefault = isAuto;
                int idx = presetDataSet.Tables["Tour"].Rows.IndexOf(curTour.Content);
                presetDataSet.Tables["Tour"].Rows[idx]["byDefault"] = isAuto;

                // Keeps at most one default tour: checking one clears byDefault on every other
                // tour, and unchecking leaves no default.
                if (isAuto)
                {
                    foreach (DataRow row in presetDataSet.Tables["Tour"].Rows)
                    {
                        if ((int)row["NUMT"] != curTour.NUMT)
                            row["byDefault"] = false;
                    }
                }

                camera.PtzController.SetData(presetDataSet, camera);
                presetDataSet.AcceptChanges();
            }
        }

        private void cbTourAutorun_CheckedChanged(object sender, EventArgs e)
        {
            // Same flow as the default checkbox, applied to autoRun: at most one tour has autorun,
            // and unchecking leaves none.
            if (isInitMode)
                return;

            if (cmbTour.SelectedItem != null)
            {
                bool isAuto = ((CheckBox)sender).Checked;
                Tour curTour = (Tour)cmbTour.SelectedItem;

                curTour.IsAutorun = isAuto;
                int idx = presetDataSet.Tables["Tour"].Rows.IndexOf(curTour.Content);
                presetDataSet.Tables["Tour"].Rows[idx]["autoRun"] = isAuto;

                if (isAuto)
                {
                    foreach (DataRow row in presetDataSet.Tables["Tour"].Rows)
                    {
                        if ((int)row["NUMT"] != curTour.NUMT)
                            row["autoRun"] = false;
                    }
                }

                camera.PtzController.SetData(presetDataSet, camera);
                presetDataSet.AcceptChanges();
            }
        }

        /// <summary>
        /// Показать/скрыть UpDown-control для редактирования WaitTime
        /// </summary>
        private void dataGridViewTourPreset_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Only a WaitTime cell opens the editor; clicks on other cells hide it.
            DataGridView dataGridView = (DataGridView)sender;

            if (e.RowIndex < 0)
                return;

            if (dataGridView.CurrentCell.OwningColumn.DataPropertyName == "WaitTime")
            {
                editTourPresetRowNum = dataGridView.Rows.IndexOf(dataGridView.CurrentRow);

                Rectangle rect = dataGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, true);

                // GetCellDisplayRectangle is relative to the grid, and the editor shares
                // tourTabPage with the grid, so adding the grid's Location places the editor
                // exactly over the cell.
                waitTimeUpDown.Location = new Point(rect.X + dataGridView.Location.X, rect.Y + dataGridView.Location.Y);
                waitTimeUpDown.Size = rect.Size;
                // Values below the editor's Minimum of 3 show as 3, e.g. a stored 0 opens as 3.
                waitTimeUpDown.Value = Convert.ToDecimal(dataGridView.CurrentRow.Cells["WaitTime"].Value) < waitTimeUpDown.Minimum ? waitTimeUpDown.Minimum : Convert.ToDecimal(dataGridView.CurrentRow.Cells["WaitTime"].Value);
                waitTimeUpDown.Visible = true;
            }
            else
            {
                if (editTourPresetRowNum != -1)
                    waitTimeUpDown.Visible = false;
            }
        }

        /// <summary>
        /// Рисуем свой пункт выпадающего меню выбора тура
        /// </summary>
        private void cmbTour_DrawItem(object sender, DrawItemEventArgs e)
        {
            // Index is -1 when there is no item to draw.
            if (e.Index > -1)
            {
                // The default tour is drawn in red even when selected; other items are white when
                // selected and black otherwise.
                Tour tour = (Tour)((ComboBox)sender).Items[e.Index];
                Brush brush;

                e.DrawBackground();

                // Устанавливаем цвет кисточки
                if (tour.IsDefault == true) // Если тур по умолчанию - красный
                    brush = Brushes.Red;
                else if ((e.State & DrawItemState.Selected) == DrawItemState.Selected) // Если это выделенный пункт - белый
                    brush = Brushes.White;
                else // если обычный - чёрный
                    brush = Brushes.Black;

                // Отображаем
                e.Graphics.DrawString(tour.TourName, e.Font, brush, e.Bounds, StringFormat.GenericDefault);
                e.DrawFocusRectangle();
            }
        }

        /// <summary>
        /// Обработчик кнопки "Старт"
        /// </summary>
        private void btnTourStart_Click(object sender, EventArgs e)
        {
            // Swaps Start and Stop at once; ControlsEnabledUpdate later sets them again from
            // camera.TourStarted when the camera's tour events arrive.
            if (cmbTour.SelectedItem != null)
            {
                // Делаем временные настройки панели
                btnTourStart.Visible = false;
                btnTourStart.Enabled = false;
                btnTourStop.Visible = true;
                btnTourStop.Enabled = true;

                // Заводим прогон
                camera.PtzController.StartTour(camera, ((Tour)cmbTour.SelectedItem).NUMT);
            }
        }

        /// <summary>
        /// Обработчик кнопки "Стоп"
        /// </summary>
        private void btnTourStop_Click(object sender, EventArgs e)
        {
            // Делаем временные настройки панели
            btnTourStart.Visible = true;
            // Shows Start again before asking the camera to stop the tour.
            btnTourStart.Enabled = true;
            btnTourStop.Visible = false;
            btnTourStop.Enabled = false;

            // Завершаем прогон
            camera.PtzController.StopTour(camera);
        }
        private void dataGridViewPreset_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            DataGridView dg = (DataGridView)sender;
        }

        /// <summary>
        /// Показать/скрыть UpDown-control для редактирования ButtonNumView
        /// </summary>
        private void dataGridViewPreset_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Only the ButtonNumView column opens the button-number editor over its cell.
            DataGridView dataGridView = (DataGridView)sender;

            if (e.RowIndex < 0)
                return;

            if (dataGridView.CurrentCell.OwningColumn.DataPropertyName == "ButtonNumView")
            {
                // Stores the Preset table index through the row bound to the grid row, so the
                // commit reaches the right row whatever order the grid shows.
                editPresetRowNum = presetDataSet.Tables["Preset"].Rows.IndexOf(((DataRowView)dataGridView.CurrentRow.DataBoundItem).Row);

                Rectangle rect = dataGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, true);

                buttonNumUpDown.Location = new Point(rect.Location.X + dataGridView.Location.X, rect.Location.Y + dataGridView.Location.Y);
                buttonNumUpDown.Size = rect.Size;
                // The lifted comparison is false for both null and 0, so a preset without a button
                // goes to the else branch.
                if (dataGridView.CurrentRow.Cells["ButtonNum"].Value as int? > 0)
                {
                    buttonNumUpDown.Value = Convert.ToDecimal(dataGridView.CurrentRow.Cells["ButtonNum"].Value);
                }
                else
                {
                    // Offers the lowest button number in 1..9 that no preset holds: with 1, 2 and
                    // 4 in use it offers 3, and with all nine in use it falls back to 1. The range
                    // matches buttonNumUpDown's Maximum of 9.
                    List<int> free = new List<int> { 1, 2, 3, 4, 5, 6, 7, 8, 9 };
                    foreach (DataGridViewRow row in dataGridView.Rows)
                    {
                        if (row.Cells["ButtonNum"].Value as int? > 0)
                        {
                            free.Remove((int)row.Cells["ButtonNum"].Value);
                        }
                    }

                    buttonNumUpDown.Value = free.Count > 0 ? free[0] : 1;
                }
                // Once shown, the editor commits when it is hidden again, which happens on
                // selection change, click, double-click, scroll, another cell click or form
                // closing.
                buttonNumUpDown.Visible = true;
            }
            else
            {
                if (editPresetRowNum != -1)
                    buttonNumUpDown.Visible = false;
            }
        }

        /// <summary>
        /// Событие смены выбора позиции
        /// </summary>
        private void dataGridViewPreset_SelectionChanged(object sender, EventArgs e)
        {
            if (buttonNumUpDown.Visible)
            {
                buttonNumUpDown.Visible = false;
            }
        }

        private void buttonNumUpDown_VisibleChanged(object sender, EventArgs e)
        {
            NumericUpDown numberUpDown = (NumericUpDown)sender;

            // Commits only when the editor is hidden and an edit is pending. Showing the editor
            // raises this event too, but only hiding writes data.
            if (numberUpDown.Visible == false && editPresetRowNum != -1 && dataGridViewPreset.Rows.Count > 0)
            {
                // editPresetRowNum is the Preset table row index of the edited grid row.
                DataRow presetDataRow = presetDataSet.Tables["Preset"].Rows[editPresetRowNum];

                int ButtonNumView = Convert.ToInt32(numberUpDown.Value);
                // Button numbers stay unique: if preset A holds 3 and B is set to 3, A gets 0 and
                // "" and B gets 3. A value of 0, which Validating sets for empty text, clears B's
                // button without touching other presets.
                if (ButtonNumView != 0)
                {
                    foreach (DataRow otherDataRow in presetDataSet.Tables["Preset"].Rows)
                    {
                        if (otherDataRow != presetDataRow && otherDataRow["ButtonNum"] as int? == ButtonNumView)
                        {
                            otherDataRow["ButtonNum"] = 0;
                            otherDataRow["ButtonNumView"] = "";
                            break;
                        }
                    }
                }
                presetDataRow["ButtonNum"] = ButtonNumView;
                presetDataRow["ButtonNumView"] = ButtonNumView == 0 ? "" : ButtonNumView.ToString();
                // Saves the new button mapping to the camera; this is why closing the form hides
                // the editor while camera is still set.
                camera.PtzController.SetData(presetDataSet, camera);
                presetDataSet.AcceptChanges();

                // Clears the pending edit, so a later hide does not save again.
                editPresetRowNum = -1;
            }
        }

        /// <summary>
        /// Событие смены выбора позиции
        /// </summary>
        private void dataGridViewTourPreset_SelectionChanged(object sender, EventArgs e)
        {
            if (waitTimeUpDown.Visible)
            {
                waitTimeUpDown.Visible = false;
            }

            // Start, Stop and remove-from-tour depend on the tour grid's row count.
            ControlsEnabledUpdate();
        }

        /// <summary>
        /// Событие добавления новой строки
        /// </summary>
        private void dataGridViewTourPreset_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            ControlsEnabledUpdate();
        }

        /// <summary>
        /// Событие удаления строки
        /// </summary>
        private void dataGridViewTourPreset_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            ControlsEnabledUpdate();
        }

        #endregion
        #region Обработка событий в контекстном меню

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
        private void toolStripMenuAddToTour_Click(object sender, EventArgs e)
        {
            // Adds the preset selected in the preset grid to the tour selected in cmbTour, with no
            // picker dialog. contextMenuStripPreset_Opening enables this item only when at least
            // one tour exists.
            if (dataGridViewPreset.SelectedRows.Count > 0)
                this.AddPresetToTour((int)dataGridViewPreset.SelectedRows[0].Cells["PresetNUMP"].Value, (int)((Tour)cmbTour.SelectedItem).Content["NUMT"]);
        }
        private void toolStripMenuEditTour_Click(object sender, EventArgs e)
        {
            if (cmbTour.SelectedItem != null)
            {
                Tour tour = (Tour)cmbTour.SelectedItem;

                TourForm tourForm = new TourForm();
                tourForm.TourName = tour.TourName;
                // Saves only when the dialog returns OK and the name has changed; the Tour setter
                // writes into the row before the push.
                if ((tourForm.ShowDialog(this) == DialogResult.OK) && (tour.TourName != tourForm.TourName))
                {
                    tour.TourName = tourForm.TourName;
                    camera.PtzController.SetData(presetDataSet, camera);
                    presetDataSet.AcceptChanges();
                }
            }
        }
        #endregion

        private void contextMenuStripPreset_Opening(object sender, CancelEventArgs e)
        {
            ContextMenuStrip cms = (ContextMenuStrip)sender;
            if (presetDataSet != null)
            {
                // Table lookup falls back to a case-insensitive match, so "tour" finds the Tour
                // table.
                if (presetDataSet.Tables["tour"].Rows.Count > 0)
                {
                    cms.Items["toolStripMenuAddToTour"].Enabled = true;
                }
                else
                {
                    cms.Items["toolStripMenuAddToTour"].Enabled = false;
                }
            }
            cms.Items["toolStripMenuDelPreset"].Enabled = (camera != null) && (dataGridViewPreset.Rows.Count > 0);
            cms.Items["toolStripMenuAddPreset"].Enabled = (camera != null) && (camera.ptzCtrl != null);
        }

        private void contextMenuStripTour_Opening(object sender, CancelEventArgs e)
        {
            ContextMenuStrip cms = (ContextMenuStrip)sender;
            cms.Items["toolStripMenuDelTour"].Enabled = (camera != null) && (cmbTour.SelectedItem != null);
            cms.Items["toolStripMenuEditTour"].Enabled = cms.Items["toolStripMenuDelTour"].Enabled;
            cms.Items["toolStripMenuRemovePresetFromTour"].Enabled = (camera != null) && (dataGridViewTourPreset.Rows.Count > 0);
            // Tables[0] is Preset, the first table added to presetDataSet.
            cms.Items["toolStripMenuAddPresetToTour"].Enabled = (presetDataSet.Tables[0].Rows.Count > 0) && cmbTour.SelectedItem != null;
            cms.Items["toolStripMenuAddTour"].Enabled = (camera != null) && (camera.ptzCtrl != null);
        }

        private void toolStripMenuAddPresetToTour_Click(object sender, EventArgs e)
        {
            this.AddPresetToTour();
        }

        private void toolStripMenuRemovePresetFromTour_Click(object sender, EventArgs e)
        {
            DelPresetFromTour();
        }

        #region Контекстное меню => Вспомогательные функции
        private void AddPreset()
        {
            // Номера уже использованных пресетов
            List<int> uNumbers = new List<int>();
            // Имена уже использованных пресетов
            List<string> uNames = new List<string>();
            foreach (DataRow row in presetDataSet.Tables["Preset"].Rows)
            {
                // NUMP is the primary key, so uNumbers has no duplicates.
                uNumbers.Add((int)row["NUMP"]);
                uNames.Add(row["PresetName"] as string);
            }
            // Takes the lowest positive number not in use by walking the sorted list until a gap:
            // [1, 2, 4] gives 3, [2, 3] gives 1 and an empty list gives 1.
            uNumbers.Sort();
            int numMin = 1;
            foreach (int usedNumber in uNumbers)
            {
                if (numMin != usedNumber)
                    break;
                numMin++;
            }

            int nameNumber = 0;
            string presetName = "";
            // Takes the first default name, numbered from 1, that no preset has yet, e.g. names
            // ending in 1 and 2 lead to 3.
            do
            {
                nameNumber++;
                presetName = string.Format(Messages.NewPresetDefaultName + " № {0}", nameNumber);
            } while (uNames.Contains(presetName));

            PresetForm pForm = new PresetForm();
            pForm.PresetName = presetName;
            pForm.PresetNumber = numMin;
            // The dialog receives the used numbers so it can refuse a duplicate key before the row
            // is added.
            pForm.usedNumbers = uNumbers;
            if (pForm.ShowDialog(this) == DialogResult.OK)
            {
                DataRow row = presetDataSet.Tables["Preset"].NewRow();
                row["NUMP"] = pForm.PresetNumber;
                row["PresetName"] = pForm.PresetName;
                // The first preset of an empty table becomes presetByDefault.
                row["presetByDefault"] = (presetDataSet.Tables["Preset"].Rows.Count == 0) ? true : false;
                presetDataSet.Tables["Preset"].Rows.Add(row);
                // Stores the camera's current position under the new number before the set is
                // pushed.
                camera.ptzCtrl.FixedPreset((int)row["NUMP"]);
                camera.PtzController.SetData(presetDataSet, camera);
                presetDataSet.AcceptChanges();
                ControlsEnabledUpdate();
            }
        }

        private void DelPreset()
        {
            // Asks before deleting; with no current row nothing happens.
            if ((dataGridViewPreset.CurrentRow != null) && (MessageBox.Show(this, Messages.OnDeletePreset, Messages.UserRequestTitle, MessageBoxButtons.YesNo) == DialogResult.Yes))
            {
                if (dataGridViewPreset.CurrentRow != null)
                {
                    camera.ptzCtrl.RemovePreset((int)dataGridViewPreset.CurrentRow.Cells["PresetNUMP"].Value);
                }

                //Удаление из редактируемой таблицы и сохранение её в информацию камеры
                ((DataRowView)dataGridViewPreset.CurrentRow.DataBoundItem).Row.Delete();
                camera.PtzController.SetData(presetDataSet, camera);
                presetDataSet.AcceptChanges();
                ControlsEnabledUpdate();
                dataGridViewTourPreset.Refresh();
            }
        }

        private void AddTour()
        {
            int numT;
            // The new tour number is the last row's NUMT in table order plus one, not the maximum:
            // tours 1, 2, 5 give 6, and an empty table gives 1.
            if (presetDataSet.Tables["Tour"].Rows.Count == 0)
            {
                numT = 0;
            }
            else
            {
                numT = (int)presetDataSet.Tables["Tour"].Rows[presetDataSet.Tables["Tour"].Rows.Count - 1]["NUMT"];
            }
            numT++;

            TourForm tourForm = new TourForm();
            tourForm.TourName = Messages.NewTourDefaultName + " №" + numT;

            if (tourForm.ShowDialog(this) == DialogResult.OK)
            {
                DataRow row = presetDataSet.Tables["Tour"].NewRow();
                row["NUMT"] = numT;
                row["TourName"] = tourForm.TourName;

                // The first tour added to an empty table becomes the default.
                if (presetDataSet.Tables["Tour"].Rows.Count == 0)
                {
                    row["byDefault"] = true;
                }

                presetDataSet.Tables["Tour"].Rows.Add(row);
                camera.PtzController.SetData(presetDataSet, camera);
                presetDataSet.AcceptChanges();

                // The combo item wraps the same row that was just added, so later renames and flag
                // changes edit that row.
                cmbTour.Items.Add(new Tour(row));
                cmbTour.SelectedItem = cmbTour.Items[cmbTour.Items.Count - 1];
                cmbTour_SelectionChangeCommitted(cmbTour, null);
                ControlsEnabledUpdate();
            }
        }

        private void DelTour()
        {
            if ((cmbTour.SelectedItem != null) && (MessageBox.Show(this, Messages.OnDeleteTour, Messages.UserRequestTitle, MessageBoxButtons.YesNo) == DialogResult.Yes))
            {
                Tour tour = (Tour)cmbTour.SelectedItem;

                // Если действие по тревоге ссылается на удаляемый тур - обнуляем настройки
                if (camera.ActionOnPTZEvent.GoToIfAlarmNum == tour.NUMT)
                {
                    camera.ActionOnPTZEvent.GoToIfAlarmNum = 0;
                    camera.ActionOnPTZEvent.GoToIfAlarmType = default(PresetTour);
                }

                // Deleting the Tour row cascades, by the TourToPresetTour DeleteRule, to this
                // tour's PresetTour links and their view rows.
                tour.Content.Delete();

                // Предыдущий после удаления элемент будет с таким же индексом, так что его брать несложно
                int idx = cmbTour.Items.IndexOf(tour);
                // Picks the item to show next before removal: from [A, B, C], deleting B selects
                // A, deleting A selects B, and deleting the only item leaves null.
                object nextItem = (cmbTour.Items.Count == 1) ? null : cmbTour.Items[(idx == 0) ? 1 : idx - 1];
                cmbTour.Items.Remove(tour);
                camera.PtzController.SetData(presetDataSet, camera);
                presetDataSet.AcceptChanges();
                ControlsEnabledUpdate();

                cmbTour.SelectedItem = nextItem;

                if (nextItem == null)
                {
                    cmbTour.Text = "";
                }

                // Refreshes the tour grid and checkboxes for the new selection, or empties them
                // when null.
                cmbTour_SelectionChangeCommitted(cmbTour, null);
            }
        }

        private void AddPresetToTour()
        {
            if (cmbTour.SelectedItem != null)
            {
                // Делаем копию таблицы
                DataTable dataTable = presetDataSet.Tables["Preset"].Copy();
                // Добавляем дополнительные колонки
                dataTable.Columns.Add("PresetNum");

                // Пробегаем все строки, помечаем вычеркивания пресетов, уже записанных в тур
                string filter = "NUMT=" + ((Tour)cmbTour.SelectedItem).NUMT;
                foreach (DataRow row in dataTable.Rows)
                {
                    // Presets already linked to this tour are deleted from the copy; e.g. with
                    // presets 1, 2, 3 and a tour holding 2, the picker gets 1 and 3.
                    if (presetDataSet.Tables["PresetTour"].Select(filter + " and NUMP=" + row["NUMP"]).Length == 0)
                    {
                        row["PresetNum"] = row["NUMP"];
                    }
                    else
                    {
                        row.Delete();
                    }
                }

                // Применяем изменения
                dataTable.AcceptChanges();

                MissingPresetForm mpForm = new MissingPresetForm(dataTable, presetDataSet.Tables["Preset"]);

                if (mpForm.ShowDialog(this) == DialogResult.OK)
                {
                    // Возвращаемся в нормальный режим, добавляем пресеты
                    foreach (int presetNum in mpForm.MarkPreset)
                    {
                        this.AddPresetToTour(presetNum);
                    }
                }
            }
        }

        private void AddPresetToTour(int presetNum)
        {
            if (cmbTour.SelectedItem != null)
            {
                // Uses the tour selected in cmbTour; with nothing selected nothing is added.
                this.AddPresetToTour(presetNum, (int)((Tour)cmbTour.SelectedItem).Content["NUMT"]);
            }
        }

        private void AddPresetToTour(int presetNum, int tourNum)
        {
            // Заполняем таблицу preset_tour
            DataRow row = presetDataSet.Tables["PresetTour"].NewRow();
            row["NUMT"] = tourNum;
            row["NUMP"] = presetNum;
            row["WaitTime"] = defaultWaitTime;

            // Вычисляем приоритет добавляемого пресета в туре
            // Берём все пресеты выбранного тура
            DataRow[] presetDataRow = presetDataSet.Tables["PresetTour"].Select("NUMT=" + tourNum, "PresetOrder ASC");
            // The new link goes last: the highest existing order plus one, e.g. orders 1, 2, 4
            // give 5, and an empty tour gives 1.
            row["PresetOrder"] = (presetDataRow.Length == 0) ? 1 : (int)presetDataRow[presetDataRow.Length - 1]["PresetOrder"] + 1;

            // Added before the view row, because PresetTourView's foreign key needs the parent
            // PresetTour row to exist.
            presetDataSet.Tables["PresetTour"].Rows.Add(row);

            // В PresetTourView ещё вставляем имя пресета
            DataRow rowView = presetDataSet.Tables["PresetTourView"].NewRow();
            rowView["NUMT"] = row["NUMT"];
            rowView["NUMP"] = row["NUMP"];
            rowView["WaitTime"] = row["WaitTime"];
            rowView["PresetOrder"] = row["PresetOrder"];
            // If no Preset row has this number, PresetName keeps its column default of "".
            foreach (DataRow prs in presetDataSet.Tables["Preset"].Rows) if ((int)prs["NUMP"] == presetNum)
                {
                    rowView["PresetName"] = prs["PresetName"];
                    break;
                }
            presetDataSet.Tables["PresetTourView"].Rows.Add(rowView);

            camera.PtzController.SetData(presetDataSet, camera);
            presetDataSet.AcceptChanges();
        }

        private void DelPresetFromTour()
        {
            // DeleteFromPresetTourTable already pushes the deletion; the grid has lost that row
            // through the cascade.
            if ((dataGridViewTourPreset.CurrentRow != null) && (MessageBox.Show(Messages.OnDeletePresetFromTour, Messages.UserRequestTitle, MessageBoxButtons.YesNo) == DialogResult.Yes))
            {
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
                    // Renumbers the remaining rows 1..n in grid order: after removing order 2 from
                    // 1, 2, 3, 4, the rows become 1, 2, 3.
                    int idx = 0;
                    foreach (DataGridViewRow row in dataGridViewTourPreset.Rows)
                    {
                        UpdatePresetTourTable((int)row.Cells["PresetTourNUMT"].Value, (int)row.Cells["PresetTourNUMP"].Value, (int)row.Cells["PresetOrder"].Value, ++idx, (int)row.Cells["WaitTime"].Value);
                    }
                }

                // Pushes the renumbered orders as a second SetData.
                camera.PtzController.SetData(presetDataSet, camera);
                presetDataSet.AcceptChanges();
            }
        }

        /// <summary>
        /// Rebuilds every button's state from five inputs: the camera and its ptzCtrl,
        /// camera.TourStarted (-1 means no tour is running), the number of tours, the number of
        /// presets and the number of rows in the tour grid. Later sections overwrite earlier ones:
        /// btnPresetTourDel ends as "tour grid has rows", and btnPresetTourAdd ends as "presets
        /// exist and tours exist".
        /// </summary>
        private void ControlsEnabledUpdate()
        {
            // Состояние кнопок для управления турами зависит от того,
            // соединены ли мы с камерой (нет - все кнопки тура запрещены)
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

                // Если данный тур стартовал...
                if (camera.TourStarted != -1)
                {
                    // ...кнопка "Стоп" доступна
                    btnTourStop.Enabled = true;
                    btnTourStop.Visible = true;
                    // а кнопка "Старт" - нет
                    btnTourStart.Enabled = false;
                    btnTourStart.Visible = false;
                }
                else
                {
                    // Кнопка "Стоп" недоступна
                    btnTourStop.Enabled = false;
                    btnTourStop.Visible = false;
                    // а кнопка "Старт" - доступна если в данном туре есть пресеты
                    btnTourStart.Enabled = (dataGridViewTourPreset.Rows.Count > 0) ? true : false;
                    btnTourStart.Visible = true;
                }
            }

            // От наличия туров зависит состояние кнопок "Тур!", "Prst>>Тур", кнопки удаления пресетов из таблицы
            // и выпадающего списка туров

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

            // От наличия пресетов зависит состояние кнопок "Пресет!", "КпрПрст", "Зум!", "Prst<>Тур"
            // и, как следствие, состояние кнопок "Старт", "Стоп"
            if (presetDataSet.Tables["Preset"].Rows.Count == 0)
            {
                btnPresetDel.Enabled = false;
                btnGoToPreset.Enabled = false;
                btnPresetTourAdd.Enabled = false;
                // With an empty Preset table this also calls camera.DellWasherOptions whenever a
                // camera is set.
                if (camera != null)
                    camera.DellWasherOptions();
            }
            else
            {
                btnPresetDel.Enabled = true;
                btnGoToPreset.Enabled = true;
                btnPresetTourAdd.Enabled = cmbTour.Items.Count == 0 ? false : true;
            }

            // Состояние кнопки "Prst<>Тур" зависит от наличия пресетов в туре
            btnPresetTourDel.Enabled = (dataGridViewTourPreset.Rows.Count > 0) ? true : false;
        }
        #endregion

        private void waitTimeUpDown_VisibleChanged(object sender, EventArgs e)
        {
        }

        private void dataGridViewPreset_Click(object sender, EventArgs e)
        {
            if (buttonNumUpDown.Visible)
            {
                buttonNumUpDown.Visible = false;
            }
        }

        private void dataGridViewPreset_DoubleClick(object sender, EventArgs e)
        {
            if (buttonNumUpDown.Visible)
            {
                buttonNumUpDown.Visible = false;
            }
        }
        private void SetPreSet_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Hides the editors first, so a pending button-number edit is committed through
            // buttonNumUpDown_VisibleChanged while camera is still set.
            if (waitTimeUpDown.Visible)
            {
                waitTimeUpDown.Visible = false;
            }

            if (buttonNumUpDown.Visible)
            {
                buttonNumUpDown.Visible = false;
            }

            if (camera != null)
            {
                // Same cleanup as in the Camera setter.
                camera.TourStartedHandlers -= OnCameraTourStarted;
                camera.TourStopedHandlers -= OnCameraTourStoped;
            }

            if ((camera != null) && (camera.PresetConfig != null))
            {
                camera.PresetConfig.Dispose();
                camera.PresetConfig = null;
            }

            // Clears the field directly instead of through the Camera setter, so presetDataSet is
            // not cleared and no events are subscribed again.
            camera = null;
        }

        private void cmbTour_MouseDown(object sender, MouseEventArgs e)
        {
            // A right click on the combo renames the selected tour, like toolStripMenuEditTour but
            // with the dialog centred on this form.
            if (e.Button != MouseButtons.Right)
                return;

            Tour tour = (Tour)cmbTour.Items[cmbTour.SelectedIndex];

            TourForm tourForm = new TourForm();
            tourForm.TourName = tour.TourName;
            tourForm.StartPosition = FormStartPosition.CenterParent;
            if ((tourForm.ShowDialog(this) == DialogResult.OK) && (tour.TourName != tourForm.TourName))
            {
                tour.TourName = tourForm.TourName;
                camera.PtzController.SetData(presetDataSet, camera);
                presetDataSet.AcceptChanges();
            }
        }

        private void dataGridViewTourPreset_Scroll(object sender, ScrollEventArgs e)
        {
            // The editor is placed at fixed coordinates, so it is hidden on scroll instead of
            // being left over the wrong cell.
            if (waitTimeUpDown.Visible)
            {
                waitTimeUpDown.Visible = false;
            }
        }

        private void dataGridViewPreset_Scroll(object sender, ScrollEventArgs e)
        {
            if (buttonNumUpDown.Visible)
            {
                buttonNumUpDown.Visible = false;
            }
        }

        private void buttonNumUpDown_Validating(object sender, CancelEventArgs e)
        {
            // Empty editor text becomes 0, which the commit stores as "no button" and shows as "".
            if (sender is Control && ((Control)sender).Text == "")
            {
                this.buttonNumUpDown.Value = 0;
            }
        }

        private void presetTourTabCntrl_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Refreshes button states whenever the user switches tabs.
            ControlsEnabledUpdate();
        }

        private void dataGridViewTourPreset_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // Collects the name of every flag set in e.Context, each followed by ", ", then trims
            // the last character. For Formatting and Display this gives "Formatting, Display,".
            // The text and the grid's exception are then published.
            string str = string.Empty;
            if ((e.Context & DataGridViewDataErrorContexts.Formatting) == DataGridViewDataErrorContexts.Formatting)
            {
                str += DataGridViewDataErrorContexts.Formatting.ToString() + ", ";
            }
            if ((e.Context & DataGridViewDataErrorContexts.Display) == DataGridViewDataErrorContexts.Display)
            {
                str += DataGridViewDataErrorContexts.Display.ToString() + ", ";
            }
            if ((e.Context & DataGridViewDataErrorContexts.PreferredSize) == DataGridViewDataErrorContexts.PreferredSize)
            {
                str += DataGridViewDataErrorContexts.PreferredSize.ToString() + ", ";
            }
            if ((e.Context & DataGridViewDataErrorContexts.RowDeletion) == DataGridViewDataErrorContexts.RowDeletion)
            {
                str += DataGridViewDataErrorContexts.RowDeletion.ToString() + ", ";
            }
            if ((e.Context & DataGridViewDataErrorContexts.Parsing) == DataGridViewDataErrorContexts.Parsing)
            {
                str += DataGridViewDataErrorContexts.Parsing.ToString() + ", ";
            }
            if ((e.Context & DataGridViewDataErrorContexts.Commit) == DataGridViewDataErrorContexts.Commit)
            {
                str += DataGridViewDataErrorContexts.Commit.ToString() + ", ";
            }
            if ((e.Context & DataGridViewDataErrorContexts.InitialValueRestoration) == DataGridViewDataErrorContexts.InitialValueRestoration)
            {
                str += DataGridViewDataErrorContexts.InitialValueRestoration.ToString() + ", ";
            }
            if ((e.Context & DataGridViewDataErrorContexts.LeaveControl) == DataGridViewDataErrorContexts.LeaveControl)
            {
                str += DataGridViewDataErrorContexts.LeaveControl.ToString() + ", ";
            }
            if ((e.Context & DataGridViewDataErrorContexts.CurrentCellChange) == DataGridViewDataErrorContexts.CurrentCellChange)
            {
                str += DataGridViewDataErrorContexts.CurrentCellChange.ToString() + ", ";
            }
            if ((e.Context & DataGridViewDataErrorContexts.Scroll) == DataGridViewDataErrorContexts.Scroll)
            {
                str += DataGridViewDataErrorContexts.Scroll.ToString() + ", ";
            }
            if ((e.Context & DataGridViewDataErrorContexts.ClipboardContent) == DataGridViewDataErrorContexts.ClipboardContent)
            {
                str += DataGridViewDataErrorContexts.ClipboardContent.ToString() + ", ";
            }

            str = str.Substring(0, str.Length - 1);

            ExceptionManager.Publish(new DataGridViewDataError(str, e.Exception));
        }

        private void dataGridViewPreset_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // Same flag-to-text logic as the tour grid handler, for the preset grid.
            string str = string.Empty;
            if ((e.Context & DataGridViewDataErrorContexts.Formatting) == DataGridViewDataErrorContexts.Formatting)
            {
                str += DataGridViewDataErrorContexts.Formatting.ToString() + ", ";
            }
            if ((e.Context & DataGridViewDataErrorContexts.Display) == DataGridViewDataErrorContexts.Display)
            {
                str += DataGridViewDataErrorContexts.Display.ToString() + ", ";
            }
            if ((e.Context & DataGridViewDataErrorContexts.PreferredSize) == DataGridViewDataErrorContexts.PreferredSize)
            {
                str += DataGridViewDataErrorContexts.PreferredSize.ToString() + ", ";
            }
            if ((e.Context & DataGridViewDataErrorContexts.RowDeletion) == DataGridViewDataErrorContexts.RowDeletion)
            {
                str += DataGridViewDataErrorContexts.RowDeletion.ToString() + ", ";
            }
            if ((e.Context & DataGridViewDataErrorContexts.Parsing) == DataGridViewDataErrorContexts.Parsing)
            {
                str += DataGridViewDataErrorContexts.Parsing.ToString() + ", ";
            }
            if ((e.Context & DataGridViewDataErrorContexts.Commit) == DataGridViewDataErrorContexts.Commit)
            {
                str += DataGridViewDataErrorContexts.Commit.ToString() + ", ";
            }
            if ((e.Context & DataGridViewDataErrorContexts.InitialValueRestoration) == DataGridViewDataErrorContexts.InitialValueRestoration)
            {
                str += DataGridViewDataErrorContexts.InitialValueRestoration.ToString() + ", ";
            }
            if ((e.Context & DataGridViewDataErrorContexts.LeaveControl) == DataGridViewDataErrorContexts.LeaveControl)
            {
                str += DataGridViewDataErrorContexts.LeaveControl.ToString() + ", ";
            }
            if ((e.Context & DataGridViewDataErrorContexts.CurrentCellChange) == DataGridViewDataErrorContexts.CurrentCellChange)
            {
                str += DataGridViewDataErrorContexts.CurrentCellChange.ToString() + ", ";
            }
            if ((e.Context & DataGridViewDataErrorContexts.Scroll) == DataGridViewDataErrorContexts.Scroll)
            {
                str += DataGridViewDataErrorContexts.Scroll.ToString() + ", ";
            }
            if ((e.Context & DataGridViewDataErrorContexts.ClipboardContent) == DataGridViewDataErrorContexts.ClipboardContent)
            {
                str += DataGridViewDataErrorContexts.ClipboardContent.ToString() + ", ";
            }

            str = str.Substring(0, str.Length - 1);

            ExceptionManager.Publish(new DataGridViewDataError(str, e.Exception));
        }

        #region Код, автоматически созданный конструктором форм

        /// <summary>
        /// Освободить все используемые ресурсы.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Releases the components container, which holds the two context menus and the
            // tooltip.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Автоматически сгенерированный код
        /// <summary>
        /// Builds the schema the handlers rely on. Preset and Tour have primary keys NUMP and NUMT.
        /// PresetTour is unique on (NUMT, NUMP, PresetOrder) and refers to both with DeleteRule
        /// Cascade. PresetTourView refers to PresetTour on the same three columns with Update and
        /// Delete Cascade. Both grids are read-only, bound to Preset and PresetTourView, and their
        /// columns are looked up by Name in the handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SetPresetForm));
            this.contextMenuStripPreset = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuAddToTour = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuAddPreset = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuDelPreset = new System.Windows.Forms.ToolStripMenuItem();
            this.presetDataSet = new System.Data.DataSet();
            this.dataTablePreset = new System.Data.DataTable();
            this.dataColumnPresetWaitTime = new System.Data.DataColumn();
            this.dataColumnPresetMacAddress = new System.Data.DataColumn();
            this.dataColumnPresetPID = new System.Data.DataColumn();
            this.dataColumnPresetNUMP = new System.Data.DataColumn();
            this.dataColumn6 = new System.Data.DataColumn();
            this.dataColumn1 = new System.Data.DataColumn();
            this.dataColumnPresetButtonNum = new System.Data.DataColumn();
            this.dataColumnButtonNumView = new System.Data.DataColumn();
            this.dataTableTour = new System.Data.DataTable();
            this.dataColumnTourTID = new System.Data.DataColumn();
            this.dataColumnByDefault = new System.Data.DataColumn();
            this.dataColumnTourMacAddress = new System.Data.DataColumn();
            this.dataColumnTourNUMT = new System.Data.DataColumn();
            this.dataColumn7 = new System.Data.DataColumn();
            this.dataColumn2 = new System.Data.DataColumn();
            this.dataTablePresetTour = new System.Data.DataTable();
            this.dataColumnPresetTourWaitTime = new System.Data.DataColumn();
            this.dataColumnPresetTourNUMP = new System.Data.DataColumn();
            this.dataColumnPresetTourNUMT = new System.Data.DataColumn();
            this.dataColumnPresetOrder = new System.Data.DataColumn();
            this.dataColumn8 = new System.Data.DataColumn();
            this.dataTablePresetTourView = new System.Data.DataTable();
            this.NUMP = new System.Data.DataColumn();
            this.NUMT = new System.Data.DataColumn();
            this.dataColumn4 = new System.Data.DataColumn();
            this.dataColumn5 = new System.Data.DataColumn();
            this.dataColumn3 = new System.Data.DataColumn();
            this.dataColumnPresetNameView = new System.Data.DataColumn();
            this.dataColumnPresetTWaitTimeView = new System.Data.DataColumn();
            this.dataColumnPresetOrderView = new System.Data.DataColumn();
            this.btnClose = new System.Windows.Forms.Button();
            this.dataColumnPresetTourNUMPView = new System.Data.DataColumn();
            this.dataColumnPresetTourNUMTView = new System.Data.DataColumn();
            this.btnPresetTourAdd = new System.Windows.Forms.Button();
            this.btnPresetTourUp = new System.Windows.Forms.Button();
            this.btnPresetTourDown = new System.Windows.Forms.Button();
            this.btnPresetTourDel = new System.Windows.Forms.Button();
            this.dataGridViewTourPreset = new System.Windows.Forms.DataGridView();
            this.PresetOrder = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.PresetName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.WaitTime = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.PresetTourNUMP = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.PresetTourNUMT = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.contextMenuStripTour = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuAddPresetToTour = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuAddTour = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuRemovePresetFromTour = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuEditTour = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuDelTour = new System.Windows.Forms.ToolStripMenuItem();
            this.presetTourTabCntrl = new System.Windows.Forms.TabControl();
            this.presetTabPage = new System.Windows.Forms.TabPage();
            this.buttonNumUpDown = new System.Windows.Forms.NumericUpDown();
            this.dataGridViewPreset = new System.Windows.Forms.DataGridView();
            this.PresetNUMP = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.PresetNamePreset = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ButtonNumView = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.waitTimeDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.macAddressDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.pIDDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.presetByDefault = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.ButtonNum = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.btnGoToPreset = new System.Windows.Forms.Button();
            this.btnPresetDel = new System.Windows.Forms.Button();
            this.btnPresetAdd = new System.Windows.Forms.Button();
            this.tourTabPage = new System.Windows.Forms.TabPage();
            this.cbTourAutorun = new System.Windows.Forms.CheckBox();
            this.waitTimeUpDown = new System.Windows.Forms.NumericUpDown();
            this.btnTourStop = new System.Windows.Forms.Button();
            this.btnTourStart = new System.Windows.Forms.Button();
            this.cbTourDefault = new System.Windows.Forms.CheckBox();
            this.cmbTour = new System.Windows.Forms.ComboBox();
            this.btnTourAdd = new System.Windows.Forms.Button();
            this.btnTourDel = new System.Windows.Forms.Button();
            this.tourNameToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.contextMenuStripPreset.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.presetDataSet)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataTablePreset)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataTableTour)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataTablePresetTour)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataTablePresetTourView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewTourPreset)).BeginInit();
            this.contextMenuStripTour.SuspendLayout();
            this.presetTourTabCntrl.SuspendLayout();
            this.presetTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.buttonNumUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewPreset)).BeginInit();
            this.tourTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.waitTimeUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // contextMenuStripPreset
            // 
            resources.ApplyResources(this.contextMenuStripPreset, "contextMenuStripPreset");
            this.contextMenuStripPreset.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuAddToTour,
            this.toolStripMenuAddPreset,
            this.toolStripMenuDelPreset});
            this.contextMenuStripPreset.Name = "contextMenuStripPreset";
            this.tourNameToolTip.SetToolTip(this.contextMenuStripPreset, resources.GetString("contextMenuStripPreset.ToolTip"));
            this.contextMenuStripPreset.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripPreset_Opening);
            // 
            // toolStripMenuAddToTour
            // 
            resources.ApplyResources(this.toolStripMenuAddToTour, "toolStripMenuAddToTour");
            this.toolStripMenuAddToTour.Name = "toolStripMenuAddToTour";
            this.toolStripMenuAddToTour.Click += new System.EventHandler(this.toolStripMenuAddToTour_Click);
            // 
            // toolStripMenuAddPreset
            // 
            resources.ApplyResources(this.toolStripMenuAddPreset, "toolStripMenuAddPreset");
            this.toolStripMenuAddPreset.Name = "toolStripMenuAddPreset";
            this.toolStripMenuAddPreset.Click += new System.EventHandler(this.toolStripMenuAddPreset_Click);
            // 
            // toolStripMenuDelPreset
            // 
            resources.ApplyResources(this.toolStripMenuDelPreset, "toolStripMenuDelPreset");
            this.toolStripMenuDelPreset.Name = "toolStripMenuDelPreset";
            this.toolStripMenuDelPreset.Click += new System.EventHandler(this.toolStripMenuDelPreset_Click);
            // 
            // presetDataSet
            // 
            this.presetDataSet.DataSetName = "PresetDataSet";
            this.presetDataSet.Namespace = "Peldatro.DeviceSettings.WinForms";
            this.presetDataSet.Relations.AddRange(new System.Data.DataRelation[] {
            new System.Data.DataRelation("PresetTourToPresetTourView", "PresetTour", "Peldatro.DeviceSettings.WinForms", "PresetTourView", "Peldatro.DeviceSettings.WinForms", new string[] {
                        "NUMT",
                        "NUMP",
                        "PresetOrder"}, new string[] {
                        "NUMT",
                        "NUMP",
                        "PresetOrder"}, false),
            new System.Data.DataRelation("PresetToPresetTour", "Preset", "Peldatro.DeviceSettings.WinForms", "PresetTour", "Peldatro.DeviceSettings.WinForms", new string[] {
                        "NUMP"}, new string[] {
                        "NUMP"}, false),
            new System.Data.DataRelation("TourToPresetTour", "Tour", "Peldatro.DeviceSettings.WinForms", "PresetTour", "Peldatro.DeviceSettings.WinForms", new string[] {
                        "NUMT"}, new string[] {
                        "NUMT"}, false)});
            this.presetDataSet.Tables.AddRange(new System.Data.DataTable[] {
            this.dataTablePreset,
            this.dataTableTour,
            this.dataTablePresetTour,
            this.dataTablePresetTourView});
            // 
            // dataTablePreset
            // 
            this.dataTablePreset.Columns.AddRange(new System.Data.DataColumn[] {
            this.dataColumnPresetWaitTime,
            this.dataColumnPresetMacAddress,
            this.dataColumnPresetPID,
            this.dataColumnPresetNUMP,
            this.dataColumn6,
            this.dataColumn1,
            this.dataColumnPresetButtonNum,
            this.dataColumnButtonNumView});
            this.dataTablePreset.Constraints.AddRange(new System.Data.Constraint[] {
            new System.Data.UniqueConstraint("Constraint1", new string[] {
                        "NUMP"}, true)});
            this.dataTablePreset.PrimaryKey = new System.Data.DataColumn[] {
        this.dataColumnPresetNUMP};
            this.dataTablePreset.TableName = "Preset";
            // 
            // dataColumnPresetWaitTime
            // 
            this.dataColumnPresetWaitTime.AllowDBNull = false;
            this.dataColumnPresetWaitTime.Caption = "WaitTime";
            this.dataColumnPresetWaitTime.ColumnName = "WaitTime";
            this.dataColumnPresetWaitTime.DataType = typeof(int);
            this.dataColumnPresetWaitTime.DefaultValue = 0;
            // 
            // dataColumnPresetMacAddress
            // 
            this.dataColumnPresetMacAddress.AllowDBNull = false;
            this.dataColumnPresetMacAddress.Caption = "MacAddress";
            this.dataColumnPresetMacAddress.ColumnName = "MacAddress";
            this.dataColumnPresetMacAddress.DefaultValue = "";
            // 
            // dataColumnPresetPID
            // 
            this.dataColumnPresetPID.AllowDBNull = false;
            this.dataColumnPresetPID.Caption = "PID";
            this.dataColumnPresetPID.ColumnName = "PID";
            this.dataColumnPresetPID.DataType = typeof(long);
            this.dataColumnPresetPID.DefaultValue = ((long)(0));
            // 
            // dataColumnPresetNUMP
            // 
            this.dataColumnPresetNUMP.AllowDBNull = false;
            this.dataColumnPresetNUMP.Caption = "NUM";
            this.dataColumnPresetNUMP.ColumnName = "NUMP";
            this.dataColumnPresetNUMP.DataType = typeof(int);
            this.dataColumnPresetNUMP.DefaultValue = 0;
            // 
            // dataColumn6
            // 
            this.dataColumn6.AllowDBNull = false;
            this.dataColumn6.Caption = "PresetName";
            this.dataColumn6.ColumnName = "PresetName";
            this.dataColumn6.DefaultValue = "";
            // 
            // dataColumn1
            // 
            this.dataColumn1.AllowDBNull = false;
            this.dataColumn1.Caption = "byDefault";
            this.dataColumn1.ColumnName = "presetByDefault";
            this.dataColumn1.DataType = typeof(bool);
            this.dataColumn1.DefaultValue = false;
            // 
            // dataColumnPresetButtonNum
            // 
            this.dataColumnPresetButtonNum.AllowDBNull = false;
            this.dataColumnPresetButtonNum.Caption = "ButtonNum";
            this.dataColumnPresetButtonNum.ColumnName = "ButtonNum";
            this.dataColumnPresetButtonNum.DataType = typeof(int);
            this.dataColumnPresetButtonNum.DefaultValue = 0;
            // 
            // dataColumnButtonNumView
            // 
            this.dataColumnButtonNumView.AllowDBNull = false;
            this.dataColumnButtonNumView.Caption = "ButtonNumView";
            this.dataColumnButtonNumView.ColumnName = "ButtonNumView";
            this.dataColumnButtonNumView.DefaultValue = "";
            // 
            // dataTableTour
            // 
            this.dataTableTour.Columns.AddRange(new System.Data.DataColumn[] {
            this.dataColumnTourTID,
            this.dataColumnByDefault,
            this.dataColumnTourMacAddress,
            this.dataColumnTourNUMT,
            this.dataColumn7,
            this.dataColumn2});
            this.dataTableTour.Constraints.AddRange(new System.Data.Constraint[] {
            new System.Data.UniqueConstraint("Constraint1", new string[] {
                        "NUMT"}, true)});
            this.dataTableTour.PrimaryKey = new System.Data.DataColumn[] {
        this.dataColumnTourNUMT};
            this.dataTableTour.TableName = "Tour";
            // 
            // dataColumnTourTID
            // 
            this.dataColumnTourTID.AllowDBNull = false;
            this.dataColumnTourTID.Caption = "TID";
            this.dataColumnTourTID.ColumnName = "TID";
            this.dataColumnTourTID.DataType = typeof(long);
            this.dataColumnTourTID.DefaultValue = ((long)(0));
            // 
            // dataColumnByDefault
            // 
            this.dataColumnByDefault.AllowDBNull = false;
            this.dataColumnByDefault.Caption = "byDefault";
            this.dataColumnByDefault.ColumnName = "byDefault";
            this.dataColumnByDefault.DataType = typeof(bool);
            this.dataColumnByDefault.DefaultValue = false;
            // 
            // dataColumnTourMacAddress
            // 
            this.dataColumnTourMacAddress.AllowDBNull = false;
            this.dataColumnTourMacAddress.Caption = "MacAddress";
            this.dataColumnTourMacAddress.ColumnName = "MacAddress";
            this.dataColumnTourMacAddress.DefaultValue = "";
            // 
            // dataColumnTourNUMT
            // 
            this.dataColumnTourNUMT.AllowDBNull = false;
            this.dataColumnTourNUMT.Caption = "NUMT";
            this.dataColumnTourNUMT.ColumnName = "NUMT";
            this.dataColumnTourNUMT.DataType = typeof(int);
            this.dataColumnTourNUMT.DefaultValue = 0;
            // 
            // dataColumn7
            // 
            this.dataColumn7.AllowDBNull = false;
            this.dataColumn7.Caption = "TourName";
            this.dataColumn7.ColumnName = "TourName";
            this.dataColumn7.DefaultValue = "";
            // 
            // dataColumn2
            // 
            this.dataColumn2.AllowDBNull = false;
            this.dataColumn2.Caption = "autoRun";
            this.dataColumn2.ColumnName = "autoRun";
            this.dataColumn2.DataType = typeof(bool);
            this.dataColumn2.DefaultValue = false;
            // 
            // dataTablePresetTour
            // 
            this.dataTablePresetTour.Columns.AddRange(new System.Data.DataColumn[] {
            this.dataColumnPresetTourWaitTime,
            this.dataColumnPresetTourNUMP,
            this.dataColumnPresetTourNUMT,
            this.dataColumnPresetOrder,
            this.dataColumn8});
            this.dataTablePresetTour.Constraints.AddRange(new System.Data.Constraint[] {
            new System.Data.UniqueConstraint("Constraint1", new string[] {
                        "NUMT",
                        "NUMP",
                        "PresetOrder"}, false),
            new System.Data.ForeignKeyConstraint("PresetToPresetTour", "Preset", new string[] {
                        "NUMP"}, new string[] {
                        "NUMP"}, System.Data.AcceptRejectRule.None, System.Data.Rule.Cascade, System.Data.Rule.None),
            new System.Data.ForeignKeyConstraint("TourToPresetTour", "Tour", new string[] {
                        "NUMT"}, new string[] {
                        "NUMT"}, System.Data.AcceptRejectRule.None, System.Data.Rule.Cascade, System.Data.Rule.None)});
            this.dataTablePresetTour.TableName = "PresetTour";
            // 
            // dataColumnPresetTourWaitTime
            // 
            this.dataColumnPresetTourWaitTime.AllowDBNull = false;
            this.dataColumnPresetTourWaitTime.Caption = "WaitTime";
            this.dataColumnPresetTourWaitTime.ColumnName = "WaitTime";
            this.dataColumnPresetTourWaitTime.DataType = typeof(int);
            this.dataColumnPresetTourWaitTime.DefaultValue = 0;
            // 
            // dataColumnPresetTourNUMP
            // 
            this.dataColumnPresetTourNUMP.AllowDBNull = false;
            this.dataColumnPresetTourNUMP.Caption = "NUMP";
            this.dataColumnPresetTourNUMP.ColumnName = "NUMP";
            this.dataColumnPresetTourNUMP.DataType = typeof(int);
            this.dataColumnPresetTourNUMP.DefaultValue = 0;
            // 
            // dataColumnPresetTourNUMT
            // 
            this.dataColumnPresetTourNUMT.AllowDBNull = false;
            this.dataColumnPresetTourNUMT.Caption = "NUMT";
            this.dataColumnPresetTourNUMT.ColumnName = "NUMT";
            this.dataColumnPresetTourNUMT.DataType = typeof(int);
            this.dataColumnPresetTourNUMT.DefaultValue = 0;
            // 
            // dataColumnPresetOrder
            // 
            this.dataColumnPresetOrder.AllowDBNull = false;
            this.dataColumnPresetOrder.Caption = "PresetOrder";
            this.dataColumnPresetOrder.ColumnName = "PresetOrder";
            this.dataColumnPresetOrder.DataType = typeof(int);
            this.dataColumnPresetOrder.DefaultValue = 0;
            // 
            // dataColumn8
            // 
            this.dataColumn8.AllowDBNull = false;
            this.dataColumn8.Caption = "MacAddress";
            this.dataColumn8.ColumnName = "MacAddress";
            this.dataColumn8.DefaultValue = "";
            // 
            // dataTablePresetTourView
            // 
            this.dataTablePresetTourView.Columns.AddRange(new System.Data.DataColumn[] {
            this.NUMP,
            this.NUMT,
            this.dataColumn4,
            this.dataColumn5,
            this.dataColumn3});
            this.dataTablePresetTourView.Constraints.AddRange(new System.Data.Constraint[] {
            new System.Data.ForeignKeyConstraint("ForeignKey", "PresetTour", new string[] {
                        "NUMT",
                        "NUMP",
                        "PresetOrder"}, new string[] {
                        "NUMT",
                        "NUMP",
                        "PresetOrder"}, System.Data.AcceptRejectRule.None, System.Data.Rule.Cascade, System.Data.Rule.Cascade)});
            this.dataTablePresetTourView.TableName = "PresetTourView";
            // 
            // NUMP
            // 
            this.NUMP.AllowDBNull = false;
            this.NUMP.Caption = "NUMP";
            this.NUMP.ColumnName = "NUMP";
            this.NUMP.DataType = typeof(int);
            this.NUMP.DefaultValue = 0;
            // 
            // NUMT
            // 
            this.NUMT.AllowDBNull = false;
            this.NUMT.Caption = "NUMT";
            this.NUMT.ColumnName = "NUMT";
            this.NUMT.DataType = typeof(int);
            this.NUMT.DefaultValue = 0;
            // 
            // dataColumn4
            // 
            this.dataColumn4.AllowDBNull = false;
            this.dataColumn4.Caption = "PresetOrder";
            this.dataColumn4.ColumnName = "PresetOrder";
            this.dataColumn4.DataType = typeof(int);
            this.dataColumn4.DefaultValue = 0;
            // 
            // dataColumn5
            // 
            this.dataColumn5.AllowDBNull = false;
            this.dataColumn5.Caption = "WaitTime";
            this.dataColumn5.ColumnName = "WaitTime";
            this.dataColumn5.DataType = typeof(int);
            this.dataColumn5.DefaultValue = 0;
            // 
            // dataColumn3
            // 
            this.dataColumn3.AllowDBNull = false;
            this.dataColumn3.Caption = "PresetName";
            this.dataColumn3.ColumnName = "PresetName";
            this.dataColumn3.DefaultValue = "";
            // 
            // dataColumnPresetNameView
            // 
            this.dataColumnPresetNameView.AllowDBNull = false;
            this.dataColumnPresetNameView.Caption = "PresetName";
            this.dataColumnPresetNameView.ColumnName = "PresetName";
            // 
            // dataColumnPresetTWaitTimeView
            // 
            this.dataColumnPresetTWaitTimeView.AllowDBNull = false;
            this.dataColumnPresetTWaitTimeView.Caption = "WaitTime";
            this.dataColumnPresetTWaitTimeView.ColumnName = "WaitTime";
            this.dataColumnPresetTWaitTimeView.DataType = typeof(int);
            this.dataColumnPresetTWaitTimeView.DefaultValue = 0;
            // 
            // dataColumnPresetOrderView
            // 
            this.dataColumnPresetOrderView.AllowDBNull = false;
            this.dataColumnPresetOrderView.Caption = "PresetOrder";
            this.dataColumnPresetOrderView.ColumnName = "PresetOrder";
            this.dataColumnPresetOrderView.DataType = typeof(int);
            this.dataColumnPresetOrderView.DefaultValue = 0;
            // 
            // btnClose
            // 
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btnClose, "btnClose");
            this.btnClose.Name = "btnClose";
            this.tourNameToolTip.SetToolTip(this.btnClose, resources.GetString("btnClose.ToolTip"));
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // dataColumnPresetTourNUMPView
            // 
            this.dataColumnPresetTourNUMPView.AllowDBNull = false;
            this.dataColumnPresetTourNUMPView.Caption = "NUMP";
            this.dataColumnPresetTourNUMPView.ColumnName = "NUMP";
            this.dataColumnPresetTourNUMPView.DataType = typeof(int);
            this.dataColumnPresetTourNUMPView.DefaultValue = 0;
            // 
            // dataColumnPresetTourNUMTView
            // 
            this.dataColumnPresetTourNUMTView.AllowDBNull = false;
            this.dataColumnPresetTourNUMTView.Caption = "NUMT";
            this.dataColumnPresetTourNUMTView.ColumnName = "NUMT";
            this.dataColumnPresetTourNUMTView.DataType = typeof(int);
            this.dataColumnPresetTourNUMTView.DefaultValue = 0;
            // 
            // btnPresetTourAdd
            // 
            resources.ApplyResources(this.btnPresetTourAdd, "btnPresetTourAdd");
            this.btnPresetTourAdd.Name = "btnPresetTourAdd";
            this.tourNameToolTip.SetToolTip(this.btnPresetTourAdd, resources.GetString("btnPresetTourAdd.ToolTip"));
            this.btnPresetTourAdd.UseVisualStyleBackColor = true;
            this.btnPresetTourAdd.Click += new System.EventHandler(this.btnPresetTourAdd_Click);
            // 
            // btnPresetTourUp
            // 
            resources.ApplyResources(this.btnPresetTourUp, "btnPresetTourUp");
            this.btnPresetTourUp.Name = "btnPresetTourUp";
            this.tourNameToolTip.SetToolTip(this.btnPresetTourUp, resources.GetString("btnPresetTourUp.ToolTip"));
            this.btnPresetTourUp.UseVisualStyleBackColor = true;
            this.btnPresetTourUp.Click += new System.EventHandler(this.btnPresetTourUp_Click);
            // 
            // btnPresetTourDown
            // 
            resources.ApplyResources(this.btnPresetTourDown, "btnPresetTourDown");
            this.btnPresetTourDown.Name = "btnPresetTourDown";
            this.tourNameToolTip.SetToolTip(this.btnPresetTourDown, resources.GetString("btnPresetTourDown.ToolTip"));
            this.btnPresetTourDown.UseVisualStyleBackColor = true;
            this.btnPresetTourDown.Click += new System.EventHandler(this.btnPresetTourDown_Click);
            // 
            // btnPresetTourDel
            // 
            resources.ApplyResources(this.btnPresetTourDel, "btnPresetTourDel");
            this.btnPresetTourDel.Name = "btnPresetTourDel";
            this.tourNameToolTip.SetToolTip(this.btnPresetTourDel, resources.GetString("btnPresetTourDel.ToolTip"));
            this.btnPresetTourDel.UseVisualStyleBackColor = true;
            this.btnPresetTourDel.Click += new System.EventHandler(this.btnPresetTourDel_Click);
            // 
            // dataGridViewTourPreset
            // 
            resources.ApplyResources(this.dataGridViewTourPreset, "dataGridViewTourPreset");
            this.dataGridViewTourPreset.AllowUserToAddRows = false;
            this.dataGridViewTourPreset.AllowUserToDeleteRows = false;
            this.dataGridViewTourPreset.AllowUserToResizeColumns = false;
            this.dataGridViewTourPreset.AllowUserToResizeRows = false;
            this.dataGridViewTourPreset.AutoGenerateColumns = false;
            this.dataGridViewTourPreset.BackgroundColor = System.Drawing.Color.White;
            this.dataGridViewTourPreset.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.dataGridViewTourPreset.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dataGridViewTourPreset.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.PresetOrder,
            this.PresetName,
            this.WaitTime,
            this.PresetTourNUMP,
            this.PresetTourNUMT});
            this.dataGridViewTourPreset.ContextMenuStrip = this.contextMenuStripTour;
            this.dataGridViewTourPreset.DataMember = "PresetTourView";
            this.dataGridViewTourPreset.DataSource = this.presetDataSet;
            this.dataGridViewTourPreset.EnableHeadersVisualStyles = false;
            this.dataGridViewTourPreset.Name = "dataGridViewTourPreset";
            this.dataGridViewTourPreset.ReadOnly = true;
            this.dataGridViewTourPreset.RowHeadersVisible = false;
            this.dataGridViewTourPreset.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.tourNameToolTip.SetToolTip(this.dataGridViewTourPreset, resources.GetString("dataGridViewTourPreset.ToolTip"));
            this.dataGridViewTourPreset.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewTourPreset_CellClick);
            this.dataGridViewTourPreset.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dataGridViewTourPreset_DataError);
            this.dataGridViewTourPreset.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(this.dataGridViewTourPreset_RowsAdded);
            this.dataGridViewTourPreset.RowsRemoved += new System.Windows.Forms.DataGridViewRowsRemovedEventHandler(this.dataGridViewTourPreset_RowsRemoved);
            this.dataGridViewTourPreset.Scroll += new System.Windows.Forms.ScrollEventHandler(this.dataGridViewTourPreset_Scroll);
            this.dataGridViewTourPreset.SelectionChanged += new System.EventHandler(this.dataGridViewTourPreset_SelectionChanged);
            this.dataGridViewTourPreset.DoubleClick += new System.EventHandler(this.dataGridViewTourPreset_DoubleClick);
            // 
            // PresetOrder
            // 
            this.PresetOrder.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.PresetOrder.DataPropertyName = "PresetOrder";
            this.PresetOrder.FillWeight = 12F;
            resources.ApplyResources(this.PresetOrder, "PresetOrder");
            this.PresetOrder.Name = "PresetOrder";
            this.PresetOrder.ReadOnly = true;
            // 
            // PresetName
            // 
            this.PresetName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.PresetName.DataPropertyName = "PresetName";
            this.PresetName.FillWeight = 55F;
            resources.ApplyResources(this.PresetName, "PresetName");
            this.PresetName.Name = "PresetName";
            this.PresetName.ReadOnly = true;
            // 
            // WaitTime
            // 
            this.WaitTime.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.WaitTime.DataPropertyName = "WaitTime";
            this.WaitTime.FillWeight = 35F;
            resources.ApplyResources(this.WaitTime, "WaitTime");
            this.WaitTime.Name = "WaitTime";
            this.WaitTime.ReadOnly = true;
            // 
            // PresetTourNUMP
            // 
            this.PresetTourNUMP.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.PresetTourNUMP.DataPropertyName = "NUMP";
            this.PresetTourNUMP.FillWeight = 30F;
            resources.ApplyResources(this.PresetTourNUMP, "PresetTourNUMP");
            this.PresetTourNUMP.Name = "PresetTourNUMP";
            this.PresetTourNUMP.ReadOnly = true;
            // 
            // PresetTourNUMT
            // 
            this.PresetTourNUMT.DataPropertyName = "NUMT";
            resources.ApplyResources(this.PresetTourNUMT, "PresetTourNUMT");
            this.PresetTourNUMT.Name = "PresetTourNUMT";
            this.PresetTourNUMT.ReadOnly = true;
            // 
            // contextMenuStripTour
            // 
            resources.ApplyResources(this.contextMenuStripTour, "contextMenuStripTour");
            this.contextMenuStripTour.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuAddPresetToTour,
            this.toolStripMenuAddTour,
            this.toolStripMenuRemovePresetFromTour,
            this.toolStripMenuEditTour,
            this.toolStripMenuDelTour});
            this.contextMenuStripTour.Name = "contextMenuStripTour";
            this.tourNameToolTip.SetToolTip(this.contextMenuStripTour, resources.GetString("contextMenuStripTour.ToolTip"));
            this.contextMenuStripTour.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripTour_Opening);
            // 
            // toolStripMenuAddPresetToTour
            // 
            resources.ApplyResources(this.toolStripMenuAddPresetToTour, "toolStripMenuAddPresetToTour");
            this.toolStripMenuAddPresetToTour.Name = "toolStripMenuAddPresetToTour";
            this.toolStripMenuAddPresetToTour.Click += new System.EventHandler(this.toolStripMenuAddPresetToTour_Click);
            // 
            // toolStripMenuAddTour
            // 
            resources.ApplyResources(this.toolStripMenuAddTour, "toolStripMenuAddTour");
            this.toolStripMenuAddTour.Name = "toolStripMenuAddTour";
            this.toolStripMenuAddTour.Click += new System.EventHandler(this.toolStripMenuAddTour_Click);
            // 
            // toolStripMenuRemovePresetFromTour
            // 
            resources.ApplyResources(this.toolStripMenuRemovePresetFromTour, "toolStripMenuRemovePresetFromTour");
            this.toolStripMenuRemovePresetFromTour.Name = "toolStripMenuRemovePresetFromTour";
            this.toolStripMenuRemovePresetFromTour.Click += new System.EventHandler(this.toolStripMenuRemovePresetFromTour_Click);
            // 
            // toolStripMenuEditTour
            // 
            resources.ApplyResources(this.toolStripMenuEditTour, "toolStripMenuEditTour");
            this.toolStripMenuEditTour.Name = "toolStripMenuEditTour";
            this.toolStripMenuEditTour.Click += new System.EventHandler(this.toolStripMenuEditTour_Click);
            // 
            // toolStripMenuDelTour
            // 
            resources.ApplyResources(this.toolStripMenuDelTour, "toolStripMenuDelTour");
            this.toolStripMenuDelTour.Name = "toolStripMenuDelTour";
            this.toolStripMenuDelTour.Click += new System.EventHandler(this.toolStripMenuDelTour_Click);
            // 
            // presetTourTabCntrl
            // 
            this.presetTourTabCntrl.Controls.Add(this.presetTabPage);
            this.presetTourTabCntrl.Controls.Add(this.tourTabPage);
            resources.ApplyResources(this.presetTourTabCntrl, "presetTourTabCntrl");
            this.presetTourTabCntrl.Name = "presetTourTabCntrl";
            this.presetTourTabCntrl.SelectedIndex = 0;
            this.tourNameToolTip.SetToolTip(this.presetTourTabCntrl, resources.GetString("presetTourTabCntrl.ToolTip"));
            this.presetTourTabCntrl.SelectedIndexChanged += new System.EventHandler(this.presetTourTabCntrl_SelectedIndexChanged);
            // 
            // presetTabPage
            // 
            this.presetTabPage.Controls.Add(this.buttonNumUpDown);
            this.presetTabPage.Controls.Add(this.dataGridViewPreset);
            this.presetTabPage.Controls.Add(this.btnGoToPreset);
            this.presetTabPage.Controls.Add(this.btnPresetDel);
            this.presetTabPage.Controls.Add(this.btnPresetAdd);
            resources.ApplyResources(this.presetTabPage, "presetTabPage");
            this.presetTabPage.Name = "presetTabPage";
            this.tourNameToolTip.SetToolTip(this.presetTabPage, resources.GetString("presetTabPage.ToolTip"));
            this.presetTabPage.UseVisualStyleBackColor = true;
            // 
            // buttonNumUpDown
            // 
            resources.ApplyResources(this.buttonNumUpDown, "buttonNumUpDown");
            this.buttonNumUpDown.Maximum = new decimal(new int[] {
            9,
            0,
            0,
            0});
            this.buttonNumUpDown.Name = "buttonNumUpDown";
            this.tourNameToolTip.SetToolTip(this.buttonNumUpDown, resources.GetString("buttonNumUpDown.ToolTip"));
            this.buttonNumUpDown.Value = new decimal(new int[] {
            2,
            0,
            0,
            0});
            this.buttonNumUpDown.VisibleChanged += new System.EventHandler(this.buttonNumUpDown_VisibleChanged);
            this.buttonNumUpDown.Validating += new System.ComponentModel.CancelEventHandler(this.buttonNumUpDown_Validating);
            // 
            // dataGridViewPreset
            // 
            resources.ApplyResources(this.dataGridViewPreset, "dataGridViewPreset");
            this.dataGridViewPreset.AllowUserToAddRows = false;
            this.dataGridViewPreset.AllowUserToDeleteRows = false;
            this.dataGridViewPreset.AllowUserToResizeColumns = false;
            this.dataGridViewPreset.AllowUserToResizeRows = false;
            this.dataGridViewPreset.AutoGenerateColumns = false;
            this.dataGridViewPreset.BackgroundColor = System.Drawing.Color.White;
            this.dataGridViewPreset.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.dataGridViewPreset.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dataGridViewPreset.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.PresetNUMP,
            this.PresetNamePreset,
            this.ButtonNumView,
            this.waitTimeDataGridViewTextBoxColumn,
            this.macAddressDataGridViewTextBoxColumn,
            this.pIDDataGridViewTextBoxColumn,
            this.presetByDefault,
            this.ButtonNum});
            this.dataGridViewPreset.ContextMenuStrip = this.contextMenuStripPreset;
            this.dataGridViewPreset.DataMember = "Preset";
            this.dataGridViewPreset.DataSource = this.presetDataSet;
            this.dataGridViewPreset.MultiSelect = false;
            this.dataGridViewPreset.Name = "dataGridViewPreset";
            this.dataGridViewPreset.ReadOnly = true;
            this.dataGridViewPreset.RowHeadersVisible = false;
            this.dataGridViewPreset.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.tourNameToolTip.SetToolTip(this.dataGridViewPreset, resources.GetString("dataGridViewPreset.ToolTip"));
            this.dataGridViewPreset.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewPreset_CellClick);
            this.dataGridViewPreset.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewPreset_CellContentClick);
            this.dataGridViewPreset.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewPreset_CellDoubleClick);
            this.dataGridViewPreset.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dataGridViewPreset_DataError);
            this.dataGridViewPreset.Scroll += new System.Windows.Forms.ScrollEventHandler(this.dataGridViewPreset_Scroll);
            this.dataGridViewPreset.SelectionChanged += new System.EventHandler(this.dataGridViewPreset_SelectionChanged);
            this.dataGridViewPreset.Click += new System.EventHandler(this.dataGridViewPreset_Click);
            this.dataGridViewPreset.DoubleClick += new System.EventHandler(this.dataGridViewPreset_DoubleClick);
            // 
            // PresetNUMP
            // 
            this.PresetNUMP.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.PresetNUMP.DataPropertyName = "NUMP";
            this.PresetNUMP.FillWeight = 13F;
            resources.ApplyResources(this.PresetNUMP, "PresetNUMP");
            this.PresetNUMP.Name = "PresetNUMP";
            this.PresetNUMP.ReadOnly = true;
            // 
            // PresetNamePreset
            // 
            this.PresetNamePreset.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.PresetNamePreset.DataPropertyName = "PresetName";
            this.PresetNamePreset.FillWeight = 65F;
            resources.ApplyResources(this.PresetNamePreset, "PresetNamePreset");
            this.PresetNamePreset.Name = "PresetNamePreset";
            this.PresetNamePreset.ReadOnly = true;
            // 
            // ButtonNumView
            // 
            this.ButtonNumView.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.ButtonNumView.DataPropertyName = "ButtonNumView";
            this.ButtonNumView.FillWeight = 25F;
            resources.ApplyResources(this.ButtonNumView, "ButtonNumView");
            this.ButtonNumView.Name = "ButtonNumView";
            this.ButtonNumView.ReadOnly = true;
            // 
            // waitTimeDataGridViewTextBoxColumn
            // 
            this.waitTimeDataGridViewTextBoxColumn.DataPropertyName = "WaitTime";
            resources.ApplyResources(this.waitTimeDataGridViewTextBoxColumn, "waitTimeDataGridViewTextBoxColumn");
            this.waitTimeDataGridViewTextBoxColumn.Name = "waitTimeDataGridViewTextBoxColumn";
            this.waitTimeDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // macAddressDataGridViewTextBoxColumn
            // 
            this.macAddressDataGridViewTextBoxColumn.DataPropertyName = "MacAddress";
            resources.ApplyResources(this.macAddressDataGridViewTextBoxColumn, "macAddressDataGridViewTextBoxColumn");
            this.macAddressDataGridViewTextBoxColumn.Name = "macAddressDataGridViewTextBoxColumn";
            this.macAddressDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // pIDDataGridViewTextBoxColumn
            // 
            this.pIDDataGridViewTextBoxColumn.DataPropertyName = "PID";
            resources.ApplyResources(this.pIDDataGridViewTextBoxColumn, "pIDDataGridViewTextBoxColumn");
            this.pIDDataGridViewTextBoxColumn.Name = "pIDDataGridViewTextBoxColumn";
            this.pIDDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // presetByDefault
            // 
            this.presetByDefault.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.presetByDefault.DataPropertyName = "presetByDefault";
            this.presetByDefault.FillWeight = 40F;
            resources.ApplyResources(this.presetByDefault, "presetByDefault");
            this.presetByDefault.Name = "presetByDefault";
            this.presetByDefault.ReadOnly = true;
            // 
            // ButtonNum
            // 
            this.ButtonNum.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.ButtonNum.DataPropertyName = "ButtonNum";
            this.ButtonNum.FillWeight = 30F;
            resources.ApplyResources(this.ButtonNum, "ButtonNum");
            this.ButtonNum.Name = "ButtonNum";
            this.ButtonNum.ReadOnly = true;
            // 
            // btnGoToPreset
            // 
            resources.ApplyResources(this.btnGoToPreset, "btnGoToPreset");
            this.btnGoToPreset.Name = "btnGoToPreset";
            this.tourNameToolTip.SetToolTip(this.btnGoToPreset, resources.GetString("btnGoToPreset.ToolTip"));
            this.btnGoToPreset.UseVisualStyleBackColor = true;
            this.btnGoToPreset.Click += new System.EventHandler(this.btnGoToPreset_Click);
            // 
            // btnPresetDel
            // 
            resources.ApplyResources(this.btnPresetDel, "btnPresetDel");
            this.btnPresetDel.Name = "btnPresetDel";
            this.tourNameToolTip.SetToolTip(this.btnPresetDel, resources.GetString("btnPresetDel.ToolTip"));
            this.btnPresetDel.UseVisualStyleBackColor = true;
            this.btnPresetDel.Click += new System.EventHandler(this.btnPresetDel_Click);
            // 
            // btnPresetAdd
            // 
            resources.ApplyResources(this.btnPresetAdd, "btnPresetAdd");
            this.btnPresetAdd.Name = "btnPresetAdd";
            this.tourNameToolTip.SetToolTip(this.btnPresetAdd, resources.GetString("btnPresetAdd.ToolTip"));
            this.btnPresetAdd.UseVisualStyleBackColor = true;
            this.btnPresetAdd.Click += new System.EventHandler(this.btnPresetAdd_Click);
            // 
            // tourTabPage
            // 
            this.tourTabPage.Controls.Add(this.dataGridViewTourPreset);
            this.tourTabPage.Controls.Add(this.cbTourAutorun);
            this.tourTabPage.Controls.Add(this.waitTimeUpDown);
            this.tourTabPage.Controls.Add(this.btnTourStop);
            this.tourTabPage.Controls.Add(this.btnTourStart);
            this.tourTabPage.Controls.Add(this.cbTourDefault);
            this.tourTabPage.Controls.Add(this.cmbTour);
            this.tourTabPage.Controls.Add(this.btnPresetTourUp);
            this.tourTabPage.Controls.Add(this.btnPresetTourAdd);
            this.tourTabPage.Controls.Add(this.btnTourAdd);
            this.tourTabPage.Controls.Add(this.btnPresetTourDown);
            this.tourTabPage.Controls.Add(this.btnTourDel);
            this.tourTabPage.Controls.Add(this.btnPresetTourDel);
            resources.ApplyResources(this.tourTabPage, "tourTabPage");
            this.tourTabPage.Name = "tourTabPage";
            this.tourNameToolTip.SetToolTip(this.tourTabPage, resources.GetString("tourTabPage.ToolTip"));
            this.tourTabPage.UseVisualStyleBackColor = true;
            // 
            // cbTourAutorun
            // 
            resources.ApplyResources(this.cbTourAutorun, "cbTourAutorun");
            this.cbTourAutorun.Name = "cbTourAutorun";
            this.tourNameToolTip.SetToolTip(this.cbTourAutorun, resources.GetString("cbTourAutorun.ToolTip"));
            this.cbTourAutorun.UseVisualStyleBackColor = true;
            this.cbTourAutorun.CheckedChanged += new System.EventHandler(this.cbTourAutorun_CheckedChanged);
            // 
            // waitTimeUpDown
            // 
            resources.ApplyResources(this.waitTimeUpDown, "waitTimeUpDown");
            this.waitTimeUpDown.Maximum = new decimal(new int[] {
            300,
            0,
            0,
            0});
            this.waitTimeUpDown.Minimum = new decimal(new int[] {
            3,
            0,
            0,
            0});
            this.waitTimeUpDown.Name = "waitTimeUpDown";
            this.tourNameToolTip.SetToolTip(this.waitTimeUpDown, resources.GetString("waitTimeUpDown.ToolTip"));
            this.waitTimeUpDown.Value = new decimal(new int[] {
            3,
            0,
            0,
            0});
            this.waitTimeUpDown.VisibleChanged += new System.EventHandler(this.waitTimeUpDown_VisibleChanged);
            // 
            // btnTourStop
            // 
            resources.ApplyResources(this.btnTourStop, "btnTourStop");
            this.btnTourStop.Name = "btnTourStop";
            this.tourNameToolTip.SetToolTip(this.btnTourStop, resources.GetString("btnTourStop.ToolTip"));
            this.btnTourStop.UseVisualStyleBackColor = true;
            this.btnTourStop.Click += new System.EventHandler(this.btnTourStop_Click);
            // 
            // btnTourStart
            // 
            resources.ApplyResources(this.btnTourStart, "btnTourStart");
            this.btnTourStart.Name = "btnTourStart";
            this.tourNameToolTip.SetToolTip(this.btnTourStart, resources.GetString("btnTourStart.ToolTip"));
            this.btnTourStart.UseVisualStyleBackColor = true;
            this.btnTourStart.Click += new System.EventHandler(this.btnTourStart_Click);
            // 
            // cbTourDefault
            // 
            resources.ApplyResources(this.cbTourDefault, "cbTourDefault");
            this.cbTourDefault.Name = "cbTourDefault";
            this.tourNameToolTip.SetToolTip(this.cbTourDefault, resources.GetString("cbTourDefault.ToolTip"));
            this.cbTourDefault.UseVisualStyleBackColor = true;
            this.cbTourDefault.CheckedChanged += new System.EventHandler(this.cbTourDefault_CheckedChanged);
            // 
            // cmbTour
            // 
            resources.ApplyResources(this.cmbTour, "cmbTour");
            this.cmbTour.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cmbTour.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbTour.Name = "cmbTour";
            this.tourNameToolTip.SetToolTip(this.cmbTour, resources.GetString("cmbTour.ToolTip"));
            this.cmbTour.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.cmbTour_DrawItem);
            this.cmbTour.SelectionChangeCommitted += new System.EventHandler(this.cmbTour_SelectionChangeCommitted);
            this.cmbTour.MouseDown += new System.Windows.Forms.MouseEventHandler(this.cmbTour_MouseDown);
            // 
            // btnTourAdd
            // 
            resources.ApplyResources(this.btnTourAdd, "btnTourAdd");
            this.btnTourAdd.Name = "btnTourAdd";
            this.tourNameToolTip.SetToolTip(this.btnTourAdd, resources.GetString("btnTourAdd.ToolTip"));
            this.btnTourAdd.UseVisualStyleBackColor = true;
            this.btnTourAdd.Click += new System.EventHandler(this.btnTourAdd_Click);
            // 
            // btnTourDel
            // 
            resources.ApplyResources(this.btnTourDel, "btnTourDel");
            this.btnTourDel.Name = "btnTourDel";
            this.tourNameToolTip.SetToolTip(this.btnTourDel, resources.GetString("btnTourDel.ToolTip"));
            this.btnTourDel.UseVisualStyleBackColor = true;
            this.btnTourDel.Click += new System.EventHandler(this.btnTourDel_Click);
            // 
            // SetPreSet
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnClose;
            this.Controls.Add(this.presetTourTabCntrl);
            this.Controls.Add(this.btnClose);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SetPreSet";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.tourNameToolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SetPreSet_FormClosing);
            this.contextMenuStripPreset.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.presetDataSet)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataTablePreset)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataTableTour)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataTablePresetTour)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataTablePresetTourView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewTourPreset)).EndInit();
            this.contextMenuStripTour.ResumeLayout(false);
            this.presetTourTabCntrl.ResumeLayout(false);
            this.presetTabPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.buttonNumUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewPreset)).EndInit();
            this.tourTabPage.ResumeLayout(false);
            this.tourTabPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.waitTimeUpDown)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        #endregion

        #region Manual components
        /// <summary>
        /// Preset grid columns; handlers read cells by these names, e.g. "PresetNUMP" and
        /// "ButtonNum", so renaming a column breaks those lookups.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn PresetNUMP;
        private System.Windows.Forms.DataGridViewTextBoxColumn PresetNamePreset;
        private System.Windows.Forms.DataGridViewTextBoxColumn ButtonNumView;
        private System.Windows.Forms.DataGridViewTextBoxColumn waitTimeDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn macAddressDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn pIDDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewCheckBoxColumn presetByDefault;
        private System.Windows.Forms.DataGridViewTextBoxColumn ButtonNum;
        /// <summary>
        /// Tour grid columns; "PresetTourNUMT", "PresetTourNUMP", "PresetOrder" and "WaitTime" are
        /// the cell names that every reorder and delete path reads.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn PresetOrder;
        private System.Windows.Forms.DataGridViewTextBoxColumn PresetName;
        private System.Windows.Forms.DataGridViewTextBoxColumn WaitTime;
        private System.Windows.Forms.DataGridViewTextBoxColumn PresetTourNUMP;
        private System.Windows.Forms.DataGridViewTextBoxColumn PresetTourNUMT;
        /// <summary>
        /// Also carries the cmbTour tooltip set in the constructor.
        /// </summary>
        private System.Windows.Forms.ToolTip tourNameToolTip;
        private System.Windows.Forms.ComboBox cmbTour;
        #endregion
    }
}
