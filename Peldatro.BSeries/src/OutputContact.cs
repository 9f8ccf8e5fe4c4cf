using System;

namespace Peldatro.BSeries
{
    /// <summary>
    /// Выходной контакт контроллера.
    /// </summary>
    [Serializable]
    public class OutputContact : ICloneable
    {
        /// <summary>
        /// Номер выходного контакта. 
        /// Всегда начинается с 0х0 (следует с этим быть внимательным, 
        /// так как при вызове кгишнего cgi будет нумерация с 0х1).
        /// </summary>
        public int NumberContact { get; set;}

        /// <summary>
        /// Включен ли выводной контакт контроллера (его срабатывание).
        /// </summary>
        public bool Enabled { get; protected set; }

        /// <summary>
        /// Длительность срабатывания реле контакта в мс.
        /// </summary>
        public uint Duration { get; set; }

        public OutputContact() : this(0, 1000)
        {
        }

        public OutputContact(int numberContact, uint duration) : this(numberContact, true, duration)
        {
        }

        protected OutputContact(int numberContact, bool enabled, uint duration)
        {
            this.NumberContact = numberContact;
            this.Enabled = enabled;
            this.Duration = duration;
        }

        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
