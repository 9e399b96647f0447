/*
 * Carries the settings for one bar as an immutable value: name, size, the sheet edge it sits on, a
 * horizontal alignment and its bar type.
 */
namespace Ixvera.Ctlrsvc.Sheela.Lib.Values
{
    public struct BarParameters
    {
        public BarParameters(string name, Size size, SheetEdge edge, HorizontalAlignment alignment, BarType type)
            : this()
        {
            Alignment = alignment;
            Edge = edge;
            Size = size;
            Name = name;
            Type = type;
        }

        public HorizontalAlignment Alignment { get; }

        public SheetEdge Edge { get; }
        
        public string Name { get; }

        public Size Size { get; }

        public BarType Type { get; }

        /// <summary>
        /// Lists the fields in alphabetical order of property name, not in constructor order.
        /// </summary>
        public override string ToString()
        {
            return $"BarParameters({Alignment}, {Edge}, {Name}, {Size}, {Type})";
        }
    }
}
