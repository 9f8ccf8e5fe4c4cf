/*
 * Holds one piece of text for NotificationPanel: its text, font, colour, position and whether a
 * line break follows it. The constructor measures the text once to set Size, and Draw paints it
 * either at Location or, when Format is set, inside the Location and Size rectangle.
 * NotificationPanel reads Size and EndLine to place the next piece, and sets Format on full-width
 * lines so they are laid out centred.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using Microsoft.ApplicationBlocks.ExceptionManagement;

using Peldatro.Intercom.EventManagement;

namespace Peldatro.Intercom.Controls
{
    public class NotificationString
    {
        // Бэкканал для хранения цвета в формате Brush
        private Brush brush;

        // Имя
        public String Name { get; private set; }

        // Содержимое строки
        public String Text { get; set; }

        // Шрифт
        public Font Font { get; private set; }

        // Цвет
        public Color ForeColor { get; private set; }

        // Размер
        public Size Size { get; set; }

        // Положение
        public Point Location { get; set; }

        // Переход на новую строку
        public Boolean EndLine { get; private set; }

        /// <summary>
        /// Null means Draw paints at the Location point, unbounded. Non-null means Draw lays the
        /// text out inside the rectangle using this format; NotificationPanel resizes only pieces
        /// that have a format.
        /// </summary>
        public StringFormat Format { get; set; }

        public NotificationString(Control parent, String name, string text, Font font, Color foreColor, Point location, Boolean endLine)
        {
            try
            {
                Name = name;
                Text = text;
                Font = font;
                ForeColor = foreColor;
                Location = location;
                EndLine = endLine;

                // ForeColor has a private setter, so this brush always matches the colour given
                // here.
                brush = new SolidBrush(ForeColor);

                // Measuring needs a Graphics from the owning control. The float size is rounded up,
                // e.g. 47.8 x 15.6 becomes 48 x 16.
                using (Graphics graph = parent.CreateGraphics())
                {
                    SizeF size = graph.MeasureString(Text, Font);
                    // Size comes from the text passed to the constructor; assigning Text later
                    // keeps this Size.
                    Size = new Size((int)Math.Ceiling(size.Width), (int)Math.Ceiling(size.Height));
                }
            }
            catch (Exception e)
            {
                // Any failure in creating the graphics or measuring is rethrown with the panel
                // error message, and the original is kept as the inner exception.
                throw new Exception(EventManagement.ErrorMessages.NotificationPanelCreateStringError, e);
            }
        }

        // Отрисовка
        public void Draw(Graphics graph) {
            if (Format == null)
            {
                graph.DrawString(Text, Font, brush, Location);
            }
            else
            {
                graph.DrawString(Text, Font, brush, new RectangleF(Location.X, Location.Y,
                                                                    Size.Width, Size.Height), Format); 
            }
        }
    }
}
