using System;
using System.IO;
using System.Drawing;
using System.Reflection;
using Peldatro;
using Peldatro.ExcelWrapper;

using Excel = Microsoft.Office.Interop.Excel;
using Microsoft.Office.Interop.Excel;
using System.Runtime.InteropServices;

namespace Peldatro.ExcelWrapper
{
	/// <summary>
	/// Класс реализующий работу с Excel-отчетом
	/// </summary>
	public class Report : IDisposable
	{
		#region PRIVATE FIELDS
		/// <summary>
		/// Excel-приложение
		/// </summary>
		private Microsoft.Office.Interop.Excel.ApplicationClass excelApp;

		/// <summary>
		/// Excel-книга
		/// </summary>
		private  Microsoft.Office.Interop.Excel.Workbook excelBook;

		/// <summary>
		/// Excel-страница
		/// </summary>
		private Microsoft.Office.Interop.Excel._Worksheet excelWorksheet;

		/// <summary>
		/// if true приложение Excel не будет вызываться для записи
		/// </summary>
		private bool readOnly = false;
		#endregion

		#region PRIVATE CONSTANTS
		/// <summary>
		/// Объект неопределенного типа
		/// </summary>
		private static readonly Object missing = System.Reflection.Missing.Value;
		#endregion

		#region CONSTRUCTORS
		/// <summary>
		/// Конструктор класса Report
		/// </summary>
		/// <param name="reportName">Имя отчета</param>
		public Report(string reportName) : this (reportName, false)
		{}

		private string reportName = string.Empty;
		private string templateName = string.Empty;

		/// <summary>
		/// Конструктор класса Report
		/// </summary>
		/// <param name="reportName">Имя отчета</param>
		/// <param name="readOnly">true - файл открывается только для чтения и не сохраняется</param>
		public Report(string reportName, bool readOnly)
		{
			//Имя создаваемого отчета
			this.reportName = reportName;
			//Только чтение если true
			this.readOnly = readOnly;
		}
		/// <summary>
		/// Конструктор класса Report
		/// </summary>
		/// <param name="reportName">Имя создаваемого отчета</param>
		/// <param name="templateName">Имя файла шаблона отчета</param>
		public Report(string reportName, string templateName)
		{
			// A null name fails here with NullReferenceException from Trim, and a blank name
			// throws the class's own exception.
			if ((reportName.Trim().Length == 0))
			{
				throw new ReportTemplateFolderNotDefinedException();
			}

			// An empty template name is allowed and means a blank new workbook. A non-empty name
			// must point to an existing file.
			if (((templateName.Trim().Length > 0) && (!File.Exists(templateName))))
			{
				throw new ReportTemplateNotFoundException(templateName);
			}
			//Имя создаваемого отчета
			this.reportName = reportName;
			//Шаблон отчета
			this.templateName = templateName;
		}
		#endregion

		#region PUBLIC METHODS
		/// <summary>
		/// Открытие готового файла
		/// </summary>
		public void Open()
		{
			// In read-only mode the report file itself is opened and never saved. Otherwise the
			// template, or a blank workbook, is opened and saved to reportName on Close.
			if (readOnly)
			{
				OpenExistSheet(1);
			}
			else
			{
				OpenSheet(1);
			}
		}

		/// <summary>
		/// Открытие шаблона отчета
		/// </summary>
		/// <param name="sheet">Page</param>
		private void OpenSheet(int sheet)
		{
			//Open Excel Application
			try
			{
                this.excelApp = new ApplicationClass();
                
                // Alerts are turned off so overwrite prompts and other dialogs never block an
                // unattended Excel.
                this.excelApp.AlertBeforeOverwriting = false;
				this.excelApp.DisplayAlerts = false;
			}
			catch(Exception ex)
			{
				throw new ExcelCallException(ex);
			}
            

            //Open template file
            try
            {
                if (templateName.Trim().Length > 0)
                {
                    this.excelBook = this.excelApp.Workbooks._Open(templateName, 0,
                        false, 6, "", "", false, Microsoft.Office.Interop.Excel.XlPlatform.xlWindows, " ", true, true, 0, false);
                }
                else
                {
                    this.excelBook = this.excelApp.Workbooks.Add(missing);
                    
                }

                // Worksheets are numbered from 1.
                this.excelWorksheet = this.excelBook.Worksheets[sheet] as _Worksheet;
            }
            catch (Exception ex)
            {
                this.excelApp.Quit();
                Marshal.ReleaseComObject(this.excelApp);
                this.excelApp = null;
                this.excelBook = null;
                throw new ReportTemplateOpenException(templateName, ex);
            }
		}

