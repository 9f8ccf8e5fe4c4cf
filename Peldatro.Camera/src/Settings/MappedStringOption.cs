using System;

namespace Peldatro.Camera.Settings
{
    public sealed class MappedStringOption : OptionClass
    {
        public MappedStringOption() : base(null) { }

        public MappedStringOption(MappingTable table, Func<MappingTable, bool> visible) : this()
        {
            this.table = table;
            isVisible = visible;
        }

        /// <summary>
        /// Предназначен для случаев, когда формат диапазона может быть динамическим.
        /// В некоторых опциях камера имеет свойство с целым числом и таблицей для маппирования его.
        /// При этом таблица может изменяться в зависимости от какого-либо условия.
        /// В таких случая диапазон изменяется в зависимости от условия.
        /// </summary>
        /// <param name="update">Метод обновления таблицы с о значениями.</param>
        /// <param name="visible">Метод, определяющий, нужно ли отображать объект.</param>
        /// <param name="specialFormat">
        /// При записи значений камера учитывает не только те значения, которые указанны для опции,
        /// но и другие параметры.
        /// </param>
        public MappedStringOption(Func<MappingTable> update, Func<MappingTable, bool> visible, bool specialFormat = false) : this()
        {
            this.update = update;
            isVisible = visible;
            this.SpecialFormat = specialFormat;
        }

        /// <summary>
        /// Предназначен для случаев, когда необходимо особая настройка преобразования значений опреде
        /// <remarks>
        /// В настоящее время, используется для опции Daynight Threshold MappedStringOption, когда необходимо
        /// учитывать дублирование новых значений с уже установленными камерой, и избегать ошибки.
        /// </remarks>
        /// </summary>
        /// <param name="update">Метод обновления таблицы с о значениями.</param>
        /// <param name="visible">Метод, определяющий, нужно ли отображать объект.</param>
        /// <param name="setVal">Каждый раз перед отправкой значения на камеру метод выполняется.</param>
        /// <param name="getVal">Каждый раз после получения значения с камеры метод выполняется.</param>
        /// <param name="specialFormat">
        /// При записи значений камера учитывает не только те значения, которые указанны для опции,
        /// но и другие параметры.</param>
        public MappedStringOption(
            Func<MappingTable> update,
            Func<MappingTable, bool> visible,
            Func<string, string> setVal,
            Func<string, string> getVal,
            bool specialFormat = false) : this(update, visible, specialFormat)
        {
            setValue = setVal;
            getValue = getVal;
        }

        private Func<MappingTable> update;
        private Func<MappingTable, bool> isVisible;
        private Func<string, string> setValue;
        private Func<string, string> getValue;

        /// <summary>
        /// Если формат таблицы преобразований изменяется динамически, 
        /// то метод, для таблицы настроек, определенных динамически, распределяет значения по следующему принципу: 
        /// когда значение больше максимально для таблицы - устанавливается, что принимают максимальное значение, 
        /// если меньше минимально - устанавливается минимальное.
        /// </summary>
        public bool SpecialFormat { get; private set; }

        /// <summary>
        /// Значение определяет, нужно ли отображать опцию в представлении. 
        /// Например, не нужно отображать опцию, если на камеру еще не был сделан запрос о получении нового значения.
        /// </summary>
        public override bool Visible
        {
            get
            {
                return table != null
                       && optionValue != undefinedValue
                       && (isVisible == null || isVisible.Invoke(table));
            }
        }

        private MappingTable table;

        /// <summary>
        /// Преобразовательная таблица опции.
        /// </summary>
        public MappingTable Table
        {
            get
            {
                if (table == null)
                {
                    Update();
                }
                return table;
            }
        }

        /// <summary>
        /// Нижний порог диапазона представления преобразуемых значений.
        /// </summary>
        public string Minimum
        {
            get
            {
                return Table == null ? "1" : Table[0].InValue;
            }
        }

        /// <summary>
        /// Верхний порог диапазона представления преобразуемых значений.
        /// </summary>
        public string Maximum
        {
            get
            {
                return Table == null ? "1" : Table[Table.Count - 1].InValue;
            }
        }

