using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.DeviceSettings.WinForms
{
    /// <summary>
    /// Published for a DataError of the preset grids; the message names the error contexts.
    /// </summary>
    [Serializable]
    public class DataGridViewDataError : BaseApplicationException
    {
        public DataGridViewDataError(string context, Exception inner)
            : base("DataGridView data error: " + context, inner)
        { }

        protected DataGridViewDataError(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