		/// <summary>
		/// Открытие Excel-Файла
		/// </summary>
		/// <param name="sheet"></param>
		private void OpenExistSheet(int sheet)
		{
			//Open Excel Application
			try
			{
                this.excelApp = new ApplicationClass();
                this.excelApp.AlertBeforeOverwriting = false;
				this.excelApp.DisplayAlerts = false;
			}
			catch(Exception ex)
			{
				throw new ExcelCallException(ex);
			}

			//Open template file
			try
			{
				// The third argument opens the file writable even in read-only mode; only the save
				// in Close is skipped.
				this.excelBook = this.excelApp.Workbooks._Open(reportName, 0,
					false, 6, "", "", false, Microsoft.Office.Interop.Excel.XlPlatform.xlWindows, " ", true, true, 0, false);

                 this.excelWorksheet = this.excelBook.Worksheets[sheet] as _Worksheet;
			}
			catch(Exception ex)
			{
				this.excelApp.Quit();
				Marshal.ReleaseComObject(this.excelApp);
				this.excelApp = null;
				this.excelBook = null;
				throw new ExcelFileOpenException(reportName, ex);
			}
		}
		#endregion

		#region PUBLIC METHODS FOR EMAC'S
		/// <summary>
		/// Чтение значения ячейки 
		/// </summary>
		/// <param name="range">Адрес ячейки или диапазона</param>
		/// <returns>Значение ячейки</returns>
		public object GetCellValue(string range)
		{
            object val = null;

			if (this.excelWorksheet == null)
			{
				// Any read or write opens the workbook on first use. After Close the worksheet is
				// null again, so a later call starts a new Excel instance.
				this.Open();
			}

            if (range.Trim().Length > 0)
            {
                // A multi-cell range returns a 1-based object[,]. A blank address returns null
                // without reading anything.
                val = excelWorksheet.get_Range(range, missing).get_Value(System.Reflection.Missing.Value);
            }

            return val;
		
        }

        /// <summary>
        /// Запись значений в ячейки Excel
        /// </summary>
        /// <param name="values">Двумерный массив значений (Address of Range, Value)</param>
        public void SetCellValue(object[,] values)
        {
            // Each row holds an address string and a value. A non-string address throws
            // InvalidCastException.
            for (int i = 0; i < values.GetLength(0); i++)
                this.SetCellValue((string)values[i, 0], values[i, 1]);
        }

        /// <summary>
        /// Запись значения в ячейку Excel
        /// </summary>
        /// <param name="range">Адрес ячейки Excel</param>
        /// <param name="value">Значение ячейки</param>
        public void SetCellValue(string range, Object value)
        {
            if (excelWorksheet == null)
            {
                Open();
            }

            if ((range.Trim().Length > 0) && (value != null))
            {
                // Null values are skipped. Values are written through ToString, so numbers and
                // dates are formatted with the current culture.
                excelWorksheet.get_Range(range, missing).Value2 = value.ToString();
            }
        }

        /// <summary>
        /// Запись формулы в ячейку Excel
        /// </summary>
        /// <param name="range">Адрес ячейки Excel</param>
        /// <param name="formula">Формула</param>
        public void SetCellFormula(string range, string formula)
        {
            if (excelWorksheet == null)
            {
                Open();
            }

            if(range.Trim().Length > 0)
            {
                excelWorksheet.get_Range(range, missing).Formula = formula;
            }
        }

        /// <summary>
        /// Подчеркивание на выбранных ячейках
        /// </summary>
        /// <param name="range">диапазон ячеек</param>
        /// <param name="borderIndex">границы</param>
        /// <param name="lineStyle">тип линии</param>
        public void UnderlineCell(string range, string borderIndex, int lineStyle)
        {
            if (excelWorksheet == null)
            {
                Open();
            }

            if (range.Trim().Length > 0)
            {
                // The name must match an XlBordersIndex member exactly, such as "xlEdgeBottom".
                // Otherwise Enum.Parse throws ArgumentException.
                Microsoft.Office.Interop.Excel.XlBordersIndex bi  = (XlBordersIndex)Enum.Parse(typeof(XlBordersIndex), borderIndex);

                excelWorksheet.get_Range(range, missing).Borders[bi].LineStyle = lineStyle;
            }
        }
        
        /// <summary>
        /// Вставить строчку
        /// </summary>
        /// <param name="range">s:e</param>
        public void InsertRow(string range)
        {
            if (excelWorksheet == null)
            {
                Open();
            }

            if (range.Trim().Length > 0)
            {
                Microsoft.Office.Interop.Excel.Range r = excelWorksheet.get_Range(range, missing);
                // Existing cells move down, and the new cells take their format from the cells
                // above or to the left. An address like "5:5" inserts a whole row.
                r.Insert(XlInsertShiftDirection.xlShiftDown, XlInsertFormatOrigin.xlFormatFromLeftOrAbove);
            }
        }

