using System.Drawing;
using System.Windows.Forms;

namespace Peldatro.Intercom.Components
{
    /// <summary>
    /// A list of picture tiles: each item's image fills its tile, its text is written over the
    /// bottom and the selected tile is framed.
    /// </summary>
    public class SListview : ListView
    {
        public SListview()
        {
            DoubleBuffered = true;
        }

        protected override void OnDrawItem(DrawListViewItemEventArgs e)
        {
            if (LargeImageList != null && e.Item.ImageIndex >= 0 && e.Item.ImageIndex < LargeImageList.Images.Count)
                e.Graphics.DrawImage(LargeImageList.Images[e.Item.ImageIndex], e.Bounds);
            TextRenderer.DrawText(e.Graphics, e.Item.Text, Font, e.Bounds, ForeColor,
                TextFormatFlags.Bottom | TextFormatFlags.HorizontalCenter);
            if (e.Item.Selected)
                using (Pen pen = new Pen(ForeColor, 3))
                    e.Graphics.DrawRectangle(pen, Rectangle.Inflate(e.Bounds, -2, -2));
            base.OnDrawItem(e);
        }
    }
}
