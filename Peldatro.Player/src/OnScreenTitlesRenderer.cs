/*
 * Draws the text titles of a post-processed frame onto its Graphics. Titles are grouped by their
 * ContentAlignment into regions, and each region is sized as a vertical stack of its measured
 * titles. Each region is then placed in one of nine anchor positions inside the frame, inset by a
 * fixed edge indent plus the caller's margins. DrawTitleRegion draws each title with a one-pixel
 * black shadow and frees the font that OnScreenTitleForRender created for it.
 */
using Peldatro.AudioVideoFormats;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Linq;


namespace Peldatro.Player
{
  public static class OnScreenTitlesRenderer
  {
    #region public

    /// <summary>
    /// Returns at once when there are no titles, so no Graphics is taken from the args.
    /// </summary>
    public static void DrawTitles(PostprocessImageEventArgs args, System.Drawing.Printing.Margins indents)
    {
      if (args.Titles.Count == 0)
        return;

      var g = args.Graphics;

      var regions = new Dictionary<ContentAlignment, TitleRegion>();

      // Titles are ordered by their OnScreenTitleType key, so titles that share an alignment stack
      // top to bottom in enum declaration order.
      foreach (var title in args.Titles.OrderBy(p => p.Key).Select(p => p.Value)) {
        var r = regions.GetOrCreate(title.Alignment);
        var t = new OnScreenTitleForRender(title, g);
        // The gap is added only before the second and later titles. For example, heights 14 and 20
        // give 14 + 5 + 20 = 39.
        if (r.Size.Height > 0)
          r.Size.Height += VertIndentBetweenTitles; // индеты между титрами одного выравнивания
        r.Size.Height += t.Size.Height;
        if (t.Size.Width > r.Size.Width)
          r.Size.Width = t.Size.Width;
        r.Titles.Add(t);
      }

      // Each edge offset is the fixed 5-pixel indent plus the matching caller margin.
      float indLeft = IndentFromImageEdges + indents.Left;
      float indTop = IndentFromImageEdges + indents.Top;
      float indRight = IndentFromImageEdges + indents.Right;
      float indBottom = IndentFromImageEdges + indents.Bottom;

      using (Brush shadowBrush = new SolidBrush(ShadowColor)) {
        foreach (var kvp in regions) {
          var align = kvp.Key;
          var region = kvp.Value;
          switch (align) {
            #region case ContentAlignment.TopLeft
            case ContentAlignment.TopLeft:
              DrawTitleRegion(g, shadowBrush, region, StringAlignment.Near, indLeft, indTop);
              break;
            #endregion

            #region case ContentAlignment.TopCenter
            case ContentAlignment.TopCenter:
              // Centres the region between the left and right indents. For example, with width
              // 640, region width 100 and indents of 5: (640 - 100 - 10) / 2 + 5 = 270.
              DrawTitleRegion(g, shadowBrush, region, StringAlignment.Center, (args.Size.Width - region.Size.Width - indLeft - indRight) / 2 + indLeft, indTop);
              break;
            #endregion

            #region case ContentAlignment.TopRight
            case ContentAlignment.TopRight:
              // Right-anchored regions end at the right indent. For example, 640 - 100 - 5 = 535.
              DrawTitleRegion(g, shadowBrush, region, StringAlignment.Far, args.Size.Width - region.Size.Width - indRight, indTop);
              break;
            #endregion

            #region case ContentAlignment.MiddleLeft
            case ContentAlignment.MiddleLeft:
              DrawTitleRegion(g, shadowBrush, region, StringAlignment.Near, indLeft, (args.Size.Height - region.Size.Height - indTop - indBottom) / 2 + indTop);
              break;
            #endregion

            #region case ContentAlignment.MiddleCenter
            case ContentAlignment.MiddleCenter:
              DrawTitleRegion(g, shadowBrush, region, StringAlignment.Center,
                  (args.Size.Width - region.Size.Width - indLeft - indRight) / 2 + indLeft,
                  (args.Size.Height - region.Size.Height - indTop - indBottom) / 2 + indTop);
              break;
            #endregion

            #region case ContentAlignment.MiddleRight
            case ContentAlignment.MiddleRight:
              DrawTitleRegion(g, shadowBrush, region, StringAlignment.Far, args.Size.Width - region.Size.Width - indRight,
                  (args.Size.Height - region.Size.Height - indTop - indBottom) / 2 + indTop);
              break;
            #endregion

            #region case ContentAlignment.BottomLeft
            case ContentAlignment.BottomLeft:
              DrawTitleRegion(g, shadowBrush, region, StringAlignment.Near, indLeft, args.Size.Height - region.Size.Height - indBottom);
              break;
            #endregion

            #region case ContentAlignment.BottomCenter
            case ContentAlignment.BottomCenter:
              DrawTitleRegion(g, shadowBrush, region, StringAlignment.Center,
                  (args.Size.Width - region.Size.Width - indLeft - indRight) / 2 + indLeft,
                  args.Size.Height - region.Size.Height - indBottom);
              break;
            #endregion

            #region case ContentAlignment.BottomRight
            case ContentAlignment.BottomRight:
              DrawTitleRegion(g, shadowBrush, region, StringAlignment.Far, args.Size.Width - region.Size.Width - indRight, args.Size.Height - region.Size.Height - indBottom);
              break;
              #endregion
          }
        }
      }

    }
    #endregion

