/*
 * Immutable width-and-height pair of Length values, with arithmetic, unit conversion and value
 * equality. It converts to Point and to a Rectangle anchored at the origin. Feed edge and content
 * orientation are derived by comparing the two sides.
 */
namespace Ixvera.Ctlrsvc.Sheela.Lib.Values
{
    public class Size
    {
        public Length Width { get; }
        public Length Height { get; }

        /// <summary>
        /// Zero sides count as valid; only a negative width or height makes this false.
        /// </summary>
        public bool IsValid => !(Width < Length.ZeroPT) && !(Height < Length.ZeroPT);

        public Size(Length width, Length height)
        {
            // Copies each Length into a new instance, as Point does.
            Width = new Length(width);
            Height = new Length(height);
        }

        public Size Convert(LengthUnit unit)
        {
            return new Size(Width.Convert(unit), Height.Convert(unit));
        }

        public double[] As(LengthUnit unit)
        {
            var s = Convert(unit);

            return new[] { s.Width.Value, s.Height.Value };
        }


        public float[] AsFloat(LengthUnit unit)
        {
            var s = Convert(unit);

            return new[] { (float)s.Width.Value, (float)s.Height.Value };
        }

        public Point AsPoint()
        {
            return new Point(Width, Height);
        }

        /// <summary>
        /// The lower-left corner is Point.Origin() in PT whatever unit the size uses, and the
        /// upper-right corner is (Width, Height).
        /// </summary>
        public Rectangle AsRectangle()
        {
            return new Rectangle(Point.Origin(), new Point(Width, Height));
        }

        /// <summary>
        /// factors[0] scales the width and factors[1] the height; an array with fewer than two
        /// entries throws IndexOutOfRangeException.
        /// </summary>
        public static Size operator*(Size self, double[] factors)
        {
            return new Size(self.Width * factors[0], self.Height * factors[1]);
        }

        public static Size operator*(Size self, double factor)
        {
            return new Size(self.Width * factor, self.Height * factor);
        }

        public static Size operator/(Size self, double factor)
        {
            return self*(1.0/factor);
        }

        public static Size operator-(Size self, Size other)
        {
            return new Size(self.Width - other.Width, self.Height - other.Height);
        }

        public override string ToString()
        {
            // When both sides share a unit it is printed once, for example [100x200,PT]; mixed
            // units use each Length's own text.
            return Height.Unit != Width.Unit ? $"[{Width} x {Height}]" : $"[{Width.Value}x{Height.Value},{Width.Unit}]";
        }
        #region boilerplate functions

        public override bool Equals(object obj)
        {
            return Equals(obj as Size);
        }

        public bool Equals(Size p)
        {
            // If parameter is null, return false.
            if (ReferenceEquals(p, (null)))
                return false;

            // Optimization for a common success case.
            if (ReferenceEquals(this, p))
                return true;

            // If run-time types are not exactly the same, return false.
            if (GetType() != p.GetType())
                return false;

            // Return true if the fields match:
            return (Width == p.Width) && (Height == p.Height);
        }

        public bool FitsIn(Size other)
        {
            // Each side must be no larger than both sides of other, so the test is the same
            // whichever way round either size lies. For example 100 x 140 fits in 300 x 150, but
            // 100 x 200 does not, because 200 exceeds 150.
            return (Width < other.Width || Width == other.Width) && (Width < other.Height || Width == other.Height) && (Height < other.Height || Height == other.Height) && (Height < other.Width || Height == other.Width);
        }

        public Size Swapped()
        {
            return new Size(Height, Width);
        }

        public MediaFeedEdge AsFeedEdge()
        {
            // A square size gives LEF, since Width > Height is then false.
            return (Width > Height) ? MediaFeedEdge.SEF : MediaFeedEdge.LEF;
        }

        public ContentOrientation AsContentOrientation()
        {
            // A square size counts as Portrait.
            return (Width > Height) ? ContentOrientation.Landscape : ContentOrientation.Portrait;
        }

        public override int GetHashCode()
        {
            // Combines the side hashes as Width * 256 + Height.
            return Width.GetHashCode() * 256 + Height.GetHashCode();
        }

        public static bool operator ==(Size lhs, Size rhs)
        {
            // Check for null on left side.
            if (ReferenceEquals(lhs, null))
            {
                if (ReferenceEquals(rhs, null))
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

        public static bool operator !=(Size lhs, Size rhs)
        {
            return !(lhs == rhs);
        }

    #endregion // boilerplate functions
}
}
