/*
 * Immutable fold line: a ParLine giving start point and direction, plus whether the fold is a
 * mountain or valley. Point and LineDirection read through to Line, and both constructors produce
 * the same value from their inputs.
 */
namespace Ixvera.Ctlrsvc.Sheela.Lib.Values
{
    public struct FoldLine
    {
        public ParLine Line { get; }

        public Point Point => Line.Point;
        public Direction LineDirection => Line.Direction;

        public FoldDirection FoldDirection { get; }

        public FoldLine(ParLine line, FoldDirection foldDirection)
            : this()
        {
            Line = line;
            FoldDirection = foldDirection;
        }
        public FoldLine(Point point, Direction lineDirection, FoldDirection foldDirection)

            : this()
        {
            Line = new ParLine(point, lineDirection);
            FoldDirection = foldDirection;
        }

        public override string ToString()
        {
            return $"FoldLine({FoldDirection}, {Line})";
        }
    }
}
