/*
 * Binds a settings view to a washer configuration. Getters read limits and defaults from the
 * options object and current values from the configuration, dividing them all by 1000 for display.
 * Setters multiply by 1000, write the configuration and set its isChanged flag. Each *Enabled
 * property needs both IsActive and the option's Specified flag. While a field is disabled, its
 * *Value shows the option default instead of the stored value. IsActive and ResetToDefault raise
 * PropertyChanged with an empty name so bindings re-read every property.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

using Peldatro.Camera.Settings;

namespace Peldatro.Camera.Settings
{
    public class WasherSettingsViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Scale between stored and displayed numbers. Integer division truncates: a stored 2500
        /// shows as 2, and writing 2 back stores 2000.
        /// </summary>
        private const int divider = 1000;
        /// <summary>
        /// Held by reference and edited in place. Whoever owns it can read isChanged to learn
        /// whether anything was modified.
        /// </summary>
        private WasherConfiguration configuration;
        private WasherConfigurationOptions options;

        public List<PresetDescription> PresetList { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public WasherSettingsViewModel(WasherConfiguration configuration, WasherConfigurationOptions options, List<PresetDescription> presetList)
        {
            this.configuration = configuration;
            this.options = options;
            PresetList = presetList;
        }

        public int SelectedPreset
        {
            // Reads and writes NumP directly without scaling. isChanged is set only when the value
            // really changes.
            get { return configuration.NumP; }
            set
            {
                if (configuration.NumP != value)
                {
                    configuration.NumP = value;
                    configuration.isChanged = true;
                }
            }
        }

        public bool IsActive
        {
            get
            {
                return configuration.isActive;
            }
            set
            {
                // Switching on is refused with a warning only when the preset list is empty and
                // the option is currently off. An option that is already active can be set true
                // again even with an empty list.
                if (value && PresetList.Count == 0)
                {
                    // список пуст, и управление не включено, скорее всего при запросе 
                    // возникла проблема, включать опцию смысла не имеет
                    if (!configuration.isActive)
                    {
                        MessageBox.Show(Messages.WasherWarring);
                        return;
                    }
                }
                // The OR keeps isChanged true once any earlier edit set it. This step only sets it
                // when the state flips.
                configuration.isChanged |= (configuration.isActive != value);
                configuration.isActive = value;
                // IsActive feeds every *Enabled property and, through them, the *Value getters, so
                // all bindings must be refreshed.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
            }

        }

        public int WasherDelayMin
        {
            get
            {
                return options.WasherDelayMin / divider;
            }
        }

        public int WasherDelayMax
        {
            get
            {
                return options.WasherDelayMax / divider;
            }
        }

        public int WasherDelayIncrement
        {
            get
            {
                return options.WasherDelayIncrement / divider;
            }
        }

        public bool WasherDelayEnabled
        {
            // Example: IsActive true but WasherDelaySpecified false keeps the field disabled and
            // WasherDelayValue pinned to the default.
            get { return IsActive && options.WasherDelaySpecified; }
        }

        public int WasherDelayValue
        {
            get
            {
                // если не разрешено менять значения вернем дефолтное
                if (!WasherDelayEnabled)
                    return options.WasherDelayDefault / divider;
                // если разрешено то вернем установленное
                return configuration.WasherDelay / divider;
            }
            // Writes whether or not WasherDelayEnabled holds. isChanged is set only when the
            // scaled value differs from the stored one.
            set
            {
                if (configuration.WasherDelay != value * divider)
                {
                    configuration.WasherDelay = value * divider;
                    configuration.isChanged = true;
                }
            }
        }

        public int WasherDurationMin
        {
            get
            {
                return options.WasherDurationMin / divider;
            }
        }

        public int WasherDurationMax
        {
            get
            {
                return options.WasherDurationMax / divider;
            }
        }

        public int WasherDurationIncrement
        {
            get
            {
                return options.WasherDurationIncrement / divider;
            }
        }

        public bool WasherDurationEnabled
        {
            get { return IsActive && options.WasherDurationSpecified; }
        }

        public int WasherDurationValue
        {
            get
            {
                // если не разрешено менять значения вернем дефолтное
                if (!WasherDurationEnabled)
                    return options.WasherDurationDefault / divider;
                // если разрешено то вернем установленное
                return configuration.WasherDuration / divider;
            }
            set
            {
                // Unlike WasherDelay, this setter and the other setters below mark isChanged on
                // every assignment, even when the value is the same.
                configuration.WasherDuration = value * divider;
                configuration.isChanged = true;
            }
        }

        /// <summary>
        /// The Number properties are backed by the Quanto fields of both options and configuration.
        /// </summary>
        public int WasherNumberMin
        {
            get
            {
                return options.WasherQuantoMin / divider;
            }
        }

        public int WasherNumberMax
        {
            get
            {
                return options.WasherQuantoMax / divider;
            }
        }

        public int WasherNumberIncrement
        {
            get
            {
                return options.WasherQuantoIncrement / divider;
            }
        }

        public bool WasherNumberEnabled
        {
            get { return IsActive && options.WasherQuantoSpecified; }
        }

        public int WasherNumberValue
        {
            get
            {
                // если не разрешено менять значения вернем дефолтное
                if (!WasherNumberEnabled)
                    return options.WasherQuantoDefault / divider;
                // если разрешено то вернем установленное
                return configuration.WasherQuanto / divider;
            }
            set
            {
                configuration.WasherQuanto = value * divider;
                configuration.isChanged = true;
            }
        }

        public int WasherIntervalMin
        {
            get
            {
                return options.WasherIntervalMin / divider;
            }
        }

        public int WasherIntervalMax
        {
            get
            {
                return options.WasherIntervalMax / divider;
            }
        }

        public int WasherIntervalIncrement
        {
            get
            {
                return options.WasherIntervalIncrement / divider;
            }
        }

        public bool WasherIntervalEnabled
        {
            get { return IsActive && options.WasherIntervalSpecified; }
        }

        public int WasherIntervalValue
        {
            get
            {
                // если не разрешено менять значения вернем дефолтное
                if (!WasherIntervalEnabled)
                    return options.WasherIntervalDefault / divider;
                // если разрешено то вернем установленное
                return configuration.WasherInterval / divider;
            }
            set
            {
                configuration.WasherInterval = value * divider;
                configuration.isChanged = true;
            }

        }

        public int BrushDelayMin
        {
            get
            {
                return options.BrushDelayMin / divider;
            }
        }

        public int BrushDelayMax
        {
            get
            {
                return options.BrushDelayMax / divider;
            }
        }

        public int BrushDelayIncrement
        {
            get
            {
                return options.BrushDelayIncrement / divider;
            }
        }

        public bool BrushDelayEnabled
        {
            get { return IsActive && options.BrushDelaySpecified; }
        }

        public int BrushDelayValue
        {
            get
            {
                // если не разрешено менять значения вернем дефолтное
                if (!BrushDelayEnabled)
                    return options.BrushDelayDefault / divider;
                // если разрешено то вернем установленное
                return configuration.BrushDelay / divider;
            }
            set
            {
                configuration.BrushDelay = value * divider;
                configuration.isChanged = true;
            }
        }

        public int BrushDurationMin
        {
            get
            {
                return options.BrushDurationMin / divider;
            }
        }

        public int BrushDurationMax
        {
            get
            {
                return options.BrushDurationMax / divider;
            }
        }

        public int BrushDurationIncrement
        {
            get
            {
                return options.BrushDurationIncrement / divider;
            }
        }

        public bool BrushDurationEnabled
        {
            get { return IsActive && options.BrushDurationSpecified; }
        }

        public int BrushDurationValue
        {
            get
            {
                // если не разрешено менять значения вернем дефолтное
                if (!BrushDurationEnabled)
                    return options.BrushDurationDefault / divider;
                // если разрешено то вернем установленное
                return configuration.BrushDuration / divider;
            }
            set
            {
                configuration.BrushDuration = value * divider;
                configuration.isChanged = true;
            }
        }

        /// <summary>
        /// Copies the raw option defaults into every tunable field, including NumP. They are
        /// already in stored units, so no scaling is applied. isActive is left as it is, and
        /// isChanged is set even if no field actually differed.
        /// </summary>
        public void ResetToDefault()
        {
            configuration.NumP = options.NumPDefault;
            configuration.WasherDelay = options.WasherDelayDefault;
            configuration.WasherDuration = options.WasherDurationDefault;
            configuration.WasherQuanto = options.WasherQuantoDefault;
            configuration.WasherInterval = options.WasherIntervalDefault;
            configuration.BrushDelay = options.BrushDelayDefault;
            configuration.BrushDuration = options.BrushDurationDefault;
            configuration.isChanged = true;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
        }
    }
}
