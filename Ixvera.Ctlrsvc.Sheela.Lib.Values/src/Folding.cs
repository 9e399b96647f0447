/*
 * Immutable pair of fold type and the side printed on, with value equality over both fields.
 */
namespace Ixvera.Ctlrsvc.Sheela.Lib.Values
{
    public struct Folding
    {
        public FoldType Type { get; }

        public FoldPrintSide FoldPrintSide { get; }

        public Folding(FoldType type, FoldPrintSide foldPrintSide)
            : this()
        {
            Type = type;
            FoldPrintSide = foldPrintSide;
        }

        public override string ToString()
        {
            return $"Folding({Type}, {FoldPrintSide})";
        }

        /// <summary>
        /// Anything that is not a boxed Folding, null included, compares unequal; otherwise both
        /// fields must match.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (obj.GetType() != GetType())
            {
                return false;
            }

            var fold = (Folding)obj;
            return fold.Type == Type && fold.FoldPrintSide == FoldPrintSide;
        }

        /// <summary>
        /// Standard 17/23 combination in unchecked arithmetic, so overflow wraps rather than
        /// throws; equal foldings hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var hash = 17;
                hash = hash * 23 + Type.GetHashCode();
                hash = hash * 23 + FoldPrintSide.GetHashCode();
                return hash;
            }
        }
    }
}
