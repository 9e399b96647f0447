/*
 * Describes one print medium (name, colour, size, weight, tab style, insert flag, cycle length,
 * punch count, optional thickness and RGB colour) and derives tab geometry and an outline path
 * from it. Every setter is private; the With methods copy all fields through the copy constructor
 * and then overwrite one or two, leaving the original untouched. The geometry methods share one
 * rule: MustBeSEF decides whether the tab runs along the height or the width. Equality and hashing
 * cover nine core fields but leave out Thickness and the explicit RGB colour.
 */
namespace Ixvera.Ctlrsvc.Sheela.Lib.Values
{
    using System;
    using System.Globalization;

    public class MediaDescription
    {
        #region constructors

        public MediaDescription(string name, string description, string color, Size size, int weight, MediaTab tab,
            bool insert, int cycleLength, int punchCount, RgbColor? rgbColor = null, int? thickness = null)
        {
            Name = name;
            Description = description;
            Color = color;
            Size = size;
            Weight = weight;
            Tab = tab;
            Insert = insert;
            CycleLength = cycleLength;
            PunchCount = punchCount;
            Thickness = thickness;
            _rgbColor = rgbColor;
        }

        public MediaDescription(MediaDescription other)
        {
            Name = other.Name;
            Description = other.Description;
            Color = other.Color;
            Size = other.Size;
            Weight = other.Weight;
            Tab = other.Tab;
            Insert = other.Insert;
            CycleLength = other.CycleLength;
            PunchCount = other.PunchCount;
            Thickness = other.Thickness;
            _rgbColor = other._rgbColor;
        }
        #endregion

        #region properties
        /// <summary>
        /// Explicit colour; when it is null, RgbColor falls back to looking up the Color name.
        /// </summary>
        private RgbColor? _rgbColor;

        public string Name { get; private set; }

        public string Description { get; private set; }
        public string Color { get; private set; }
        public Size Size { get; private set; }
        public int Weight { get; private set; }
        public MediaTab Tab { get; private set; }
        public bool Insert { get; private set; }
        public int CycleLength { get; private set; }
        public int PunchCount { get; private set; }
        public int? Thickness { get; private set; }

        public RgbColor RgbColor => _rgbColor ?? RgbColor.FromName(Color);

        #endregion

        #region misc
        public override string ToString()
        {
            // Shows at most the first five characters of the description.
            var descr = Description.Length > 5 ? Description.Remove(5) : Description;
            return $"Media<'{Name}','{descr}...',{Color},{Size},{Weight},{Tab}, insert {Insert}, {CycleLength}, {PunchCount}>";
        }
        #endregion

        /// <summary>
        /// Object initializers run after the copy constructor, so the named field overrides the
        /// copied value.
        /// </summary>
        public MediaDescription WithName(string name) { return new MediaDescription(this) { Name = name }; }
        public MediaDescription WithDescription(string description) { return new MediaDescription(this) { Description = description }; }
        public MediaDescription WithColor(string color) { return new MediaDescription(this) { Color = color }; }
        public MediaDescription WithSize(Size size) { return new MediaDescription(this) { Size = size }; }
        public MediaDescription WithWeight(int weight) { return new MediaDescription(this) { Weight = weight }; }
        public MediaDescription WithTab(MediaTab tab) { return new MediaDescription(this) { Tab = tab }; }
        public MediaDescription WithInsert(bool insert) { return new MediaDescription(this) { Insert = insert }; }
        public MediaDescription WithCycleLength(int cycleLength) { return new MediaDescription(this) { CycleLength = cycleLength }; }
        public MediaDescription WithPunchCount(int punchCount) { return new MediaDescription(this) { PunchCount = punchCount }; }
        /// <summary>
        /// Sets the explicit colour and the thickness together; WithRgbColor and WithTickness each
        /// set only one of them.
        /// </summary>
        public MediaDescription WithMediaProperties(RgbColor rgbColor, int thickness) { return new MediaDescription(this) { _rgbColor = rgbColor, Thickness = thickness }; }
        public MediaDescription WithRgbColor(RgbColor rgbColor) { return new MediaDescription(this) { _rgbColor = rgbColor }; }
        public MediaDescription WithTickness(int thickness) { return new MediaDescription(this) { Thickness = thickness }; }

        #region geometry

        /// <summary>
        /// Only MediaTab.Inclusive counts as having a tab; otherwise every tab size below is zero.
        /// </summary>
        public bool HasTab() { return Tab == MediaTab.Inclusive; }
        /// <summary>
        /// A tab sticks out a fixed 13 MM.
        /// </summary>
        public Length TabWidth() { return HasTab() ? new Length(13, LengthUnit.MM) : Length.ZeroMM; }
        /// <summary>
        /// Divides the edge the tabs run along by the cycle length, clamped to at least 1; e.g. a
        /// 297 MM height with CycleLength 5 gives 59.4 MM per tab, and CycleLength 0 gives the
        /// whole edge.
        /// </summary>
        public Length TabHeight() { return HasTab() ? (MustBeSEF() ? Size.Width : Size.Height) / Math.Max(1, CycleLength) : Length.ZeroMM; }
        public Size SizeOfTab() { return new Size(TabWidth(), TabHeight()); }

