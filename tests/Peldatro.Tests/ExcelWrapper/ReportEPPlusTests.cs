/*
 * Checks ReportEPPlus, the report writer used for the event log export. It builds a template
 * workbook with EPPlus, then makes the same calls the export makes: open, write cells, insert and
 * delete rows, colour cells, set a filter and close. It reads the output back to compare values,
 * colours and positions, and checks that the template itself is left unchanged. A second test
 * checks that a missing template is refused.
 */
using System;
using System.Drawing;
using System.IO;
using OfficeOpenXml;
using Peldatro.ExcelWrapper;
using Xunit;

namespace Peldatro.Tests.ExcelWrapperTests
{
    public class ReportEPPlusTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "report-" + Guid.NewGuid().ToString("N"));

        public ReportEPPlusTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        [Fact]
        public void WritesRowsIntoACopyOfTheTemplateAsTheEventLogExportDoes()
        {
            // The template has a title in A1 and a footer in A7, so the row shifts can be seen in
            // the output.
            string template = Path.Combine(dir, "EventLogTemplate_en.xls");
            using (var package = new ExcelPackage())
            {
                ExcelWorksheet sheet = package.Workbook.Worksheets.Add("Log");
                sheet.Cells["A1"].Value = "Event log";
                sheet.Cells["A7"].Value = "end of report";
                package.SaveAs(new FileInfo(template));
            }
            string report = Path.Combine(dir, "EventLog_010124.xls");

            // The calls LogViewer's export makes: a spare row is inserted under each written row
            // and the last one is deleted.
            ReportBase reportBase = new ReportEPPlus(report, template);
            reportBase.Open();
            reportBase.SetCellValue("A5", "Date");
            // Worked trace: at row 6, row 7 is inserted and the footer moves to A8; at row 7, row
            // 8 is inserted and the footer moves to A9; deleting the spare row 8 brings it back to
            // A8.
            int row = 6;
            foreach (Color color in new[] { Color.Red, Color.Blue })
            {
                reportBase.InsertRow((row + 1) + ":" + (row + 1));
                reportBase.SetCellValue("A" + row, "event " + row);
                reportBase.SetCellBColor(color, "A" + row + ":D" + row);
                row++;
            }
            reportBase.DeleteRow(row + ":" + row);
            reportBase.SetCellAutoFilter("A5:D5", true);
            reportBase.Close();

            using (var package = new ExcelPackage(new FileInfo(report)))
            {
                ExcelWorksheet sheet = package.Workbook.Worksheets[1];
                Assert.Equal("Event log", sheet.Cells["A1"].Value);
                Assert.Equal("event 6", sheet.Cells["A6"].Value);
                Assert.Equal("event 7", sheet.Cells["A7"].Value);
                Assert.Equal("end of report", sheet.Cells["A8"].Value);
                Assert.Equal("FFFF0000", sheet.Cells["D6"].Style.Fill.BackgroundColor.Rgb);
                Assert.Equal("FF0000FF", sheet.Cells["A7"].Style.Fill.BackgroundColor.Rgb);
                Assert.Equal("A5:D5", sheet.AutoFilterAddress.Address);
            }
            // The template must not change: the rows are written into a copy of it.
            Assert.Null(new ExcelPackage(new FileInfo(template)).Workbook.Worksheets[1].Cells["A6"].Value);
        }

        [Fact]
        public void AMissingTemplateIsRefusedWithItsName()
        {
            string template = Path.Combine(dir, "none.xls");

            // The constructor itself throws, before Open is called.
            var ex = Assert.Throws<ReportTemplateNotFoundException>(() => new ReportEPPlus(Path.Combine(dir, "out.xls"), template));

            Assert.Contains(template, ex.Message);
        }
    }
}
