/*
 * Converts between byte arrays and structures in their marshalled layout, pinning the array so the
 * marshaller can work on its memory directly. Reading checks the byte count against the structure
 * size under ByteArrayToStructureFlags and can zero-pad a short input. With BigEndian it
 * byte-swaps the numeric fields in a copy, walking them through reflection.
 * ExtractStructureFromByteArray reads consecutive structures by advancing an index, and writing
 * emits the native layout without swapping.
 */
using Peldatro.Core;
using System;
using System.Runtime.InteropServices;

namespace Peldatro {
    /// <summary>
    /// The zero value demands that the byte count equal the structure size, and the size and
    /// endianness bits combine freely.
    /// </summary>
    [Flags]
    public enum ByteArrayToStructureFlags {
        StrictSizeMatch    = 0,
        AllowLongerArray   = 1,
        AllowShorterArray  = 2,
        AllowSizeMismatch  = AllowLongerArray | AllowShorterArray,
        /// <summary>
        /// Numeric fields (also of nested structures and arrays) are stored most significant byte first.
        /// </summary>
        BigEndian          = 4,
    }

    public static class MarshalEx {
        #region ByteArrayToStructure
        /// <summary>
        /// Central reader that the other overloads delegate to; consumedBytes reports how many
        /// input bytes the structure covered.
        /// </summary>
        public static T ByteArrayToStructure<T>(ArraySegment<byte> array, out int consumedBytes, ByteArrayToStructureFlags flags = ByteArrayToStructureFlags.StrictSizeMatch) {
            int structSize = Marshal.SizeOf(typeof(T));
            try {
                var sourceArray = array.Array;
                var sourceOffset = array.Offset;

                // A longer segment is accepted only with AllowLongerArray, and then only its first
                // structSize bytes are read.
                if (array.Count > structSize) {
                    if (!flags.HasFlag(ByteArrayToStructureFlags.AllowLongerArray)) {
                        throw new ByteArrayToStructureException(array.Count, typeof(T), structSize, flags);
                    }
                }
                else if (array.Count < structSize) {
                    if (!flags.HasFlag(ByteArrayToStructureFlags.AllowShorterArray)) {
                        throw new ByteArrayToStructureException(array.Count, typeof(T), structSize, flags);
                    }

                    // A short input is copied into a zeroed buffer of full size, so missing
                    // trailing fields read as zero.
                    sourceArray = new byte[structSize];
                    sourceOffset = 0;
                    Array.Copy(array.Array, array.Offset, sourceArray, sourceOffset, array.Count);
                }

                if (flags.HasFlag(ByteArrayToStructureFlags.BigEndian)) {
                    var swapped = new byte[structSize];
                    // Swapping works on a copy, so the caller's bytes stay unchanged; the Min
                    // keeps the copy inside the source array.
                    Array.Copy(sourceArray, sourceOffset, swapped, 0, Math.Min(structSize, sourceArray.Length - sourceOffset));
                    ReverseFieldBytes(typeof(T), swapped, 0);
                    sourceArray = swapped;
                    sourceOffset = 0;
                }
                    
                // Pinning stops the array from moving while the marshaller reads through the raw
                // pointer, and the finally releases the handle even if conversion throws.
                var gch = GCHandle.Alloc(sourceArray, GCHandleType.Pinned);
                try {
                    var ptr = Marshal.UnsafeAddrOfPinnedArrayElement(sourceArray, sourceOffset);
                    var structure = Marshal.PtrToStructure<T>(ptr);

                    // For an 8-byte structure, a 5-byte input reports 5 and a 12-byte input
                    // reports 8.
                    consumedBytes = Math.Min(structSize, array.Count);
                    return structure;
                }
                finally {
                    gch.Free();
                }
            }
            catch (ByteArrayToStructureException) {
                throw;
            }
            catch (Exception ex) {
                // A ByteArrayToStructureException is rethrown as it is by the catch above, while
                // any other failure is wrapped with the count, type, size and flags.
                throw new ByteArrayToStructureException(array.Count, typeof(T), structSize, flags, ex);
            }
        }

        public static T ByteArrayToStructure<T>(ArraySegment<byte> array, ByteArrayToStructureFlags flags = ByteArrayToStructureFlags.StrictSizeMatch) {
            int consumedBytes;
            return ByteArrayToStructure<T>(array, out consumedBytes, flags);
        }

