using System;
using System.Drawing;
using System.Reflection;
using System.IO;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.ExcelWrapper
{
    /// <summary>
    /// Describes the line style options for borders.
    /// </summary>
    public enum BordersLineStyleEnum
    {
        /// <summary>
        /// Continuous line.
        /// </summary>
        Continuous,
        /// <summary>
        /// Dash.
        /// </summary>
        Dash,
        /// <summary>
        /// Dash Dot.
        /// </summary>
        DashDot,
        /// <summary>
        /// Dash Dot Dot.
        /// </summary>
        DashDotDot,
        /// <summary>
        /// Dot.
        /// </summary>
        Dot,
        /// <summary>
        /// Double line.
        /// </summary>
        Double,
        /// <summary>
        /// No line.
        /// </summary>
        LineStyleNone,
        /// <summary>
        /// SlantDashDot.
        /// </summary>
        SlantDashDot
    }

    /// <summary>
    /// Describes which border of the cell range to set.
    /// </summary>
    public enum BordersIndexEnum
    {
        DiagonalDown,
        DiagonalUp,
        EdgeBottom,
        EdgeLeft,
        EdgeRight,
        EdgeTop
    }

    public abstract class ReportBase : IDisposable
    {
        protected bool readOnly = false;
        protected static readonly object missing = Missing.Value;
        protected string reportName = string.Empty;
        protected string templateName = string.Empty;

        /// <summary>
        /// Constructor
        /// </summary>
        public ReportBase(string reportName) : this(reportName, false) { }

        /// <summary>
        /// Constructor
        /// </summary>
        public ReportBase(string reportName, string templateName)
        {
            if (reportName.Trim().Length == 0)
                throw new ReportTemplateFolderNotDefinedException();

            if (templateName.Trim().Length > 0 && !File.Exists(templateName))
                throw new ReportTemplateNotFoundException(templateName);

            this.reportName = reportName;
            this.templateName = templateName;
        }
        /// <summary>
        /// Constructor
        /// </summary>
        public ReportBase(string reportName, bool readOnly)
        {
            this.reportName = reportName;
            this.readOnly = readOnly;
        }

        /// <summary>
        /// Opens the first sheet. 
        /// If no template was specified, a new workbook and worksheet are created and selected.
        /// If the report was specified as readOnly, the existing sheet is opened.
        /// </summary>
        public void Open()
        {
            if (readOnly)
                OpenExistSheet(1);
            else
                OpenSheet(1);
        }
        public abstract void OpenSheet(int sheet);
        public abstract void OpenExistSheet(int sheet);

        public abstract object GetCellValue(string range);
        public abstract void SetCellValue(object[,] values);
        public abstract void SetCellValue(string range, object value);
        public abstract void SetCellFormula(string range, string formula);
        /// <summary>
        /// Underlines a single cell or a range of cells using Borders.LineStyle.
        /// </summary>
        /// <param name="range">The range of cells.</param>
        /// <param name="borderIndex">Specifies the border to set.</param>
        /// <param name="lineStyle">Specifies the line style of the specified border.</param>
        public abstract void UnderlineCell(string range, BordersIndexEnum borderIndex, BordersLineStyleEnum lineStyle);
        public abstract void SetCellBColor(Color color, string range);
        public abstract void SetCellAutoFilter(string range, bool filterSwitch);
        public abstract void InsertRow(string range);
        public abstract void DeleteRow(string range);
        public abstract void CloneRow(int sourceNum, int targetNum);

        public abstract void Close();
        public abstract bool Visible { get; set; }

        public void Dispose()
        {
            this.Close();
        }
    }
}
