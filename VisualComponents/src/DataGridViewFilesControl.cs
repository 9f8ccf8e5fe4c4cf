using System;
using System.Windows.Forms;

namespace VisualComponents
{
    /// <summary>
    /// A file of a DataGridViewFileControlCell: its place in the cell's list, whether it is a
    /// template (.bst), and how many files the cell holds.
    /// </summary>
    public class DataGridViewFileEventArgs : EventArgs
    {
        public DataGridViewFileEventArgs(int index, bool isTemplate, int count)
        {
            Index = index;
            IsTemplate = isTemplate;
            Count = count;
        }

        public int Index { get; }
        public bool IsTemplate { get; }
        public int Count { get; }
    }

    /// <summary>
    /// Grid whose DataGridViewFileControlCell cells report a double-clicked file through FileDoubleClick.
    /// </summary>
    public class DataGridViewFilesControl : DataGridView
    {
        public event DataGridViewFileEventHandler FileDoubleClick;

        public void OnFileDoubleClick(DataGridViewFileControlCell cell, DataGridViewFileEventArgs e)
        {
            FileDoubleClick?.Invoke(cell, e);
        }
    }
}
