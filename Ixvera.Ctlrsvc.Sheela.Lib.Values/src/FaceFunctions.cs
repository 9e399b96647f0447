/*
 * Other turns Front into Back and Back into Front; any other Face value is returned unchanged.
 */
namespace Ixvera.Ctlrsvc.Sheela.Lib.Values
{
    public static class FaceFunctions
    {
        public static Face Other(this Face face)
        {
            switch (face)
            {
                case Face.Front:
                    return Face.Back;
                case Face.Back:
                    return Face.Front;
                default:
                    return face;
            }
        }
    }
}
