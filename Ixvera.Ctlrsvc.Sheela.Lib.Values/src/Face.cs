/*
 * Flag set of sheet faces, where Both is exactly Front | Back and None is 0.
 */
using System;

namespace Ixvera.Ctlrsvc.Sheela.Lib.Values
{
    [Flags]
    public enum Face {
        None    = 0b00,
        Front   = 0b01,
        Back    = 0b10,
        Both    = 0b11,
    }
}
