/*
 * Extension arithmetic for System.Drawing points, sizes and rectangles. It covers component-wise
 * absolute value, rounding and conversion to integers, addition, subtraction, multiplication and
 * division across mixed integer and float types, and clamping one rectangle inside another. Every
 * method returns a new value, and none changes its argument.
 */
using System;
using System.Drawing;

public static class SystemDrawingExtensions
{
    public static Point Abs(this Point value)
    {
        // Math.Abs throws OverflowException for int.MinValue, so a component of that value cannot
        // be made positive.
        return new Point(Math.Abs(value.X), Math.Abs(value.Y));
    }
    public static PointF Abs(this PointF value)
    {
        return new PointF(Math.Abs(value.X), Math.Abs(value.Y));
    }
    public static Size Abs(this Size value)
    {
        return new Size(Math.Abs(value.Width), Math.Abs(value.Height));
    }
    public static SizeF Abs(this SizeF value)
    {
        return new SizeF(Math.Abs(value.Width), Math.Abs(value.Height));
    }

    public static Rectangle Abs(this Rectangle value)
    {
        // Each component is taken separately, so a negative width does not move X; (-10, 0, -5, 5)
        // becomes (10, 0, 5, 5).
        return new Rectangle(Math.Abs(value.X), Math.Abs(value.Y), Math.Abs(value.Width), Math.Abs(value.Height));
    }
    public static RectangleF Abs(this RectangleF value)
    {
        return new RectangleF(Math.Abs(value.X), Math.Abs(value.Y), Math.Abs(value.Width), Math.Abs(value.Height));
    }
    public static Point Round(this PointF point, MidpointRounding mode = MidpointRounding.ToEven)
    {
        // With the default ToEven mode, 2.5 rounds to 2 and 3.5 to 4; pass AwayFromZero to get 3
        // and 4.
        return new Point((int)Math.Round(point.X, mode), (int)Math.Round(point.Y, mode));
    }
    public static Size Round(this SizeF size, MidpointRounding mode = MidpointRounding.ToEven)
    {
        return new Size((int)Math.Round(size.Width, mode), (int)Math.Round(size.Height, mode));
    }
    public static Rectangle Round(this RectangleF rect, MidpointRounding mode = MidpointRounding.ToEven)
    {
        return new Rectangle((int)Math.Round(rect.X, mode), (int)Math.Round(rect.Y, mode), (int)Math.Round(rect.Width, mode), (int)Math.Round(rect.Height, mode));
    }
    public static Point Truncate(this PointF point)
    {
        // Forwards to the framework's static Truncate, which drops the fraction toward zero.
        return Point.Truncate(point);
    }
    public static Size Truncate(this SizeF size)
    {
        return Size.Truncate(size);
    }
    public static Rectangle Truncate(this RectangleF rectangle)
    {
        return Rectangle.Truncate(rectangle);
    }
    public static Point Ceiling(this PointF point)
    {
        // Forwards to the framework's static Ceiling, which rounds each component up.
        return Point.Ceiling(point);
    }
    public static Size Ceiling(this SizeF size)
    {
        return Size.Ceiling(size);
    }
    public static Rectangle Ceiling(this RectangleF rectangle)
    {
        return Rectangle.Ceiling(rectangle);
    }
    public static PointF Subtract(this PointF thisVal, PointF value)
    {
        return new PointF(thisVal.X - value.X, thisVal.Y - value.Y);
    }
    /// <summary>
    /// Mixing Point and PointF always yields a PointF, so no precision is lost.
    /// </summary>
    public static PointF Subtract(this PointF thisVal, Point value)
    {
        return new PointF(thisVal.X - value.X, thisVal.Y - value.Y);
    }
    public static PointF Subtract(this Point thisVal, PointF value)
    {
        return new PointF(thisVal.X - value.X, thisVal.Y - value.Y);
    }
    public static Point Subtract(this Point thisVal, Point value)
    {
        return new Point(thisVal.X - value.X, thisVal.Y - value.Y);
    }
    public static SizeF Subtract(this SizeF thisVal, SizeF value)
    {
        return SizeF.Subtract(thisVal, value);
    }
    public static SizeF Add(this SizeF thisVal, float value)
    {
        // The scalar is added to both width and height, so (10, 20) plus 5 gives (15, 25).
        return new SizeF(thisVal.Width + value, thisVal.Height + value);
    }
    public static Size Add(this Size thisVal, int value)
    {
        return new Size(thisVal.Width + value, thisVal.Height + value);
    }
    public static SizeF Add(this SizeF thisVal, SizeF value)
    {
        return SizeF.Add(thisVal, value);
    }
    public static Size Add(this Size thisVal, Size value)
    {
        return Size.Add(thisVal, value);
    }
    public static PointF Add(this PointF thisVal, Point value)
    {
        return new PointF(thisVal.X + value.X, thisVal.Y + value.Y);
    }
    public static PointF Add(this Point thisVal, PointF value)
    {
        return new PointF(thisVal.X + value.X, thisVal.Y + value.Y);
    }
    public static PointF Add(this PointF thisVal, PointF value)
    {
        return new PointF(thisVal.X + value.X, thisVal.Y + value.Y);
    }
    public static Point Add(this Point thisVal, Point value)
    {
        return new Point(thisVal.X + value.X, thisVal.Y + value.Y);
    }
    public static PointF Add(this PointF thisVal, SizeF value)
    {
        return new PointF(thisVal.X + value.Width, thisVal.Y + value.Height);
    }
    /// <summary>
    /// Scalar overloads scale both components; the overloads taking a point or size multiply
    /// component by component.
    /// </summary>
    public static PointF Multiply(this Point thisVal, float value)
    {
        return new PointF(thisVal.X * value, thisVal.Y * value);
    }
    public static PointF Multiply(this PointF thisVal, float value)
    {
        return new PointF(thisVal.X * value, thisVal.Y * value);
    }
    public static SizeF Multiply(this Size thisVal, float value)
    {
        return new SizeF(thisVal.Width * value, thisVal.Height * value);
    }
    public static SizeF Multiply(this SizeF thisVal, float value)
    {
        return new SizeF(thisVal.Width * value, thisVal.Height * value);
    }
    public static PointF Multiply(this Point thisVal, PointF value)
    {
        return new PointF(thisVal.X * value.X, thisVal.Y * value.Y);
    }
    public static SizeF Multiply(this Size thisVal, SizeF value)
    {
        return new SizeF(thisVal.Width * value.Width, thisVal.Height * value.Height);
    }
    public static Point Multiply(this Point thisVal, Size value)
    {
        // Integer multiplication here gives no float result and can wrap on overflow in an
        // unchecked context.
        return new Point(thisVal.X * value.Width, thisVal.Y * value.Height);
    }
    public static PointF Multiply(this PointF thisVal, SizeF value)
    {
        return new PointF(thisVal.X * value.Width, thisVal.Y * value.Height);
    }
    public static PointF Divide(this Point thisVal, SizeF value)
    {
        // Float division by a zero width or height gives Infinity or NaN instead of an exception.
        return new PointF(thisVal.X / value.Width, thisVal.Y / value.Height);
    }
    public static SizeF Divide(this SizeF thisVal, SizeF value)
    {
        return new SizeF(thisVal.Width / value.Width, thisVal.Height / value.Height);
    }
    public static Rectangle FitInside(this Rectangle innerRect, Rectangle outerRect)
    {
        // Shrinking to the outer size first guarantees that the offsets below can always bring
        // both edges inside. Rectangle is a struct, so only the local copy changes.
        if (innerRect.Width > outerRect.Width)
        {
            innerRect.Width = outerRect.Width;
        }
        if (innerRect.Height > outerRect.Height)
        {
            innerRect.Height = outerRect.Height;
        }
        if (innerRect.Left < outerRect.Left)
        {
            innerRect.Offset(outerRect.Left - innerRect.Left, 0);
        }
        // Runs after the left adjustment; since the width is already no larger than outer,
        // aligning the left edge cannot push the right edge out.
        if (innerRect.Right > outerRect.Right)
        {
            innerRect.Offset(outerRect.Right - innerRect.Right, 0);
        }
        if (innerRect.Top < outerRect.Top)
        {
            innerRect.Offset(0, outerRect.Top - innerRect.Top);
        }
        if (innerRect.Bottom > outerRect.Bottom)
        {
            // Example: inner (-5, 10, 30, 50) in outer (0, 0, 20, 40). The size becomes 20x40, X
            // moves to 0, and the bottom 50 moves up by 10, giving (0, 0, 20, 40).
            innerRect.Offset(0, outerRect.Bottom - innerRect.Bottom);
        }
        return innerRect;
    }
    public static Size ToSize(this Point value)
    {
        // Reinterprets X and Y as width and height without changing any value; ToPoint does the
        // reverse.
        return new Size(value.X, value.Y);
    }
    public static Point ToPoint(this Size value)
    {
        return new Point(value.Width, value.Height);
    }
}
