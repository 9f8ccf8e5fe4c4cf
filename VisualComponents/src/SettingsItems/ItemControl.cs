/*
 * Builds one settings row: a name label followed by an input control chosen from the setting's
 * type, placed just right of the label. Every edit of the input is read back into
 * SettingItem.Value in a type-specific form and reported through ValueChanged, which GroupControl
 * handles. The row reports its part widths through GetWidths, and GroupControl hands back the
 * per-column maximum through SetWidths so rows line up. Mouse clicks on the label or the input are
 * re-raised as the row's own MouseClick.
 */
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using System.Drawing;
using System.Windows.Forms;
using VisualComponents.ShadowedComponents;

namespace VisualComponents.SettingsItems
{
    internal class ItemControl : UserControl
    {
        public SettingItem Item
        {
            get { return this.item; }
        }

        /// <summary>
        /// Still Gold while the constructor builds the input; GroupControl then replaces it through
        /// ShadowColor right after building the row.
        /// </summary>
        private System.Drawing.Color shadowColor = System.Drawing.Color.Gold;

        public ItemControl()
        {
            InitializeComponent();
        }

        public ItemControl(SettingItem parItem, GroupControl parent) : this()
        {
            // This is the class's own Parent property, hiding Control.Parent; it only stores the
            // group, and the WinForms parent is set when GroupControl adds the row to its panel.
            this.Parent = parent;
            this.item = parItem;
            this.lbItemName.Text = this.item.Name;
            switch (this.item.Type)
            {
                case SettingType.Boolean:
                    {
                        // Boolean rows lift the label from y 5 to y 3; every input sits at y 0, 5
                        // pixels past the label's right edge.
                        this.lbItemName.Location = new Point(5, 3);
                        CheckBox cb = new CheckBox();
                        // Value must be a boxed bool; the handler is attached after the initial
                        // value is set, so building the row raises no ValueChanged.
                        cb.Checked = (bool)this.item.Value;
                        cb.CheckedChanged += new EventHandler(control_ValueChanged);
                        cb.Location = new Point(this.lbItemName.Location.X + this.lbItemName.Width + 5, 0);
                        cb.Width = 13;
                        cb.Height = 21;
                        this.inputControl = cb;
                    }
                    break;
                case SettingType.Enumeration:
                    {
                        ComboBox cbx = new ComboBox();
                        for (int i = 0; i < this.item.EnumValues.Length; i++)
                        {
                            cbx.Items.Add(this.item.EnumValues[i]);
                        }
                        // Value must be a boxed int index; the Enumeration default of -1 leaves
                        // nothing selected.
                        cbx.SelectedIndex = (int)this.item.Value;
                        cbx.SelectedIndexChanged += new EventHandler(control_ValueChanged);
                        cbx.DropDownStyle = ComboBoxStyle.DropDownList;
                        cbx.Location = new Point(this.lbItemName.Location.X + this.lbItemName.Width + 5, 0);
                        this.inputControl = cbx;
                    }
                    break;
                case SettingType.Numeric:
                    {
                        VisualComponents.ShadowedComponents.NumericUpDownShadowed numShaded = new VisualComponents.ShadowedComponents.NumericUpDownShadowed();
                        if (this.item.DecimalPlaces > 0)
                        {
                            numShaded.DecimalPlaces = this.item.DecimalPlaces;
                        }
                        // Without a Minimum the floor is 0, so negative values need an explicit
                        // Minimum; Value is assigned after both bounds, and NumericUpDown rejects
                        // a value outside them with an exception.
                        decimal minimum = 0;
                        if (this.item.Minimum != null)
                            minimum = Convert.ToDecimal(this.item.Minimum);
                        numShaded.Minimum = minimum;
                        decimal maximum = decimal.MaxValue;
                        if (this.item.Maximum != null)
                            maximum = Convert.ToDecimal(this.item.Maximum);
                        numShaded.Maximum = maximum;
                        numShaded.Value = Convert.ToDecimal(this.item.Value);
                        numShaded.ValueChanged += new EventHandler(control_ValueChanged);
                        // Leave is wired as well, so moving focus away re-reads the value and
                        // raises ValueChanged even without an edit, which re-runs the group's
                        // validation.
                        numShaded.Leave += new EventHandler(control_ValueChanged);
                        numShaded.ShadowColor = this.shadowColor;
                        this.inputControl = numShaded;
                        this.inputControl.Location = new Point(this.lbItemName.Location.X + this.lbItemName.Width + 5, 0);
                        // The extra 4 pixels are part of the input width recorded in partSizeArray
                        // below.
                        this.inputControl.Width += 4;
                    }
                    break;
                case SettingType.String:
                    {
                        VisualComponents.ShadowedComponents.TextBoxShadowed tbx = new VisualComponents.ShadowedComponents.TextBoxShadowed();
                        tbx.Text = item.Value.ToString();
                        tbx.TextChanged += new EventHandler(control_ValueChanged);
                        tbx.Leave += new EventHandler(control_ValueChanged);
                        int maxLength = int.MaxValue;
                        if (this.item.Maximum != null)
                        {
                            // Here Maximum is the allowed text length and must be a boxed int.
                            maxLength = (int)this.item.Maximum;
                        }
                        tbx.MaxLength = maxLength;
                        tbx.ShadowColor = this.shadowColor;
                        this.inputControl = tbx;
                        this.inputControl.Location = new Point(this.lbItemName.Location.X + this.lbItemName.Width + 5, 0);
                        this.inputControl.Width += 4;
                    }
                    break;
                case SettingType.IPAddress:
                    {
                        VisualComponents.ShadowedComponents.IPTextBoxShadowed tbx = new VisualComponents.ShadowedComponents.IPTextBoxShadowed();
                        tbx.Text = item.Value.ToString();
                        tbx.TextChanged += new EventHandler(control_ValueChanged);
                        tbx.Leave += new EventHandler(control_ValueChanged);
                        tbx.ShadowColor = this.shadowColor;
                        
                            if (this.item.Minimum != null)
                                tbx.Minimum = this.item.Minimum.ToString();
                            if (this.item.Maximum != null)
                                tbx.Maximum = this.item.Maximum.ToString();
                        this.inputControl = tbx;
                        this.inputControl.Location = new Point(this.lbItemName.Location.X + this.lbItemName.Width + 5, 0);
                        this.inputControl.Width += 4;
                    }
                    break;
                case SettingType.DateTime:
                    {
                        VisualComponents.ShadowedComponents.DateTimePickerShadowed dateTime = new VisualComponents.ShadowedComponents.DateTimePickerShadowed();
                        dateTime.Format = DateTimePickerFormat.Long;
                        // Value, and Minimum and Maximum when given, must be boxed DateTime
                        // values.
                        dateTime.Value = (DateTime)this.item.Value;
                        dateTime.ValueChanged += new EventHandler(control_ValueChanged);
                        dateTime.Leave += new EventHandler(control_ValueChanged);
                        dateTime.ShadowColor = this.shadowColor;
                        if (this.item.Minimum != null)
                            dateTime.MinDate = (DateTime)this.item.Minimum;
                        if (this.item.Maximum != null)
                            dateTime.MaxDate = (DateTime)this.item.Maximum;
                        this.inputControl = dateTime;
                        this.inputControl.Location = new Point(this.lbItemName.Location.X + this.lbItemName.Width + 5, 0);
                        this.inputControl.Width += 4;
                    }
                    break;
                default:
                    break;
            }
            this.Controls.Add(this.inputControl);
            // Parts are the label width, the input width and a fixed 15; SetWidths sums all of
            // them into the row width.
            this.partSizeArray = new int[] { this.lbItemName.Width, this.inputControl.Width, 15 };
            // Clicks reach the row's MouseClick subscribers with coordinates relative to the child
            // that was clicked, not to the row.
            foreach (Control control in this.Controls)
            {
                control.MouseClick += new MouseEventHandler(InvokeMouseClick);
            }
            if (this.inputControl != null)
                this.MinimumSize = new Size(this.inputControl.Width, this.inputControl.Height);
            // Turns auto-sizing off so the Width set later by SetWidths sticks.
            this.AutoSize = false;
        }

