using System;
using System.Windows.Forms;
using OEMResources;

namespace Peldatro.IPVisorMultiplayer
{
    /// <summary>
    /// Окно прогресса копирования
    /// </summary>
    public partial class BackupProgressForm : Form
    {
        BackupForm ownForm;                 // Окно, вызвавшее меня
        bool cancelOperation;               // флаг отмены операции
        bool clearCopied;                   // флаг очистки того что уже скопировано

        const Int32 CP_NOCLOSE_BUTTON = 512;
        CreateParams myCp;

        /// <summary>Если отменена операция</summary>
        public bool CancelOperation
        {
            get { return cancelOperation; }
        }

        /// <summary>Если должны быть удалены файлы, которые уже скопированы</summary>
        public bool ClearCopied
        {
            get { return clearCopied; }
        }

        /// <summary>
        /// Нет параметров только для VS.
        /// </summary>
        public BackupProgressForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Конструктор с параметрами
        /// </summary>
        /// <param name="owner">Форма, вызвавшая данную</param>
        public BackupProgressForm(BackupForm owner)
        {
            InitializeComponent();
            this.Icon = Items.FormIcon;
            this.ownForm = owner;
        }

        /// <summary>
        /// Установка значения прогресса
        /// </summary>
        /// <param name="progress"></param>
        public void SetProgress(int progress)
        {
            // The value must lie within the bar's Minimum and Maximum, 0 to 100 by default, or
            // ProgressBar throws.
            progressBar1.Value = progress;
        }

        /// <summary>
        /// Смена вида операции
        /// </summary>
        public void ChangeOperation()
        {
            lbOpType.Text = Messages.Copying;
        }

        /// <summary>
        /// Disables close button in the Window Form
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                myCp = base.CreateParams;
                // The flag is ORed in each time CreateParams is read, so every window handle
                // created gets it.
                myCp.ClassStyle = myCp.ClassStyle | CP_NOCLOSE_BUTTON;
                return myCp;
            }
        }

        private void btCancel_Click(object sender, EventArgs e)
        {
            DialogResult result = MessageBox.Show(Messages.EraseCopied, Messages.OperationCancelled, MessageBoxButtons.YesNoCancel);
            // Cancel in this question keeps copying. Yes cancels and erases what was copied; No
            // cancels and keeps it.
            if ((result == DialogResult.Yes) || (result == DialogResult.No))
            {
                // Disabled so the question cannot be asked again while the worker finishes the
                // current file.
                btCancel.Enabled = false;
                btCancel.Text = Messages.Wait;
                // The flags are set before CancelCopy, and the worker reads CancelOperation
                // between files.
                cancelOperation = true;
                clearCopied = (result == DialogResult.Yes);
                ownForm.CancelCopy(clearCopied);
            }
        }
    }
}
