/*
 * Immutable pairing of an anchor Point with a Direction, compared by value.
 */
using System;

namespace Ixvera.Ctlrsvc.Sheela.Lib.Values
{
    public class ParLine
    {
        public Point Point { get; }
        public Direction Direction { get; }

        /// <summary>Copy constructor</summary>
        /// <param name="parLine">The parline to copy</param>
        public ParLine(ParLine parLine)
            : this(new Point(parLine.Point), parLine.Direction)
        {
        }

        /// <summary>
        /// Keeps the given Point instance as is; only the copy constructor builds a new Point.
        /// </summary>
        public ParLine(Point point, Direction direction)
        {
            Point = point;
            Direction = direction;
        }

        public override string ToString()
        {
            return $"ParLine({Point}, {Direction})";
        }

        protected bool Equals(ParLine other)
        {
            // Two lines built from separate but equal points are equal, because Point.Equals
            // compares coordinates.
            return Point.Equals(other.Point) && Direction == other.Direction;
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

            return Equals((ParLine) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Multiplying by the odd number 397 spreads the point hash before the direction
                // value is XORed in; unchecked lets the product wrap.
                return (Point.GetHashCode()*397) ^ (int) Direction;
            }
        }
    }
}
