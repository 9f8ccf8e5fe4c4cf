using System;
using System.Windows.Forms;

namespace VideoSource
{
    /// <summary>
    /// A message for the user handed back by a check (such as the record service's connection
    /// string check): an empty text means there is nothing to tell; messageView is the kind of
    /// message box to show, and Question lets the user go on.
    /// </summary>
    [Serializable]
    public class UserMessage
    {
        public string text = String.Empty;
        public MessageBoxIcon messageView = MessageBoxIcon.None;
    }
}
