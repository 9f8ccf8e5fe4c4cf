namespace VisualComponents {
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Столбец комбобоксов
    /// </summary>
    public class DataGridViewExComboBoxColumn : DataGridViewComboBoxColumn {
        /// <summary>
        /// Указывает, должны ли комбобоксы во всех ячейках столбца иметь одинаковую высоту
        /// </summary>
        [DefaultValue( false )]
        [Category( "Макет" ), Description( "Указывает, должны ли комбобоксы во всех ячейках столбца иметь одинаковую высоту." )]
        public bool FixedHeight { get; set; }

        /// <summary>
        /// Создает новый DataGridViewExComboBoxColumn
        /// </summary>
        public DataGridViewExComboBoxColumn() {
            // Every cell the column creates is a DataGridViewExComboBoxCell, so its cells can read
            // FixedHeight from their owning column.
            CellTemplate = new DataGridViewExComboBoxCell();
        }

        /// <summary>
        /// Создает копию экземпляра DataGridViewExComboBoxColumn
        /// </summary>
        /// <returns>Созданную копию экземпляра</returns>
        public override object Clone() {
            // base.Clone copies only the base column properties. Without the line below,
            // FixedHeight would be false in copies.
            var column = base.Clone() as DataGridViewExComboBoxColumn;
            if(column != null) {
                column.FixedHeight = FixedHeight;
            }
            return column;
        }
    }

    /// <summary>
    /// Графическая ячейка с комбобоксом
    /// </summary>
    public class DataGridViewExComboBoxCell : DataGridViewComboBoxCell {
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
            // For the Standard and System styles, the cell fills its own background. It uses the
            // selection color when selected, but the plain back color while its editing control is
            // open.
            if((paintParts & DataGridViewPaintParts.Background) != 0) {
                if(FlatStyle == FlatStyle.Standard || FlatStyle == FlatStyle.System) {
                    var currentCell = DataGridView.CurrentCellAddress;
                    var isEditingCell = currentCell.X == ColumnIndex && currentCell.Y == rowIndex && DataGridView.EditingControl != null;
                    using(var backgroundBrush = new SolidBrush( ( elementState & DataGridViewElementStates.Selected ) != 0 && !isEditingCell ? cellStyle.SelectionBackColor : cellStyle.BackColor )) {
                        graphics.FillRectangle(backgroundBrush, cellBounds);
                    }
                    // Cleared so the base paint does not draw its own background over this fill.
                    paintParts &= ~DataGridViewPaintParts.Background;
                }
            }

            // The first pass paints everything except the drop-down content and focus, over the
            // full cell.
            base.Paint( graphics, clipBounds, cellBounds, rowIndex, elementState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts & ~DataGridViewPaintParts.ContentBackground & ~DataGridViewPaintParts.ContentForeground & ~DataGridViewPaintParts.Focus );

            // With FixedHeight, the drop-down is drawn at its preferred height and placed
            // according to cellStyle.Alignment.
            if(OwningColumn is DataGridViewExComboBoxColumn column && column.FixedHeight) {
                cellBounds = GetAdjustedEditingControlBounds( cellBounds, GetPreferredSize( graphics, cellStyle, rowIndex, Size.Empty ).Height, cellStyle );
            }

            // The second pass paints only the drop-down content and focus, inside the bounds that
            // may have been shrunk.
            base.Paint( graphics, clipBounds, cellBounds, rowIndex, elementState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts & ( DataGridViewPaintParts.ContentBackground | DataGridViewPaintParts.ContentForeground | DataGridViewPaintParts.Focus ) );
        }

        /// <summary>
        /// Позиционирует редактируемый элемент управления элемента
        /// </summary>
        /// <param name="setLocation">Признак установки размещения</param>
        /// <param name="setSize">Признак установки размера</param>
        /// <param name="cellBounds">Границы ячейки</param>
        /// <param name="cellClip">Отсечение ячейки</param>
        /// <param name="cellStyle">Стиль ячейки</param>
        /// <param name="singleVerticalBorderAdded">Признак добавления одной границы</param>
        /// <param name="singleHorizontalBorderAdded">Признак добавления горизонтальной границы</param>
        /// <param name="isFirstDisplayedColumn">Признак первых колонок</param>
        /// <param name="isFirstDisplayedRow">Признак первых строк</param>
        public override void PositionEditingControl(bool setLocation, bool setSize, Rectangle cellBounds, Rectangle cellClip, DataGridViewCellStyle cellStyle, bool singleVerticalBorderAdded, bool singleHorizontalBorderAdded, bool isFirstDisplayedColumn, bool isFirstDisplayedRow) {
            // This runs while the cell is being edited, so DataGridView.EditingControl is the open
            // combo box.
            if(OwningColumn is DataGridViewExComboBoxColumn column && column.FixedHeight) {
                // PositionEditingPanel places the editing panel over the cell and returns the
                // bounds left for the control inside it.
                var bounds = PositionEditingPanel( cellBounds, cellClip, cellStyle, singleVerticalBorderAdded, singleHorizontalBorderAdded, isFirstDisplayedColumn, isFirstDisplayedRow );

                // Uses the editing control's own preferred height rather than the one used when
                // painting.
                bounds = GetAdjustedEditingControlBounds( bounds, DataGridView.EditingControl.PreferredSize.Height, cellStyle );

                if(setLocation) {
                    DataGridView.EditingControl.Location = bounds.Location;
                }
                if(setSize) {
                    DataGridView.EditingControl.Size = bounds.Size;
                }
            } else {
                base.PositionEditingControl( setLocation, setSize, cellBounds, cellClip, cellStyle, singleVerticalBorderAdded, singleHorizontalBorderAdded, isFirstDisplayedColumn, isFirstDisplayedRow );
            }
        }

        /// <summary>
        /// Регулировка начала графики
        /// </summary>
        /// <param name="bounds">Границы</param>
        /// <param name="preferredHeight">Предпочтительная встота</param>
        /// <param name="cellStyle">Стиль ячейки</param>
        /// <returns>Границы</returns>
        private static Rectangle GetAdjustedEditingControlBounds(Rectangle bounds, int preferredHeight, DataGridViewCellStyle cellStyle) {
            // Same rule as the button cell. For a cell 40 high with a preferred height of 21,
            // Middle moves Y down 9, Bottom moves it down 19, Top keeps Y, and the height becomes
            // 21.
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
