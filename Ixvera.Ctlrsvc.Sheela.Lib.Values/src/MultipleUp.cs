/*
 * Immutable pair of a page count and a layout direction, with a readable ToString; the constructor
 * stores both values as given.
 */
namespace Ixvera.Ctlrsvc.Sheela.Lib.Values
{
    public struct MultipleUp
    {
        public int NumberOfPages { get; }

        public LayoutDirection LayoutDirection { get; }

        public MultipleUp(int numberOfPages, LayoutDirection layoutDirection)
            : this()
        {
            NumberOfPages = numberOfPages;
            LayoutDirection = layoutDirection;
        }

        public override string ToString()
        {
            return $"MultipleUp({NumberOfPages}, {LayoutDirection})";
        }
    }
}
