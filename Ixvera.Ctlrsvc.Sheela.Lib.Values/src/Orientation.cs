/*
 * Models the eight ways a sheet can be placed on a right-angle grid: four rotations in 90-degree
 * steps, each with or without a mirror flip. Each instance wraps one private enum value whose
 * index encodes both parts, so Rotation and IsFlipped are computed from it rather than stored.
 * AsMatrix turns the value into a 2x2 integer matrix that Translate applies to a Point. operator*
 * composes two orientations by lookup in a fixed 8x8 table instead of multiplying matrices, and
 * Invert reverses one. Instances are immutable and compare by value, so static members, GetValues
 * results and products are interchangeable.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixvera.Ctlrsvc.Sheela.Lib.Values
{
    /// <summary>Represents an orientation of a sheet when fed through the engine.</summary>
    /// <remarks>
    /// An orientation is a concrete <see cref="CalcPDF.Matrix" /> for an "adjustable sheet", i.e. a sheet which depending
    /// on the IPDP Edge can be fed using either edge. This specific matrix is used to offset, rotate and flip the mark differently
    /// depending on which edge is used.
    /// </remarks>
    public class Orientation
    {
        /// <summary>
        /// The member order matters: indices 0-3 are the plain rotations and 4-7 the flipped ones,
        /// each block in 90-degree steps. Rotation, IsFlipped, the int constructor and both indices
        /// of concatArray depend on it.
        /// </summary>
        private enum OrientationValue
        {
            Rotate0,
            Rotate90,
            Rotate180,
            Rotate270,
            Flip0,
            Flip90,
            Flip180,
            Flip270
        }

        /// <summary>
        /// The index modulo 4 gives the number of quarter turns; for example Flip270 has index 7, 7
        /// % 4 = 3, so Rotation is 270.
        /// </summary>
        public int Rotation => (int) _orientation % 4 * 90;
        /// <summary>
        /// True for indices 4-7, the flipped half of the enum.
        /// </summary>
        public bool IsFlipped => (int) _orientation > 3;

        private readonly OrientationValue _orientation;

        public Orientation(Orientation orientation)
        {
            _orientation = orientation._orientation;
        }

        private Orientation(OrientationValue orientation)
        {
            _orientation = orientation;
        }

        /// <summary>
        /// Encodes as rotation / 90, plus 4 when flipped; for example 270 with flipped true gives 3
        /// + 4 = 7, Flip270. Integer division truncates, so 100 maps like 90, and the cast makes no
        /// range check.
        /// </summary>
        public Orientation(int rotation, bool flipped)
        {
            _orientation = (OrientationValue) (rotation / 90 + (flipped ? 4 : 0));
        }

        public override string ToString()
        {
            return $"Orientation({_orientation})";
        }

        /// <summary>
        /// Returns the entries row by row: Translate uses m[0] and m[1] to build the new X and m[2]
        /// and m[3] to build the new Y. The Transformation constructor copies the same four values
        /// into A, B, C and D in this order.
        /// </summary>
        public int[] AsMatrix()
        {
            switch (_orientation)
            {
                case OrientationValue.Rotate0:
                    return new[] {1, 0, 0, 1};
                case OrientationValue.Rotate90:
                    return new[] {0, 1, -1, 0};
                case OrientationValue.Rotate180:
                    return new[] {-1, 0, 0, -1};
                case OrientationValue.Rotate270:
                    return new[] {0, -1, 1, 0};
                case OrientationValue.Flip0:
                    return new[] {1, 0, 0, -1};
                case OrientationValue.Flip90:
                    return new[] {0, -1, -1, 0};
                case OrientationValue.Flip180:
                    return new[] {-1, 0, 0, 1};
                case OrientationValue.Flip270:
                    return new[] {0, 1, 1, 0};
            }

            // Reached only when the field holds a value outside the eight members, which the int
            // constructor can produce; for example rotation 360 with flipped true gives 8.
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Rotations by 90 and 270 swap. Rotation by 0 or 180 and every flip map to themselves,
        /// because applying the same flip twice restores the start. The result is always one of the
        /// static instances.
        /// </summary>
        public Orientation Invert()
        {
            switch (_orientation)
            {
                case OrientationValue.Rotate0:
                    return Orientation.Rotate0;
                case OrientationValue.Rotate90:
                    return Orientation.Rotate270;
                case OrientationValue.Rotate180:
                    return Orientation.Rotate180;
                case OrientationValue.Rotate270:
                    return Orientation.Rotate90;
                case OrientationValue.Flip0:
                    return Orientation.Flip0;
                case OrientationValue.Flip90:
                    return Orientation.Flip90;
                case OrientationValue.Flip180:
                    return Orientation.Flip180;
                case OrientationValue.Flip270:
                    return Orientation.Flip270;
            }

            throw new InvalidOperationException();
        }

        /// <summary>
        /// Applies the matrix to an offset vector; with Rotate90, {0, 1, -1, 0}, the offset (x, y)
        /// becomes (y, -x). A new Point is returned and the argument is left unchanged.
        /// </summary>
        internal Point Translate(Point translation)
        {
            var m = AsMatrix();

            return new Point(translation.X * m[0] + translation. Y * m[1],
                translation.X * m[2] + translation.Y * m[3]);
        }
        /// <summary>
        /// Shared immutable instances. Equality is by value, so new Orientation objects with the
        /// same value compare equal to these.
        /// </summary>
        public static readonly Orientation Rotate0 = new Orientation(OrientationValue.Rotate0);

        public static readonly Orientation Rotate90 = new Orientation(OrientationValue.Rotate90);

        public static readonly Orientation Rotate180 = new Orientation(OrientationValue.Rotate180);

        public static readonly Orientation Rotate270 = new Orientation(OrientationValue.Rotate270);

        public static readonly Orientation Flip0 = new Orientation(OrientationValue.Flip0);

        public static readonly Orientation Flip90 = new Orientation(OrientationValue.Flip90);

        public static readonly Orientation Flip180 = new Orientation(OrientationValue.Flip180);

        public static readonly Orientation Flip270 = new Orientation(OrientationValue.Flip270);

        /// <summary>Return all orientations</summary>
        public static IEnumerable<Orientation> GetValues()
        {
            // Enum.GetValues lists the members in ascending value order, so the sequence runs
            // Rotate0 through Flip270. Each call creates fresh instances instead of returning the
            // static ones.
            foreach (var val in Enum.GetValues(typeof(OrientationValue)).Cast<OrientationValue>())
            {
                yield return new Orientation(val);
            }
        }

        /// <summary>Calculate the factors</summary>
        /// <param name="a">factor a</param>
        /// <param name="b">factor b</param>
        /// <returns>a*b</returns>
        /// <remarks>
        /// I'm concerned that someone will derive from <see cref="Orientation" />, thry should use
        /// their own table.
        /// </remarks>
        public static Orientation operator*(Orientation a, Orientation b)
        {
            // Looks up row a, column b of concatArray, so operand order matters once a flip is
            // involved: Flip0 * Rotate90 gives Flip270, while Rotate90 * Flip0 gives Flip90. A
            // null operand throws when its field is read.
            return new Orientation(concatArray[(int) a._orientation, (int) b._orientation]);
        }


        #region boilderplate #1

        public override bool Equals(object obj)
        {
            return Equals(obj as Orientation);
        }

        public bool Equals(Orientation p)
        {
            // If parameter is null, return false.
            if (((object) p) == null)
                return false;

            // Optimization for a common success case.
            if (((object) this) == ((object) p))
                return true;

            // If run-time types are not exactly the same, return false.
            if (GetType() != p.GetType())
                return false;

            // Return true if the fields match.
            return _orientation == p._orientation;
        }

        /// <summary>
        /// The enum index 0-7 serves directly as the hash, so distinct orientations never collide.
        /// </summary>
        public override int GetHashCode()
        {
            return ((int) _orientation);
        }

        /// <summary>
        /// Casts to object so the null tests compare references instead of calling this operator
        /// again.
        /// </summary>
        public static bool operator ==(Orientation lhs, Orientation rhs)
        {
            // Check for null on left side.
            if (((object) lhs) == null)
            {
                if (((object) rhs) == null)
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

        public static bool operator !=(Orientation lhs, Orientation rhs)
        {
            return !(lhs == rhs);
        }

        #endregion


        
        /// <summary>
        /// Composition table indexed [left, right]. Two rotations add their quarter turns, and a
        /// rotation then a flip also adds, giving a flip. A flip then a rotation subtracts; for
        /// example row Flip0, column Rotate90 gives Flip270. Two flips subtract and cancel into a
        /// rotation; for example row Flip90, column Flip0 gives Rotate90.
        /// </summary>
        private static OrientationValue[,] concatArray = new OrientationValue[,]
        {
            { OrientationValue.Rotate0, OrientationValue.Rotate90, OrientationValue.Rotate180,OrientationValue.Rotate270, OrientationValue.Flip0, OrientationValue.Flip90, OrientationValue.Flip180,OrientationValue.Flip270 },
            { OrientationValue.Rotate90, OrientationValue.Rotate180, OrientationValue.Rotate270, OrientationValue.Rotate0,  OrientationValue.Flip90, OrientationValue.Flip180,OrientationValue.Flip270,  OrientationValue.Flip0 },
            { OrientationValue.Rotate180, OrientationValue.Rotate270, OrientationValue.Rotate0,  OrientationValue.Rotate90, OrientationValue.Flip180,OrientationValue.Flip270,  OrientationValue.Flip0,   OrientationValue.Flip90 },
            { OrientationValue.Rotate270, OrientationValue.Rotate0,   OrientationValue.Rotate90, OrientationValue.Rotate180,OrientationValue.Flip270,  OrientationValue.Flip0,   OrientationValue.Flip90,  OrientationValue.Flip180 },
            { OrientationValue.Flip0,     OrientationValue.Flip270,   OrientationValue.Flip180,OrientationValue.Flip90, OrientationValue.Rotate0,  OrientationValue.Rotate270,OrientationValue.Rotate180,OrientationValue.Rotate90 },
            { OrientationValue.Flip90,    OrientationValue.Flip0,     OrientationValue.Flip270,OrientationValue.Flip180,OrientationValue.Rotate90, OrientationValue.Rotate0,  OrientationValue.Rotate270,OrientationValue.Rotate180 },
            { OrientationValue.Flip180,   OrientationValue.Flip90,    OrientationValue.Flip0,  OrientationValue.Flip270,OrientationValue.Rotate180,OrientationValue.Rotate90, OrientationValue.Rotate0,  OrientationValue.Rotate270 },
            { OrientationValue.Flip270,   OrientationValue.Flip180,   OrientationValue.Flip90, OrientationValue.Flip0,  OrientationValue.Rotate270,OrientationValue.Rotate180,OrientationValue.Rotate90, OrientationValue.Rotate0 }
        };
    }
}
