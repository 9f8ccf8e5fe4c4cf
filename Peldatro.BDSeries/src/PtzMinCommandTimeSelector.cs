/*
 * Lets the user pick a PTZ object's MinCommandTime from a drop-down of values in 50 ms steps
 * between PTZ.MinCommandTime_MinValue and PTZ.MinCommandTime_MaxValue. Assigning the PTZ property
 * raises PTZ_Changed, which the control handles itself by refilling the list, selecting the
 * current value and enabling itself. With no PTZ, it clears the selection and disables itself.
 * Choosing an entry writes its value back to the PTZ.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace Peldatro.BDSeries
{
    public class PtzMinCommandTimeSelector : UserControl
    {
        public event EventHandler PTZ_Changed;

        const ushort MinIncrement = 50;

        private IContainer components;
        private ComboBox ComboBox;
        private Label label;

        public PtzMinCommandTimeSelector()
        {
            InitializeComponent();
            // Runs before any PTZ is set, so the control starts disabled with nothing selected.
            InitializeComboBox();
            // The control subscribes to its own event, so each PTZ assignment rebuilds the list,
            // and outside subscribers are notified as well.
            PTZ_Changed += new EventHandler(PtzMinCommandTimeSelector_PTZ_Changed);
        }

        private PTZ _PTZ;
        public PTZ PTZ
        {
            get { return _PTZ; }
            set
            {
                _PTZ = value;
                OnPTZ_Changed(value);
            }
        }

        private void OnPTZ_Changed(PTZ value)
        {
            if (PTZ_Changed != null) PTZ_Changed(this, null);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        private void InitializeComboBox()
        {
            bool live = this.PTZ != null;
            if (live)
            {
                FillComboBox();
                // Matches by value through Item's equality, so a MinCommandTime off the 50 ms grid
                // matches no entry. Setting the selection raises SelectedValueChanged, which
                // writes the same value back to the PTZ.
                ComboBox.SelectedItem = new Item(this.PTZ.MinCommandTime);
            }
            else
            {
                ComboBox.SelectedIndex = -1;
            }
            this.Enabled = live;
        }

        private void FillComboBox()
        {
            ComboBox.Items.Clear();
            GetItems().ForEach(i => ComboBox.Items.Add(i));
        }
        void PtzMinCommandTimeSelector_PTZ_Changed(object sender, EventArgs e)
        {
            InitializeComboBox();
        }

        class Item
        {
            public ushort MinCommandTime { get; private set; }
            public Item(ushort timeout)
            {
                MinCommandTime = timeout;
            }

            public override string ToString()
            {
                return String.Format("{0} {1}", MinCommandTime, Messages.ShortMillisecond);
            }

            /// <summary>
            /// Hashes the same field that Equals compares, so equal Items have equal hashes.
            /// </summary>
            public override int GetHashCode()
            {
                return MinCommandTime.GetHashCode();
            }

            public override bool Equals(object obj)
            {
                if (obj != null)
                {
                    Item i = obj as Item;
                    if (i != null)
                    {
                        // Uses the overloaded == below, so two Items are equal when their
                        // MinCommandTime matches.
                        return i == this;
                    }
                }
                return false;
            }

            public static bool operator ==(Item o1, Item o2)
            {
                if (((object)o1 == null) && ((object)o2 == null))
                    return true;
                if (((object)o1 == null) || ((object)o2 == null))
                    return false;

                return o1.MinCommandTime == o2.MinCommandTime;
            }
            public static bool operator !=(Item o1, Item o2)
            {
                return !(o1 == o2);
            }
        }

        private static List<Item> GetItems()
        {
            // The number of 50 ms steps in the range. For example, a range of 100 to 1000 gives
            // 900 / 50 = 18, so the loop adds 19 entries, 100 through 1000.
            int max = (PTZ.MinCommandTime_MaxValue - PTZ.MinCommandTime_MinValue) / MinIncrement;
            List<Item> res = new List<Item>();
            foreach (int i in Enumerable.Range(0, max + 1))
            {
                ushort to = (ushort)(PTZ.MinCommandTime_MinValue + MinIncrement * i);
                res.Add(new Item(to));
            }
            return res;
        }

        private void ComboBox_SelectedValueChanged(object sender, EventArgs e)
        {
            // Clearing the selection when PTZ becomes null raises this event with no item, and
            // this check keeps it from writing to the null PTZ.
            if (ComboBox.SelectedItem != null)
            {
                this.PTZ.MinCommandTime = ((Item)ComboBox.SelectedItem).MinCommandTime;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PtzMinCommandTimeSelector));
            this.ComboBox = new ComboBox();
            this.label = new Label();
            this.SuspendLayout();
            // 
            // ComboBox
            // 
            resources.ApplyResources(this.ComboBox, "ComboBox");
            this.ComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.ComboBox.FormattingEnabled = true;
            this.ComboBox.Name = "ComboBox";
            this.ComboBox.SelectedValueChanged += new EventHandler(this.ComboBox_SelectedValueChanged);
            // 
            // label
            // 
            resources.ApplyResources(this.label, "label");
            this.label.Name = "label";
            // 
            // PtzMinCommandTimeSelector
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.label);
            this.Controls.Add(this.ComboBox);
            this.Name = "PtzMinCommandTimeSelector";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
