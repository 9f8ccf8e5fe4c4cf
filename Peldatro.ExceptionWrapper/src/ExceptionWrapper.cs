/*
 * Packs an exception into a byte frame and reads it back: the ASCII marker, a ten-digit
 * zero-padded ASCII length, then this wrapper serialized to JSON with Json.NET and encoded as
 * UTF-8. ToByteArray swaps Exception for a copy built by CreateSendingException from plain
 * Exception or BaseApplicationException objects, serializes, then restores the original. Fill
 * reads a frame from a buffer, deserializes a wrapper and sets Exception through
 * ConvertExceptionData. Both directions set PackedSize to the frame's byte count and wrap any
 * failure in their own exception type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;

namespace Peldatro
{
    [Serializable]
    public partial class ExceptionWrapper : IBufferObject
    {
        /// <summary>
        /// Its ASCII bytes open every frame; the string has 17 characters, so the marker takes 17
        /// bytes.
        /// </summary>
        public const string MARKER = "EXCEPTION_WRAPPER";

        /// <summary>
        /// Data key under which CreateSendingException stores the full name of the outermost
        /// original exception type.
        /// </summary>
        public const string INITIAL_TYPE_KEY_NAME = "initialType";

        /// <summary>
        /// Data key for the list of type names of every exception in the inner chain, outermost
        /// first.
        /// </summary>
        public const string ALL_EXCEPTIONS_TYPES_KEY_NAME = "allExceptionsType";

        /// <summary>
        /// Used both as the numeric format and, through its length, as the fixed width of 10 bytes
        /// for the length field.
        /// </summary>
        public const string LENGTH_TO_STRING_FORMAT = "0000000000";

        [NonSerialized]
        static readonly byte[] marker = Encoding.ASCII.GetBytes(MARKER);

        public ExceptionWrapper()
        {
        }

        public ExceptionWrapper(Exception exception)
        {
            Exception = exception ?? throw new ArgumentNullException(nameof(exception));
        }

        public ExceptionWrapper(byte[] buffer, int offset, int length)
        {
            Fill(buffer, offset, length);
        }

        public Exception Exception { get; set; }

        #region IBufferObject

        /// <summary>
        /// Frame size in bytes, set by the last ToByteArray or Fill call; 0 until one of them
        /// succeeds.
        /// </summary>
        public int PackedSize { get; private set; }


        /// <summary>
        /// A 250-byte JSON body gives the header "0000000250" and a PackedSize of 17 + 10 + 250 =
        /// 277.
        /// </summary>
        public byte[] ToByteArray()
        {
            Exception exception = Exception;
            // The caller's exception is kept in a local so that the finally block restores it even
            // when copying or serialization throws.
            try
            {
                /// Create sending exception.
                /// If you throw custom exception, it may cause some error when deserialize in client.
                /// For that reason we use this.
                Exception = CreateSendingException(Exception);

                // Serializes this wrapper, whose Exception now holds the copy, not the caller's
                // exception.
                string messageAsJson = JsonConvert.SerializeObject(this);
                byte[] messageAsJsonAsByteArray = Encoding.UTF8.GetBytes(messageAsJson);

                PackedSize = marker.Length + LENGTH_TO_STRING_FORMAT.Length + messageAsJsonAsByteArray.Length;
                Exception = exception;

                return marker.Concat(Encoding.ASCII.GetBytes(messageAsJsonAsByteArray.Length.ToString(LENGTH_TO_STRING_FORMAT)))
                        .Concat(messageAsJsonAsByteArray)
                        .ToArray();
            }
            catch (Exception ex)
            {
                throw new ExceptionWrapperToByteArrayException(ex);
            }
            finally
            {
                Exception = exception;
            }
        }


        /// <summary>
        /// A bufferLength of -1 means "from offset to the end of the buffer"; the buffer is
        /// expected to start with a frame written by ToByteArray.
        /// </summary>
        public void Fill(byte[] buffer, int offset = 0, int bufferLength = -1)
        {
            try
            {
                if (buffer == null)
                {
                    throw new ArgumentNullException(nameof(buffer));
                }

                // Lengths below -1 or longer than the buffer are rejected before any offset
                // arithmetic.
                if (bufferLength < -1 || bufferLength > buffer.Length)
                {
                    throw new ArgumentOutOfRangeExceptionWithRange(nameof(bufferLength), bufferLength, 1, buffer.Length);
                }

                int bufferLengthClear = bufferLength;
                if (bufferLengthClear == -1)
                {
                    bufferLengthClear = buffer.Length - offset;
                }

                if (offset < 0)
                {
                    throw new ArgumentOutOfRangeExceptionWithRange(nameof(offset), offset, 0, bufferLengthClear - 1);
                }

                if (buffer.Length < offset + bufferLengthClear)
                {
                    throw new NotEnoughBufferDataException(buffer.Length, offset + bufferLengthClear);
                }

                int messageAsJsonLengthLength = LENGTH_TO_STRING_FORMAT.Length;
                // The marker's bytes are skipped by length only; their content is not compared.
                offset += marker.Length;
                if (buffer.Length < offset + messageAsJsonLengthLength)
                {
                    throw new NotEnoughBufferDataException(buffer.Length, offset + messageAsJsonLengthLength);
                }

                // The ten digits must parse as an int, so a value above 2147483647 or a non-digit
                // character throws and surfaces as ExceptionWrapperParseException.
                int messageAsJsonLength = int.Parse(Encoding.ASCII.GetString(buffer, offset, messageAsJsonLengthLength));
                offset += messageAsJsonLengthLength;

                if (buffer.Length < offset + messageAsJsonLength)
                {
                    throw new NotEnoughBufferDataException(buffer.Length, offset + messageAsJsonLength);
                }

                // The body is read as a separate wrapper, and only its Exception is carried over
                // into this instance.
                ExceptionWrapper exceptionWrapper = JsonConvert.DeserializeObject<ExceptionWrapper>(Encoding.UTF8.GetString(buffer, offset, messageAsJsonLength));

                // Counts only the frame itself, so bytes after the JSON body are not included.
                PackedSize = marker.Length + messageAsJsonLengthLength + messageAsJsonLength;
                Exception = ConvertExceptionData(exceptionWrapper.Exception);
            }
            catch (Exception ex)
            {
                throw new ExceptionWrapperParseException(ex);
            }
        }


        #endregion // IBufferObject


        #region Exception wrapping

        /// <summary>
        /// Recursively rebuilds the chain bottom-up, keeping Message, Source and Data at each level
        /// but reducing every type to Exception or BaseApplicationException.
        /// </summary>
        public static Exception CreateSendingException(Exception currentException)
        {
            Exception sendingException;
            if (currentException.InnerException != null)
            {
                sendingException = currentException is Microsoft.ApplicationBlocks.ExceptionManagement.BaseApplicationException ?
                      new Microsoft.ApplicationBlocks.ExceptionManagement.BaseApplicationException(currentException.Message, CreateSendingException(currentException.InnerException))
                    : new Exception(currentException.Message, CreateSendingException(currentException.InnerException));
            }
            else
            {
                sendingException = currentException is Microsoft.ApplicationBlocks.ExceptionManagement.BaseApplicationException ?
                      new Microsoft.ApplicationBlocks.ExceptionManagement.BaseApplicationException(currentException.Message)
                    : new Exception(currentException.Message);
            }

            sendingException.Source = currentException.Source;
            foreach (var key in currentException.Data.Keys)
            {
                sendingException.Data.Add(key, currentException.Data[key]);
            }

            // Uses the indexer, so an existing entry with this key from the original Data is
            // overwritten rather than causing a duplicate-key error.
            sendingException.Data[INITIAL_TYPE_KEY_NAME] = currentException.GetType().ToString();

            List<string> allExceptionTypes = new List<string>();
            // For an InvalidOperationException wrapping an IOException, the list becomes those two
            // full type names in that order.
            for (var exLevel = currentException; exLevel != null; exLevel = exLevel.InnerException)
            {
                allExceptionTypes.Add(exLevel.GetType().ToString());
            }
            sendingException.Data[ALL_EXCEPTIONS_TYPES_KEY_NAME] = allExceptionTypes;

            return sendingException;
        }

        #endregion
    }
}
