using System;

namespace Peldatro.Camera
{
    // Контакт состояния устройства

    /// <summary>
    /// Программное управление контактом состояния устройства
    /// </summary>
    [Serializable]
    public class OutputContactProgram : IOutputContactProgram, ICloneable
    {
        public int NumberContact { get; set; }

        /// <summary>
        /// Тип контакта
        /// </summary>
        public TypeContact Type { get; set; }

        protected string title;

        /// <summary>
        /// Название контакта
        /// </summary>
        public string Title
        {
            get 
            {
                string result = title;
                if (LocalizeDefaultTitle && 
                    TitledEnumExtensions.GetDictCultureTitle(this.Type).ContainsValue(title))
                {
                    result = TitledEnumExtensions.GetTitle(this.Type);
                }
                return result;
            }
            set { title = value; }
        }

        public DateTime ClosureStartTime { get; private set; }

        /// <summary>
        /// При просмотре результата ассоциативного запроса подменять(локализовать) русскоязычный стандартный(дефолтный) Title на значение соответствующее локализации.
        /// Например русскоязычному стандартному названию соответствует англоязычное "Button Pressed"
        /// </summary>
        public bool LocalizeDefaultTitle { get; set; }

        /// <summary>
        /// Активирован или нет
        /// </summary>
        public bool Enabled { get; set; }

        private bool _closure;

        /// <summary>
        /// Замкнуть контакт
        /// </summary>
        public bool Closure
        {
            get { return _closure; }
            set
            {
                if (value)
                {
                    this.ClosureStartTime = DateTime.Now;
                }
                _closure = value;
            }
        }

        /// <summary>
        /// Состояние замыкания контакта подтверждено
        /// </summary>
        public bool ConfirmClosure { get; set; }

        public bool? KeepClosed { get; set; }

        /// <summary>
        /// Длительность замыкания для программного делигата (не для устройства)
        /// </summary>
        public uint DurationClosure { get; set; }

        /// <summary>
        /// Длительность замыкания для устройства
        /// </summary>
        public uint DurationClosureOnDevice { get; set; }
        
        public OutputContactProgram()
            : this(0, false)
        { }

        public OutputContactProgram(int numberContact, bool enabled)
            : this(numberContact, enabled, TypeContact.Key)
        { }

        public OutputContactProgram(int numberContact, bool enabled, TypeContact type)
            : this(numberContact, enabled, type, 0)
        { }

        public OutputContactProgram(int numberContact, bool enabled, TypeContact type, ushort durationClosure)
        {
            this.NumberContact = numberContact;
            this.Enabled = enabled;
            this.Type = type;
            this.DurationClosure = durationClosure;
            this.Title = TitledEnumExtensions.GetTitle(type);
            this.Closure = false;
        }

        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
