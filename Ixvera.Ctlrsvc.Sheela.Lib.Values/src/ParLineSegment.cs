/*
 * Immutable pairing of a ParLine with a Length, with value equality over both parts.
 */
namespace Ixvera.Ctlrsvc.Sheela.Lib.Values
{
    public class ParLineSegment
    {
        public ParLine Line { get; }
        public Length Length { get; }

        public ParLineSegment(ParLine parLine, Length length)
        {
            Line = parLine;
            Length = length;
        }

        /// <summary>
        /// Builds the Point and ParLine from raw coordinates, so each call creates new objects.
        /// </summary>
        public static ParLineSegment Create(Length x, Length y, Direction direction, Length length)
        {
            return new ParLineSegment(new ParLine(new Point(x, y), direction), length);
        }

        public override string ToString()
        {
            return $"ParLineSegment({Line}, {Length})";
        }

        protected bool Equals(ParLineSegment other)
        {
            // Equal only when point, direction and length all match, through ParLine.Equals and
            // Length.Equals.
            return Line.Equals(other.Line) && Length.Equals(other.Length);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((ParLineSegment) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Uses the same 397 multiply-and-XOR combination as ParLine, wrapping on overflow
                // under unchecked.
                return (Line.GetHashCode()*397) ^ Length.GetHashCode();
            }
        }
    }
}
