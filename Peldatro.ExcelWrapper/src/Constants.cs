/*
 * Exposes Excel interop enum values in the numeric or text form the wrapper passes around, offers
 * a check for whether Excel is registered on the machine, and defines the report exceptions. Each
 * exception takes its message from ErrorMessages, formatting in template or parameter names where
 * its constructor receives them, and can wrap an inner exception as the cause. All derive from
 * BaseApplicationException and carry the protected serialization constructor that serializable
 * exceptions need to be rebuilt after crossing a serialization boundary.
 */
using Microsoft.Office.Interop.Excel;
using System;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.ExcelWrapper
{
    public class Constants
    {

        #region 'Constants'

        /// <summary>
        /// Convert.ToInt32 on an enum yields its underlying number, so this holds the numeric
        /// line-style code rather than the enum value itself.
        /// </summary>
        public static int xlContinuous = Convert.ToInt32(XlLineStyle.xlContinuous);

        /// <summary>
        /// Convert.ToString on an enum yields the member's name, so this and the other edge fields
        /// hold text such as "xlEdgeBottom", not a numeric index.
        /// </summary>
        public static string xlEdgeBottom = Convert.ToString(XlBordersIndex.xlEdgeBottom);

        public static string xlEdgeLeft = Convert.ToString(XlBordersIndex.xlEdgeLeft);

        public static string xlEdgeRight = Convert.ToString(XlBordersIndex.xlEdgeRight);

        public static string xlEdgeTop = Convert.ToString(XlBordersIndex.xlEdgeTop);

        /// <summary>
        /// Same name-as-text conversion as the edge fields, here for the insert format origins and
        /// the shift direction below.
        /// </summary>
        public static string xlFormatFromLeftOrAbove = Convert.ToString(XlInsertFormatOrigin.xlFormatFromLeftOrAbove);

        public static string xlFormatFromRightOrBelow = Convert.ToString(XlInsertFormatOrigin.xlFormatFromRightOrBelow);

        public static string xlShiftDown = Convert.ToString(XlInsertShiftDirection.xlShiftDown);

        /// <summary>
        /// Looks up the Excel.Application COM ProgID on every access; a null type means Excel is
        /// not registered, and the check itself starts no Excel instance.
        /// </summary>
        public static bool IsExcelInstalled => Type.GetTypeFromProgID("Excel.Application") != null;

        #endregion

    }

  
   /// <summary>
   /// Takes a fixed message with no format arguments; the inner-exception overload keeps the
   /// underlying cause for diagnosis.
   /// </summary>
   [Serializable]
    public class ReportTemplateNotDefinedException : BaseApplicationException 
    {
        public ReportTemplateNotDefinedException() : base(ErrorMessages.ReportTemplateNotDefinedException) { }

        public ReportTemplateNotDefinedException(Exception inner) : base(ErrorMessages.ReportTemplateNotDefinedException, inner) { }

        /// <summary>
        /// Rebuilds the exception from serialized data through the base class; each exception below
        /// repeats this constructor for the same reason.
        /// </summary>
        protected ReportTemplateNotDefinedException(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
    
    [Serializable]
    public class RequiredDataNotAccessibleException:BaseApplicationException
    {
        public RequiredDataNotAccessibleException() : base(ErrorMessages.RequiredDataNotAccessibleException) { }

        public RequiredDataNotAccessibleException(Exception inner) : base(ErrorMessages.RequiredDataNotAccessibleException, inner) { }

        protected RequiredDataNotAccessibleException(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
    
    [Serializable]
    public class UnknownReportTemplateException:BaseApplicationException
    {
        /// <summary>
        /// The template name is formatted into the ErrorMessages text so the message says which
        /// template was not recognised.
        /// </summary>
        public UnknownReportTemplateException(string templateName) : base(String.Format(ErrorMessages.UnknownReportTemplateException, templateName)) { }
    
        public UnknownReportTemplateException(string templateName, Exception inner) : base(String.Format(ErrorMessages.UnknownReportTemplateException, templateName), inner) { }

        protected UnknownReportTemplateException(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
    
    [Serializable]
    public class DataSelectException:BaseApplicationException
    {
        public DataSelectException() : base(ErrorMessages.DataSelectException) { }

        public DataSelectException(Exception inner) : base(ErrorMessages.DataSelectException, inner) { }

        protected DataSelectException(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }

    
    [Serializable]
    public class ObligatoryReportParameterNotFoundException:BaseApplicationException
    {
        /// <summary>
        /// Formats the template name as the first argument and the parameter name as the second, so
        /// the message names both the template and the missing parameter.
        /// </summary>
        public ObligatoryReportParameterNotFoundException(string templateName, string parameterName) : base(String.Format(ErrorMessages.ObligatoryReportParameterNotFoundException, templateName, parameterName)) { }
    
        public ObligatoryReportParameterNotFoundException(string templateName, string parameterName, Exception inner) : base(String.Format(ErrorMessages.ObligatoryReportParameterNotFoundException, templateName, parameterName), inner) { }

        protected ObligatoryReportParameterNotFoundException(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class UnknownParametersValueException : BaseApplicationException
    {
        /// <summary>
        /// The value's ToString result is the first format argument and the parameter name the
        /// second, the reverse of this constructor's own parameter order.
        /// </summary>
        public UnknownParametersValueException(string parameterName, object parameterValue) :
            base(String.Format(ErrorMessages.UnknownParametersValueException, parameterValue.ToString(), parameterName)) { }

        public UnknownParametersValueException(string parameterName, object parameterValue, Exception inner) :
        base(String.Format(ErrorMessages.UnknownParametersValueException, parameterValue.ToString(), parameterName), inner) { }

        protected UnknownParametersValueException(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class ReportRowsCreatingException : BaseApplicationException
    {
        /// <summary>
        /// ReportCreator passes the open workbook's Name here when writing cell values fails.
        /// </summary>
        public ReportRowsCreatingException(string templateName) : base(String.Format(ErrorMessages.ReportRowsCreatingException, templateName)) { }
    
        public ReportRowsCreatingException(string templateName, Exception inner) : base(String.Format(ErrorMessages.ReportRowsCreatingException, templateName), inner) { }

        protected ReportRowsCreatingException(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
