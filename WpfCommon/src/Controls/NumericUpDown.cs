using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace WpfCommon.Controls
{
    /// <summary>
    /// Spinner over a decimal value. The template is expected to supply an input box and two repeat
    /// buttons; the input box is looked up by name, so renaming it in the template silently
    /// disconnects the control.
    /// </summary>
    [TemplatePart(Name = "PART_NumberInputBox", Type = typeof(DecimalBox))]
    [TemplatePart(Name = "PART_RepeatButtonDown", Type = typeof(RepeatButton))]
    [TemplatePart(Name = "PART_RepeatButtonUp", Type = typeof(RepeatButton))]
    public class NumericUpDown : BaseUpDown<decimal, decimal>
    {
        /// <summary>
        /// Внутреннее поле для свойства <see cref="NumberInputBox"/>
        /// </summary>
        private DecimalBox numberInputBox;

        /// <summary>
        /// Показывает или задает внутренний контрол <see cref="DecimalBox"/> или <see cref="IntegerBox"/> в зависимости от значения свойства <see cref="NumberInputBoxType"/>, который собственно и отвечает за ввод значения.
        /// </summary>
        private DecimalBox NumberInputBox
        {
            // May be null until a template is applied or when the template has no input box; every
            // use must check for null.
            get { return numberInputBox; }
            // Detaches the previous box before attaching the new one so a re-applied template
            // never leaves an old box bound to this control's properties.
            set
            {
                //освобождаем привязку для свойств DecimalBox от предыдущего DecimalBox
                if (numberInputBox != null)
                {
                    BindingOperations.ClearBinding(numberInputBox, TextBox.MaxLengthProperty);
                    BindingOperations.ClearBinding(numberInputBox, DecimalBox.ValueProperty);
                    BindingOperations.ClearBinding(numberInputBox, DecimalBox.MaximumProperty);
                    BindingOperations.ClearBinding(numberInputBox, DecimalBox.MinimumProperty);
                }

                numberInputBox = value;

                if (numberInputBox != null)
                {
                    // Refreshes the text before the bindings are attached, so the new box shows a
                    // value straight away.
                    numberInputBox.UpdateText();
                    //осуществляем двусторонюю привязку для свойств DecimalBox
                    BindingOperations.SetBinding(numberInputBox, TextBox.MaxLengthProperty, CreateBinding("MaxInputLength"));
                    // The value flows through the binding, not through event handlers, so the box
                    // and the spinner stay in step in both directions.
                    BindingOperations.SetBinding(numberInputBox, DecimalBox.ValueProperty, CreateBinding("Value"));
                    BindingOperations.SetBinding(numberInputBox, DecimalBox.MaximumProperty, CreateBinding("Maximum"));
                    BindingOperations.SetBinding(numberInputBox, DecimalBox.MinimumProperty, CreateBinding("Minimum"));
                }

            }
        }

        /// <summary>
        /// Идентифицирует зависимое свойство <see cref="MaxInputLength"/>
        /// </summary>
        public static readonly DependencyProperty MaxInputLengthProperty = DependencyProperty.Register("MaxInputLength", typeof(int), typeof(NumericUpDown),
                                                                                                        new FrameworkPropertyMetadata(default(int)));

        /// <summary>
        /// Показывает или задает максимальную строчку, которую можно ввести в <see cref="NumberInputBox"/>. Представляет собой зависимое свойство
        /// </summary>
        public int MaxInputLength
        {
            get { return (int)GetValue(MaxInputLengthProperty); }
            set { SetValue(MaxInputLengthProperty, value); }
        }

        /// <summary>
        /// Идентифицирует зависимое свойство <see cref="NumberInputBoxType"/>
        /// </summary>
        public static readonly DependencyProperty NumberInputBoxTypeProperty =
            DependencyProperty.Register("NumberInputBoxType", typeof(NumberInputBoxType), typeof(NumericUpDown),
                                        new FrameworkPropertyMetadata(NumberInputBoxType.Decimal));

        /// <summary>
        /// Показывает или задает тип вводимого значения в <see cref="NumberInputBox"/>
        /// </summary>
        public NumberInputBoxType NumberInputBoxType
        {
            get { return (NumberInputBoxType)GetValue(NumberInputBoxTypeProperty); }
            set { SetValue(NumberInputBoxTypeProperty, value); }
        }

        /// <summary>
        /// Default limits span the whole decimal range, with a step of one starting from zero.
        /// </summary>
        static NumericUpDown()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NumericUpDown), new FrameworkPropertyMetadata(typeof(NumericUpDown)));

            MaximumProperty.OverrideMetadata(typeof(NumericUpDown), new FrameworkPropertyMetadata(decimal.MaxValue));
            MinimumProperty.OverrideMetadata(typeof(NumericUpDown), new FrameworkPropertyMetadata(decimal.MinValue));
            StepProperty.OverrideMetadata(typeof(NumericUpDown), new FrameworkPropertyMetadata(decimal.One));
            ValueProperty.OverrideMetadata(typeof(NumericUpDown), new FrameworkPropertyMetadata(decimal.Zero));
        }

        /// <summary>
        /// Возвращает измененное значение <see cref="BaseUpDown{TValue,TStep}.Value"/>. Переопределяется в наследниках
        /// </summary>
        /// <param name="operation">Операция над значением, определяющая, в какую сторону надо изменить значение</param>
        protected override decimal GetUpdatedValue(UpDownOperations operation)
        {
            // Any operation other than Increase or Decrease leaves the offset at zero and returns
            // the current value unchanged.
            decimal offset = default(decimal);

            switch (operation)
            {
                case UpDownOperations.Increase:
                    offset = Step;
                    break;

                case UpDownOperations.Decrease:
                    // With a step of 0.5 and a value of 2, Decrease gives 1.5.
                    offset = Step * -1;
                    break;
            }

            // The sum is not clamped here. Near the decimal limits the addition itself can
            // overflow.
            return Value + offset;
        }

        /// <summary>
        /// Invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // A template without this part, or with a part of another type, leaves the box null.
            NumberInputBox = GetTemplateChild("PART_NumberInputBox") as DecimalBox;
        }

        /// <summary>
        /// Redraws only the text. The value is already kept in sync by the bindings.
        /// </summary>
        protected override void UpdateInnerVisual()
        {
            if (NumberInputBox != null)
                NumberInputBox.UpdateText();
        }
    }
}
