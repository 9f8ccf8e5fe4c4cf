/*
 * Exception for a failed update of a person's settings. It carries the person id and an
 * UpdatePersonErrors value, and its message embeds the numeric code, a detail text and an optional
 * person description. The numeric code is kept only in the message. Both properties are written to
 * and read from serialization data under fixed keys.
 */
using System;
using System.Runtime.Serialization;
using System.Text;

namespace Peldatro.BSeries
{
    [Serializable]
    public class SetPersonSettingsException : Microsoft.ApplicationBlocks.ExceptionManagement.BaseApplicationException
    {
        public UpdatePersonErrors ErrorCode { get; }
        public int PersonID { get; }

        public SetPersonSettingsException(Int32 code, UpdatePersonErrors error, string detail, int personID, string personDescription)
            : base(FormatMessage(code, detail, personDescription))
        {
            PersonID = personID;
            ErrorCode = error;
        }

        /// <summary>
        /// Uses ErrorCode Undefined and an empty detail, which gives a message such as Code=5,
        /// Detail="".
        /// </summary>
        public SetPersonSettingsException(Int32 code, int personID, string personDescription)
            : this(code, UpdatePersonErrors.Undefined, string.Empty, personID, personDescription)
        {
        }

        /// <summary>
        /// These keys must match the ones written in GetObjectData, or deserialization fails to
        /// find the values.
        /// </summary>
        protected SetPersonSettingsException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            ErrorCode = (UpdatePersonErrors)info.GetValue("SetPersonSettingsException.ErrorCode", typeof(UpdatePersonErrors));
            PersonID = info.GetInt32("SetPersonSettingsException.PersonID");
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("SetPersonSettingsException.ErrorCode", ErrorCode, typeof(UpdatePersonErrors));
            info.AddValue("SetPersonSettingsException.PersonID", PersonID);
        }

        /// <summary>
        /// For code 3, detail "busy" and description "id 7" the result is Code=3, Detail="busy", id
        /// 7. An empty description is skipped, but null is not equal to "" and appends a trailing
        /// ", ".
        /// </summary>
        private static string FormatMessage(int code, string detail, string personDescription)
        {
            var builder = new StringBuilder();
            builder.AppendFormat("Code={0}", code);
            builder.AppendFormat(", Detail=\"{0}\"", detail);
            if (personDescription != "")
            {
                builder.AppendFormat(", {0}", personDescription);
            }

            return builder.ToString();
        }
    }
}
