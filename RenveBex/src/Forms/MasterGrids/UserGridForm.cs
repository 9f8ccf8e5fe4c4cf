/*
 * Exposes the form's designer controls through the IView properties, one getter per control. The
 * constructor builds Parameters around this view and a single FormEvents instance, then passes
 * both to Preview and to Main, which also receives the shared camera connection pool. The form
 * keeps no reference to either object.
 */
using System.Windows.Forms;
using Peldatro.CamManager;
using RenveBex.Forms.MasterGrids.Components.RepresentImagePanel;
using RenveBex.Forms.MasterGrids.Core;
using RenveBex.Forms.MasterGrids.Core.Class;
using RenveBex.Forms.MasterGrids.Core.Interface;

namespace RenveBex.Forms.MasterGrids
{
    /// <summary>
    /// Мастер пользовательской сетки: раскладка камер группы на мониторе
    /// </summary>
    public partial class UserGridForm : Form, IView
    {
        public UserGridForm()
        {
            // InitializeComponent assigns the control fields that the view properties return;
            // before this call those properties return null, so it must run before Parameters gets
            // the view.
            InitializeComponent();

            var parameters = new Parameters(this);
            var events = new FormEvents();
            // Preview and Main are not stored here; they share the same Parameters and FormEvents
            // instances.
            new Preview(parameters, events);
            new Main(CamConnectionPool.instance, parameters, events);
        }

        public Form FormMain { get { return this; } }
        public ComboBox ComboBoxHeight { get { return cbHeight; } }
        public ComboBox ComboBoxWidth { get { return cbWidth; } }
        public ComboBox ComboBoxMonitors { get { return cbMonitors; } }
        public ComboBox ComboBoxGroup { get { return cbGroups; } }
        public Button ButtonCombineGrid { get { return btCombine; } }
        public Button ButtonSprinkleGrid { get { return btSprinkle; } }
        public Button ButtonSprinkleAll { get { return btSprinkleAll; } }
        public Button ButtonRemoveAllDeviceInGrid { get { return btRemoveAll; } }
        public Button ButtonSaveGrid { get { return btSave; } }
        public Label CountCells { get { return lbCountCells; } }
        public DataGridView DataGridViewDevices { get { return dgvDevices; } }
        public RepresentImagePanel RepresentVideoPanelDevices { get { return gridPanel; } }
        public ContextMenuStrip ContextMenuStripVideoPanel { get { return cellMenu; } }
    }
}
