/*
 * Shows one captured frame in a fixed dialog that resizes itself to the frame's aspect ratio, and
 * lets the user save the frame as a JPEG or print it. The form takes ownership of the bitmap
 * assigned to Picture. Title, PictureDirectory, FileName and the printer flag are read only when a
 * button is clicked. Both handlers do nothing without a picture and publish any failure through
 * ExceptionManager instead of letting it leave the click handler.
 */
using Peldatro.DifferentPublishExceptions;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;

namespace VideoSource
{
  public class FrameCaptureForm : Form
  {
    /// <summary>
    /// Owned by the form: the setter disposes a replaced bitmap and FormClosed disposes the last
    /// one, so callers must not dispose or reuse a bitmap they assigned.
    /// </summary>
    private Bitmap picture;
    private bool isDefaultPrinterUsed;
    private System.ComponentModel.IContainer components;
    private PictureBox pictureBox;
    private Button btnExit;
    private Button btnPrint;
    private Button btnSave;
    private FolderBrowserDialog folderBrowserDialog;
    /// <summary>
    /// An empty value means unset: saving asks for a folder when pictureDirectory is blank and
    /// builds a timestamp name when fileName is blank, and the title is printed only when
    /// non-empty.
    /// </summary>
    private string title = "";
    private string pictureDirectory = "";
    private string fileName = "";

    public Bitmap Picture {
      get { return picture; }
      set {
        if( picture != value ) {
          if( picture != null ) {
            picture.Dispose();
          }
          picture = value;
          Rectangle bounds = pictureBox.ClientRectangle;
          // When the aspect ratios of the box and the picture differ, the smaller scale factor is
          // used and the whole form is resized; deltaX and deltaY keep the border and button area
          // around the box. Example: a 400x300 box and a 640x360 picture give 0.625 and 0.833, so
          // the box becomes 400x225.
          if( (float)bounds.Width / (float)picture.Width != (float)bounds.Height / (float)picture.Height ) {
            double resizeRatio = 0.0;
            if( (double)bounds.Height / (double)picture.Height > (double)bounds.Width / (double)picture.Width ) {
              resizeRatio = (double)bounds.Width / (double)picture.Width;
            } else {
              resizeRatio = (double)bounds.Height / (double)picture.Height;
            }
            SuspendLayout();
            int deltaX = Width - pictureBox.Width;
            int deltaY = Height - pictureBox.Height;
            Size = new Size( (int)( resizeRatio * picture.Width ) + deltaX, (int)( resizeRatio * picture.Height ) + deltaY );
            ResumeLayout( true );
          }
          pictureBox.Image = picture;
          // MaximizedBounds scales the form uniformly to fit the working area, so maximising keeps
          // these proportions.
          Rectangle screen = Screen.GetWorkingArea( this );
          double scale = Math.Min( (double)screen.Width / (double)this.Width, (double)screen.Height / (double)this.Height );
          int scaledWidth = (int)( this.Width * scale );
          int scaledHeight = (int)( this.Height * scale );
          this.MaximizedBounds = new Rectangle( new Point( ( screen.Width - scaledWidth ) / 2, ( screen.Height - scaledHeight ) / 2 ), new Size( scaledWidth, scaledHeight ) );
        }
      }
    }
    public bool IsDefaultPrinterUsed {
      get { return isDefaultPrinterUsed; }
      set { isDefaultPrinterUsed = value; }
    }
    public string Title {
      get { return title; }
      set { title = value; }
    }
    public bool IsPrintingEnabled {
      get { return btnPrint.Enabled; }
      set { btnPrint.Enabled = value; }
    }
    public bool IsSavingEnabled {
      get { return btnSave.Enabled; }
      set { btnSave.Enabled = value; }
    }
    public string PictureDirectory {
      get { return pictureDirectory; }
      set { pictureDirectory = value; }
    }
    public string FileName {
      get { return fileName; }
      set { fileName = value; }
    }

    public FrameCaptureForm()
    {
      InitializeComponent();
      Icon = OEMResources.Items.FormIcon;
    }

