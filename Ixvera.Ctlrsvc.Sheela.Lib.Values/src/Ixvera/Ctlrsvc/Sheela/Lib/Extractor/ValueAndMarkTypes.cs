using Ixvera.Ctlrsvc.Sheela.Lib.Values;
using System;
namespace Ixvera.Ctlrsvc.Sheela.Lib.Extractor
{
    /// <summary>
    /// This enum is declared in the extractor namespace, so files that also import System use a
    /// name that collides with System.ValueType and must qualify it.
    /// </summary>
    public enum ValueType
    {
        InfoBar, ColorBar, PdlPage, Mark, PageNumber
    };

    /// <summary>
    /// Specifies the mark category.
    /// </summary>
    public enum MarkCategory
    {
        /// <summary>
        /// The default MarkCategory value is Trim, because it is the first member and has the value
        /// zero.
        /// </summary>
        Trim,
        Stitch,
        Cut,
        Fold,
        Punch
    };

    /// <summary>
    /// Specifies the printing purpose.
    /// </summary>
    public enum MarkPurpose
    {
        /// <summary>
        /// An unset MarkPurpose reads as Print, because Print is the zero member.
        /// </summary>
        Print,
        Preview
    };

    /// <summary>
    /// Specifies a mark type inside the sheet.
    /// </summary>
    public struct MarkType
    {

        /// <summary>
        /// The final purpose to extract the PDL file
        /// </summary>
        public MarkPurpose MarkPurpose;
        /// <summary>
        /// The mark class to categorize it
        /// </summary>
        public MarkCategory MarkCategory;
        /// <summary>
        /// Gets or sets the mark identifier.
        /// </summary>
        public string MarkId;
    }
}
