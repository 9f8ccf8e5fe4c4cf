/*
 * A TreeView that drops left-button double-clicks landing in a node's checkbox area and enables
 * the native double-buffer extended style once its handle exists.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace VisualComponents
{
	public class TreeViewFixedCheck : TreeView
	{
		[DllImport("user32.dll", EntryPoint = "SendMessage")]
		private static extern nint SendMessage(nint hWnd, int msg, nint wp, nint lp);

		private const int TVM_SETEXTENDEDSTYLE = 0x112C;
		private const int TVS_EX_DOUBLEBUFFER = 0x0004;

		protected override void WndProc(ref Message m)
		{
			// 0x0203 is the left-button double-click message. Clicks elsewhere still reach the
			// base class.
			if (m.Msg == 0x0203 && IsOnCheckBox(m))
			{
				// Double click notification, don't send it to the base class
				m.Result = IntPtr.Zero;
			}
			else
				base.WndProc(ref m);
		}
		// Helpers
		private int GetXLParam(nint lParam)
		{
			// The click position is packed into lParam, with x in the low 16 bits and y in the
			// high 16.
			return (int)(long)lParam & 0xFFFF;
		}

		private int GetYLParam(nint lParam)
		{
			return (int)(long)lParam >> 16;
		}
		private bool IsOnCheckBox(Message m)
		{
			int x = GetXLParam(m.LParam);
			int y = GetYLParam(m.LParam);
			TreeNode node = GetNodeAt(x, y);

			bool isCheckBoxClicked = false;
			if (node != null)
			{
				// Any point left of the node's label bounds counts as the checkbox, including the
				// indent.
				isCheckBoxClicked = (x < node.Bounds.Left);
			}

			return isCheckBoxClicked;
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			// Passing the flag as both mask and value turns on only the double-buffer style.
			SendMessage(this.Handle, TVM_SETEXTENDEDSTYLE, (IntPtr)TVS_EX_DOUBLEBUFFER, (IntPtr)TVS_EX_DOUBLEBUFFER);
			base.OnHandleCreated(e);
		}
	}
}
