/*
 * Immutable 2D point whose coordinates are Length values, each of which may carry its own unit.
 * Convert and the arithmetic operators return new points built from Length arithmetic. Equality
 * and hashing go through the Length comparisons. A point converts explicitly to a Translation, and
 * the reverse conversion is declared on Translation.
 */
namespace Ixvera.Ctlrsvc.Sheela.Lib.Values
{
    public class Point
    {
        public Length X { get; }
        public Length Y { get; }

        /// <summary>
        /// Wraps each coordinate in a new Length built from the argument, so the point never holds
        /// the caller's Length instances.
        /// </summary>
        public Point(Length x, Length y)
        {
            X = new Length(x);
            Y = new Length(y);
        }

        public Point(Point other) : this(other.X, other.Y)
        {   
        }

        /// <summary>
        /// Uses PT when no unit is given; both coordinates are zero in the chosen unit.
        /// </summary>
        public static Point Origin(LengthUnit unit = LengthUnit.PT)
        {
            return new Point(new Length(0, unit), new Length(0, unit));
        }

        public Point Convert(LengthUnit unit)
        {
            return new Point(X.Convert(unit), Y.Convert(unit));
        }

        /// <summary>
        /// Converts first, so both doubles are in the requested unit, X first and then Y.
        /// </summary>
        public double[] As(LengthUnit unit)
        {
            var p = Convert(unit);

            return new [] {p.X.Value, p.Y.Value};
        }

        public static explicit operator Translation(Point p)
        {
            return new Translation(p.X, p.Y);
        }

        public static Point operator-(Point self, Point other)
        {
            return new Point(self.X - other.X, self.Y - other.Y);
        }

        public static Point operator+(Point self, Point other)
        {
            return new Point(self.X + other.X, self.Y + other.Y);
        }

        public static Point operator-(Point self)
        {
            return new Point(-self.X, -self.Y);
        }

        public static Point operator*(Point self, double factor)
        {
            return new Point(self.X * factor, self.Y * factor);
        }

        /// <summary>
        /// Multiplies by the reciprocal, so a factor of 0 gives 1.0 / 0, positive infinity, rather
        /// than an exception.
        /// </summary>
        public static Point operator/(Point self, double factor)
        {
            return self*(1.0/factor);
        }

        #region boilderplate
        public override bool Equals(object obj)
        {
            return Equals(obj as Point);
        }

        public bool Equals(Point p)
        {
            // If parameter is null, return false.
            if (((object)p) == null)
                return false;

            // Optimization for a common success case.
            if (((object)this) == ((object)p))
                return true;

            // If run-time types are not exactly the same, return false.
            if (GetType() != p.GetType())
                return false;

            // Return true if the fields match:
            return (X == p.X) && (Y == p.Y);
        }

        public override int GetHashCode()
        {
            // Combines the coordinate hashes as X * 4096 + Y.
            return X.GetHashCode() * 4096 + Y.GetHashCode();
        }

        /// <summary>
        /// Casts to object so the null tests compare references instead of calling this operator
        /// again.
        /// </summary>
        public static bool operator ==(Point lhs, Point rhs)
        {
            // Check for null on left side.
            if (((object)lhs) == null)
            {
                if (((object)rhs) == null)
                {
                    // null == null = true.
                    return true;
                }

                // Only the left side is null.
                return false;
            }
            // Equals handles case of null on right side.
            return lhs.Equals(rhs);
        }

        public static bool operator !=(Point lhs, Point rhs)
        {
            return !(lhs == rhs);
        }

        public override string ToString()
        {
            return $"Point<{X},{Y}>";
        }
        #endregion
    }
}
