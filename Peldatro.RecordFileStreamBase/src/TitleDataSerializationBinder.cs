using System;
using System.Runtime.Serialization;

namespace Peldatro.RecordFileStreamBase
{
    /// <summary>
    /// Title data holds the plain values given to the writers (text, numbers, times); any other
    /// type named in the file is refused before it is built.
    /// </summary>
    public class TitleDataSerializationBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            // Without the assembly name only mscorlib and this assembly are searched, so no other
            // assembly is loaded.
            Type type = Type.GetType(typeName, false);
            if (type != null && (type.IsPrimitive || type == typeof(string) || type == typeof(DateTime) || type == typeof(TimeSpan)))
                return type;

            throw new SerializationException(String.Format("Unexpected type in title data: {0}, {1}", typeName, assemblyName));
        }
    }
}
