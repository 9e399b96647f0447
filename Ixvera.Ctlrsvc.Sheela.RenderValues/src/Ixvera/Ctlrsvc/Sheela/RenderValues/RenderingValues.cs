/*
 * Describes what to draw: a sheet has front and back faces plus leaf records, and each face holds
 * an imposition and sheet marks made of render instructions; a spread pairs two leaf faces in a
 * set order. Only SheetFace has methods, for merging and display.
 */
using System;
using System.Collections.Generic;
using Ixvera.Ctlrsvc.Sheela.Lib.Extractor;
using Ixvera.Ctlrsvc.Sheela.Lib.Values;
using Point = Ixvera.Ctlrsvc.Sheela.Lib.Values.Point;
using Size = Ixvera.Ctlrsvc.Sheela.Lib.Values.Size;
using ValueType = Ixvera.Ctlrsvc.Sheela.Lib.Extractor.ValueType;

namespace Ixvera.Ctlrsvc.Sheela.RenderValues
{
    /// <summary>
    /// Several members are nullable or are references with no default, so a new instance leaves
    /// them unset.
    /// </summary>
    public class RenderInstruction
    {
        public Rectangle ClipPath { get; set; }
        public string ColorBarName { get; set; }
        public string InfoBarName { get; set; }
        public MarkType? MarkType { get; set; }
        public int? PdlPageId { get; set; }
        public Size Size { get; set; }
        public Transformation Transformation { get; set; }
        /// <summary>
        /// Pairs a label with each transformation step, and the list stays null until assigned.
        /// </summary>
        public List<Tuple<string, Transformation>> TransformationInSteps { get; set; }
        public ValueType Type { get; set; }
        public string Comment { get; set; }
        public PageNumberInstruction? PageNumber { get; set; }
    }

    public class SheetRendering
    {
		public SheetFace Front { get; set; }
		public SheetFace Back { get; set; }
		public List<LeafInfo> LeafList { get; set; }
	}

    public class SheetFace
    {
		/// <summary>
		/// Both impositions start non-null, so Concat works on a freshly created face.
		/// </summary>
		public Imposition Imposition { get; set; } = new Imposition();
		public Imposition SheetMarks { get; set; } = new Imposition();
		public RgbColor Color { get; set; }
		public Size Size { get; set; }
		public string SheetShape { get; set; }

		/// <summary>
		/// Colour, size and shape come from this face; other must be non-null, and only the
		/// instructions from its impositions are added.
		/// </summary>
		public SheetFace Concat(SheetFace other)
		{
			return new SheetFace {
				Imposition = Imposition.Concat(other.Imposition),
				SheetMarks = SheetMarks.Concat(other.SheetMarks),
				Color = Color,
				Size = Size,
				SheetShape = SheetShape
			};
		}

		public override String ToString()
		{
			return $"SheetFace(<Imposition={Imposition.ToString()},Size={Size.ToString()}>)";
		}
	};

    /// <summary>
    /// Public fields on a struct, so assigning a LeafInfo copies all six fields.
    /// </summary>
    public struct LeafInfo
    {
        public int Id;
        public Transformation Transformation;
        public Size Size;
        public LeafEdge LeafEdge;
        public BindingEdge BindingEdge;
        public bool ShowSeparate;
    }

    public class LeafFace
    {
		public SheetFace SheetFace { get; set; }
		public Transformation Transformation { get; set; }
		public Size Size { get; set; }
		public string LeafShape { get; set; }
	};

    public enum SpreadPositioning
    {
        LeftRight,
        RightLeft,
        TopBottom,
        BottomTop,
        TopBottomCalendar
    }

    /// <summary>
    /// Positioning defaults to LeftRight, the enum's zero value.
    /// </summary>
    public class SpreadRendering
    {
		public SpreadPositioning Positioning { get; set; }
		public LeafFace First { get; set; }
		public LeafFace Second { get; set; }
		public bool ShowSeparate { get; set; }
	}
}
