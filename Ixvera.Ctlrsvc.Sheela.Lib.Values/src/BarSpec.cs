/*
 * Immutable value holding a bar's name, size and type together with a Transformation, in place of
 * the edge and alignment that BarParameters carries.
 */
namespace Ixvera.Ctlrsvc.Sheela.Lib.Values
{
    public struct BarSpec
    {
        public BarSpec(string name, Size size, Transformation transformation, BarType type)
            : this()
        {
            Name = name;
            Size = size;
            Transformation = transformation;
            Type = type;
        }
        
        public string Name { get; }

        public Size Size { get; }
        
        public BarType Type { get; }

        public Transformation Transformation { get; }
    }
}