    #region private

    private static readonly Color ShadowColor = Color.Black;
    private const int IndentFromImageEdges = 5;
    private const int VertIndentBetweenTitles = 5;

    /// <summary>
    /// Draws the titles from the top-left corner (x, y) downward, stepping y by the same heights
    /// and gaps that were summed when the region was built.
    /// </summary>
    private static void DrawTitleRegion(Graphics g, Brush shadowBrush, TitleRegion region, StringAlignment alignment, float x, float y)
    {
      foreach (var t in region.Titles) {
        float locEdgeIndent = 0;
        // Lines up each title inside the region. Far pushes a narrower title flush to the region's
        // right edge, and Center splits the spare width evenly.
        if (alignment == StringAlignment.Far)
          locEdgeIndent = region.Size.Width - t.Size.Width;
        else if (alignment == StringAlignment.Center)
          locEdgeIndent = (region.Size.Width - t.Size.Width) / 2;

        using (Brush b = new SolidBrush(t.Title.Color)) {
          // The shadow is drawn first, one pixel right and down, so that the coloured text painted
          // next sits on top of it.
          g.DrawString(t.Title.Text, t.Font, shadowBrush, x + locEdgeIndent + 1, y + 1);
          g.DrawString(t.Title.Text, t.Font, b, x + locEdgeIndent, y);
        }

        y += t.Size.Height + VertIndentBetweenTitles;

        // The font is freed as soon as its title is drawn, so each render object is used for one
        // draw only.
        t.Dispose();
      }
    }


    /// <summary>
    /// Size is a field and not a property so that DrawTitles can change its Width and Height in
    /// place on the struct.
    /// </summary>
    class TitleRegion
    {
      public List<OnScreenTitleForRender> Titles { get; } = new List<OnScreenTitleForRender>();
      public SizeF Size;
    }

    class OnScreenTitleForRender : System.IDisposable
    {
      public OnScreenTitle Title { get; }
      public Font Font { get; }
      public SizeF Size { get; }

      /// <summary>
      /// Measures with the same Graphics that will draw the text, so the measured size fits the
      /// rendered output.
      /// </summary>
      public OnScreenTitleForRender(OnScreenTitle title, Graphics g)
      {
        Title = title;
        Font = new Font("Arial", title.FontSize, title.FontStyle);
        Size = g.MeasureString(title.Text, Font);
      }

      public void Dispose()
      {
        Font.Dispose();
      }
    }

    #endregion

  }
}