        private static string undefinedValue = int.MinValue.ToString();

        private string optionValue = undefinedValue;
        private string previousValue = undefinedValue;

        /// <summary>
        /// Значение, неиобходимое для вывода. 
        /// </summary>
        public string Value
        {
            get
            {
                return optionValue;
            }

            set
            {
                if (optionValue != value)
                {
                    IsValueChanged = optionValue != undefinedValue;
                    // Очищаем значение previousValue в случае, если тот не переопределен.
                    if (previousValue == undefinedValue)
                    {
                        previousValue = optionValue;
                    }
                    optionValue = value;

                    // Необходимо установить так, чтобы происходил сброс форматированного значения.
                    OnValueChanged("Value");
                    OnValueChanged("ValueRepresentation");
                }
            }
        }

        /// <summary>
        /// Значение выдаваемое камерой.
        /// </summary>
        public string RequestValue
        {
            get
            {
                string extValue;
                if (optionValue == undefinedValue || Table == null)
                {
                    extValue = undefinedValue;
                }
                else
                {
                    extValue = Table.GetExtValueByInValue(optionValue);
                }

                return getValue == null ? extValue.ToString() : getValue(extValue);
            }
            set
            {
                var interValue = setValue != null ? setValue(value) : value;
                if (Table != null)
                {
                    optionValue = table.GetInValueByExtValue(interValue, SpecialFormat);
                }
                else
                {
                    optionValue = interValue;
                }
            }
        }

        /// <summary>
        /// Значение полученные с камеры и представленные по таблице, описанной для опции, на языке пользователя.
        /// </summary>
        public string ValueRepresentation
        {
            get
            {
                return Visible ? Table.GetRepresentation(optionValue) : "??";
            }
        }

        /// <summary>
        /// Метод фиксирует изменения объекта: предыдущее значение очищается.
        /// </summary>
        /// <remarks>Если нету доступного значения для смены или IsValueChanged==<c>false</c> то метод не выполняется.</remarks>
        public override void AcceptChanges()
        {
            if (IsValueChanged)
            {
                // Переназначаем значение previousValue, для того, чтобы очистить предыдущее значение.
                previousValue = undefinedValue;
                base.AcceptChanges();
            }
        }

        public override void RejectChanges(bool leaveChangedState = false)
        {
            if (!IsValueChanged)
            {
                return;
            }

            if (previousValue != undefinedValue)
            {
                Value = previousValue;
                previousValue = undefinedValue;
            }

            IsValueChanged = leaveChangedState;
        }

        /// <summary>
        /// Метод принудительного обновления диапазона.
        /// </summary>
        public void Update()
        {
            if (update != null)
            {
                var lastTable = table;
                table = update();
                int currentValue;
                if (table != null && int.TryParse(optionValue.Replace("dB", string.Empty), out currentValue))
                {
                    if (currentValue > table.Count)
                    {
                        optionValue = table[table.Count - 1].InValue;
                    }
                    else if (optionValue != undefinedValue && int.TryParse(table[0].InValue.Replace("dB", string.Empty), out int intValue) && currentValue < intValue)
                    {
                        optionValue = table[0].InValue;
                    }

                    IsValueChanged = lastTable != null && lastTable != table;
                }
            }

            // Уведомляем об изменении значений зависимых и представляемых свойств. 
            if (Visible)
            {
                OnValueChanged("Visible");
                OnValueChanged("Minimum");
                OnValueChanged("Maximum");
                OnValueChanged("Value");
                OnValueChanged("ValueRepresentation");
            }
            else
            {
                OnValueChanged("Visible");
            }
        }

        /// <summary>
        /// Обнуление состояния объекта. Устанавливает значение опции по умолчанию.
        /// </summary>
        /// <remarks>Если нету доступного значения по умолчанию, то объект не меняет своего состояния.</remarks>
        public override void Reset()
        {
            if (table == null || table.DefaultValue == null)
            {
                return;
            }

            var defaultValue = table.DefaultValue;
            Value = defaultValue;
        }
    }
}
