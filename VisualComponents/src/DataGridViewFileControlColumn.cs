namespace VisualComponents {
    using System.Windows.Forms;

    /// <summary>
    /// Колонка кнопок, позволяющая выбрать несколько файлов
    /// </summary>
    public class DataGridViewFileControlColumn : DataGridViewColumn {
        /// <inheritdoc/>
        public override DataGridViewCell CellTemplate {
            // Returns the assigned cell template.
            get => base.CellTemplate;
            set => base.CellTemplate = value;
        }

        /// <inheritdoc/>
        public new int MinimumWidth {
            get => base.MinimumWidth;
            // Sets the given value.
            set => base.MinimumWidth = value;
        }

        /// <summary>
        /// Все ячейки раскрыты и все файлы видны
        /// </summary>
        public bool IsAllCellsExpanded {
            // The column must belong to a grid, and every cell in it must be a
            // DataGridViewFileControlCell, or the cast throws. Cells with one file or none are
            // ignored, and an empty grid gives true.
            get {
                var isExpanded = true;

                foreach(DataGridViewRow row in DataGridView.Rows) {
                    var cell = (DataGridViewFileControlCell)row.Cells[Index];
                    if(cell.Files.Count > 1 && !cell.IsExpanded) {
                        isExpanded = false;
                        break;
                    }
                }

                return isExpanded;
            }
        }

        /// <inheritdoc/>
        public DataGridViewFileControlColumn() : this( new DataGridViewFileControlCell() ) {
        }

        /// <inheritdoc/>
        public DataGridViewFileControlColumn(DataGridViewCell cellTemplate) : base( cellTemplate ) {
        }

        /// <summary>
        /// Все раскрыть/свернуть
        /// </summary>
        /// <param name="state">Состояние</param>
        public void ExpandCollapseAll(bool state) {
            // Same preconditions as IsAllCellsExpanded; each cell's ExpandCollapse receives the
            // state unchanged.
            foreach(DataGridViewRow row in DataGridView.Rows) {
                var cell = (DataGridViewFileControlCell)row.Cells[Index];
                cell.ExpandCollapse( state );
            }
        }

        /// <summary>
        /// Изменяет DataGridView
        /// </summary>
        protected override void OnDataGridViewChanged() {
            base.OnDataGridViewChanged();
            // Goes through the setter above, so the minimum width becomes 70.
            MinimumWidth = 70;
        }

        /// <summary>
        /// Освобождает ресурсы
        /// </summary>
        /// <param name="disposing">Признак освобождения</param>
        protected override void Dispose(bool disposing) {
            base.Dispose( disposing );
        }
    }
}
