/*
 * Contract through which the master-grid logic reaches the main form and the controls it reads and
 * drives: the grid size, monitor and group selectors, the grid action buttons, the cell counter,
 * the devices table and the cell container.
 */
using System.Windows.Forms;
using RenveBex.Forms.MasterGrids.Components.RepresentImagePanel;

namespace RenveBex.Forms.MasterGrids.Core.Interface
{
    public interface IView
    {
        Form FormMain { get; }
        ComboBox ComboBoxHeight { get; }
        ComboBox ComboBoxWidth { get; }
        ComboBox ComboBoxMonitors { get; }
        ComboBox ComboBoxGroup { get; }
        Button ButtonCombineGrid { get; }
        Button ButtonSprinkleGrid { get; }
        Button ButtonSprinkleAll { get; }
        Button ButtonRemoveAllDeviceInGrid { get; }
        Button ButtonSaveGrid { get; }
        Label CountCells { get; }
        DataGridView DataGridViewDevices { get; }
        /// <summary>
        /// The cell container, whose mouse callbacks carry coordinates relative to the container.
        /// </summary>
        RepresentImagePanel RepresentVideoPanelDevices { get; }
        ContextMenuStrip ContextMenuStripVideoPanel { get; }



    }
}
