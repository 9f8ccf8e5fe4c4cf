/*
 * A check box cell that can be disabled: turning Enabled off clears the value, makes the cell
 * read-only and paints a greyed check box glyph instead of the normal one. Checked reads the value
 * against TrueValue and writes it only on writable cells, marshalling the write to the grid's
 * thread when needed and committing the edit afterwards. Content clicks toggle through Checked, so
 * they do nothing on a disabled cell. The header column sets IsGradientPaint and reads Enabled to
 * decide which rows a header click may change.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace VisualComponents
{
    public class DataGridViewDisableCheckBoxCell : DataGridViewCheckBoxCell
    {
        private bool isGradientPaint;

        public DataGridViewDisableCheckBoxCell()
            : base()
        {
            // This goes through the override, which turns it into base.ReadOnly = !enabledValue,
            // so a new cell starts writable.
            ReadOnly = false;
        }

        /// <summary>
        /// The grid resets ReadOnly when a row gets its index, so any outside write is ignored and
        /// replaced by the Enabled state. Only Enabled locks the cell, through base.ReadOnly.
        /// </summary>
        public override bool ReadOnly
        {
            get
            {
                return base.ReadOnly;
            }
            set
            {
                //it's important, because ReadOnly changed when RowIndex changed 
                base.ReadOnly = !enabledValue;
            }
        }

        public bool IsGradientPaint
        {
            get { return isGradientPaint; }
            set
            {
                if (isGradientPaint != value)
                {
                    isGradientPaint = value;
                    // Commits any pending grid edit when the flag changes on a displayed cell of a
                    // grid that is not being disposed.
                    if (Displayed && DataGridView != null && !DataGridView.Disposing && !DataGridView.IsDisposed)
                        DataGridView.EndEdit();
                }
            }
        }

        /// <summary>
        /// Starts true, so cells are enabled until told otherwise.
        /// </summary>
        private bool enabledValue = true;
        public bool Enabled
        {
            get
            {
                return enabledValue;
            }
            set
            {
                if (enabledValue != value)
                {
                    enabledValue = value;
                    // Checked is cleared before base.ReadOnly is set, because the Checked setter
                    // ignores read-only cells.
                    if (!enabledValue) Checked = false;
                    // A cell with RowIndex -1 is not in a row yet, so its lock is applied later
                    // through the ReadOnly override.
                    if (RowIndex != -1)
                        base.ReadOnly = !enabledValue;

                    if (DataGridView != null && !DataGridView.Disposing && !DataGridView.IsDisposed)
                        DataGridView.EndEdit();
                }
            }
        }

        public bool Checked
        {
            get
            {
                // With a null Value, the reference test is true only if TrueValue is also null.
                // With the column's TrueValue of true, a null cell reads as unchecked.
                if (Value != null)
                    return Value.Equals(TrueValue);
                else
                    return Value == TrueValue;
            }
            set
            {
                // Disabled cells are read-only, so writes to them are dropped.
                if (!ReadOnly)
                {
                    if (value != Checked)
                    {
                        // Off the grid's thread, the write is sent through Invoke, which waits
                        // until SetValue has run on the UI thread.
                        if (DataGridView != null && DataGridView.InvokeRequired)
                        {
                            DataGridView.Invoke(new Action<object>(SetValue), value ? TrueValue : FalseValue);
                        }
                        else
                            Value = value ? TrueValue : FalseValue;
                    }
                    // The edit is committed even when the value was already equal.
                    if (DataGridView != null && !DataGridView.Disposing && !DataGridView.IsDisposed)
                        DataGridView.EndEdit();
                }
            }
        }

        private void SetValue(object val)
        {
            // Compared again on the UI thread, because the value may have changed before the call
            // ran.
            if (!Equals(Value, val))
                Value = val;
        }

        protected override void OnContentClick(DataGridViewCellEventArgs e)
        {
            base.OnContentClick(e);
            // Toggles through Checked, so a disabled cell ignores clicks.
            Checked = !Checked;
        }

        protected override void OnContentDoubleClick(DataGridViewCellEventArgs e)
        {
            base.OnContentDoubleClick(e);
            // Double clicks toggle the value as well.
            Checked = !Checked;
        }

        public override object Clone()
        {
            DataGridViewDisableCheckBoxCell cell = (DataGridViewDisableCheckBoxCell)base.Clone();
            // Enabled is copied by hand, so clones keep the lock. Cloning a disabled cell also
            // clears the clone's Checked.
            cell.Enabled = Enabled;
            return cell;
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
            DataGridViewElementStates elementState, object value, object formattedValue, string errorText,
            DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle,
            DataGridViewPaintParts paintParts)
        {
            // Enabled cells use the default check box painting.
            if (!enabledValue)
            {
                if (isGradientPaint && Selected)
                {
                    // The gradient runs vertically from white, starting 4 px above the cell, to
                    // the selection colour at the cell's bottom.
                    using (System.Drawing.Drawing2D.LinearGradientBrush br = new System.Drawing.Drawing2D.LinearGradientBrush(
                                new Point(cellBounds.X, cellBounds.Y - 4),
                                    new Point(cellBounds.X, cellBounds.Y + cellBounds.Height),
                                        Color.White,
                                        cellStyle.SelectionBackColor))
                    {
                        graphics.FillRectangle(br, cellBounds);
                    }
                }
                else
                {
                    using (SolidBrush br = new SolidBrush(Selected ? cellStyle.SelectionBackColor : cellStyle.BackColor))
                    {
                        graphics.FillRectangle(br, cellBounds);
                    }
                }

                PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);

                Rectangle rct = cellBounds;
                Rectangle borders = BorderWidths(advancedBorderStyle);
                rct.X += borders.X;
                rct.Y += borders.Y;
                rct.Height -= borders.Height;
                rct.Width -= borders.Width;
                // The glyph's top-left is offset 6 and 7 px from the cell centre; a 40 x 22 cell
                // at (0, 0) draws it at (14, 4).
                Point checkBoxLocation = new Point(cellBounds.X + (cellBounds.Width) / 2 - 6, cellBounds.Y + cellBounds.Height / 2 - 7);

                // The value passed in for painting decides whether the checked or the unchecked
                // disabled glyph is drawn.
                if (Equals(value, TrueValue))
                {
                    CheckBoxRenderer.DrawCheckBox(graphics, checkBoxLocation, System.Windows.Forms.VisualStyles.CheckBoxState.CheckedDisabled);
                }
                else
                {
                    CheckBoxRenderer.DrawCheckBox(graphics, checkBoxLocation, System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedDisabled);
                }
                return;
            }

            base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
        }
    }
}
