/*
 * Describes an I/O controller with its index, model, enabled flags and lists of input and output
 * pins, and choosing a controller type rebuilds the outputs to match that type.
 */
using System;
using System.Collections.Generic;

namespace Peldatro.Camera
{
    [Serializable]
    public class IOControllerSettings
    {
        #region fields

        private ControllerType type;

        #endregion

        #region properties

        public int Index { get; set; }

        public string Model { get; set; }

        public IEnumerable<Pin> Outputs { get; set; }

        public IEnumerable<Pin> Inputs { get; set; }

        public bool? PlaySound { get; set; }

        public bool Enabled { get; set; }

        public ControllerType Type
        {
            get
            {
                return type;
            }
            set
            {
                // Outputs are rebuilt only when the type actually changes, which replaces any
                // customized pins. Each new pin gets its index, is enabled and has a 1000 ms
                // trigger duration, and Inputs are left as they are.
                if (value != type)
                {
                    type = value;
                    int count = type.GetNumberOfOutputContacts();
                    List<Pin> list = new List<Pin>(count);
                    for (int i = 0; i < count; i++)
                    {
                        list.Add(new Pin()
                        {
                            Index = i,
                            Enabled = true,
                            TriggerDurationMs = 1000
                        });
                    }
                    Outputs = list;
                }
            }
        }

        #endregion

        #region constructors

        public IOControllerSettings()
        {
            Outputs = new List<Pin>();
            Inputs = new List<Pin>();
        }

        /// <summary>
        /// Pin collections are shared with the source rather than copied, and the type field is set
        /// directly so the Type setter does not rebuild Outputs.
        /// </summary>
        protected IOControllerSettings(IOControllerSettings other)
        {
            Index = other.Index;
            Model = other.Model;
            Outputs = other.Outputs;
            Inputs = other.Inputs;
            PlaySound = other.PlaySound;
            Enabled = other.Enabled;
            type = other.type;
        }

        #endregion

    }
}
