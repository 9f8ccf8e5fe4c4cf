namespace VisualComponents {
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Столбец кнопок
    /// </summary>
    public class DataGridViewExButtonColumn : DataGridViewButtonColumn {
        /// <summary>
        /// Указывает, должны ли кнопки во всех ячейках столбца иметь одинаковую высоту
        /// </summary>
        [DefaultValue( false )]
        [Category( "Макет" ), Description( "Указывает, должны ли кнопки во всех ячейках столбца иметь одинаковую высоту." )]
        public bool FixedHeight { get; set; }

        /// <summary>
        /// Создает новый DataGridViewExButtonColumn
        /// </summary>
        public DataGridViewExButtonColumn() {
            // Every cell the column creates is a DataGridViewExButtonCell, so its cells can read
            // FixedHeight from their owning column.
            CellTemplate = new DataGridViewExButtonCell();
        }

        /// <summary>
        /// Создает копию экземпляра DataGridViewExButtonColumn
        /// </summary>
        /// <returns>Созданную копию экземпляра</returns>
        public override object Clone() {
            // base.Clone copies only the base column properties. Without the line below,
            // FixedHeight would be false in copies.
            var column = base.Clone() as DataGridViewExButtonColumn;
            if(column != null) {
                column.FixedHeight = FixedHeight;
            }
            return column;
        }
    }

    /// <summary>
    /// Графическая ячейка с кнопкой
    /// </summary>
    public class DataGridViewExButtonCell : DataGridViewButtonCell {
        /// <summary>
        /// Кнопка видна
        /// </summary>
        [DefaultValue( true )]
        public bool ButtonVisible { get; set; }

        /// <summary>
        /// Конструктор по умолчанию
        /// </summary>
        public DataGridViewExButtonCell() {
            // DefaultValue only informs the designer; the actual starting value is set here.
            ButtonVisible = true;
        }

        /// <summary>
        /// Создает копию экземпляра DataGridViewExButtonCell
        /// </summary>
        /// <returns>Созданную копию экземпляра</returns>
        public override object Clone() {
            // Copies ButtonVisible, which base.Clone does not know about.
            var cell = base.Clone() as DataGridViewExButtonCell;
            if(cell != null) {
                cell.ButtonVisible = ButtonVisible;
            }
            return cell;
        }

        /// <summary>
        /// Рисует некоторую часть ячейки, используя заданный уровень масштабирования
        /// </summary>
        /// <param name="graphics">графика</param>
        /// <param name="clipBounds">Истинные границы отдельной ячейки</param>
        /// <param name="cellBounds">Область, обозначающая содержимое ячейки</param>
        /// <param name="rowIndex">Индекс строки, содержащей рисуемую ячейку</param>
        /// <param name="elementState">Состояние ячейки</param>
        /// <param name="value">Значение ячейки</param>
        /// <param name="formattedValue">Отформатированное значение</param>
        /// <param name="errorText">Текст ошибки</param>
        /// <param name="cellStyle">Стиль ячейки</param>
        /// <param name="advancedBorderStyle">Стиль границ ячейки</param>
        /// <param name="paintParts">Флаги, указывающие, как ячейка должна быть нарисована</param>
        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates elementState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts) {
            // The first pass paints background, borders and selection over the full cell, leaving
            // out the button and focus.
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, value, formattedValue,
                       errorText, cellStyle, advancedBorderStyle,
                       paintParts & ~DataGridViewPaintParts.ContentBackground & ~DataGridViewPaintParts.ContentForeground &
                       ~DataGridViewPaintParts.Focus);

            // With a hidden button, the cell stays painted as a plain cell of the row.
            if(!ButtonVisible) return;

            // The button is shrunk to its preferred height, because the first pass already filled
            // the rest of the cell.
            if(OwningColumn is DataGridViewExButtonColumn column && column.FixedHeight) {
                cellBounds = GetAdjustedEditingControlBounds( cellBounds, GetPreferredSize( graphics, cellStyle, rowIndex, Size.Empty ).Height, cellStyle );
            }

            // The second pass paints only the button and focus rectangle, inside the bounds that
            // may have been shrunk.
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, value, formattedValue,
                       errorText, cellStyle, advancedBorderStyle,
                       paintParts & ( DataGridViewPaintParts.ContentBackground | DataGridViewPaintParts.ContentForeground |
                       DataGridViewPaintParts.Focus ));
        }

        /// <summary>
        /// Получает производительность контента этой ячейки относительно указанной строки
        /// </summary>
        /// <param name="graphics">Фигура, используемая для вычисления предпочтительного размера</param>
        /// <param name="cellStyle">Текущие настройки стиля ячейки</param>
        /// <param name="rowIndex">Индекс строки, содержащей ячейку</param>
        /// <returns>Прямоугольник, содержащий производительность данной ячейки</returns>
        protected override Rectangle GetContentBounds(Graphics graphics, DataGridViewCellStyle cellStyle, int rowIndex) {
            // Keeps the content rectangle in line with the button drawn by Paint, so both cover
            // the same area.
            var bounds = base.GetContentBounds(graphics, cellStyle, rowIndex);

            if(OwningColumn is DataGridViewExButtonColumn column && column.FixedHeight) {
                bounds = GetAdjustedEditingControlBounds( bounds, GetPreferredSize( graphics, cellStyle, rowIndex, Size.Empty ).Height, cellStyle );
            }

            return bounds;
        }

        /// <summary>
        /// Регулировка начала графики
        /// </summary>
        /// <param name="bounds">Границы</param>
        /// <param name="preferredHeight">Предпочтительная встота</param>
        /// <param name="cellStyle">Стиль ячейки</param>
        /// <returns>Границы</returns>
        private static Rectangle GetAdjustedEditingControlBounds(Rectangle bounds, int preferredHeight, DataGridViewCellStyle cellStyle) {
            // This only ever shrinks; a cell no taller than the preferred height comes back
            // unchanged. For a cell 60 high with a preferred height of 23, Middle moves Y down 18
            // (integer division), Bottom moves it down 37, Top keeps Y, and the height becomes 23.
            if(preferredHeight < bounds.Height) {
                switch(cellStyle.Alignment) {
                    case DataGridViewContentAlignment.MiddleLeft:
                    case DataGridViewContentAlignment.MiddleCenter:
                    case DataGridViewContentAlignment.MiddleRight: {
                        bounds.Y += ( bounds.Height - preferredHeight ) / 2;
                        break;
                    }
                    case DataGridViewContentAlignment.BottomLeft:
                    case DataGridViewContentAlignment.BottomCenter:
                    case DataGridViewContentAlignment.BottomRight: {
                        bounds.Y += bounds.Height - preferredHeight;
                        break;
                    }
                }
                bounds.Height = preferredHeight;
            }
            return bounds;
        }
    }
}
