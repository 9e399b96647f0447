/*
 * Immutable value pairing a finishing position with a punch type, with value equality over both.
 */
namespace Ixvera.Ctlrsvc.Sheela.Lib.Values
{
    public class Punching
    {
        public FinishingPosition PunchPosition { get; }
        public PunchType PunchType { get; }


        public Punching(FinishingPosition punchPosition, PunchType punchType)
        {
            PunchPosition = punchPosition;
            PunchType = punchType;
        }

        public override string ToString()
        {
            return $"Punching({PunchPosition}, {PunchType})";
        }

        public override bool Equals(object obj)
        {
            // Null, or an object of any other exact run-time type, compares unequal. == is not
            // overloaded, so it still compares references.
            if(obj == null) 
                return false;

            if (obj.GetType() != GetType())
                return false;

            var other = (Punching)obj;

            return other.PunchPosition == PunchPosition && other.PunchType == PunchType;

        }

        public override int GetHashCode()
        {
            unchecked // Overflow is fine, just wrap
            {
                // Uses the common 17/23 hash combination; unchecked lets the arithmetic wrap.
                var hash = 17;
                hash = hash*23 + PunchPosition.GetHashCode();
                hash = hash*23 + PunchType.GetHashCode();
                return hash;
            }
        }
    }
}
