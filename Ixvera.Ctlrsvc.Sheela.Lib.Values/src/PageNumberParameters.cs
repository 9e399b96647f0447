/*
 * Holds an optional starting page number and the Alignment for page numbers; a null
 * StartingPageNumber stays null and prints as empty in ToString.
 */
namespace Ixvera.Ctlrsvc.Sheela.Lib.Values
{
    public struct PageNumberParameters
    {
        public PageNumberParameters(int? startingPageNumber, Alignment alignment)
            : this()
        {
            StartingPageNumber = startingPageNumber;
            Alignment = alignment;
        }

        public int? StartingPageNumber { get; }

        public Alignment Alignment { get; }

        public override string ToString()
        {
            return $"PageNumberParameters({StartingPageNumber}, {Alignment})";
        }
    }
}
