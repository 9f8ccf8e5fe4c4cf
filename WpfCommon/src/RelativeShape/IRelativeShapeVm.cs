/*
 * Read-write position (X, Y) and size (Width, Height), as doubles, for a shape's view model.
 */
namespace WpfCommon.RelativeShape
{
    public interface IRelativeShapeVm
    {
        double X { get; set; }
        double Y { get; set; }
        double Width { get; set; }
        double Height { get; set; }
    }
}