        /// <summary>
        /// Удалить строчку
        /// </summary>
        /// <param name="range">Адрес выбранной строчки</param>
        public void DeleteRow(string range)
        {
            if (excelWorksheet == null)
            {
                Open();
            }

            if (range.Trim().Length > 0)
            {
                Microsoft.Office.Interop.Excel.Range r = excelWorksheet.get_Range(range, missing);
                r.Delete(XlDeleteShiftDirection.xlShiftUp);
            }
        }

        ///Скопировать строчку из sourceNum в targetNum
        public void CloneRow(int sourceNum, int targetNum)
        {
        }
    
        public void SetCellBColor(Color color, string range)
        {
            if (excelWorksheet == null)
            {
                Open();
            }

            if (range.Trim().Length > 0)
            {
                Microsoft.Office.Interop.Excel.Range r = excelWorksheet.get_Range(range, missing);
                r.Interior.PatternColorIndex = XlColorIndex.xlColorIndexAutomatic;
                r.Interior.Pattern = XlPattern.xlPatternSolid;

                // Excel stores colours as R + G*256 + B*65536, so red and blue are swapped before
                // ToArgb and its alpha byte is masked off. Red (255,0,0) becomes FromArgb(0,0,255),
                // whose low 24 bits are 0x0000FF = 255, which Excel reads as red.
                Color excelColor = Color.FromArgb(color.B, color.G, color.R);

                r.Interior.Color = excelColor.ToArgb() & 0xFFFFFF;
                r.Interior.TintAndShade = 0;
                r.Interior.PatternTintAndShade = 0;
            }
        }
        #endregion

        #region PUBLIC METHODS FOR EMAC'S
        /// <summary>
        /// Завершение работы с отчетом
        /// </summary>
		public void Close()
		{
			// Закрываем книгу Excel 
			// при этом приложение не завершается
			// и оболочка Excel остается доступной
			try
			{
			if (!readOnly && excelBook != null && reportName.Trim().Length > 0)
			{
				// Any earlier file at the report path is removed first, so SaveAs writes a new
				// file in Excel 97–2003 format (xlExcel8) with shared access. A copy of the
				// earlier file is kept until the save succeeds.
				string backupName = null;
				if (File.Exists(reportName))
				{
					backupName = Path.GetTempFileName();
					File.Copy(reportName, backupName, true);
					File.Delete(reportName);
				}

				try
				{
                excelBook.SaveAs(reportName,
                    Microsoft.Office.Interop.Excel.XlFileFormat.xlExcel8,
                    string.Empty, string.Empty, false, false, 
                    Microsoft.Office.Interop.Excel.XlSaveAsAccessMode.xlShared, false, false, missing, missing, missing);
				}
				catch
				{
					if (backupName != null)
					{
						File.Copy(backupName, reportName, true);
					}
					throw;
				}
				finally
				{
					if (backupName != null)
					{
						File.Delete(backupName);
					}
				}
			}
			}
			finally
			{

			// The worksheet is released before Excel quits. Passing true to GetTotalMemory forces
			// a full garbage collection, which frees the remaining runtime wrappers so the Excel
			// process can exit.
			if(excelWorksheet != null)
			{
				Marshal.ReleaseComObject (excelWorksheet);	
				GC.GetTotalMemory(true);
				excelWorksheet = null;
			}
	
			// Если все объекты Excel были созданы, от нужно правильно их закрыть
			// иначе  Excel останется в памяти, как запущенный процесс
			if (excelApp != null)
			{		
				// укажем, что необходимо закрыть Excel и выйти
				// после этого оболочка Excel закроется
                excelApp.Quit();

				// освободим все объекты
				Marshal.ReleaseComObject (excelApp);			
				GC.GetTotalMemory(true);
				excelBook = null;
				excelApp = null;
			}
			}
        }

        /// <summary>
        /// Visible does not open Excel. Before Open it reads false, and setting it has no effect.
        /// </summary>
        public bool Visible
        {
            get
            {
                if (excelBook == null)
                    return false;
                
                return excelBook.Application.Visible;
            }
            set
            {
                if (excelBook != null)
                    excelBook.Application.Visible = value;
            }
        }
		#endregion
        #region IDisposable Members

        /// <summary>
        /// Close is repeatable: after the first call the Excel fields are null, so a second call
        /// neither saves nor releases anything.
        /// </summary>
        public void Dispose()
        {
            Close();
        }
        
        #endregion
    }
}
