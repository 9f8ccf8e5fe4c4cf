/*
 * Maps type and assembly names beginning with "b900Cam" onto Peldatro.BSeries during binary
 * deserialization. The rewritten "type, assembly" string is then resolved with Type.GetType, which
 * yields null when the type cannot be found.
 */
using System;
using System.Runtime.Serialization;

namespace Peldatro.BSeries {
	class CameraTypeSpecificParametersDeserializationBinder: SerializationBinder {
		public override System.Type BindToType( string assemblyName, string typeName ) {
			// The trailing comma limits the rewrite to an assembly named exactly "b900Cam", not to
			// other assemblies whose names merely begin with it.
			if( assemblyName.StartsWith( "b900Cam," ) ) {
				assemblyName = assemblyName.ReplaceFirst( "b900Cam", "Peldatro.BSeries" );
			}
			if( typeName.StartsWith( "b900Cam." ) ) {
				typeName = typeName.ReplaceFirst( "b900Cam", "Peldatro.BSeries" );
			}
			return Type.GetType( String.Format( "{0}, {1}", typeName, assemblyName ) );
		}
	}
}
