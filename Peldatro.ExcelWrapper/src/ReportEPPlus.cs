using System;
using System.Drawing;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System.IO;
using OfficeOpenXml;
using OfficeOpenXml.Style;

namespace Peldatro.ExcelWrapper
{
    /// <summary>
    /// Generic wrapper class for Excel report generation using EPPlus
    /// </summary>
    public class ReportEPPlus : ReportBase
    {
        /// <summary>
        /// Excel package object
        /// </summary>
        private ExcelPackage excelBook = null;

        /// <summary>
        /// Excel worksheet object
        /// </summary>
        private ExcelWorksheet excelWorksheet = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public ReportEPPlus(string reportName)
            : base(reportName)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ReportEPPlus(string reportName, string templateName)
            : base(reportName, templateName)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ReportEPPlus(string reportName, bool readOnly)
            : base(reportName, readOnly)
        {
        }

        /// <summary>
        /// Opens the specified sheet of the template.  If no template was specified, a new workbook is created.
        /// If the template cannot be opened, an error will be thrown.
        /// </summary>
        /// <param name="sheet">The sheet number to open</param>
        public override void OpenSheet(int sheet)
        {
            try
            {
                if (templateName.Trim().Length > 0)
                {
                    OpenExistSheet(sheet);
                }
                else
                {
                    // Create a new workbook with a single worksheet.
                    excelBook = new ExcelPackage();
                    excelWorksheet = excelBook.Workbook.Worksheets.Add("Report");
                }

            }
            catch (Exception ex)
            {
                throw new ReportTemplateOpenException(templateName, ex);
            }
        }

        /// <summary>
        /// Open an exist Sheet
        /// </summary>
        public override void OpenExistSheet(int sheet)
        {
            try
            {
                FileInfo fileInfo = new FileInfo(templateName);
                excelBook = new ExcelPackage(fileInfo, false);
                if (excelBook?.Workbook?.Worksheets != null && excelBook.Workbook.Worksheets.Count > 0)
                {
                    excelWorksheet = excelBook.Workbook.Worksheets[sheet];
                }
            }
            catch (Exception ex)
            {
                throw new ExcelFileOpenException(reportName, ex);
            }
        }

        /// <summary>
        /// Closes the worksheet.  If the worksheet should be saved (not read only)
        /// then it saves the workbook to the report file.
        /// </summary>
        public override void Close()
        {
            if (!readOnly && excelBook != null && reportName.Trim().Length > 0)
            {
                if (File.Exists(reportName))
                {
                    File.Delete(reportName);
                }
                excelBook.SaveAs(new FileInfo(reportName));
            }

            if (excelWorksheet != null)
            {
                excelWorksheet.Dispose();
                excelWorksheet = null;
            }

            if (excelBook != null)
            {
                excelBook.Dispose();
                excelBook = null;
            }
        }

        public override bool Visible
        {
            get => throw new NotSupportedException();
            set => throw new NotSupportedException();
        }

        /// <summary>
        /// Gets the value of the specified cell
        /// </summary>
        public override object GetCellValue(string range)
        {
            object cellValue = null;
            if (this.excelWorksheet == null)
            {
                Open();
            }

            if (range.Trim().Length > 0)
            {
                cellValue = this.excelWorksheet.Cells[range].Value;
            }

            return cellValue;
        }

        /// <summary>
        /// Sets the values of the cells, where { "A1", "Test1", "A2", "Test2" }
        /// </summary>
        /// <param name="values">The values to place in the cells</param>
        public override void SetCellValue(object[,] values)
        {
            for (int i = 0; i < values.GetLength(0); i++)
            {
                this.SetCellValue((string)values[i, 0], values[i, 1]);
            }
        }

        /// <summary>
        /// Sets the cell to the specified value
        /// </summary>
        /// <param name="range">The cell to update</param>
        /// <param name="value">The string to update the cells with</param>
        public override void SetCellValue(string range, object value)
        {
            if (this.excelWorksheet == null)
            {
                Open();
            }

            if (range.Trim().Length > 0 && value != null)
            {
                this.excelWorksheet.Cells[range].Value = value.ToString();
            }
        }

        /// <summary>
        /// Sets the formula of the specified cell
        /// </summary>
        /// <param name="range">The cell to update</param>
        /// <param name="formula">The formula to update the cells with</param>
        public override void SetCellFormula(string range, string formula)
        {
            if (this.excelWorksheet == null)
            {
                Open();
            }

            if (range.Trim().Length > 0)
            {
                this.excelWorksheet.Cells[range].Formula = formula;
            }
        }

