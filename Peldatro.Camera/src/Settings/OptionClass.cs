using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Peldatro.Camera.Settings
{
    public abstract class OptionClass : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private readonly IEnumerable<UpdatedRangeStringOption> dependentOptions;

        protected OptionClass(IEnumerable<UpdatedRangeStringOption> dependentOptions = null)
        {
            this.dependentOptions = dependentOptions ?? new UpdatedRangeStringOption[0];
        }

        public Func<bool> UpdateDependentSettings;

        /// <summary>
        /// Значение определяет, изменилось ли значение настройки относительно предыдущего значения.
        /// </summary>
        public bool IsValueChanged { get; set; }

        public object DefaultValue { get; protected set; } = null;

        /// <summary>
        /// Значение определяет, нужно ли отображать опцию в представлении. 
        /// Например, не нужно отображать опцию, если на камеру еще не был сделан запрос о получении нового значения.
        /// </summary>
        public abstract bool Visible { get; }

        /// <summary>
        /// Метод переводит изменения объекта в состояние, которое было до присвоения нового значения.
        /// </summary>
        /// <param name="leaveChangedState">Устанавливает значение свойства IsValueChanged.</param>
        /// <remarks>IsValueChanged устанавливается в True из LeaveChangedState только в том случае, если предыдущее значение было изменено. </remarks>
        public abstract void RejectChanges(bool leaveChangedState = false);

        /// <summary>
        /// Обнуление состояния объекта. Устанавливает значение опции по умолчанию.
        /// </summary>
        public abstract void Reset();

        /// <summary>
        /// Перед оправкой команды нужно корректно обработать значения в объекте:
        /// 1. Очиcтить предыдущие значения, т.к. значение менять уже не буедм
        /// 2. IsValueChanged в false, т.к. значение отправлено и дополнительно переменное обновлять не нужно
        /// </summary>
        public virtual void AcceptChanges()
        {
            IsValueChanged = false;
        }

        /// <summary>
        /// Уведомляет об изменении видимости опции.
        /// </summary>
        public virtual void CheckVisibility()
        {
            OnValueChanged("Visible");
        }

        protected virtual void OnValueChanged(string name = null)
        {
            name = name ?? "Value";
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            if (name == "Value")
            {
                foreach (var option in dependentOptions)
                {
                    option?.Update();
                }
            }
        }
    }
}
