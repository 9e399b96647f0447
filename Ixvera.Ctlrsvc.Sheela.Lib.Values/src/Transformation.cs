using System;
using System.Collections.Generic;

namespace Ixvera.Ctlrsvc.Sheela.Lib.Values
{
    /// <summary>
    /// An affine matrix in the same {a, b, c, d, tx, ty} layout as the rest of this file, with the
    /// translation held in points.
    /// </summary>
    public struct Transformation
    {
        /// <summary>
        /// This is a mutable static field; assigning to it changes the starting point of
        /// CombineSteps.
        /// </summary>
        public static Transformation Identity = new Transformation(1, 0, 0, 1, 0, 0);

        public double A { get; }

        public double B { get; }

        public double C { get; }

        public double D { get; }

        public double Tx { get; }

        public double Ty { get; }

        public Translation Trans => new Translation(new Length(Tx, LengthUnit.PT), new Length(Ty, LengthUnit.PT));

        /// <summary>
        /// Only the signs are tested, so scaled or non-exact matrices still map to the nearest axis
        /// orientation. A matrix that is not axis-aligned on those terms throws.
        /// </summary>
        public Orientation Orient
        {
            get
            {
                if (A < 0)
                {
                    if (D < 0) // used to be || as per calcpdf but I dont feel convinced that || makes sense if not integers.
                    {
                        return global::Ixvera.Ctlrsvc.Sheela.Lib.Values.Orientation.Rotate180;
                    }

                    if (D > 0) // used to be || as per calcpdf but I dont feel convinced that || makes sense if not integers.
                    {
                        return global::Ixvera.Ctlrsvc.Sheela.Lib.Values.Orientation.Flip180;
                    }
                }
                else if (A > 0)
                {
                    if (D < 0) // used to be || as per calcpdf but I dont feel convinced that || makes sense if not integers.
                    {
                        return global::Ixvera.Ctlrsvc.Sheela.Lib.Values.Orientation.Flip0;
                    }

                    if (D > 0) // used to be || as per calcpdf but I dont feel convinced that || makes sense if not integers.
                    {
                        return global::Ixvera.Ctlrsvc.Sheela.Lib.Values.Orientation.Rotate0;
                    }
                }
                else if (B < 0)
                {
                    if (C < 0) // used to be || as per calcpdf but I dont feel convinced that || makes sense if not integers.
                    {
                        return global::Ixvera.Ctlrsvc.Sheela.Lib.Values.Orientation.Flip90;
                    }

                    if (C > 0) // used to be || as per calcpdf but I dont feel convinced that || makes sense if not integers.
                    {
                        return global::Ixvera.Ctlrsvc.Sheela.Lib.Values.Orientation.Rotate270;
                    }
                }
                else if (B > 0)
                {
                    if (C < 0) // used to be || as per calcpdf but I dont feel convinced that || makes sense if not integers.
                    {
                        return global::Ixvera.Ctlrsvc.Sheela.Lib.Values.Orientation.Rotate90;
                    }

                    if (C > 0) // used to be || as per calcpdf but I dont feel convinced that || makes sense if not integers.
                    {
                        return global::Ixvera.Ctlrsvc.Sheela.Lib.Values.Orientation.Flip270;
                    }
                }

                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Unlike Orient, this needs exact ±1 entries, so a scaled matrix prints the ???? form
        /// instead of throwing.
        /// </summary>
        public string OrientToString
        {
            get
            {
                // this one isnt in the API, but used for debugging and error messages.
                if (A == -1) 
			{
                    if (D == -1) // used to be || as per calcpdf but I dont feel convinced that || makes sense if not integers.
				{
                        return "ROT 180";
                    }

                    if (D == 1) // used to be || as per calcpdf but I dont feel convinced that || makes sense if not integers.
				{
                        return "FLIP180";
                    }
                }
                else if (A == 1)
                {
                    if (D == -1) // used to be || as per calcpdf but I dont feel convinced that || makes sense if not integers.
				{
                        return "FLIP000";
                    }

                    if (D == 1) // used to be || as per calcpdf but I dont feel convinced that || makes sense if not integers.
				{
                        return "ROT 000";
                    }
                }
                else if (B == -1)
                {
                    if (C == -1) // used to be || as per calcpdf but I dont feel convinced that || makes sense if not integers.
				{
                        return "FLIP090";
                    }

                    if (C == 1) // used to be || as per calcpdf but I dont feel convinced that || makes sense if not integers.
				{
                        return "ROT 270";
                    }
                }
                else if (B == 1)
                {
                    if (C == -1) // used to be || as per calcpdf but I dont feel convinced that || makes sense if not integers.
				{
                        return "ROT 090";
                    }

                    if (C == 1) // used to be || as per calcpdf but I dont feel convinced that || makes sense if not integers.
				{
                        return "FLIP270";
                    }
                }

                return $"????[{A:0.000},{B:0.000},{C:0.000},{D:0.000}]";
            }
        }

        public Transformation(double a, double b, double c, double d, double tx, double ty)
        {
            A = a;
            B = b;
            C = c;
            D = d;
            Tx = tx;
            Ty = ty;
        }

        /// <summary>
        /// The orientation matrix fills A to D directly, and the translation is converted to
        /// points.
        /// </summary>
        public Transformation(Translation trans, Orientation orient)
        {
            var m = orient.AsMatrix();
            var transXY = trans.As(LengthUnit.PT);
            A = m[0];
            B = m[1];
            C = m[2];
            D = m[3];
            Tx = transXY[0];
            Ty = transXY[1];
        }

        /// <summary>
        /// Standard affine composition: lhs applied after rhs. A point is transformed by rhs first,
        /// then by lhs.
        /// </summary>
        public static Transformation operator*(Transformation lhs, Transformation rhs)
        {
            var a = lhs.AsDoubles();
            var b = rhs.AsDoubles();

            return new Transformation(
                (a[0] * b[0] + a[2] * b[1]),
                (a[1] * b[0] + a[3] * b[1]),
                (a[0] * b[2] + a[2] * b[3]),
                (a[1] * b[2] + a[3] * b[3]),
                (a[4] + a[0] * b[4] + a[2] * b[5]),
                (a[5] + a[1] * b[4] + a[3] * b[5]));
        }

        public static Transformation operator*(Transformation lhs, Translation rhs)
        {
            return lhs.Translate(rhs);
        }

        /// <summary>
        /// Appends on the right, so the orientation acts in the receiver's local coordinates.
        /// </summary>
        public static Transformation operator*(Transformation lhs, Orientation rhs)
        {
            return lhs.Orientation(rhs);
        }

        public static Transformation operator*(Transformation lhs, double rhs)
        {
            return lhs.Scale(rhs, rhs);
        }

        internal double Determinant => A*D - B*C;
        /// <summary>
        /// A negative determinant means an odd number of flips, which holds even when the matrix is
        /// scaled.
        /// </summary>
        public bool IsFlipped => Determinant < 0;

        /// <summary>
        /// Inserts another transform which flips/rotates the receiver.
        /// </summary>
        /// <returns>
        /// The sum of the rotations and flips about the y-axis of both transforms.
        /// </returns>
        /// <remarks>Instead of element-wise multiplication, we have more control over it</remarks>
        public Transformation Orientation(Orientation orientation)
        {
            var m = orientation.AsMatrix();
            return this * new Transformation(m[0], m[1], m[2], m[3], 0, 0);
        }

        /// <summary>
        /// Inserts a transform at the end of this transform.
        /// Makes it so that geometry
        /// placed into the receiver will be translated after the application of this object.
        /// </summary>
        public Transformation Translate(Translation translation)
        {
            // The cast to double converts each length to points, whatever its unit.
            return this * new Transformation(1.0, 0.0, 0.0, 1.0, (double)translation.X, (double)translation.Y);
        }

        /// <summary>
        /// Insert an arbitrary translation and orientation to the transformation stack
        /// </summary>
        public Transformation TransOrient(Translation translation, Orientation orientation)
        {
            // The translation is applied before the orientation is composed, so the orientation
            // acts after the offset in local coordinates.
            return this*translation*orientation;
        }

        /// <summary>
        /// Scale the the receiver by a specified amount in the x and y directions.
        /// </summary>
        /// <param name="scaleX">
        /// The amount to scale in the x direction. Negative values are handled as a shorthand for a flip with an appended translation by -scaling amount.
        /// </param>
        /// <param name="scaleY">
        /// The amount to scale in the y direction. Negative values are handled as a shorthand for a flip with an appended translation by -scaling amount.
        /// </param>
        public Transformation Scale(double scaleX, double scaleY)
        {
            return this * new Transformation(scaleX, 0, 0, scaleY, 0, 0);
        }

        /// <summary>
        /// A singular matrix, where AD - BC = 0, produces infinities or NaN instead of throwing.
        /// </summary>
        public Transformation Inverse()
        {
            return new Transformation(
                D / (A * D - B * C), B / (B * C - A * D),
                C / (B * C - A * D), A / (A * D - B * C),
                (D * Tx - C * Ty) / (B * C - A * D),
                (B * Tx - A * Ty) / (A * D - B * C));
        }

        /// <remarks>
        /// We return a new point rather than transforming the values of the one passed in,
        /// which may be better or worse depending on how one looks at it.
        /// </remarks>
        public Point Transform(Point point)
        {
            // Any input unit is converted to points, and the result is always in PT.
            var p = point.As(LengthUnit.PT);

            return new Point(new Length(A * p[0] + C * p[1] + Tx, LengthUnit.PT),
                             new Length(B * p[0] + D * p[1] + Ty, LengthUnit.PT));
        }

        /// <summary>
        /// Find the ClipPath of a media after it's been transformed
        /// </summary>
        public Rectangle Transform(Rectangle clipPath)
        {
            // Only two corners are mapped, and the Rectangle constructor re-sorts them, so
            // rotations still produce an axis-aligned box.
            return new Rectangle(Transform(clipPath.LowerLeft), Transform(clipPath.UpperRight));
        }

        /// <summary>
        /// Transform a size in media into the coordinate system of the engine
        /// </summary>
        public Size Transform(Size size)
        {
            // The size is placed at the origin, the box is transformed, and the result is
            // converted back to the width's unit. Translation cancels out, and a 90° rotation
            // swaps width and height.
            return Transform(size.AsRectangle()).AsSize().Convert(size.Width.Unit);
        }

        public double[] AsDoubles()
        {
            return new[] { A, B, C, D, Tx, Ty };
        }

        public string ToStringAlternative()
        {
            return $"Transformation<{A} {B} {C} {D} {Tx} {Ty} ({Trans}, {Orient})>";
        }

        public override string ToString()
        {
            return OrientToString + " TRANS[" + $"{Tx:0000.000},{Ty:0000.000}]";
        }

        /// <summary>
        /// We assume that the stack is ordered with the top step first in the list
        /// </summary>
        public static Transformation CombineSteps(List<Tuple<string, Transformation>> tr_steps)
        {
            // Folds left: the first step in the list is outermost, so the last step is applied to
            // points first. An empty list returns Identity.
            var combinedTransform = Identity;
            foreach (var step in tr_steps)
            {
                combinedTransform *= step.Item2;
            }

            return combinedTransform;
        }
    }

    public class Translation : IEquatable<Translation>
    {
        public Length X { get; }
        public Length Y { get; }

        /// <summary>
        /// The lengths are shared, not copied, unlike Point.
        /// </summary>
        public Translation(Translation t)
        {
            X = t.X;
            Y = t.Y;
        }

        public Translation(Length x, Length y)
        {
            X = x;
            Y = y;
        }

        public static Translation Origin()
        {
            return new Translation(Length.ZeroPT, Length.ZeroPT);
        }

        /// <summary>Create a translation from the receiver, in the Y-direction.</summary>
        /// <remarks>This was counterintiutively named "screenTranOffset" in the MPA_QualityExtension code.</remarks>

        public Translation Dy(Length dy)
        {
            return new Translation(X, Y + dy);
        }

        /// <summary>Create a translation from the receiver, in the X-direction.</summary>
        /// <remarks>This was counterintiutively named "feeddirTranOffset" in the MPA_QualityExtension code.</remarks>
        public Translation Dx(Length dx)
        {
            return new Translation(X + dx, Y);
        }

        /// <summary>
        /// Returns {x, y} in the requested unit.
        /// </summary>
        public double[] As(LengthUnit unit)
        {
            return new[] { X.As(unit), Y.As(unit) };
        }

        #region boilderplate

        public override bool Equals(object obj)
        {
            return Equals(obj as Translation);
        }

        public bool Equals(Translation p)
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
            // Uses 65536 as the multiplier, unlike the 4096 in Point, so a Translation and the
            // Point with the same coordinates usually hash differently.
            return X.GetHashCode() * 65536 + Y.GetHashCode();
        }

        public static bool operator ==(Translation lhs, Translation rhs)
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

        public Translation Convert(LengthUnit unit)
        {
            return new Translation(X.Convert(unit), Y.Convert(unit));
        }

        public static bool operator !=(Translation lhs, Translation rhs)
        {
            return !(lhs == rhs);
        }

        public static Translation operator +(Translation lhs, Translation rhs)
        {
            return new Translation(lhs.X + rhs.X, lhs.Y + rhs.Y);
        }

        public static Translation operator +(Translation lhs, Point rhs)
        {
            // Adds a point directly, with no conversion through the explicit cast.
            return new Translation(lhs.X + rhs.X, lhs.Y + rhs.Y);
        }

        public static Translation operator -(Translation rhs)
        {
            return new Translation(-rhs.X, -rhs.Y);
        }

        public override string ToString()
        {
            return $"Translation<{X},{Y}>";
        }

        #endregion

        public static implicit operator Point(Translation t)
        {
            return new Point(t.X, t.Y);
        }
    }
}