        private Label lbItemName;
        private SettingItem item;
        private Control inputControl;

        private int[] partSizeArray;
        private GroupControl parent;
        private EventHandler valueChanged;

        /// <summary>
        /// Shared by every input event: Enumeration stores the selected index, Numeric a decimal,
        /// String and IPAddress the text, so an int Value becomes a decimal after the first numeric
        /// edit.
        /// </summary>
        private void control_ValueChanged(object sender, EventArgs e)
        {
            try
            {
                object value = null;
                if (item != null)
                {
                    switch (this.item.Type)
                    {
                        case SettingType.Boolean:
                            value = ((CheckBox)inputControl).Checked;
                            break;
                        case SettingType.Enumeration:
                            value = ((ComboBox)inputControl).SelectedIndex;
                            break;
                        case SettingType.Numeric:
                            value = ((NumericUpDownShadowed)inputControl).Value;
                            break;
                        case SettingType.String:
                            value = ((TextBoxShadowed)inputControl).Text;
                            break;
                        case SettingType.IPAddress:
                            value = ((VisualComponents.ShadowedComponents.IPTextBoxShadowed)inputControl).Text;
                            break;
                        case SettingType.DateTime:
                            value = ((VisualComponents.ShadowedComponents.DateTimePickerShadowed)inputControl).Value;
                            break;
                        default:
                            break;
                    }
                }
                this.item.Value = value;

                OnValueChanged();
            }
            catch (Exception vexc)
            {
                // Exceptions from here, including ones thrown by ValueChanged subscribers such as
                // the group's ItemValueChanged handlers, are published and not rethrown.
                ExceptionManager.Publish(vexc);
            }
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.lbItemName = new System.Windows.Forms.Label();
            this.lbItemName.AutoSize = true;
            this.lbItemName.Location = new System.Drawing.Point(5, 5);
            this.Controls.Add(this.lbItemName);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Size = new System.Drawing.Size(0, 0);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Marks mouse click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InvokeMouseClick(object sender, MouseEventArgs e)
        {
            this.OnMouseClick(e);
        }

        /// <summary>
        /// Getss widths of the control parts
        /// </summary>
        /// <returns></returns>
        public int[] GetWidths()
        {
            // Returns the internal array, not a copy; writing into it changes this row's recorded
            // widths.
            return this.partSizeArray;
        }

        /// <summary>
        /// Sets widths of the control parts
        /// </summary>
        /// <param name="widths"></param>
        public void SetWidths(int[] widths)
        {
            // Example with widths {80,120,15}: a CheckBox or ComboBox input moves to x 92, any
            // other input to x 90.
            if (this.inputControl is CheckBox || this.inputControl is ComboBox)
            {
                this.inputControl.Location = new Point(widths[0] + 12, 0);
            }
            else
            {
                this.inputControl.Location = new Point(widths[0] + 10, 0);
            }
            this.inputControl.Width = widths[1];
            // widths[1] already holds the constructor's extra 4, so a ShadowedContainer input
            // recorded at 104 ends up 108 wide.
            if ((this.inputControl is VisualComponents.ShadowedComponents.ShadowedContainer))
                this.inputControl.Width += 4;
            int width = 0;
            foreach (int item in widths)
            {
                width += item;
            }
            // Sum of all parts plus 6 per part: 80 + 120 + 15 + 18 = 233 for the example.
            this.Width = width + 6 * widths.Length;
        }

        public event EventHandler ValueChanged
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                // Removing before combining keeps a handler that is added twice registered once;
                // both accessors lock on the instance.
                this.valueChanged = (EventHandler)Delegate.Remove(this.valueChanged, value);
                this.valueChanged = (EventHandler)Delegate.Combine(this.valueChanged, value);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.valueChanged = (EventHandler)Delegate.Remove(this.valueChanged, value);
            }
        }

        /// <summary>
        /// Get or set the group control to which element belongs
        /// </summary>
        public GroupControl Parent
        {
            get { return parent; }
            set { parent = value; }
        }

        /// <summary>
        /// GroupControl matches rows to a Boolean item's DependableItems by this name.
        /// </summary>
        public string Name
        {
            get
            {
                if (this.item != null)
                    return this.item.Name;
                else
                    return "";
            }
        }
        
        public System.Windows.Forms.Control InputControl
        {
            get { return inputControl; }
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
                // Only ShadowedContainer inputs take the color; CheckBox and ComboBox inputs keep
                // their own look.
                if (this.inputControl != null && this.inputControl is VisualComponents.ShadowedComponents.ShadowedContainer)
                    ((VisualComponents.ShadowedComponents.ShadowedContainer)this.inputControl).ShadowColor = value;
            }
        }

        protected void OnValueChanged()
        {
            if (this.valueChanged != null)
                this.valueChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Only changes Enabled; the error text the group set on the input is not recomputed.
        /// </summary>
        internal void ToggleControl(bool enable)
        {
            if (enable)
            {
                this.inputControl.Enabled = true;
            }
            else
                this.inputControl.Enabled = false;
        }

    }
}
