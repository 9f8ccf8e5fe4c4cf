/*
 * Provides a panel that paints with double buffering to reduce flicker and publishes
 * background-painting failures instead of letting them escape.
 */
using System;
using System.Windows.Forms;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.Intercom.Controls
{
    public partial class DoubleBufferedPanel : Panel
    {
        #region ctor

        /// <summary>
        /// Создает экземпляр класса, 
        /// для двойной буферизации
        /// </summary>
        public DoubleBufferedPanel()
        {
            InitializeComponent();

            // UserPaint with AllPaintingInWmPaint puts all painting into WM_PAINT, which
            // OptimizedDoubleBuffer then draws off-screen first.
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
        }

        #endregion

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            try
            {
                base.OnPaintBackground(e);
            }
            catch (Exception ex)
            {
                // The failure is wrapped with the panel's name and published, and the exception
                // goes no further.
                ExceptionManager.Publish(new Exception(String.Format(ErrorMessages.DBP_PaintBkgImgError, this.Name), ex));
            }
        }
    }
}
