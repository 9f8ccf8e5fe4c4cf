/*
 * Serializable, cloneable per-camera settings. Serialization is done by hand through reflection
 * over the instance fields, skipping any marked NonSerialized. The deserializing constructor first
 * runs the default constructor. It then overwrites only those fields the stream supplies with a
 * non-null value, so fields added later keep their defaults when older data is read. Clone copies
 * the value fields and clones the text overlay, the timeout aggregator and the output contact
 * list.
 */
using System;
using System.Runtime.Serialization;
using System.Reflection;
using VideoSource;
using Peldatro.Camera;

//=============================================================================
// CameraTypeSpecificParameters provides a class for storing B900
// camera configuration parameters
//=============================================================================
namespace Peldatro.BSeries {	
	[Serializable]
	public class CameraTypeSpecificParametersNew: ICloneable, ISerializable {
		public NET_PROTOCOL_TYPE transportProtocolType;
		public ushort motionAlarmDelay;
		public ushort sensorAlarmDelay;
		public TextOverlay textOverlay;
		public INetworkTimeoutAggregator networkTimeouts;
		public uint channelNum;
		public ControllerType controllerType;
		public OutputContactProgram[] outputContactProgramList;
		public CameraTypeSpecificParametersNew() {
			transportProtocolType = NET_PROTOCOL_TYPE.TCP;
			textOverlay = new TextOverlay();
			// Defaults set here survive deserialization whenever the stream lacks a field or
			// stores null for it.
			networkTimeouts = NetworkTimeoutAggregator.MaximumDefault;
			controllerType = ControllerType.Unknown;
			outputContactProgramList = new OutputContactProgram[0];
		}
		public CameraTypeSpecificParametersNew( SerializationInfo info, StreamingContext context ): this() {			
			foreach( FieldInfo fi in info.ObjectType.GetFields( BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance ) ) {
				object val = null;
				// A missing entry or a type mismatch throws from GetValue; the empty catch
				// swallows it and leaves the default in place.
				try {
					if( !fi.IsNotSerialized ) {
						val = info.GetValue( fi.Name, fi.FieldType );
					}
				} catch { }
				if( !fi.IsNotSerialized && val != null ) {
					fi.SetValue( this, val );
				}
			}
		}
		public virtual void GetObjectData( SerializationInfo info, StreamingContext context ) {
			// Recording the runtime type makes info.ObjectType the derived type, so the loop below
			// serializes that type's fields.
			info.SetType( GetType() );
			foreach( FieldInfo fi in info.ObjectType.GetFields( BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance ) ) {
				if( !fi.IsNotSerialized ) {
					info.AddValue( fi.Name, fi.GetValue( this ) );
				}
			}
		}
		public object Clone() {
			CameraTypeSpecificParametersNew cameraCloned = new CameraTypeSpecificParametersNew();
			cameraCloned.transportProtocolType = this.transportProtocolType;
			cameraCloned.motionAlarmDelay = this.motionAlarmDelay;
			cameraCloned.sensorAlarmDelay = this.sensorAlarmDelay;
			cameraCloned.textOverlay = (TextOverlay) this.textOverlay.Clone();
			// networkTimeouts must implement ICloneable; otherwise the cast throws
			// InvalidCastException.
			cameraCloned.networkTimeouts = (INetworkTimeoutAggregator)((ICloneable)this.networkTimeouts).Clone();
			cameraCloned.channelNum = this.channelNum;
			cameraCloned.controllerType = this.controllerType;
			cameraCloned.outputContactProgramList = this.outputContactProgramList.DeepClone();
			return cameraCloned;
		}
	}
}