        /// <summary>
        /// Removes the 13 MM tab from the height when MustBeSEF holds, otherwise from the width.
        /// </summary>
        public Size SizeExcludingTab()
        {
            if (!HasTab())
                return Size;
            if (MustBeSEF())
                return new Size(Size.Width, Size.Height - TabWidth());
            else
                return new Size(Size.Width - TabWidth(), Size.Height);
        }

        /// <summary>
        /// True when the height exceeds 3201 TMM, which the conversion table puts at 320.1 MM.
        /// </summary>
        bool MustBeSEF() { return Size.Height > new Length(3201, LengthUnit.TMM); }

        /// <summary>
        /// Returns SVG-style path data in PT with three decimals, forced to a dot separator so the
        /// text does not depend on the current culture. Without a tab it is a plain rectangle, e.g.
        /// "M0,0 H595.276 V841.890 H0 z" for 210 × 297 MM.
        /// </summary>
        public string SheetShapePath(Size orientedSize, int mediaTypeIndex)
        {
            var numberFormat = new NumberFormatInfo { NumberDecimalSeparator = "." };

            if (HasTab())
            {
                // Each tab has slanted ends 10 PT long, so its straight part, tabsLength, is
                // TabHeight minus 20 PT.
                var tabDepth = new Length(10, LengthUnit.PT);
                var cycleLength = (CycleLength > 0 ? CycleLength : 1);
                var tabsLength = (TabHeight() - tabDepth * 2);
                // Shifts the tab by its slot in the cycle: index 7 with cycle length 5 sits in
                // slot 2, two TabHeights from the far edge.
                var tabHeightIndex = TabHeight() * (mediaTypeIndex % cycleLength);

                // When the size is unrotated or the sheet must be SEF, the body stops TabWidth
                // short of the right side and the tab juts out to the full width between Height −
                // offset − TabHeight and Height − offset; otherwise the body stops TabWidth short
                // of the bottom and the tab juts down along the bottom edge.
                return
                    orientedSize == Size || MustBeSEF()
                    ? string.Format(numberFormat, "M0,0 H{0:0.000} V{1:0.000} l{2:0.000},{3:0.000} v{4:0.000} l-{2:0.000},{3:0.000} V{5:0.000} H0 z",
                            (orientedSize.Width - TabWidth()).AsPT,
                            (orientedSize.Height - tabHeightIndex - TabHeight()).AsPT,
                            TabWidth().AsPT, tabDepth.AsPT, tabsLength.AsPT,
                            orientedSize.Height.AsPT)
                    : string.Format(numberFormat, "M0,0 H{0:0.000} v{1:0.000} h-{2:0.000} l-{3:0.000},{4:0.000} h-{5:0.000} l-{3:0.000},-{4:0.000} H0 z",
                            orientedSize.Width.AsPT,
                            (orientedSize.Height - TabWidth()).AsPT,
                            (orientedSize.Width - tabHeightIndex - TabHeight()).AsPT,
                            tabDepth.AsPT, TabWidth().AsPT, tabsLength.AsPT);
            }
            return string.Format(numberFormat, "M0,0 H{0:0.000} V{1:0.000} H0 z", orientedSize.Width.AsPT, orientedSize.Height.AsPT);
        }
        #endregion geometry

        #region Equals and GetHash

        /// <summary>
        /// Compares the nine core fields; two descriptions that differ only in Thickness or in
        /// explicit RGB colour are equal.
        /// </summary>
        protected bool Equals(MediaDescription other)
        {
            return string.Equals(Name, other.Name) && string.Equals(Description, other.Description) && string.Equals(Color, other.Color) && Size.Equals(other.Size) && Weight == other.Weight && Tab == other.Tab && Insert == other.Insert && CycleLength == other.CycleLength && PunchCount == other.PunchCount;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((MediaDescription)obj);
        }

        /// <summary>
        /// Mixes the same nine fields as Equals with the multiplier 397 in unchecked arithmetic, so
        /// equal descriptions hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = Name.GetHashCode();
                hashCode = (hashCode * 397) ^ Description.GetHashCode();
                hashCode = (hashCode * 397) ^ Color.GetHashCode();
                hashCode = (hashCode * 397) ^ Size.GetHashCode();
                hashCode = (hashCode * 397) ^ Weight;
                hashCode = (hashCode * 397) ^ (int)Tab;
                hashCode = (hashCode * 397) ^ Insert.GetHashCode();
                hashCode = (hashCode * 397) ^ CycleLength;
                hashCode = (hashCode * 397) ^ PunchCount;
                return hashCode;
            }
        }

        /// <summary>
        /// object.Equals handles nulls first (two nulls are equal, a single null is not) and then
        /// calls the overridden Equals.
        /// </summary>
        public static bool operator ==(MediaDescription left, MediaDescription right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(MediaDescription left, MediaDescription right)
        {
            return !Equals(left, right);
        }
        #endregion Eq and GH
    }
}
