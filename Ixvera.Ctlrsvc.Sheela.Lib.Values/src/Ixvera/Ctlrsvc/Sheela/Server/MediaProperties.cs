/*
 * Optional media colour and thickness: a null rgbValue leaves RgbColor null, otherwise the integer
 * is wrapped in an RgbColor; thickness passes through unchanged, null included.
 */
namespace Ixvera.Ctlrsvc.Sheela.Server
{
    public struct MediaProperties
    {
        public MediaProperties(int? rgbValue, int? thickness)
            : this()
        {
            RgbColor = rgbValue == null ? null : new Lib.Values.RgbColor(rgbValue.Value);
            Thickness = thickness;
        }
     
        public int? Thickness { get; }

        public Lib.Values.RgbColor? RgbColor { get; }
        
        public override string ToString()
        {
            return $"MediaProperties<RgbColor={RgbColor}, Thickness={Thickness}>";
        }
    }
}
