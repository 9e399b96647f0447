/*
 * Immutable value holding a page count and an optional 2-up layout. The one-argument constructor
 * leaves the layout null, as does default(SameUp), which also has zero pages.
 */
namespace Ixvera.Ctlrsvc.Sheela.Lib.Values
{
    public struct SameUp
    {
        public int NumberOfPages { get; }
        public Same2UpLayout? Same2UpLayout { get; }


        public SameUp(int numberOfPages, Same2UpLayout? same2upLayout)
        {
            NumberOfPages = numberOfPages;
            Same2UpLayout = same2upLayout;
        }

        public SameUp(int numberOfPages) : this(numberOfPages, null)
        {
      
        }

        public override string ToString()
        {
            return $"SameUp({NumberOfPages}, {Same2UpLayout})";
        }
    }
}
