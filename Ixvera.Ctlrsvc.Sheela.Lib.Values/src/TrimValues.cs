namespace Ixvera.Ctlrsvc.Sheela.Lib.Values
{
    /// <summary>
    /// The trimmed options for generating the Print/Preview PDLs
    /// </summary>
    public struct Trimming
    {
        /// <summary>
        /// The flag to enable the print/preview marks
        /// </summary>
        public bool Marks { get; set; }
        /// <summary>
        /// The necessary information for the trimming
        /// </summary>
        public TrimSize TrimSize { get; set; }
        /// <summary>
        /// Constructor for the Trimming struct
        /// </summary>
        /// <param name="marks">Flag for iindicate a content with Prink/Preview marks </param>
        /// <param name="trimSize">The boundaries of the trimming</param>
        public Trimming(bool marks, TrimSize trimSize)
        {
            // Each property is assigned in the constructor because a struct constructor must set
            // every member before it returns.
            this.Marks = marks;
            this.TrimSize = trimSize;
        }

        /// <summary>
        /// Both parts go into the text, so two trimmings that differ in any field print
        /// differently; the size part comes from TrimSize's own ToString.
        /// </summary>
        public override string ToString() =>
            $"Trimming(Marks? {this.Marks}, {this.TrimSize})";
    }

    /// <summary>
    /// The trim size for creating the print/preview marks
    /// </summary>
    public struct TrimSize
    {
        /// <summary>
        /// Flag for indicate if apply trimming or only print/preview marks
        /// </summary>
        public bool TrimToTarget { get; set; }
        /// <summary>
        /// The width of the trimmed
        /// </summary>
        public Length Width { get; set; }
        /// <summary>
        /// The height of the trimmed
        /// </summary>
        public Length Height { get; set; }
        /// <summary>
        ///  Constructor of the TrimSize struct
        /// </summary>
        /// <param name="trimToTarget">A value which indicated if will be trimming</param>
        /// <param name="width">The width to apply the trimming</param>
        /// <param name="height">The height to apply the trimming</param>
        public TrimSize(bool trimToTarget, Length width, Length height)
        {
            // A default TrimSize has TrimToTarget false and both lengths at their default values,
            // so callers cannot tell "not set" from "set to false".
            this.TrimToTarget = trimToTarget;
            this.Width = width;
            this.Height = height;
        }

        /// <summary>
        /// Width and Height are written through Length's own ToString, so the unit shown depends on
        /// that type.
        /// </summary>
        public override string ToString() =>
            $"TrimSize(TrimToTarget? {this.TrimToTarget}, {this.Width}, {this.Height})";

    }
}
