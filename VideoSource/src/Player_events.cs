/*
 * Declares delegate signatures for per-screen view document changes, status changes and data
 * updates.
 */
using System.Windows.Forms;

namespace VideoSource
{
public delegate void ViewDocChanged( object viewdoc, int screenId );
public delegate void StatusChanged( object sender, object status );
public delegate void UpdateData();
}
