/*
 * Describes the output side of an intercom controller: the controller type, one OutputContact per
 * output of that type, and a sound flag. The contact array is resized to the type's contact count
 * whenever the type changes. Clone makes a deep copy of the contacts.
 */
using System;

namespace Peldatro.BSeries
{
    /// <summary>
    /// Параметры вывода переговорного устройства.
    /// </summary>
    [Serializable]
    public class BSeriesOutputSensorConfig : ICloneable
    {
        #region Поля

        private TypeController typeController;
        private OutputContact[] outputContacts;
        private bool playSound;

        #endregion
        
        #region Свойства

        /// <summary>
        /// Тип контроллера.
        /// </summary>
        public TypeController TypeController
        {
            get { return typeController; }
            set
            {
                // Undefined enum values are rejected. Setting the same type again leaves the
                // contacts untouched.
                if (!Enum.IsDefined(typeof (TypeController), value))
                    throw new ArgumentException("TypeController");
                if (typeController != value)
                {
                    typeController = value;
                    RefreshOutputContacts();
                }
            }
        }

        /// <summary>
        /// Выводные контакты устройства.
        /// </summary>
        public OutputContact[] OutputContacts
        {
            get { return outputContacts; }
        }

        /// <summary>
        /// Воспроизводить звуковой сигнал при срабатывании выходных контактов. 
        /// Фирмварь использует это свойство только при использовании тревожных выводов.
        /// </summary>
        public bool PlaySound
        {
            get { return playSound; }
            set { playSound = value; }
        }

        #endregion

        #region Конструкторы

        protected BSeriesOutputSensorConfig(BSeriesOutputSensorConfig value)
        {
            typeController = value.typeController;
            outputContacts = new OutputContact[value.outputContacts.Length];
            for (int i = 0; i < value.outputContacts.Length;i++ )
            {
                if (value.outputContacts[i] != null)
                {
                    // Each contact is cloned, so the copy's contacts can change without touching
                    // the original.
                    outputContacts[i] = (OutputContact)value.outputContacts[i].Clone();
                }
            }
            playSound = value.playSound;
        }

        public BSeriesOutputSensorConfig(TypeController typeController = TypeController.None)
        {
            // The constructor skips the Enum.IsDefined check the setter applies. The default None
            // has no case in GetNumberOfOutputContacts, so a config built with it starts with zero
            // contacts.
            this.typeController = typeController;
            RefreshOutputContacts();
        }

        #endregion

        #region Методы

        /// <summary>
        /// Обновляет количество выводных контактов в соответствии типом контроллера.
        /// </summary>
        private void RefreshOutputContacts()
        {
            int count = typeController.GetNumberOfOutputContacts();
            // When the count changes, Array.Resize keeps the contacts up to the new length in a
            // new array, so an OutputContacts reference taken earlier becomes stale. Going from
            // ThreeChannel (3) to OneChannel (1) keeps contact 0, and going back adds fresh
            // contacts 1 and 2.
            Array.Resize(ref outputContacts, count);
            for (int i = 0; i < outputContacts.Length; i++)
            {
                if (outputContacts[i] == null)
                {
                    // New contacts come from OutputContact(), so they are enabled with a 1000 ms
                    // duration and get their 0-based index as their number.
                    outputContacts[i] = new OutputContact { NumberContact = i };
                }
            }
        }

        public object Clone()
        {
            return new BSeriesOutputSensorConfig(this);
        }

        #endregion
    }
}
