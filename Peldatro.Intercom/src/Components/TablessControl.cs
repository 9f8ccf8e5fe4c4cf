/*
 * DisableTabs lays pages over the whole client area and stops tab text being drawn;
 * DisableKbShortcuts swallows page-switching keys before TabControl handles them.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Peldatro.Intercom.Components
{
    /// <summary>
    /// A tab control that can hide its tab strip (pages are switched from code) and ignore the
    /// keys that switch pages.
    /// </summary>
    public class TablessControl : TabControl
    {
        public bool DisableTabs { get; set; }

        public bool DisableKbShortcuts { get; set; }

        public override Rectangle DisplayRectangle
        {
            get { return DisableTabs ? ClientRectangle : base.DisplayRectangle; }
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            Keys key = keyData & Keys.KeyCode;
            // True marks the key handled. Ctrl+Tab and Ctrl+PageUp/PageDown are caught anywhere,
            // Ctrl+Shift+Tab too; arrows, Home and End only while the tab control itself has
            // focus.
            if (DisableKbShortcuts && ((keyData & Keys.Control) != 0 && (key == Keys.Tab || key == Keys.PageUp || key == Keys.PageDown)
                || Focused && (key == Keys.Left || key == Keys.Right || key == Keys.Home || key == Keys.End)))
                return true;
            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            if (!DisableTabs)
                TextRenderer.DrawText(e.Graphics, TabPages[e.Index].Text, Font, e.Bounds, ForeColor);
            base.OnDrawItem(e);
        }
    }
}
