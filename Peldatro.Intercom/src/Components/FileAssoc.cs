using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

using Microsoft.ApplicationBlocks.ExceptionManagement;
using OEMResources;
using Peldatro.Intercom.Forms;

namespace Peldatro.Intercom.Components
{
    /// <summary>
    /// Opens files with the program the desktop associates with them.
    /// </summary>
    public static class FileAssoc
    {
        /// <summary>
        /// Opens the user manual beside the program; without a PDF viewer tells where to get one.
        /// </summary>
        public static void OpenPdfDoc(Form owner)
        {
            try
            {
                Process.Start(Path.Combine(Application.StartupPath, Items.ManualName));
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception(ErrorMessages.NoDefaultPDFViewer, ex));
                MsgBox.Show(owner, Messages.PDFViewerIsDownloadableFrom, MsgBoxLevel.Warning);
            }
        }
    }
}
