/*
 * Immutable description of one staple: position, upward flag, size and angle. The copy constructor
 * builds a new Point but shares the Size instance, whose properties are read-only.
 */
namespace Ixvera.Ctlrsvc.Sheela.Lib.Values
{
    public class StapleSpec
    {
        public Point Point { get; }
        public bool IsUpwards { get; }
        public int Angle { get; }
        public Size Size { get; }

        public StapleSpec(StapleSpec stapleSpec)
            : this(new Point(stapleSpec.Point), stapleSpec.IsUpwards, stapleSpec.Size, stapleSpec.Angle)
        {

        }

        public StapleSpec(Point point, bool isUpwards, Size size, int angle)
        {
            Point = point;
            IsUpwards = isUpwards;
            Size = size;
            Angle = angle;
        }

        public override string ToString()
        {
            return $"StapleSpec({Point}, up? {IsUpwards}, length {Size}, angle {Angle})";
        }
    }
}
