/*
 * Pairs a nullable page number with an Alignment; default instances hold null.
 */
namespace Ixvera.Ctlrsvc.Sheela.Lib.Values
{
    public struct PageNumberInstruction {
        public int? PageNumber;
        public Alignment Alignment;
    }
}
