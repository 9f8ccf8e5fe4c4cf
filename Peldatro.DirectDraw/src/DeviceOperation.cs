/*
 * Names three device operations: reset, destroy, or none.
 */
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX.DirectDraw;

namespace Peldatro.DirectDraw
{
	enum DeviceOperation { Reset, Destroy, None }
}