    private void FrameCaptureForm_FormClosed( object sender, FormClosedEventArgs e )
    {
      if( pictureBox.Image != null ) {
        pictureBox.Image.Dispose();
      }
    }

    private void btnExit_Click( object sender, EventArgs e )
    {
      Close();
    }

    /// <summary>
    /// Checks or asks for the folder, picks a name, then writes a JPEG. A configured folder that
    /// does not exist raises CapturedDirectoryNotFoundException, and a cancelled dialog saves
    /// nothing. A chosen folder and a generated name stay in the fields, so later saves reuse them.
    /// </summary>
    private void btnSave_Click( object sender, EventArgs e )
    {
      try {
        if( picture != null ) {
          if( pictureDirectory.Trim().Length > 0 ) {
            if( !( new DirectoryInfo( pictureDirectory ) ).Exists ) {
              throw new CapturedDirectoryNotFoundException( pictureDirectory );
            }
          } else {
            folderBrowserDialog.Description = Messages.DataStoredFolderDescription;
            if( folderBrowserDialog.ShowDialog( this ) == DialogResult.OK ) {
              pictureDirectory = folderBrowserDialog.SelectedPath;
            }
          }
          if( pictureDirectory.Trim().Length > 0 ) {
            if( fileName.Trim().Length == 0 ) {
              fileName = DateTime.Now.ToString( "yyyy-MM-dd" ) + "_" + DateTime.Now.ToString( "HH-mm-ss" ) + ".jpg";
            }
            try {
              string filePath = Path.Combine( pictureDirectory, fileName );
              // Formats whose name contains 32 after the first character, such as Format32bppArgb,
              // are saved directly; any other format is first drawn into a new Bitmap of the same
              // size.
              if( picture.PixelFormat.ToString().IndexOf( "32" ) > 0 ) {
                picture.Save( filePath, System.Drawing.Imaging.ImageFormat.Jpeg );
              } else {
                using( Bitmap pictureWithEvenSize = new Bitmap( picture, picture.Width, picture.Height ) ) {
                  pictureWithEvenSize.Save( filePath, System.Drawing.Imaging.ImageFormat.Jpeg );
                }
              }
              MessageBox.Show( string.Format( Messages.MSG_PictureSaved, fileName, pictureDirectory ), Messages.Notification, MessageBoxButtons.OK, MessageBoxIcon.Information );
            } catch ( Exception ex ) {
              // Wraps any write error with the intended path; the outer catch publishes it.
              throw new FileSavingException( pictureDirectory + "\\" + fileName, ex );
            }
          }
        }
      } catch ( Exception ex ) {
        ExceptionManager.Publish( ex );
      }
    }

    /// <summary>
    /// With IsDefaultPrinterUsed set, printing goes straight to the default printer; otherwise
    /// cancelling the dialog prints nothing.
    /// </summary>
    private void btnPrint_Click( object sender, EventArgs e )
    {
      try {
        if( picture != null ) {
          using( PrintDocument printDocument = new PrintDocument() ) {
            printDocument.PrintPage += new PrintPageEventHandler( printFrame_PrintPage );
            if( !isDefaultPrinterUsed ) {
              using( PrintDialog dialog = new PrintDialog() ) {
                dialog.AllowCurrentPage = true;
                dialog.AllowPrintToFile = true;
                dialog.ShowHelp = true;
                dialog.Document = printDocument;
                dialog.UseEXDialog = false;
                if( dialog.ShowDialog() == DialogResult.OK ) {
                  printDocument.Print();
                }
              }
            } else {
              printDocument.Print();
            }
          }
        }
      } catch ( Exception ex ) {
        ExceptionManager.Publish( ex );
      }
    }

