/*
 * Shows a header label above one row per setting in a top-down flow panel, and keeps the rows'
 * label and input columns aligned to the widest row. Initialize, or the list constructor, rebuilds
 * the rows through AddControl, which grows a shared array of per-column maximum widths and pushes
 * it to every row. When a row's value changes, the group re-validates it through an ErrorProvider,
 * enables or disables the rows named as dependents of a Boolean row, and raises ItemValueChanged.
 * IsValidValues reads back the errors that SetError left on the input controls.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace VisualComponents.SettingsItems
{
    public class GroupControl : UserControl
    {
        public GroupControl()
        {
            InitializeComponent();
        }

        public GroupControl(string headerText) : this()
        {
            this.HeaderText = headerText;
            // Freezes the auto-sized header at its current width and 5 pixels taller, so later
            // header text no longer resizes it.
            int tempWidth = this.header.Width;
            int tempHeight = this.header.Height + 5;
            this.header.AutoSize = false;
            this.header.Width = tempWidth;
            this.header.Height = tempHeight;
        }

        public GroupControl(string headerText, List<SettingItem> paramList) : this(headerText)
        {
            Initialize(paramList);
        }

        /// <summary>
        /// Gets or sets control collection
        /// </summary>
        private List<SettingItem> settings = new List<SettingItem>();

        private System.Drawing.Color shadowColor = System.Drawing.Color.Gold;
        private ErrorProvider errProvider = new ErrorProvider();

        private FlowLayoutPanel layoutPanel;
        private Label header;
        /// <summary>
        /// Widest value per column over all rows added so far; Initialize does not reset it, so
        /// columns keep widths from earlier calls and only grow.
        /// </summary>
        private int[] MaxPartSizeArray;
        List<ItemControl> itemList;

        /// <summary>
        /// Only SetError writes errors, and only for String and IPAddress rows, so rows of other
        /// types never make this false; before Initialize has run it is true.
        /// </summary>
        public bool IsValidValues
        {
            get
            {
                if (this.itemList != null)
                {
                    foreach (ItemControl item in this.itemList)
                    {
                        if (!string.IsNullOrEmpty(this.errProvider.GetError(item.InputControl)))
                            return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Reads and writes the header text just like HeaderText, hiding Control.Name, so setting
        /// Name through a GroupControl reference changes the visible header.
        /// </summary>
        public string Name
        {
            get { return this.header.Text; }
            set { this.header.Text = value; }
        }

        /// <summary>
        /// Gets or set the shadow color for input controls
        /// </summary>
        public Color ShadowColor
        {
            get { return this.shadowColor; }
            set
            {
                this.shadowColor = value;
                if (this.itemList!=null)
                {
                    foreach (ItemControl item in this.itemList)
                    {
                        item.ShadowColor = value;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets header text
        /// </summary>
        public string HeaderText
        {
            get { return this.header.Text; }
            set { this.header.Text = value; }
        }

        /// <summary>
        /// Event occures after a setting value changed
        /// </summary>
        public event EventHandler ItemValueChanged;

        /// <summary>
        /// itemList is created here, so AddControl and ToggleControls must not run before this
        /// method. The rows of an earlier call are disposed and their settings forgotten; items
        /// equal to one earlier in paramList under SettingItem's value equality (same type, name,
        /// value text and enum list) are skipped.
        /// </summary>
        public void Initialize(List<SettingItem> paramList)
        {
            if (this.itemList != null)
                foreach (ItemControl item in this.itemList)
                    item.Dispose();
            this.settings.Clear();
            // Clearing also removes the header, so it is added back first to stay above the rows.
            this.layoutPanel.Controls.Clear();
            this.layoutPanel.Controls.Add(this.header);
            this.itemList = new List<ItemControl>();
            if (paramList != null && paramList.Count > 0)
            {
                this.SuspendLayout();
                foreach (SettingItem param in paramList)
                {
                    if (!settings.Contains(param))
                    {
                        this.AddControl(param);
                    }
                }
                this.ResumeLayout();
                // Flipping each dependency-holding checkbox twice leaves it unchanged but runs
                // paramControl_ValueChanged with its real value, so dependent rows start enabled
                // or disabled to match; each flip also raises ItemValueChanged.
                foreach (ItemControl item in this.itemList)
                {
                    if (item.Item.Type == SettingType.Boolean && item.Item.DependableItems != null && item.Item.DependableItems.Count > 0)
                    {
                        CheckBox cb = item.InputControl as CheckBox;
                        cb.Checked = !cb.Checked;
                        cb.Checked = !cb.Checked;                        
                    }
                }
            }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
        }

        private void InitializeComponent()
        {
            this.layoutPanel = new FlowLayoutPanel();
            this.header = new Label();
            this.SuspendLayout();
            this.header.Font = new Font("Tahoma", 10f, FontStyle.Regular);
            this.header.AutoSize = true;
            this.layoutPanel.AutoSize = true;
            this.layoutPanel.Dock = DockStyle.Fill;
            this.layoutPanel.FlowDirection = FlowDirection.TopDown;
            this.layoutPanel.WrapContents = false;
            this.layoutPanel.Location = new Point(0, 0);
            this.layoutPanel.Name = "layoutPanel";
            this.layoutPanel.Size = new Size(0, 0);
            this.layoutPanel.TabIndex = 0;
            this.layoutPanel.Location = new Point(0, 0);
            this.layoutPanel.Padding = new Padding(0);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.AutoValidate = System.Windows.Forms.AutoValidate.EnablePreventFocusChange;
            this.layoutPanel.Controls.Add(this.header);
            this.Controls.Add(this.layoutPanel);
            this.Margin = new System.Windows.Forms.Padding(3, 3, 3, 3);
            this.Size = new System.Drawing.Size(0, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Adds values to local control list and visulize them ti 
        /// </summary>
        /// <param name="param"></param>
        public void AddControl(SettingItem param)
        {
            if (!this.settings.Contains(param))
            {
                this.settings.Add(param);
                // The row's Parent property only records this group; the row becomes a child of
                // layoutPanel below.
                var optionsPage = new SettingsItems.ItemControl(param, this);
                optionsPage.ShadowColor = this.shadowColor;
                optionsPage.Margin = new Padding(1);
                optionsPage.ValueChanged += new EventHandler(paramControl_ValueChanged);
                this.layoutPanel.Controls.Add(optionsPage);
                this.itemList.Add(optionsPage);

                // GetWidths returns the row's own array, so the first one is copied rather than
                // kept, or raising a maximum would also change that row's recorded widths.
                int[] sizeArray = optionsPage.GetWidths();
                if (this.MaxPartSizeArray == null)
                {
                    this.MaxPartSizeArray = new int[sizeArray.Length];
                    sizeArray.CopyTo(this.MaxPartSizeArray,0);
                }
                if (this.MaxPartSizeArray.Length < sizeArray.Length)
                {
                    int[] oldMax = this.MaxPartSizeArray;
                    this.MaxPartSizeArray = new int[sizeArray.Length];
                    for (int i = 0; i < sizeArray.Length; i++)
                    {
                        this.MaxPartSizeArray[i] = i < oldMax.Length ? Math.Max(oldMax[i], sizeArray[i]) : sizeArray[i];
                    }
                    foreach (ItemControl item in this.itemList)
                    {
                        item.SetWidths(this.MaxPartSizeArray);
                    }

                }
                else
                {
                    // Example: maximum {60,120,15} and a new row {80,100,15} give {80,120,15};
                    // every row, old and new, is then resized to it so the columns line up.
                    for (int i = 0; i < sizeArray.Length; i++)
                    {
                        if (sizeArray[i] > this.MaxPartSizeArray[i])
                        {
                            this.MaxPartSizeArray[i] = sizeArray[i];
                        }
                    }
                    foreach (ItemControl item in this.itemList)
                    {
                        item.SetWidths(MaxPartSizeArray);
                    }
                }
            }
        }

        private void paramControl_ValueChanged(object sender, EventArgs e)
        {
            var itemControl = sender as ItemControl;
            // Validation and dependent enabling happen only for items with IsCheckValidValue set,
            // while ItemValueChanged below is raised for every row change.
            if (itemControl != null && itemControl.Item.IsCheckValidValue)
            {
                SetError(itemControl);
                if (itemControl.Item.Type == SettingType.Boolean)
                {
                    if (itemControl.Item.DependableItems != null && itemControl.Item.DependableItems.Count > 0)
                    {
                        foreach (var item in this.itemList)
                        {
                            if (itemControl.Item.DependableItems.Contains(item.Name))
                            {
                                // The row wrote the checkbox state into Item.Value before raising
                                // this event; rows are matched by setting name, so every row with
                                // a listed name follows the checkbox.
                                item.InputControl.Enabled = Convert.ToBoolean(itemControl.Item.Value);
                                // Re-validated because SetError clears the error of a disabled
                                // input and can restore it once the input is enabled again.
                                SetError(item);
                            }
                        }
                    }
                }
            }
            if (this.ItemValueChanged != null)
                this.ItemValueChanged(this, EventArgs.Empty);
        }

        private void SetError(ItemControl item)
        {
            // An IPAddress value of "..." (the default SettingItem gives an IP setting) or an
            // empty String counts as an error only while the input is enabled.
            if (item.Item.Type == SettingType.IPAddress)
                this.errProvider.SetError(item.InputControl, item.Item.Value.ToString() == "..." && item.InputControl.Enabled ? Messages.InvalidValue : "");
            else if (item.Item.Type == SettingType.String)
                this.errProvider.SetError(item.InputControl, string.IsNullOrEmpty(item.Item.Value.ToString()) && item.InputControl.Enabled ? Messages.InvalidValue : "");
        }

        /// <summary>
        /// Needs itemList, so Initialize must run first; this only changes Enabled and does not
        /// re-run SetError.
        /// </summary>
        internal void ToggleControls(bool enable)
        {
            foreach (var cont in this.itemList)
            {
                cont.ToggleControl(enable);
            }
        }
    }
}