        public static T ByteArrayToStructure<T>(byte[] array, ByteArrayToStructureFlags flags = ByteArrayToStructureFlags.StrictSizeMatch) {
            int consumedBytes;
            return ByteArrayToStructure<T>(new ArraySegment<byte>(array, 0, array.Length), out consumedBytes, flags);
        }

        /// <summary>
        /// Repeated calls walk a buffer of back-to-back structures, so index 0 with a 4-byte
        /// structure becomes 4. At the buffer's end the empty segment is shorter than the structure
        /// and throws, because short input is not allowed here.
        /// </summary>
        public static T ExtractStructureFromByteArray<T>(byte[] array, ref int index) {
            int consumedBytes;
            var structure = ByteArrayToStructure<T>(new ArraySegment<byte>(array, index, array.Length - index), out consumedBytes, ByteArrayToStructureFlags.AllowLongerArray);
            index += consumedBytes;

            return structure;
        }
        /// <summary>
        /// Reverses the bytes of each numeric field of the marshalled layout of <paramref name="type"/> at <paramref name="offset"/>.
        /// </summary>
        private static void ReverseFieldBytes(Type type, byte[] buffer, int offset) {
            // Each field's position comes from Marshal.OffsetOf, and enums are handled as their
            // underlying integer type.
            foreach (var field in type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)) {
                int fieldOffset = offset + Marshal.OffsetOf(type, field.Name).ToInt32();
                var fieldType = field.FieldType.IsEnum ? Enum.GetUnderlyingType(field.FieldType) : field.FieldType;
                if (fieldType.IsArray) {
                    var marshalAs = (MarshalAsAttribute)Attribute.GetCustomAttribute(field, typeof(MarshalAsAttribute));
                    // Only fixed-size inline arrays are swapped, one element at a time for
                    // SizeConst elements; other array fields are left untouched.
                    if (marshalAs == null || marshalAs.Value != UnmanagedType.ByValArray) continue;
                    var elementType = fieldType.GetElementType();
                    if (elementType.IsEnum) elementType = Enum.GetUnderlyingType(elementType);
                    int elementSize = Marshal.SizeOf(elementType);
                    for (int i = 0; i < marshalAs.SizeConst; i++)
                        ReverseValueBytes(elementType, buffer, fieldOffset + i * elementSize);
                }
                else {
                    ReverseValueBytes(fieldType, buffer, fieldOffset);
                }
            }
        }

        private static void ReverseValueBytes(Type type, byte[] buffer, int offset) {
            if (type.IsPrimitive) {
                int size = Marshal.SizeOf(type);
                // Single bytes need no swap, while an Int32 stored as 01 02 03 04 becomes 04 03 02
                // 01.
                if (size > 1) Array.Reverse(buffer, offset, size);
            }
            else if (type.IsValueType || type.IsLayoutSequential || type.IsExplicitLayout) {
                ReverseFieldBytes(type, buffer, offset);
            }
        }
        #endregion ByteArrayToStructure

        #region StructureToByteArray
        /// <summary>
        /// Writes into the start of the segment, returns the number of bytes written and leaves any
        /// later bytes untouched. A null structure throws ArgumentNullException before the wrapping
        /// try.
        /// </summary>
        public static int StructureToByteArray(object structure, ArraySegment<byte> array) {
            if (structure == null) {
                throw new ArgumentNullException(nameof(structure));
            }

            int structSize = Marshal.SizeOf(structure);
            try {
                if (array.Count < structSize) {
                    throw new StructureToByteArrayException(structure.GetType(), structSize, array.Count);
                }

                var gch = GCHandle.Alloc(array.Array, GCHandleType.Pinned);
                try {
                    Marshal.StructureToPtr(structure, Marshal.UnsafeAddrOfPinnedArrayElement(array.Array, array.Offset), false);
                    return structSize;
                }
                finally {
                    gch.Free();
                }
            }
            catch (StructureToByteArrayException) {
                throw;
            }
            catch (Exception ex) {
                throw new StructureToByteArrayException(structure.GetType(), structSize, array.Count, ex);
            }
        }

        /// <summary>
        /// The array is allocated at exactly the marshalled size, so the size check in the overload
        /// it calls passes.
        /// </summary>
        public static byte[] StructureToByteArray(object structure) {
            var array = new byte[Marshal.SizeOf(structure)];
            StructureToByteArray(structure, new ArraySegment<byte>(array, 0, array.Length));
            return array;
        }
        #endregion StructureToByteArray
    }
}
