/*
 * A templated user control that places itself on the nearest Canvas ancestor using a position and
 * size stored as fractions of that canvas's size, and lets the user move and resize it by dragging
 * named Thumb parts. The constructor binds CanvasWidth and CanvasHeight to the Canvas's actual
 * size. Any change to those or to ShapeX, ShapeY, ShapeWidth or ShapeHeight runs
 * UpdateCoordinates, which converts the fractions to pixels, sets Canvas.Left and Canvas.Top on
 * the canvas's direct child that holds this control, and sets Width and Height. OnApplyTemplate
 * looks up the thumbs and wires each to a drag handler, which converts the pixel delta to
 * fractions, clamps edges and minimum sizes through the Check helpers, and writes back only
 * changed values.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace WpfCommon.RelativeShape;

/// <summary>
/// A missing or non-Thumb part leaves that handle null and its drag inactive.
/// </summary>
[TemplatePart(Name = "PART_MoveThumb", Type = typeof(Thumb))]
[TemplatePart(Name = "PART_SizeTopThumb", Type = typeof(Thumb))]
[TemplatePart(Name = "PART_SizeBottomThumb", Type = typeof(Thumb))]
[TemplatePart(Name = "PART_SizeLeftThumb", Type = typeof(Thumb))]
[TemplatePart(Name = "PART_SizeRightThumb", Type = typeof(Thumb))]
[TemplatePart(Name = "PART_SizeTopLeftThumb", Type = typeof(Thumb))]
[TemplatePart(Name = "PART_SizeTopRightThumb", Type = typeof(Thumb))]
[TemplatePart(Name = "PART_SizeBottomLeftThumb", Type = typeof(Thumb))]
[TemplatePart(Name = "PART_SizeBottomRightThumb", Type = typeof(Thumb))]
public class Shape : UserControl
{
    /// <summary>
    /// The element that receives Canvas.Left and Canvas.Top: the direct child of the first Canvas
    /// ancestor, found by UpdateCoordinates and then reused.
    /// </summary>
    protected DependencyObject canvasElement;
    private Thumb moveThumb;
    private Thumb sizeTopThumb;
    private Thumb sizeBottomThumb;
    private Thumb sizeLeftThumb;
    private Thumb sizeRightThumb;
    private Thumb sizeTopLeftThumb;
    private Thumb sizeTopRightThumb;
    private Thumb sizeBottomLeftThumb;
    private Thumb sizeBottomRightThumb;

    /// <summary>
    /// Filled only by the binding set up in the constructor, and used as the divisor for every
    /// pixel-to-fraction conversion.
    /// </summary>
    public double CanvasWidth => (double) GetValue(CanvasWidthProperty);

    public double CanvasHeight => (double)GetValue(CanvasHeightProperty);

    public double ShapeWidth
    {
        get => (double) GetValue(ShapeWidthProperty);
        set => SetValue(ShapeWidthProperty, value);
    }

    public double ShapeHeight
    {
        get => (double) GetValue(ShapeHeightProperty);
        set => SetValue(ShapeHeightProperty, value);
    }

    /// <summary>
    /// Left edge as a fraction of CanvasWidth; 0.25 on a 400-pixel canvas puts the left edge at 100
    /// pixels. ShapeY, ShapeWidth and ShapeHeight follow the same scheme.
    /// </summary>
    public double ShapeX
    {
        get => (double) GetValue(ShapeXProperty);
        set => SetValue(ShapeXProperty, value);
    }

    public double ShapeY
    {
        get => (double)GetValue(ShapeYProperty);
        set => SetValue(ShapeYProperty, value);
    }
    
    /// <summary>
    /// Lower bound applied by the resize handlers, as a fraction defaulting to 0.01, one hundredth
    /// of the canvas width; setting ShapeWidth directly does not enforce it.
    /// </summary>
    public double ShapeMinWidth
    {
        get => (double)GetValue(ShapeMinWidthProperty);
        set => SetValue(ShapeMinWidthProperty, value);
    }
    
    public double ShapeMinHeight
    {
        get => (double)GetValue(ShapeMinHeightProperty);
        set => SetValue(ShapeMinHeightProperty, value);
    }
    
    public bool Editable
    {
        get => (bool)GetValue(EditableProperty);
        set => SetValue(EditableProperty, value);
    }

    public ICommand SelectedCommand
    {
        get => (ICommand) GetValue(SelectedCommandProperty);
        set => SetValue(SelectedCommandProperty, value);
    }

    /// <summary>
    /// Each thumb setter detaches the handler from the previous thumb before attaching it to the
    /// new one, so reapplying the template leaves no handler on a discarded thumb and never
    /// subscribes twice.
    /// </summary>
    public Thumb MoveThumb
    {
        get => moveThumb;
        private set
        {
            if (moveThumb != null)
            {
                moveThumb.DragDelta -= MoveThumb_DragDelta;
            }
            moveThumb = value;
            if (moveThumb != null)
            {
                moveThumb.DragDelta += MoveThumb_DragDelta;
            }
        }
    }

    public Thumb SizeTopThumb
    {
        get => sizeTopThumb;
        private set
        {
            if (sizeTopThumb != null)
            {
                sizeTopThumb.DragDelta -= SizeTopThumb_DragDelta;
            }
            sizeTopThumb = value;
            if (sizeTopThumb != null)
            {
                sizeTopThumb.DragDelta += SizeTopThumb_DragDelta;
            }
        }
    }

    public Thumb SizeBottomThumb
    {
        get => sizeBottomThumb;
        private set
        {
            if (sizeBottomThumb != null)
            {
                sizeBottomThumb.DragDelta -= SizeBottomThumb_DragDelta;
            }
            sizeBottomThumb = value;
            if (sizeBottomThumb != null)
            {
                sizeBottomThumb.DragDelta += SizeBottomThumb_DragDelta;
            }
        }
    }

    public Thumb SizeLeftThumb
    {
        get => sizeLeftThumb;
        set
        {
            if (sizeLeftThumb != null)
            {
                sizeLeftThumb.DragDelta -= SizeLeftThumb_DragDelta;
            }
            sizeLeftThumb = value;
            if (sizeLeftThumb != null)
            {
                sizeLeftThumb.DragDelta += SizeLeftThumb_DragDelta;
            }
        }
    }

    public Thumb SizeRightThumb
    {
        get => sizeRightThumb;
        set
        {
            if (sizeRightThumb != null)
            {
                sizeRightThumb.DragDelta -= SizeRightThumb_DragDelta;
            }
            sizeRightThumb = value;
            if (sizeRightThumb != null)
            {
                sizeRightThumb.DragDelta += SizeRightThumb_DragDelta;
            }
        }
    }

    public Thumb SizeTopLeftThumb
    {
        get => sizeTopLeftThumb;
        set
        {
            if (sizeTopLeftThumb != null)
            {
                sizeTopLeftThumb.DragDelta -= SizeTopLeftThumb_DragDelta;
            }
            sizeTopLeftThumb = value;
            if (sizeTopLeftThumb != null)
            {
                sizeTopLeftThumb.DragDelta += SizeTopLeftThumb_DragDelta;
            }
        }
    }

    public Thumb SizeTopRightThumb
    {
        get => sizeTopRightThumb;
        set
        {
            if (sizeTopRightThumb != null)
            {
                sizeTopRightThumb.DragDelta -= SizeTopRightThumb_DragDelta;
            }
            sizeTopRightThumb = value;
            if (sizeTopRightThumb != null)
            {
                sizeTopRightThumb.DragDelta += SizeTopRightThumb_DragDelta;
            }
        }
    }

    public Thumb SizeBottomLeftThumb
    {
        get => sizeBottomLeftThumb;
        set
        {
            if (sizeBottomLeftThumb != null)
            {
                sizeBottomLeftThumb.DragDelta -= SizeBottomLeftThumb_DragDelta;
            }
            sizeBottomLeftThumb = value;
            if (sizeBottomLeftThumb != null)
            {
                sizeBottomLeftThumb.DragDelta += SizeBottomLeftThumb_DragDelta;
            }
        }
    }

    public Thumb SizeBottomRightThumb
    {
        get => sizeBottomRightThumb;
        set
        {
            if (sizeBottomRightThumb != null)
            {
                sizeBottomRightThumb.DragDelta -= SizeBottomRightThumb_DragDelta;
            }
            sizeBottomRightThumb = value;
            if (sizeBottomRightThumb != null)
            {
                sizeBottomRightThumb.DragDelta += SizeBottomRightThumb_DragDelta;
            }
        }
    }

    protected Shape()
    {
        // FindAncestor with level 1 binds to the nearest Canvas above this control; the fallback
        // of 1 applies while none is found, keeping the divisor nonzero and making the fractions
        // act as raw pixels.
        Binding heightBinding = new Binding("ActualHeight");
        heightBinding.RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(Canvas), 1);
        heightBinding.FallbackValue = 1d;
        SetBinding(CanvasHeightProperty, heightBinding);
        Binding widthBinding = new Binding("ActualWidth");
        widthBinding.RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(Canvas), 1);
        widthBinding.FallbackValue = 1d;
        SetBinding(CanvasWidthProperty, widthBinding);
        // GotMouseCapture bubbles, so a thumb inside the template that takes capture at the start
        // of a drag also triggers selection of this shape.
        this.GotMouseCapture += Shape_GotMouseCapture;
    }

    private void Shape_GotMouseCapture(object sender, MouseEventArgs e)
    {
        // sender is this control, because the handler is attached to itself, and it is passed as
        // the parameter to both CanExecute and Execute.
        if (SelectedCommand != null && SelectedCommand.CanExecute(sender))
        {
            SelectedCommand.Execute(sender);
        }
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        // as Thumb turns a missing or wrongly typed part into null, which the setter accepts by
        // only detaching the old handler.
        MoveThumb = GetTemplateChild("PART_MoveThumb") as Thumb;
        SizeTopThumb = GetTemplateChild("PART_SizeTopThumb") as Thumb;
        SizeBottomThumb = GetTemplateChild("PART_SizeBottomThumb") as Thumb;
        SizeLeftThumb = GetTemplateChild("PART_SizeLeftThumb") as Thumb;
        SizeRightThumb = GetTemplateChild("PART_SizeRightThumb") as Thumb;
        SizeTopLeftThumb = GetTemplateChild("PART_SizeTopLeftThumb") as Thumb;
        SizeTopRightThumb = GetTemplateChild("PART_SizeTopRightThumb") as Thumb;
        SizeBottomLeftThumb = GetTemplateChild("PART_SizeBottomLeftThumb") as Thumb;
        SizeBottomRightThumb = GetTemplateChild("PART_SizeBottomRightThumb") as Thumb;
    }
    
    protected void MoveThumb_DragDelta(object sender, DragDeltaEventArgs e)
    {
        // Converts the pixel delta to a fraction: ShapeX 0.2, CanvasWidth 500 and a 50-pixel drag
        // give (100 + 50) / 500 = 0.3.
        double newX = (ShapeX * CanvasWidth + e.HorizontalChange) / CanvasWidth;
        double newY = (ShapeY * CanvasHeight + e.VerticalChange) / CanvasHeight;
        // Keeps the whole shape on the canvas: the left edge stays at or above 0 and the right
        // edge, newX + ShapeWidth, at or below 1, while a move leaves the size unchanged.
        if (newX < 0)
        {
            newX = 0;
        }
        if (newX + ShapeWidth > 1)
        {
            newX = 1 - ShapeWidth;
        }
        if (newY < 0)
        {
            newY = 0;
        }
        if (newY + ShapeHeight > 1)
        {
            newY = 1 - ShapeHeight;
        }
        // Each property write fires CoordinatesChangedCallback, so only changed values are written
        // and a move causes at most two layout updates.
        if (ShapeX != newX)
        {
            ShapeX = newX;
        }
        if (ShapeY != newY)
        {
            ShapeY = newY;
        }
    }
    
    protected void SizeTopThumb_DragDelta(object sender, DragDeltaEventArgs e)
    {
        double newY = (ShapeY * CanvasHeight + e.VerticalChange) / CanvasHeight;
        // The top edge moves while the bottom stays: height shrinks by as much as newY grows.
        // Example: ShapeY 0.2, ShapeHeight 0.5, canvas 400 and a drag of +40 give newY 0.3 and
        // newHeight 0.4.
        double newHeight = (ShapeHeight * CanvasHeight - e.VerticalChange) / CanvasHeight;
        // The edge clamp runs before the minimum check, so when both apply the minimum height wins
        // over the top clamp, keeping the bottom edge fixed.
        CheckTop(ref newY, ref newHeight);
        CheckMinHeight(ref newY, ref newHeight);
        if (ShapeY != newY)
        {
            ShapeY = newY;
        }
        if (ShapeHeight != newHeight)
        {
            ShapeHeight = newHeight;
        }
    }

    protected void SizeBottomThumb_DragDelta(object sender, DragDeltaEventArgs e)
    {
        // Only the height changes; the top edge stays at ShapeY.
        double newHeight = (ShapeHeight * CanvasHeight + e.VerticalChange) / CanvasHeight;
        CheckBottom(ref newHeight);
        CheckMinHeight(ref newHeight);
        if (ShapeHeight != newHeight)
        {
            ShapeHeight = newHeight;
        }
    }

    protected void SizeLeftThumb_DragDelta(object sender, DragDeltaEventArgs e)
    {
        // Horizontal mirror of the top handle: the left edge moves and the right edge ShapeX +
        // ShapeWidth stays.
        double newX = (ShapeX * CanvasWidth + e.HorizontalChange) / CanvasWidth;
        double newWidth = (ShapeWidth * CanvasWidth - e.HorizontalChange) / CanvasWidth;
        CheckLeft(ref newX, ref newWidth);
        CheckMinWidth(ref newX, ref newWidth);
        if (ShapeX != newX)
        {
            ShapeX = newX;
        }
        if (ShapeWidth != newWidth)
        {
            ShapeWidth = newWidth;
        }
    }

    protected void SizeRightThumb_DragDelta(object sender, DragDeltaEventArgs e)
    {
        double newWidth = (ShapeWidth * CanvasWidth + e.HorizontalChange) / CanvasWidth;
        CheckRight(ref newWidth);
        CheckMinWidth(ref newWidth);
        if (ShapeWidth != newWidth)
        {
            ShapeWidth = newWidth;
        }
    }

    protected void SizeTopLeftThumb_DragDelta(object sender, DragDeltaEventArgs e)
    {
        double newX = (ShapeX * CanvasWidth + e.HorizontalChange) / CanvasWidth;
        double newY = (ShapeY * CanvasHeight + e.VerticalChange) / CanvasHeight;
        double newWidth = (ShapeWidth * CanvasWidth - e.HorizontalChange) / CanvasWidth;
        double newHeight = (ShapeHeight * CanvasHeight - e.VerticalChange) / CanvasHeight;
        // Corner handles combine the single-edge rules: both edge clamps run first, then both
        // minimums, each minimum shifting the moving edge so the opposite edge stays put.
        CheckTop(ref newY, ref newHeight);
        CheckLeft(ref newX, ref newWidth);
        CheckMinWidth(ref newX, ref newWidth);
        CheckMinHeight(ref newY, ref newHeight);
        if (ShapeX != newX)
        {
            ShapeX = newX;
        }
        if (ShapeWidth != newWidth)
        {
            ShapeWidth = newWidth;
        }
        if (ShapeY != newY)
        {
            ShapeY = newY;
        }
        if (ShapeHeight != newHeight)
        {
            ShapeHeight = newHeight;
        }
    }

    private void SizeTopRightThumb_DragDelta(object sender, DragDeltaEventArgs e)
    {
        // The top and right edges move, so ShapeX never changes here; width uses the one-argument
        // checks because its left edge is fixed.
        double newY = (ShapeY * CanvasHeight + e.VerticalChange) / CanvasHeight;
        double newWidth = (ShapeWidth * CanvasWidth + e.HorizontalChange) / CanvasWidth;
        double newHeight = (ShapeHeight * CanvasHeight - e.VerticalChange) / CanvasHeight;
        CheckTop(ref newY, ref newHeight);
        CheckRight(ref newWidth);
        CheckMinWidth(ref newWidth);
        CheckMinHeight(ref newY, ref newHeight);
        if (ShapeWidth != newWidth)
        {
            ShapeWidth = newWidth;
        }
        if (ShapeY != newY)
        {
            ShapeY = newY;
        }
        if (ShapeHeight != newHeight)
        {
            ShapeHeight = newHeight;
        }
    }

    private void SizeBottomLeftThumb_DragDelta(object sender, DragDeltaEventArgs e)
    {
        double newX = (ShapeX * CanvasWidth + e.HorizontalChange) / CanvasWidth;
        double newWidth = (ShapeWidth * CanvasWidth - e.HorizontalChange) / CanvasWidth;
        double newHeight = (ShapeHeight * CanvasHeight + e.VerticalChange) / CanvasHeight;
        CheckBottom(ref newHeight);
        CheckLeft(ref newX, ref newWidth);
        CheckMinHeight(ref newHeight);
        CheckMinWidth(ref newX, ref newWidth);
        if (ShapeX != newX)
        {
            ShapeX = newX;
        }
        if (ShapeWidth != newWidth)
        {
            ShapeWidth = newWidth;
        }
        if (ShapeHeight != newHeight)
        {
            ShapeHeight = newHeight;
        }
    }

    private void SizeBottomRightThumb_DragDelta(object sender, DragDeltaEventArgs e)
    {
        // Neither X nor Y changes; only width and height change, clamped to the canvas's right and
        // bottom edges and to the minimums.
        double newWidth = (ShapeWidth * CanvasWidth + e.HorizontalChange) / CanvasWidth;
        double newHeight = (ShapeHeight * CanvasHeight + e.VerticalChange) / CanvasHeight;
        CheckBottom(ref newHeight);
        CheckRight(ref newWidth);
        CheckMinWidth(ref newWidth);
        CheckMinHeight(ref newHeight);
        if (ShapeWidth != newWidth)
        {
            ShapeWidth = newWidth;
        }
        if (ShapeHeight != newHeight)
        {
            ShapeHeight = newHeight;
        }
    }

    /// <summary>
    /// Pins a top edge dragged above the canvas to 0 and sets the height to the current bottom
    /// edge, ShapeY + ShapeHeight, so the bottom does not move. Example: ShapeY 0.1, ShapeHeight
    /// 0.3 and newY -0.05 give newY 0 and newHeight 0.4.
    /// </summary>
    private void CheckTop(ref double newY, ref double newHeight)
    {
        if (newY < 0)
        {
            newY = 0;
            newHeight = ShapeY + ShapeHeight;
        }
    }

    /// <summary>
    /// Uses the current ShapeY, which none of its callers change, so the bottom edge ends at most
    /// at 1. Example: ShapeY 0.7 turns newHeight 0.4 into 0.3.
    /// </summary>
    private void CheckBottom(ref double newHeight)
    {
        if (ShapeY + newHeight > 1)
        {
            newHeight = 1 - ShapeY;
        }
    }

    /// <summary>
    /// Same rule as CheckTop on the horizontal axis: the right edge ShapeX + ShapeWidth is kept.
    /// </summary>
    private void CheckLeft(ref double newX, ref double newWidth)
    {
        if (newX < 0)
        {
            newX = 0;
            newWidth = ShapeX + ShapeWidth;
        }
    }

    private void CheckRight(ref double newWidth)
    {
        if (ShapeX + newWidth > 1)
        {
            newWidth = 1 - ShapeX;
        }
    }
    
    /// <summary>
    /// One-argument forms serve handles whose left or top edge stays fixed, so only the size is
    /// raised to the minimum.
    /// </summary>
    private void CheckMinWidth(ref double newWidth)
    {
        if (newWidth < ShapeMinWidth)
        {
            newWidth = ShapeMinWidth;
        }
    }

    /// <summary>
    /// Raises the width to the minimum while keeping the right edge newX + newWidth fixed, by
    /// moving newX left by the shortfall. Example: newX 0.45, newWidth 0.005 and minimum 0.01 give
    /// newX 0.445 and newWidth 0.01, right edge still 0.455.
    /// </summary>
    private void CheckMinWidth(ref double newX, ref double newWidth)
    {
        if (newWidth < ShapeMinWidth)
        {
            newX = newX + newWidth - ShapeMinWidth;
            CheckMinWidth(ref newWidth);
        }
    }

    private void CheckMinHeight(ref double newHeight)
    {
        if (newHeight < ShapeMinHeight)
        {
            newHeight = ShapeMinHeight;
        }
    }

    /// <summary>
    /// Vertical counterpart of the two-argument CheckMinWidth: keeps the bottom edge fixed and
    /// moves newY up by the shortfall.
    /// </summary>
    private void CheckMinHeight(ref double newY, ref double newHeight)
    {
        if (newHeight < ShapeMinHeight)
        {
            newY = newY + newHeight - ShapeMinHeight;
            CheckMinHeight(ref newHeight);
        }
    }

    /// <summary>
    /// Before this control sits in a Canvas the search finds nothing and canvasElement stays null,
    /// so only Width and Height are set and the search is retried on the next call.
    /// </summary>
    protected void UpdateCoordinates()
    {
        if (canvasElement == null)
        {
            DependencyObject current = this;
            DependencyObject parent = VisualTreeHelper.GetParent(current);
            // Walks up the visual tree until the parent is a Canvas; current is then the canvas's
            // direct child, which may be this control itself or a container wrapping it.
            while (parent != null && !(parent is Canvas))
            {
                current = parent;
                parent = VisualTreeHelper.GetParent(parent);
            }
            if (parent != null)
            {
                canvasElement = current;
            }
        }
        if (canvasElement != null)
        {
            // Canvas.Top and Canvas.Left only take effect on a direct child of the Canvas, which
            // is why they go on canvasElement rather than always on this control.
            canvasElement.SetValue(Canvas.TopProperty, ShapeY * CanvasHeight);
            canvasElement.SetValue(Canvas.LeftProperty, ShapeX * CanvasWidth);
        }
        // Converts the fractions back to pixels; for example ShapeWidth 0.5 on an 800-pixel canvas
        // gives Width 400.
        SetValue(HeightProperty, ShapeHeight * CanvasHeight);
        SetValue(WidthProperty, ShapeWidth * CanvasWidth);
    }

    private static void CoordinatesChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is Shape shape && shape != null)
        {
            shape.UpdateCoordinates();
        }
    }

    /// <summary>
    /// CanvasWidth and CanvasHeight share the position callback, so the shape is laid out again in
    /// pixels whenever the canvas resizes and keeps its fractional placement.
    /// </summary>
    public static readonly DependencyProperty CanvasWidthProperty = DependencyProperty.Register("CanvasWidth",
        typeof(double), typeof(Shape), new FrameworkPropertyMetadata(CoordinatesChangedCallback));

    public static readonly DependencyProperty CanvasHeightProperty = DependencyProperty.Register("CanvasHeight",
        typeof(double), typeof(Shape), new FrameworkPropertyMetadata(CoordinatesChangedCallback));
    
    /// <summary>
    /// The four placement properties bind two-way by default, so values produced by dragging flow
    /// back to bound sources.
    /// </summary>
    public static readonly DependencyProperty ShapeWidthProperty = DependencyProperty.Register("ShapeWidth",
        typeof(double), typeof(Shape), new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, CoordinatesChangedCallback));

    public static readonly DependencyProperty ShapeHeightProperty = DependencyProperty.Register("ShapeHeight",
        typeof(double), typeof(Shape), new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, CoordinatesChangedCallback));

    public static readonly DependencyProperty ShapeXProperty = DependencyProperty.Register("ShapeX",
        typeof(double), typeof(Shape), new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, CoordinatesChangedCallback));

    public static readonly DependencyProperty ShapeYProperty = DependencyProperty.Register("ShapeY",
        typeof(double), typeof(Shape), new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, CoordinatesChangedCallback));

    /// <summary>
    /// The minimums have no change callback; a new minimum is applied only on the next resize drag.
    /// </summary>
    public static readonly DependencyProperty ShapeMinWidthProperty = DependencyProperty.Register("ShapeMinWidth",
        typeof(double), typeof(Shape), new FrameworkPropertyMetadata(0.01));

    public static readonly DependencyProperty ShapeMinHeightProperty = DependencyProperty.Register("ShapeMinHeight",
        typeof(double), typeof(Shape), new FrameworkPropertyMetadata(0.01));

    public static readonly DependencyProperty EditableProperty = DependencyProperty.Register("Editable",
        typeof(bool), typeof(Shape), new FrameworkPropertyMetadata(false));

    /// <summary>
    /// No default is given, so the command is null until set, and mouse capture then does nothing.
    /// </summary>
    public static readonly DependencyProperty SelectedCommandProperty = DependencyProperty.Register("SelectedCommand",
        typeof(ICommand), typeof(Shape));
}