        /// <summary>
        /// Underlines a single cell or a range of cells using Borders.LineStyle.
        /// </summary>
        /// <param name="range">The range of cells.</param>
        /// <param name="borderIndex">Specifies the border to set.</param>
        /// <param name="lineStyle">Specifies the line style of the specified border.</param>
        public override void UnderlineCell(string range, BordersIndexEnum borderIndex, BordersLineStyleEnum lineStyle)
        {
            if (this.excelWorksheet == null)
            {
                Open();
            }

            if (range.Trim().Length > 0)
            {
                ExcelRange excelRange = this.excelWorksheet.Cells[range];
                ExcelBorderStyle borderStyle;
                switch (lineStyle)
                {
                    case BordersLineStyleEnum.Continuous:
                        borderStyle = ExcelBorderStyle.Thin;
                        break;
                    case BordersLineStyleEnum.Dash:
                        borderStyle = ExcelBorderStyle.Dashed;
                        break;
                    case BordersLineStyleEnum.DashDot:
                        borderStyle = ExcelBorderStyle.DashDot;
                        break;
                    case BordersLineStyleEnum.DashDotDot:
                        borderStyle = ExcelBorderStyle.DashDotDot;
                        break;
                    case BordersLineStyleEnum.Dot:
                        borderStyle = ExcelBorderStyle.Dotted;
                        break;
                    case BordersLineStyleEnum.Double:
                        borderStyle = ExcelBorderStyle.Double;
                        break;
                    case BordersLineStyleEnum.LineStyleNone:
                        borderStyle = ExcelBorderStyle.None;
                        break;
                    default:
                        borderStyle = ExcelBorderStyle.Thin;
                        break;
                }

                switch (borderIndex)
                {
                    case BordersIndexEnum.DiagonalDown:
                        excelRange.Style.Border.Diagonal.Style = borderStyle;
                        excelRange.Style.Border.DiagonalDown = true;
                        break;
                    case BordersIndexEnum.DiagonalUp:
                        excelRange.Style.Border.Diagonal.Style = borderStyle;
                        excelRange.Style.Border.DiagonalUp = true;
                        break;
                    case BordersIndexEnum.EdgeBottom:
                        excelRange.Style.Border.Bottom.Style = borderStyle;
                        break;
                    case BordersIndexEnum.EdgeLeft:
                        excelRange.Style.Border.Left.Style = borderStyle;
                        break;
                    case BordersIndexEnum.EdgeRight:
                        excelRange.Style.Border.Right.Style = borderStyle;
                        break;
                    case BordersIndexEnum.EdgeTop:
                        excelRange.Style.Border.Top.Style = borderStyle;
                        break;
                    default:
                        excelRange.Style.Border.BorderAround(borderStyle);
                        break;
                }
            }
        }

        /// <summary>
        /// set cell background color
        /// </summary>
        public override void SetCellBColor(Color color, string range)
        {
            if (this.excelWorksheet == null)
            {
                Open();
            }

            if (range.Trim().Length > 0)
            {
                ExcelRange excelRange = this.excelWorksheet.Cells[range];
                excelRange.Style.Fill.PatternType = ExcelFillStyle.Solid;
                excelRange.Style.Fill.BackgroundColor.SetColor(color);
            }
        }

        /// <summary>
        /// Setting the rage of cells to have Auto filter
        /// </summary>
        public override void SetCellAutoFilter(string range, bool filterSwitch)
        {
            if (this.excelWorksheet == null)
            {
                Open();
            }

            excelWorksheet.Cells[range].AutoFilter = filterSwitch;
        }

        /// <summary>
        /// Inserts new row before the specified row
        /// </summary>
        /// <param name="range">The range of cells</param>
        public override void InsertRow(string range)
        {
            if (this.excelWorksheet == null)
            {
                Open();
            }

            if (range.Trim().Length > 0)
            {
                ExcelRange excelRange = this.excelWorksheet.Cells[range];
                this.excelWorksheet.InsertRow(excelRange.Start.Row,
                                              excelRange.End.Row - excelRange.Start.Row + 1,
                                              excelRange.Start.Row - 1);
            }
        }

        /// <summary>
        /// Delete specified rows
        /// </summary>
        /// <param name="range">The range of cells.</param>
        public override void DeleteRow(string range)
        {
            if (this.excelWorksheet == null)
            {
                Open();
            }

            if (range.Trim().Length > 0)
            {
                ExcelRange excelRange = this.excelWorksheet.Cells[range];
                this.excelWorksheet.DeleteRow(excelRange.Start.Row,
                                              excelRange.End.Row - excelRange.Start.Row + 1);
            }
        }

        public override void CloneRow(int sourceNum, int targetNum)
        {
        }
    }
}
