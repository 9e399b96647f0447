/*
 * Packs a 24-bit colour into one int, with red in bits 16-23, green in 8-15 and blue in 0-7, and
 * reads the channels back with masks and shifts. A fixed table maps colour names to values.
 * FromName and AsInt look names up there and fall back to white for names they do not know.
 */
using System.Collections.Generic;

namespace Ixvera.Ctlrsvc.Sheela.Lib.Values
{
    public struct RgbColor
    {
        /// <summary>
        /// Equals r &lt;&lt; 16 | g &lt;&lt; 8 | b when each channel is 0-255; for example (52,
        /// 132, 251) gives 251 + 256 * (132 + 256 * 52) = 0x3484FB. There is no range check, so a
        /// channel above 255 carries into the next one.
        /// </summary>
        public RgbColor(int r, int g, int b)
        {
            Value = b + 0x100 * (g + 0x100 * r);
        }

        /// <summary>
        /// Stores the int unchanged; bits above 23 stay in Value, while R, G, B and ToString mask
        /// them off.
        /// </summary>
        public RgbColor(int rgb)
        {
            Value = rgb;
        }

        public int Value { get; }

        public int R => (Value & 0xff0000) >> 16;

        public int G => (Value & 0x00ff00) >> 8;

        public int B => (Value & 0x0000ff);

        /// <summary>
        /// The dictionary's default comparer makes lookups exact and case-sensitive, including the
        /// space in "No Color". That key and "White" hold the same value.
        /// </summary>
        private static readonly Dictionary<string, RgbColor> ColorMap = new Dictionary<string, RgbColor>
        {              
            { "Black",        new RgbColor(0,   0,   0) },                
            { "Blue",         new RgbColor(52,  132, 251) },            
            { "Buff",         new RgbColor(255, 251, 240) },            
            { "Clear",        new RgbColor(219, 219, 219) },
            { "Cyan",         new RgbColor(99,  221, 251) },            
            { "Brown",        new RgbColor(165, 42,  42) },            
            { "Mustard",      new RgbColor(196, 155, 100) },            
            { "Silver",       new RgbColor(192, 192, 19) },            
            { "Gold",         new RgbColor(255, 215, 0) },            
            { "Violet",       new RgbColor(238, 130, 238) },            
            { "Turquoise",    new RgbColor(64,  224, 208) },            
            { "No Color",     new RgbColor(255, 255, 255) },
            { "GoldenRod",    new RgbColor(192, 192, 1) },            
            { "Green",        new RgbColor(197, 250, 4) },            
            { "Grey",         new RgbColor(228, 231, 230) },            
            { "Ivory",        new RgbColor(246, 243, 207) },            
            { "Magenta",      new RgbColor(251, 59,  157) },            
            { "Orange",       new RgbColor(251, 151, 58) },            
            { "Pink",         new RgbColor(250, 139, 213) },            
            { "Purple",       new RgbColor(200, 173, 242) },            
            { "Red",          new RgbColor(249, 37,  94) },            
            { "White",        new RgbColor(255, 255, 255) },            
            { "Yellow",       new RgbColor(255, 255, 102) }
        };

        public override string ToString()
        {
            // Masks to the low 24 bits and prints six upper-case hex digits; for example 0x3484FB
            // becomes "#3484FB".
            return $"#{Value & 0xffffff:X6}";
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (obj.GetType() != GetType())
            {
                return false;
            }

            var c = (RgbColor)obj;

            // Equality is decided by the three channels.
            return (c.R == R) && (c.G == G) && (c.B == B);
        }

        public override int GetHashCode()
        {
            return Value;
        }

        #region factories
        /// <summary>
        /// Creates a new value on each access.
        /// </summary>
        public static RgbColor White => new RgbColor(255, 255, 255);

        /// <summary>
        /// An unknown or missing name falls back to White instead of throwing.
        /// </summary>
        public static RgbColor FromName(string name)
        {
            // The null test must run first, because Dictionary.TryGetValue throws on a null key.
            if (name == null || !ColorMap.TryGetValue(name, out var color))
            {
                return White;
            }

            return color;
        }

        public static int AsInt(string name)
        {
            return FromName(name).Value;
        }

        #endregion
    }
}
