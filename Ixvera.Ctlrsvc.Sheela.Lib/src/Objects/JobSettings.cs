/*
 * Holds a job's front and back covers, set once in the constructor and read-only after.
 */
using Ixvera.Ctlrsvc.Sheela.Lib.Values;

namespace Ixvera.Ctlrsvc.Sheela.Lib.Objects
{
    public class JobSettings
    {
        public Cover FrontCover { get; }

        public Cover BackCover { get; }

        public JobSettings(Cover frontCover, Cover backCover)
        {
            FrontCover = frontCover;
            BackCover = backCover;
        }
    }
}
