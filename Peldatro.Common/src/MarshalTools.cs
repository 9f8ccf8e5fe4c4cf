using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Peldatro
{
    #region MarshalTools

    /////////////////////////////////////////////////////////////////////////////////////
    // MarshalTools
    /////////////////////////////////////////////////////////////////////////////////////
    public static class MarshalTools
    {
        #region ByteArray <--> Structure

        /////////////////////////////////////////////////////////////////////////////////////
        // ByteArrayToStructure
        /////////////////////////////////////////////////////////////////////////////////////

        /*! \fn T ByteArrayToStructure<T>(ArraySegment<byte> array, out int consumedBytes, ByteArrayToStructureFlags flags = ByteArrayToStructureFlags.StrictSizeMatch)
         *  \brief Преобразует байтовый массив (или его часть) в структуру (в том числе массив структур).
         *  \tparam T Тип структуры (или массива структур).
         *  \param array Часть массива, который требуется преобразовать.
         *  \param consumedBytes Выходной аргумент. Определяет число байт, которые были преобразованы в структуру (в том числе массив структур).
         *  \param flags Дополнительные флаги, уточняющие порядок преобразования.
         */
        public static T ByteArrayToStructure<T>(ArraySegment<byte> array, out int consumedBytes, ByteArrayToStructureFlags flags = ByteArrayToStructureFlags.StrictSizeMatch)
        {
            // Computed outside the try, so a type that Marshal.SizeOf rejects surfaces as its own
            // ArgumentException, not as ByteArrayToStructureException.
            int structureSize = Marshal.SizeOf(typeof(T));
            try
            {
                byte[] sourceArray = array.Array;
                int sourceOffset = array.Offset;

                // Выравнивание длины байтового массива под размер структуры при необходимости
                if (array.Count > structureSize)
                {
                    // Longer input is not trimmed. Only the first structureSize bytes are read and
                    // the rest is left to the caller; 12 bytes into an 8-byte structure reads 8.
                    if (!flags.HasFlag(ByteArrayToStructureFlags.AllowLongerArray))
                        throw new ByteArrayToStructureException(array.Count, typeof(T), structureSize, flags);
                }
                else if (array.Count < structureSize)
                {
                    if (!flags.HasFlag(ByteArrayToStructureFlags.AllowShorterArray))
                        throw new ByteArrayToStructureException(array.Count, typeof(T), structureSize, flags);

                    // Shorter input is copied into a new zero-filled buffer of full size, so
                    // trailing fields read as zero. With 5 bytes and an 8-byte structure, bytes
                    // 5..7 are zero.
                    sourceArray = new byte[structureSize];
                    sourceOffset = 0;

                    Array.Copy(array.Array, array.Offset, sourceArray, sourceOffset, array.Count);
                }

                // The array has to stay pinned while PtrToStructure reads through the raw address,
                // or the GC could move it. The handle is freed in finally even when marshalling
                // throws.
                GCHandle gcHandle = GCHandle.Alloc(sourceArray, GCHandleType.Pinned);
                try
                {
                    T result = Marshal.PtrToStructure<T>(Marshal.UnsafeAddrOfPinnedArrayElement(sourceArray, sourceOffset));
                    // Reports the bytes actually taken from the input and never counts padding. An
                    // 8-byte structure gives 5 from 5 bytes and 8 from 12 bytes.
                    consumedBytes = Math.Min(structureSize, array.Count);
                    return result;
                }
                finally { gcHandle.Free(); }
            }
            catch (ByteArrayToStructureException)
            {
                // Rethrown unchanged so the size-check failures above are not wrapped a second
                // time below.
                throw;
            }
            catch (Exception ex)
            {
                // Any other marshalling failure is wrapped with the sizes and flags for the
                // message, and the cause is kept as the inner exception.
                throw new ByteArrayToStructureException(array.Count, typeof(T), structureSize, flags, ex);
            }
        }

        /*! \fn T ByteArrayToStructure<T>(ArraySegment<byte> array, ByteArrayToStructureFlags flags = ByteArrayToStructureFlags.StrictSizeMatch)
         *  \brief Преобразует байтовый массив (или его часть) в структуру (в том числе массив структур).
         *  \tparam T Тип структуры (или массива структур).
         *  \param array Часть массива, который требуется преобразовать.
         *  \param flags Дополнительные флаги, уточняющие порядок преобразования.
         */
        public static T ByteArrayToStructure<T>(ArraySegment<byte> array, ByteArrayToStructureFlags flags = ByteArrayToStructureFlags.StrictSizeMatch)
        {
            int consumedBytes;
            return ByteArrayToStructure<T>(array, out consumedBytes, flags);
        }

        /*! \fn T ByteArrayToStructure<T>(byte[] array, ByteArrayToStructureFlags flags = ByteArrayToStructureFlags.StrictSizeMatch)
         *  \brief Преобразует байтовый массив в структуру (в том числе массив структур).
         *  \tparam T Тип структуры (или массива структур).
         *  \param array Байтовый массив, который требуется преобразовать в структуру (возможно, содержащий несколько таких структур).
         *  \param flags Дополнительные флаги, уточняющие порядок преобразования.
         */
        public static T ByteArrayToStructure<T>(byte[] array, ByteArrayToStructureFlags flags = ByteArrayToStructureFlags.StrictSizeMatch)
        {
            int consumedBytes;
            // With the default StrictSizeMatch the whole array must be exactly one structure long.
            // A null array fails at array.Length with NullReferenceException before any
            // conversion.
            return ByteArrayToStructure<T>(new ArraySegment<byte>(array, 0, array.Length), out consumedBytes, flags);
        }

        /*! \fn T ExtractStructureFromByteArray<T>(byte[] array, ref int index)
         *  \brief Извлекает структуру из произвольного массива байт.
         *  \tparam T Тип структуры.
         *  \param array Массив байт, из которого требуется извлечь структуру.
         *  \param index Стартовая позиция в массиве.
         *  \return Извлечённая из массива структура.
        *           Также функция изменяет значение, на которое указывает index, таким образом, чтобы оно указывало на первый байт сразу же
        *           после последнего байта, извлечённого структуры.
         */
        public static T ExtractStructureFromByteArray<T>(byte[] array, ref int index)
        {
            int consumedBytes;
            // If index is beyond array.Length, the ArraySegment constructor throws before
            // conversion. If index equals the length, the segment is empty and fails the size
            // check, because AllowShorterArray is not set.
            T result = ByteArrayToStructure<T>(new ArraySegment<byte>(array, index, array.Length - index), out consumedBytes, ByteArrayToStructureFlags.AllowLongerArray);
            // Advances past exactly one structure, so repeated calls walk consecutive records.
            index += consumedBytes;
            return result;
        }

        /////////////////////////////////////////////////////////////////////////////////////
        // StructureToByteArray
        /////////////////////////////////////////////////////////////////////////////////////

        /*! \fn int StructureToByteArray(object structure, ArraySegment<byte> array)
         *  \brief Заполняет байтовый массив на основании информации, содержащейся в структуре.
         *  \param structure Структура, содержащая информацию, которую требуется сохранить в байтовом массиве.
         *  \param array Часть массива, в котором будет сохранена информация, содержащаяся в структуре.
         *  \return Количество байт структуры, которые были записаны в массив.
         */
        public static int StructureToByteArray(object structure, ArraySegment<byte> array)
        {
            if (structure == null)
                throw new ArgumentNullException(nameof(structure));

            int structureSize = Marshal.SizeOf(structure);
            try
            {
                // Only a target that is too short is rejected. A longer one is written from its
                // start, and bytes past structureSize are left as they were.
                if (array.Count < structureSize)
                    throw new StructureToByteArrayException(structure.GetType(), structureSize, array.Count);

                // The whole backing array is pinned because the write goes through a raw address
                // at array.Offset.
                GCHandle gcHandle = GCHandle.Alloc(array.Array, GCHandleType.Pinned);
                try
                {
                    Marshal.StructureToPtr(structure, Marshal.UnsafeAddrOfPinnedArrayElement(array.Array, array.Offset), false);
                    return structureSize;
                }
                finally { gcHandle.Free(); }
            }
            catch (StructureToByteArrayException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new StructureToByteArrayException(structure.GetType(), structureSize, array.Count, ex);
            }
        }

        /*! \fn byte[] StructureToByteArray(object structure)
         *  \brief Заполняет байтовый массив на основании информации, содержащейся в структуре.
         *  \param structure Структура, содержащая информацию, которую требуется сохранить в байтовом массиве.
         *  \return Массив байт, содержащий информацию из структуры.
         */
        public static byte[] StructureToByteArray(object structure)
        {
            // The buffer is sized exactly to the structure, so the size check in the other
            // overload always passes. A null structure fails here in Marshal.SizeOf and never
            // reaches the named-argument check.
            byte[] result = new byte[Marshal.SizeOf(structure)];
            StructureToByteArray(structure, new ArraySegment<byte>(result, 0, result.Length));
            return result;
        }

        #endregion ByteArray <--> Structure
    }

    #endregion MarshalTools
}