    /// <summary>
    /// Draws the optional title at the top-left margin and reserves two line heights for it. DpiX
    /// and DpiY cancel out, so ratio is min(MarginWidth / width, (MarginHeight - titleHeight) /
    /// height). Example: 650x900 margins and a 640x480 picture without a title give 1.016, drawn at
    /// 650x487.5, always on one page.
    /// </summary>
    private void printFrame_PrintPage( object sender, PrintPageEventArgs e )
    {
      if( picture != null ) {
        float fontSize = 8;
        Font font = new Font( "Arial", fontSize, FontStyle.Regular, GraphicsUnit.Point );
        float lineSpace = font.GetHeight( e.Graphics );
        float titleHeight = 0;
        if( title.Length > 0 ) {
          e.Graphics.DrawString( title, font, Brushes.Black, e.MarginBounds.Left, e.MarginBounds.Top, StringFormat.GenericTypographic );
          titleHeight += 2 * lineSpace;
        }
        float ratioX = ( (float)e.Graphics.DpiX / (float)picture.Width );
        float ratioY = ( (float)e.Graphics.DpiY / (float)picture.Height );
        float divisorX = ratioX * ( ( (float)e.MarginBounds.Width ) / (float)e.Graphics.DpiX );
        float divisorY = ratioY * ( ( (float)e.MarginBounds.Height - titleHeight ) / (float)e.Graphics.DpiY );
        float ratio = Math.Min( divisorX, divisorY );
        e.Graphics.DrawImage( picture, e.MarginBounds.Left, ( (float)e.MarginBounds.Top ) + titleHeight, (float)picture.Width * ratio, (float)picture.Height * ratio );
        font.Dispose();
      }
      e.HasMorePages = false;
    }

    protected override void Dispose( bool disposing )
    {
      if( disposing && components != null ) {
        components.Dispose();
      }
      base.Dispose( disposing );
    }

    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( FrameCaptureForm ) );
      this.pictureBox = new System.Windows.Forms.PictureBox();
      this.btnExit = new System.Windows.Forms.Button();
      this.btnPrint = new System.Windows.Forms.Button();
      this.btnSave = new System.Windows.Forms.Button();
      this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
      ((System.ComponentModel.ISupportInitialize)( this.pictureBox ) ).BeginInit();
      this.SuspendLayout();
      // 
      // pictureBox
      // 
      resources.ApplyResources( this.pictureBox, "pictureBox" );
      this.pictureBox.BackColor = System.Drawing.SystemColors.Control;
      this.pictureBox.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.pictureBox.Name = "pictureBox";
      this.pictureBox.TabStop = false;
      // 
      // btnExit
      // 
      resources.ApplyResources( this.btnExit, "btnExit" );
      this.btnExit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btnExit.ForeColor = System.Drawing.SystemColors.ControlText;
      this.btnExit.Name = "btnExit";
      this.btnExit.UseVisualStyleBackColor = true;
      this.btnExit.Click += new System.EventHandler( this.btnExit_Click );
      // 
      // btnPrint
      // 
      resources.ApplyResources( this.btnPrint, "btnPrint" );
      this.btnPrint.ForeColor = System.Drawing.SystemColors.ControlText;
      this.btnPrint.Name = "btnPrint";
      this.btnPrint.UseVisualStyleBackColor = true;
      this.btnPrint.Click += new System.EventHandler( this.btnPrint_Click );
      // 
      // btnSave
      // 
      resources.ApplyResources( this.btnSave, "btnSave" );
      this.btnSave.ForeColor = System.Drawing.SystemColors.ControlText;
      this.btnSave.Name = "btnSave";
      this.btnSave.UseVisualStyleBackColor = true;
      this.btnSave.Click += new System.EventHandler( this.btnSave_Click );
      // 
      // FrameCaptureForm
      // 
      this.AcceptButton = this.btnSave;
      resources.ApplyResources( this, "$this" );
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.SystemColors.Control;
      this.CancelButton = this.btnExit;
      this.Controls.Add( this.pictureBox );
      this.Controls.Add( this.btnSave );
      this.Controls.Add( this.btnPrint );
      this.Controls.Add( this.btnExit );
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MinimizeBox = false;
      this.Name = "FrameCaptureForm";
      this.TopMost = true;
      this.FormClosed += new System.Windows.Forms.FormClosedEventHandler( this.FrameCaptureForm_FormClosed );
      ( (System.ComponentModel.ISupportInitialize)( this.pictureBox ) ).EndInit();
      this.ResumeLayout( false );
    }
  }
}
