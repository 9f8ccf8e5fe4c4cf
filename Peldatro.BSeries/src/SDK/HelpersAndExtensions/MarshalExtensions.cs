using System;

namespace Peldatro.BSeries.SDK.HelpersAndExtensions
{
    /// <summary>
    /// Формы <see cref="MarshalEx"/> в виде методов расширения для структур протокола SDK.
    /// </summary>
    public static class MarshalExtensions
    {
        public static T ByteArrayToStructure<T>(this byte[] array, ByteArrayToStructureFlags flags = ByteArrayToStructureFlags.StrictSizeMatch)
            => MarshalEx.ByteArrayToStructure<T>(array, flags);

        public static T ByteArrayToStructure<T>(this ArraySegment<byte> array, ByteArrayToStructureFlags flags = ByteArrayToStructureFlags.StrictSizeMatch)
            => MarshalEx.ByteArrayToStructure<T>(array, flags);

        /// <summary>
        /// Читает структуру с позиции <paramref name="index"/> внутри <paramref name="array"/> и сдвигает позицию за неё.
        /// </summary>
        public static T ByteArrayToStructure<T>(this ArraySegment<byte> array, ref int index, ByteArrayToStructureFlags flags = ByteArrayToStructureFlags.StrictSizeMatch)
        {
            var structure = MarshalEx.ByteArrayToStructure<T>(new ArraySegment<byte>(array.Array, array.Offset + index, array.Count - index), out int consumedBytes,
                flags | ByteArrayToStructureFlags.AllowLongerArray);
            index += consumedBytes;
            return structure;
        }

        public static byte[] StructureToByteArray<T>(this T structure)
            => MarshalEx.StructureToByteArray(structure);
    }
}
