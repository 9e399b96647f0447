/*
 * Axis-aligned rectangle stored as two corner Points. The constructor orders the corners so that
 * LowerLeft holds the smaller and UpperRight the larger coordinate on each axis. Size, unit
 * conversion and the array forms are derived from those corners on demand. Intersect builds a new
 * rectangle from the corners of two inputs, and equality compares both corners through Point's ==.
 */
namespace Ixvera.Ctlrsvc.Sheela.Lib.Values
{
    public class Rectangle
    {
        public Point LowerLeft { get; }
        public Point UpperRight { get; }

        /// <summary>
        /// Recomputed on every access, so it always matches the corners.
        /// </summary>
        public Size Size => AsSize();

        public Rectangle(Rectangle other)
            : this(new Point(other.LowerLeft), new Point(other.UpperRight))
        {
            
        }

        /// <summary>
        /// Takes the per-axis minimum for LowerLeft and maximum for UpperRight, so any two opposite
        /// corners work; for example (10, 0) and (0, 5) give LowerLeft (0, 0) and UpperRight (10,
        /// 5). New Points are built, so the caller's corner objects are not kept.
        /// </summary>
        public Rectangle(Point lowerLeft, Point upperRight)
        {
            LowerLeft = new Point(lowerLeft.X < upperRight.X ? lowerLeft.X : upperRight.X,
                lowerLeft.Y < upperRight.Y ? lowerLeft.Y : upperRight.Y);

            UpperRight = new Point(lowerLeft.X > upperRight.X ? lowerLeft.X : upperRight.X,
                lowerLeft.Y > upperRight.Y ? lowerLeft.Y : upperRight.Y);
        }

        public Rectangle Convert(LengthUnit unit)
        {
            return new Rectangle(LowerLeft.Convert(unit), UpperRight.Convert(unit));
        }

        /// <summary>
        /// The order is lower-left X, lower-left Y, upper-right X, upper-right Y, all in the
        /// requested unit.
        /// </summary>
        public double[] As(LengthUnit unit)
        {
            var r = Convert(unit);

            return new[]
            {
                r.LowerLeft.X.Value,
                r.LowerLeft.Y.Value,
                r.UpperRight.X.Value,
                r.UpperRight.Y.Value
            };
        }

        /// <summary>
        /// Neither side comes out negative, because the constructor already ordered the corners.
        /// </summary>
        public Size AsSize()
        {
            return new Size(UpperRight.X - LowerLeft.X, UpperRight.Y - LowerLeft.Y);
        }

        public float[] AsFloat(LengthUnit unit)
        {
            var r = Convert(unit);

            return new[]
            {
                (float)(double)r.LowerLeft.X,
                (float)(double)r.LowerLeft.Y,
                (float)(double)r.UpperRight.X,
                (float)(double)r.UpperRight.Y
            };
        }

        public override string ToString()
        {
            return $"Rectangle(<{LowerLeft.X}, {LowerLeft.Y}>, <{UpperRight.X}, {UpperRight.Y}>)";
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Rectangle);
        }

        public bool Equals(Rectangle p)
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
            return (UpperRight == p.UpperRight) && (LowerLeft == p.LowerLeft);
        }

        public override int GetHashCode()
        {
            // Combines the corner hashes as UpperRight * 4096 + LowerLeft.
            return UpperRight.GetHashCode() * 4096 + LowerLeft.GetHashCode();
        }

        public static bool operator ==(Rectangle lhs, Rectangle rhs)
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

        public static bool operator !=(Rectangle lhs, Rectangle rhs)
        {
            return !(lhs == rhs);
        }

        /// <summary>
        /// A null input acts as no restriction, so the other rectangle is returned as the same
        /// instance, and two nulls give null. These tests use the overloaded ==, which handles
        /// null.
        /// </summary>
        public static Rectangle Intersect(Rectangle r1, Rectangle r2)
        {
            Rectangle intersect;

            if (r2 == null)
            {
                intersect = r1;
            }
            else if (r1 == null)
            {
                intersect = r2;
            }
            else
            {
                var out1_lowerleft_x = r1.LowerLeft.X;
                var out2_lowerleft_x = r2.LowerLeft.X;

                var out1_lowerleft_y = r1.LowerLeft.Y;
                var out2_lowerleft_y = r2.LowerLeft.Y;

                var out1_upperright_x = r1.UpperRight.X;
                var out2_upperright_x = r2.UpperRight.X;

                var out1_upperright_y = r1.UpperRight.Y;
                var out2_upperright_y = r2.UpperRight.Y;

                // The strict comparisons count rectangles that only touch as overlapping; for
                // example (0, 0)-(10, 10) and (10, 0)-(20, 10) give the zero-width rectangle (10,
                // 0)-(10, 10).
                if ((out1_upperright_x < out2_lowerleft_x) ||
                    (out2_upperright_x < out1_lowerleft_x) ||
                    (out1_upperright_y < out2_lowerleft_y) ||
                    (out2_upperright_y < out1_lowerleft_y))
                {
                    // some of the coordinates does not intersect, return a rect with length 0
                    intersect = new Rectangle(r1.LowerLeft, r1.LowerLeft);
                }
                else
                {
                    // The overlap takes the larger lower-left value and the smaller upper-right
                    // value on each axis; for example (0, 0)-(10, 10) with (5, 5)-(20, 20) gives
                    // (5, 5)-(10, 10).
                    intersect = new Rectangle(new Point(Length.Max(out1_lowerleft_x, out2_lowerleft_x),
                        Length.Max(out1_lowerleft_y, out2_lowerleft_y)),
                        new Point(Length.Min(out1_upperright_x, out2_upperright_x),
                            Length.Min(out1_upperright_y, out2_upperright_y)));
                }
            }

            return intersect;
        }
    }
}
