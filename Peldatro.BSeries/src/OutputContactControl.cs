/*
 * Lets the user edit one output contact: its type, cycled with two arrow buttons through the
 * TypeContact enum values, a title, an enabled flag and a confirm-closure flag. Each public
 * property reads or writes one of the inner designer controls directly. The change handlers of
 * those controls re-raise each change as one of this control's own events, whether the change came
 * from the user or from code. Changing the type shows its picture and replaces the title text.
 * curIndexTypeContact and typeContact must stay in step, and both UpdateTypeContact overloads set
 * them together.
 */
using Peldatro.Camera;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Peldatro.BSeries
{
    public partial class OutputContactControl : UserControl
    {
        /// <summary>
        /// Holds the enum values in the order Enum.GetValues returns them, sorted by value; this
        /// order is the order the arrows cycle through.
        /// </summary>
        private Array typeContactValues;
        /// <summary>
        /// Position of typeContact within typeContactValues; the arrow methods move it and wrap it
        /// at both ends.
        /// </summary>
        private int curIndexTypeContact;
        private TypeContact typeContact;

        /// <summary>
        /// The events carry no data, so handlers read the new state back from the properties.
        /// </summary>
        [Browsable(true)]
        public event EventHandler<EventArgs> TypeContactChanged;
        protected void OnTypeContactChanged()
        {
            TypeContactChanged?.Invoke(this, new EventArgs());
        }

        [Browsable(true)]
        public event EventHandler<EventArgs> EnabledContactChanged;
        protected void OnEnabledContactChanged()
        {
            EnabledContactChanged?.Invoke(this, new EventArgs());
        }

        [Browsable(true)]
        public event EventHandler<EventArgs> ConfirmClosureContactChanged;
        protected void OnConfirmClosureContactChanged()
        {
            ConfirmClosureContactChanged?.Invoke(this, new EventArgs());
        }


        [Browsable(true)]
        public event EventHandler<EventArgs> TitleContactChanged;
        protected void OnTitleContactChanged()
        {
            TitleContactChanged?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// The control only stores this number. DefaultValue does not assign it, so the constructor
        /// sets 1 to match.
        /// </summary>
        [Browsable(true)]
        [DefaultValue(1)]
        public int NumberContact { get; set; }

        [Browsable(true)]
        [DefaultValue(true)]
        public bool EnabledContact
        {
            get
            {
                return enabledCheckBox.Checked;
            }
            set
            {
                // Setting Checked raises CheckedChanged only when the value actually changes, so
                // EnabledContactChanged fires for changes made in code as well.
                enabledCheckBox.Checked = value;
            }
        }

        [Browsable(true)]
        [DefaultValue(true)]
        public bool EnabledContactEnabled
        {
            get
            {
                return enabledCheckBox.Enabled;
            }
            set
            {
                enabledCheckBox.Enabled = value;
            }
        }

        [Browsable(true)]
        [DefaultValue(false)]
        public bool ConfirmClosureContact
        {
            get
            {
                return confirmClosureCheckBox.Checked;
            }
            set
            {
                confirmClosureCheckBox.Checked = value;
            }
        }

        [Browsable(true)]
        [DefaultValue(true)]
        public bool ConfirmClosureContactEnabled
        {
            get
            {
                return confirmClosureCheckBox.Enabled;
            }
            set
            {
                confirmClosureCheckBox.Enabled = value;
            }
        }


        [Browsable(true)]
        [DefaultValue(TypeContact.Key)]
        public TypeContact TypeContact
        {
            get
            {
                return typeContact;
            }
            set
            {
                // Rejects integers cast to the enum that name no member, e.g. (TypeContact)99,
                // before any state is touched.
                if (!Enum.IsDefined(typeof(TypeContact), value))
                {
                    throw new ArgumentException("TypeContact");
                }

                // Assigning the current type does nothing, so no event is raised and a user-edited
                // title is kept.
                if (typeContact != value)
                {
                    UpdateTypeContact(value);
                }
            }
        }

        [Browsable(true)]
        [DefaultValue(true)]
        public bool TypeContactEnabled
        {
            get
            {
                return typeContactTLP.Enabled;
            }
            set
            {
                // The arrows are hidden as well as disabled, but the picture stays visible.
                // Enabled writes the same Visible flags, so whichever of the two properties is set
                // last decides whether the arrows show.
                typeContactTLP.Enabled = value;

                arrowUpBitmapButton.Visible = value;
                arrowDownBitmapButton.Visible = value;
            }
        }

        [Browsable(true)]
        public string TitleContact
        {
            get
            {
                return titleTextBox.Text;
            }
            set
            {
                titleTextBox.Text = value;
            }
        }

        [Browsable(true)]
        [DefaultValue(true)]
        public bool TitleContactEnabled
        {
            get
            {
                return titleTextBox.Enabled;
            }
            set
            {
                titleTextBox.Enabled = value;
            }
        }


        /// <summary>
        /// Control.Enabled is not virtual, so this declaration hides it. Code holding the instance
        /// as a Control or UserControl sets base.Enabled without changing the arrows.
        /// </summary>
        [Browsable(true)]
        [DefaultValue(true)]
        public bool Enabled
        {
            get
            {
                return base.Enabled;
            }
            set
            {
                base.Enabled = value;

                arrowUpBitmapButton.Visible = value;
                arrowDownBitmapButton.Visible = value;
            }
        }

        public OutputContactControl()
        {
            InitializeComponent();

            // Must run before UpdateTypeContact, which scans this array to find the index.
            typeContactValues = Enum.GetValues(typeof(TypeContact));
            NumberContact = 1;

            typeContact = TypeContact.Key;
            // Called directly because typeContact already equals Key here, so the TypeContact
            // setter would skip it and leave the picture and title unset.
            UpdateTypeContact(typeContact);
        }

        /// <summary>
        /// Any type without a case returns null, which clears the picture.
        /// </summary>
        private System.Drawing.Bitmap GetMainFormResourcesBy(TypeContact type)
        {
            System.Drawing.Bitmap bitmap = null;
            switch (type)
            {
                case TypeContact.Alarm:
                    {
                        bitmap = Forms.Controls.OutputContactControl.Resources.TypeContactPictuteBox_Alarm;
                        break;
                    }
                case TypeContact.Barrier:
                    {
                        bitmap = Forms.Controls.OutputContactControl.Resources.TypeContactPictuteBox_Barrier;
                        break;
                    }
                case TypeContact.Gate:
                    {
                        bitmap = Forms.Controls.OutputContactControl.Resources.TypeContactPictuteBox_Gate;
                        break;
                    }
                case TypeContact.Key:
                    {
                        bitmap = Forms.Controls.OutputContactControl.Resources.TypeContactPictuteBox_Key;
                        break;
                    }
                case TypeContact.Lamp:
                    {
                        bitmap = Forms.Controls.OutputContactControl.Resources.TypeContactPictuteBox_Lamp;
                        break;
                    }
            }
            return bitmap;
        }

        private void ArrowUpBitmapButton_Click(object sender, EventArgs e)
        {
            PreviousTypeContact();
        }

        private void ArrowDownBitmapButton_Click(object sender, EventArgs e)
        {
            NextTypeContact();
        }

        private void PreviousTypeContact()
        {
            // With five values, for example, index 0 becomes -1 and wraps to 4.
            curIndexTypeContact--;
            if (0 > curIndexTypeContact)
            {
                curIndexTypeContact = typeContactValues.Length - 1;
            }

            UpdateTypeContact(curIndexTypeContact);
        }

        private void NextTypeContact()
        {
            curIndexTypeContact++;
            // With five values, index 4 becomes 5 and wraps to 0.
            if (curIndexTypeContact >= typeContactValues.Length)
            {
                curIndexTypeContact = 0;
            }

            UpdateTypeContact(curIndexTypeContact);
        }

        private void UpdateTypeContact(int index)
        {
            typeContact = (TypeContact)typeContactValues.GetValue(index);
            // Raised before the picture and title change, so a handler reading TitleContact still
            // sees the previous title.
            OnTypeContactChanged();

            typePictuteBox.BackgroundImage = GetMainFormResourcesBy(typeContact);
            // Overwrites any title the user typed and raises TitleContactChanged whenever the text
            // differs.
            titleTextBox.Text = typeContact.GetTitle();
        }

        private void UpdateTypeContact(TypeContact type)
        {
            // Linear search for the type's position: for a type at position 2, the loop increments
            // twice and then breaks, leaving 2.
            curIndexTypeContact = 0;
            foreach (TypeContact curType in typeContactValues)
            {
                if (curType == type)
                {
                    break;
                }
                curIndexTypeContact++;
            }

            typeContact = type;
            OnTypeContactChanged();

            typePictuteBox.BackgroundImage = GetMainFormResourcesBy(typeContact);
            titleTextBox.Text = typeContact.GetTitle();
        }

        /// <summary>
        /// Forwards the checkbox change as EnabledContactChanged.
        /// </summary>
        private void EnabledCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            OnEnabledContactChanged();
        }

        /// <summary>
        /// Forwards the text change as TitleContactChanged. This also fires when a type change
        /// replaces the title.
        /// </summary>
        private void TitleTextBox_TextChanged(object sender, EventArgs e)
        {
            OnTitleContactChanged();
        }

        /// <summary>
        /// Forwards the checkbox change as ConfirmClosureContactChanged, for user and code changes
        /// alike.
        /// </summary>
        private void ConfirmClosureCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            OnConfirmClosureContactChanged();
        }
    }
}
