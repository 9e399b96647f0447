using System;

namespace Ixvera.Ctlrsvc.Sheela.Lib.Values
{
    /// <summary>
    /// With Flags, Front | Back equals Both, and None is zero, so HasFlag(None) is always true.
    /// </summary>
    [Flags]
    public enum Face {
        None    = 0b_________0,
        Front   = 0b_________1,
        Back    = 0b_________10,
        Both    = 0b_________11,
    }
}
