/*
 * Groups a clip path, a transform to the sheet, a content flag, an optional index and a sequence
 * of render instructions, and joins two such groups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixvera.Ctlrsvc.Sheela.Lib.Values;
using Size = Ixvera.Ctlrsvc.Sheela.Lib.Values.Size;

namespace Ixvera.Ctlrsvc.Sheela.RenderValues
{
	public class Imposition
	{
        public Rectangle ClipPath { get; set; }

        public IEnumerable<RenderInstruction> RenderInstructions { get; set; } = new List<RenderInstruction>();

		public Transformation CtmToSheet { get; set; }

		public bool HasPdlContent { get; set; }

		public int? Index { get; set; }

		public Imposition Concat(Imposition other)
		{
			// When other is null, this same instance is returned rather than a copy.
			if (other == null)
			{
				return this;
			}
			// Keeps this instance's clip path, transform, flag and index; other adds only its
			// instructions, appended lazily after these ones.
			return new Imposition {
				ClipPath = ClipPath,
				CtmToSheet = CtmToSheet,
				RenderInstructions = RenderInstructions.Concat(other.RenderInstructions),
				HasPdlContent = HasPdlContent,
				Index = Index
			};
		}

		public override String ToString()
		{
			return $"Imposition(<ClipPath={ClipPath},CtmToSheet={CtmToSheet},HasPdlContent={HasPdlContent},Index={Index}>)";
		}
	};
}
