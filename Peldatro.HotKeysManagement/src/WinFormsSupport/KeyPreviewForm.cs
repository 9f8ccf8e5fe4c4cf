/*
 * A form base class that sends its key-down and key-up input to the shared WinForms shortcut
 * manager.
 */
using System.Windows.Forms;

namespace Peldatro.HotKeysManagement.WinFormsSupport
{
    public class KeyPreviewForm : Form
    {
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // True means a command consumed the keys, so normal processing is skipped.
            if (WinFormsShortcutManager.Instance.ProcessWinFormsShortcut(keyData, this, true))
            {
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// A key-up lets an interruption command receive its second execution.
        /// </summary>
        protected void Process_KeyUp(object sender, KeyEventArgs e)
        {
            WinFormsShortcutManager.Instance.ProcessWinFormsShortcut(e.KeyData, this, false);
        }
    }
}
