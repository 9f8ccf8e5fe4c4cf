/*
 * Display created with an empty resolution that registers through the device's saving-memory path
 * and, when the parent control resizes, sends the shared device the new size for its displayID.
 * Resize errors are published rather than thrown.
 */
using System;
using System.Windows.Forms;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;

namespace Peldatro.DirectDraw
{
	public class RGBDirect3DDisplaySavingMemory : RGBDirect3DDisplay
	{
		public RGBDirect3DDisplaySavingMemory()
			: base( new VideoResolution() )
		{
		}

		protected override void Direct3dDeviceRegisterDisplayObj( uint displayID, Control displayControl, bool Visible )
		{
			Direct3dDevice.RegisterDisplayObjSavingMemory( displayID, displayControl, this.Visible );
		}

		protected override void parent_Resize( object sender, EventArgs e )
		{
			try	{ Direct3dDevice.UpdateSize( displayID, (sender as Control).Size ); }
			catch ( Exception ex ) {
					ExceptionManager.Publish( ex );
			}
		}
	}
}
