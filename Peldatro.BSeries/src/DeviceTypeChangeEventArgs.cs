/*
 * Event data carrying BSeriesSystemOptions; the constructor rejects null with
 * ArgumentNullException.
 */
using System;

namespace Peldatro.BSeries {
	public class DeviceTypeChangeEventArgs : EventArgs {
		public BSeriesSystemOptions SystemOptions { get; protected set; }
		public DeviceTypeChangeEventArgs( BSeriesSystemOptions systemOptions ) {
			if( systemOptions == null ) {
				throw new ArgumentNullException( $"{nameof( systemOptions )}" );
			}
			SystemOptions = systemOptions;
		}
	}
}
