/*
 * Translates a cover plexity into a plexity plus a required leaf side: single-sided covers become
 * Simplex forced to front or back, Both becomes Duplex with Automatic side, and any other value
 * throws InvalidProgramException.
 */
namespace Ixvera.Ctlrsvc.Sheela.Lib.Values
{
    using System;

    public static class CoverPlexityExtensions
    {
        public static Tuple<Plexity, RequiredLeafSide> AsPlexity(this CoverPlexity coverPlexity)
        {
            switch (coverPlexity)
            {
                case CoverPlexity.FrontOnly:
                    return Tuple.Create(Plexity.Simplex, RequiredLeafSide.ForceToFront);
                case CoverPlexity.BackOnly:
                    return Tuple.Create(Plexity.Simplex, RequiredLeafSide.ForceToBack);
                case CoverPlexity.Both:
                    return Tuple.Create(Plexity.Duplex, RequiredLeafSide.Automatic);
                default:
                    throw new InvalidProgramException();
            }
        }
    }
}
