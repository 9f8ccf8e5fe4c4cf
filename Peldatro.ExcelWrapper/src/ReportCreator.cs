/*
 * Builds an Excel report by starting Excel through COM, opening a template or a blank workbook,
 * writing values pulled from a caller's callback into the first worksheet, and saving the result
 * as an Excel 97-2003 workbook. The callback is called repeatedly until it returns false, each
 * call supplying one cell address and value. Excel is quit and its COM object released whether or
 * not filling succeeds.
 */
using System;
using Microsoft.Office.Interop.Excel;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
namespace Peldatro.ExcelWrapper
{
    /// <summary>
    /// Returning false ends the loop; on a true call, a blank range or null value is skipped rather
    /// than written.
    /// </summary>
    public delegate bool GetNextValueDelegate(out string range, out object value);

    public class ReportCreator
    {
        /// <summary>
        /// Passed for optional COM arguments to mean the argument is not supplied.
        /// </summary>
        private static readonly object missing = Missing.Value;	
        public ReportCreator()
        {
        }

		public static void CreateReportByTemplate(string reportFileName, string templateFileName, GetNextValueDelegate callbackFunc)
		{
			if(reportFileName.Trim().Length==0)
                throw new ReportTemplateFolderNotDefinedException();
			
			if(templateFileName.Trim().Length>0)
				if(!File.Exists(templateFileName))
					throw new ReportTemplateNotFoundException(templateFileName);
			
			ApplicationClass application; 
			
			try
			{
				application = new ApplicationClass();
				application.AlertBeforeOverwriting = false;
				// Both are switched off so overwrite and other prompts cannot block the unattended
				// automation.
				application.DisplayAlerts = false;
			}
			catch(Exception ex)
			{
				throw new ExcelCallException(ex);
			}
			
			try
			{
				Workbook workbook = null;

                try {
                    if (templateFileName.Trim().Length > 0) 
                        workbook = application.Workbooks.Open(templateFileName, 0, false, 6, "", "", false, XlPlatform.xlWindows, " ", true, true, 0, false, true, false);
                    else 
                    		workbook = application.Workbooks.Add(missing);
                }
                catch (Exception ex)  
                {
					throw new ReportTemplateOpenException(templateFileName, ex);
				}
				
                try 
                {
                    // Excel collections are 1-based, so index 1 is the first sheet.
                    Microsoft.Office.Interop.Excel._Worksheet worksheet = (Microsoft.Office.Interop.Excel._Worksheet)workbook.Worksheets[1];

                    string range = "";
                    object value = null;
                 
                    while (callbackFunc(out range, out value))
                    {
                        if ((range.Trim().Length > 0) && (value != null))
                            worksheet.get_Range(range, missing).Value2 = value.ToString(); 
                    } 
                }
                catch (Exception ex)  
                {
                    throw new ReportRowsCreatingException(workbook.Name, ex);
                }  
				finally
				{
					// Runs even when filling failed, so a partly filled workbook is still saved;
					// an existing report file is removed first.
					if(File.Exists(reportFileName))
						File.Delete(reportFileName);
					workbook.SaveAs(reportFileName, XlFileFormat.xlExcel8, "", "", false, false, XlSaveAsAccessMode.xlShared, false, false, missing, missing, missing);
					workbook = null;
				}
			}
			finally
			{
				application.Quit();
				Marshal.ReleaseComObject(application);
				// Forces a full garbage collection so released COM wrappers are finalized
				// promptly.
				System.GC.GetTotalMemory(true); 
			}
		}
    }
}
