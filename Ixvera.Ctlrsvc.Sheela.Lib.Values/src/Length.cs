/*
 * Represents a distance as a value in one of four units, TMM, MM, IN or PT, and converts between
 * them with a fixed factor table. Arithmetic and ordering across units convert the right-hand
 * operand into the left operand's unit, so results carry the left unit. Equality is stricter:
 * Equals and == compare value and unit exactly, so 1 MM and 10 TMM are the same size when ordered,
 * yet they are not Equal. The explicit double cast and AsPT both read the length in PT.
 */
using System;
using System.Globalization;


namespace Ixvera.Ctlrsvc.Sheela.Lib.Values
{
    public class Length : IComparable<Length>
    {
        /// <summary>
        /// The value expressed in the units it is defined in.
        /// (e.g. Length(5.0, LengthUnit.TMM).value == 5.0)
        /// </summary>
        public double Value { get; }

        /// <summary>
        /// The unit this defined in, such as millimeter, inch, 
        /// or other units derived from textpoints.
        /// </summary>
        public LengthUnit Unit { get; }

        public static readonly Length ZeroMM = new Length(0, LengthUnit.MM);
        public static readonly Length ZeroTMM = new Length(0, LengthUnit.TMM);
        public static readonly Length ZeroIN = new Length(0, LengthUnit.IN);
        public static readonly Length ZeroPT = new Length(0, LengthUnit.PT);

        /// <summary>
        /// Convenience.
        /// </summary>
        public double AsPT { get { return As(LengthUnit.PT); } }

        public Length(Length other)
        {
            Value = other.Value;
            Unit = other.Unit;
        }

        public Length(double value, LengthUnit unit)
        {
            Value = value;
            Unit = unit;
        }

        /// <summary>
        /// The row is the current unit, the column the target, and each entry the multiplier; e.g.
        /// 5 MM to PT uses row MM and column PT: 5 × 2.83464567 ≈ 14.17 PT. A unit missing from the
        /// index makes IndexOf return −1, and the array access then throws.
        /// </summary>
        public Length Convert(LengthUnit unit)
        {
            LengthUnit[] index =
            {
                LengthUnit.TMM,
                LengthUnit.MM,
                LengthUnit.IN,
                LengthUnit.PT,
            };
            double[,] mat =
            {
                {1,         0.1   , 0.00393701,  0.28346457},
                {10,        1     , 0.03937008,  2.83464567},
                {254,       25.4  , 1         , 72        },
                {3.527777778, 0.35277778,  0.01388889,1      },
            };

            int i = Array.IndexOf(index, Unit);
            int j = Array.IndexOf(index, unit);

            return new Length(mat[i, j] * Value, unit);
        }

        public double As(LengthUnit unit)
        {
            return Convert(unit).Value;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Length);
        }
        public bool Equals(Length p)
        {
            // If parameter is null return false.
            if ((object)p == null)
                return false;
            // Optimization for a common success case.
            if (ReferenceEquals(this, p))
                return true;
            // If run-time types are not exactly the same, return false.
            if (GetType() != p.GetType())
                return false;
            
            // Return true if the fields match.
            return Value == p.Value && Unit == p.Unit;
        }

        /// <summary>
        /// Compares in this length's unit, converting other only when the units differ.
        /// </summary>
        public int CompareTo(Length other)
        {
            if (Unit == other.Unit)
            {
                return Value.CompareTo(other.Value);
            }

            return Value.CompareTo(other.Convert(Unit).Value);
        }

        /// <summary>
        /// Uses the same two fields as Equals, so equal lengths hash alike; equal-sized lengths in
        /// different units usually hash apart.
        /// </summary>
        public override int GetHashCode()
        {
            return (Value.GetHashCode() * 65536) + Unit.GetHashCode();
        }

        /// <summary>
        /// Casting to object keeps this check from recursing into the operator; two nulls are equal
        /// and a single null is unequal.
        /// </summary>
        public static bool operator ==(Length lhs, Length rhs)
        {
            if ((object)lhs == null)
            {
                // Null == null, or null == (non-null Length object).
                if ((object)rhs == null)
                    return true;
                return false;
            }

            // Equals checks if our rhs is a null object.
            return lhs.Equals(rhs);
        }
        public static bool operator !=(Length lhs, Length rhs)
        {
            return !(lhs == rhs);
        }

        /// <summary>
        /// Scales the value and keeps the unit, e.g. 297 MM / 2 = 148.5 MM.
        /// </summary>
        public static Length operator /(Length other, double scalar)
        {
            return new Length(other.Value / scalar, other.Unit);
        }
        /// <summary>
        /// Gives a plain ratio after converting other into self's unit; e.g. 1 IN / 127 TMM
        /// converts 127 × 0.00393701 ≈ 0.5 IN, so the ratio is about 2.
        /// </summary>
        public static double operator /(Length self, Length other)
        {
            return self.Value / other.Convert(self.Unit).Value;
        }

        public static Length operator *(Length other, double scalar)
        {
            return new Length(other.Value * scalar, other.Unit);
        }

        /// <summary>
        /// When the units differ, other is converted and the operator re-enters the same-unit
        /// branch, so the result keeps self's unit.
        /// </summary>
        public static Length operator -(Length self, Length other)
        {
            if (self.Unit == other.Unit)
            {
                return new Length(self.Value - other.Value, other.Unit);
            }

            return self - other.Convert(self.Unit);
        }

        public static Length operator -(Length self)
        {
            return new Length(-self.Value, self.Unit);
        }

        /// <summary>
        /// Follows the same conversion rule as subtraction: 1 IN + 25.4 MM converts 25.4 MM to
        /// about 1 IN and yields about 2 IN.
        /// </summary>
        public static Length operator +(Length self, Length other)
        {
            if (self.Unit == other.Unit)
            {
                return new Length(self.Value + other.Value, other.Unit);
            }

            return self + other.Convert(self.Unit);
        }

        public static bool operator >(Length lhs, Length rhs)
        {
            if (lhs.Unit == rhs.Unit)
            {
                return lhs.Value > rhs.Value;
            }

            return lhs.Value > rhs.Convert(lhs.Unit).Value;
        }

        public static bool operator <(Length lhs, Length rhs)
        {
            if (lhs.Unit == rhs.Unit)
            {
                return lhs.Value < rhs.Value;
            }

            return lhs.Value < rhs.Convert(lhs.Unit).Value;
        }

        /// <summary>
        /// Returns one of the original instances, not a converted copy; on a tie lhs wins.
        /// </summary>
        public static Length Min(Length lhs, Length rhs)
        {
            if (lhs.Unit == rhs.Unit)
            {
                return rhs.Value < lhs.Value ? rhs : lhs;
            }

            return rhs.Convert(lhs.Unit).Value < lhs.Value ? rhs : lhs;
        }

        /// <summary>
        /// Like Min, the original instance comes back and lhs wins ties.
        /// </summary>
        public static Length Max(Length lhs, Length rhs)
        {
            if (lhs.Unit == rhs.Unit)
            {
                return rhs.Value > lhs.Value ? rhs : lhs;
            }

            return rhs.Convert(lhs.Unit).Value > lhs.Value ? rhs : lhs;
        }

        /// <summary>
        /// Always yields points, whatever the stored unit.
        /// </summary>
        public static explicit operator double(Length l)
        {
            return l.As(LengthUnit.PT);
        }

        /// <summary>
        /// Invariant culture keeps a dot as the decimal separator, e.g. "14.5 MM".
        /// </summary>
        public override string ToString()
        {
            return $"{Value.ToString(CultureInfo.InvariantCulture)} {Unit}";
        }
    }
}
