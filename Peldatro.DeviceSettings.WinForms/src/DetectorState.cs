/*
 * A user control that shows motion detector states in a drop-down list and raises
 * MotionDetectorStateChange whenever its current state is set, whether in code or by the user's
 * choice. States fills the list with state names, CurrentState selects an entry by name, and a
 * committed user choice is turned back into a state by its list index.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Peldatro.MotionDetection;

namespace Peldatro.DeviceSettings.WinForms
{
    public partial class DetectorState : UserControl
    {
        public event MotionDetectorStateHandler MotionDetectorStateChange;

        public DetectorState() {
            InitializeComponent();
            // No handler can be attached yet here, so setting Off only selects its name and raises
            // nothing.
            CurrentState = MotionDetectorState.Off;
        }

        public IEnumerable<MotionDetectorState> States {
            set {
                cbDetectorState.Items.Clear();
                foreach (MotionDetectorState state in value) {
                    cbDetectorState.Items.Add(state.GetName());
                }
            }
        }

        private MotionDetectorState currentState;
        public MotionDetectorState CurrentState {
            get { return currentState; }
            set {
                currentState = value;
                cbDetectorState.SelectedItem = currentState.GetName();
                // The event fires on every assignment, even when the value is unchanged.
                OnMotionDetectorStateChange(currentState);
            }
        }

        private void OnMotionDetectorStateChange(MotionDetectorState mdState) {
            if (MotionDetectorStateChange != null) {
                MotionDetectorStateChange(this, mdState);
            }
        }

        private void cbDetectorState_SelectionChangeCommitted(object sender, EventArgs e) {
            // The index is cast straight to the enum, so index 2 becomes the state whose value is
            // 2; States must list states in enum order from zero.
            CurrentState = (MotionDetectorState)cbDetectorState.SelectedIndex;
        }
    }
}
