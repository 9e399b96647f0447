using System.Collections.Generic;
using Ixvera.Ctlrsvc.Sheela.Lib.Objects;
using Ixvera.Ctlrsvc.Sheela.Lib.Values;
using Ixvera.Ctlrsvc.Sheela.RenderValues;

namespace Ixvera.Ctlrsvc.Sheela.Lib
{
    /// <summary>
    /// Pairs leaves into reading spreads. Leaves are taken in reading order, by their ids, as the
    /// sheets that hold them come in: the first leaf's first page stands alone, then each leaf's
    /// second page faces the next leaf's first page, and Finish lets the last second page stand
    /// alone. Spreads are handed out one at a time, in order.
    /// </summary>
    public class SheetToSpreadConvertor
    {
        private readonly Dictionary<int, Leaf> _leaves = new Dictionary<int, Leaf>();
        private readonly Queue<SpreadRenderingWithAssociatedSheets> _spreads = new Queue<SpreadRenderingWithAssociatedSheets>();
        private int _nextLeafId;
        private Leaf _pending;
        private bool _finished;

        private class Leaf
        {
            internal Sheet Sheet;
            internal LeafInfo Info;
            internal LeafFace FirstPage;
            internal LeafFace SecondPage;
        }

        public void Start()
        {
            _leaves.Clear();
            _spreads.Clear();
            _nextLeafId = 0;
            _pending = null;
            _finished = false;
        }

        public void Add(SheetRendering sheetRendering, Sheet sheet)
        {
            foreach (var info in sheetRendering.LeafList)
            {
                // A leaf whose first page is on the back face has a mirrored transformation.
                var firstIsBack = info.Transformation.IsFlipped;
                _leaves[info.Id] = new Leaf
                {
                    Sheet = sheet,
                    Info = info,
                    FirstPage = LeafFaceOf(firstIsBack ? sheetRendering.Back : sheetRendering.Front, info, sheet),
                    SecondPage = LeafFaceOf(firstIsBack ? sheetRendering.Front : sheetRendering.Back, info, sheet)
                };
            }
            while (_leaves.TryGetValue(_nextLeafId, out var leaf))
            {
                _leaves.Remove(_nextLeafId++);
                _spreads.Enqueue(Pair(_pending, leaf));
                _pending = leaf;
            }
        }

        /// <summary>
        /// Null while no spread is ready.
        /// </summary>
        public SpreadRenderingWithAssociatedSheets Get()
        {
            return _spreads.Count > 0 ? _spreads.Dequeue() : null;
        }

        public void Finish()
        {
            if (!_finished && _pending != null)
            {
                _spreads.Enqueue(Pair(_pending, null));
            }
            _finished = true;
        }

        private static LeafFace LeafFaceOf(SheetFace sheetFace, LeafInfo info, Sheet sheet)
        {
            return new LeafFace
            {
                SheetFace = sheetFace,
                Transformation = info.Transformation,
                Size = info.Size,
                LeafShape = sheet.MediaDescription.SheetShapePath(info.Size, sheet.TabIndex)
            };
        }

        private static LeafFace Empty()
        {
            return new LeafFace { Transformation = Transformation.Identity, Size = new Size(Length.ZeroMM, Length.ZeroMM) };
        }

        /// <summary>
        /// The spread is placed by the binding edge of the leaf it opens to.
        /// </summary>
        private static SpreadRenderingWithAssociatedSheets Pair(Leaf before, Leaf after)
        {
            var binding = (after ?? before).Info;
            SpreadPositioning positioning;
            switch (binding.BindingEdge)
            {
                case BindingEdge.Right:
                    positioning = SpreadPositioning.RightLeft;
                    break;
                case BindingEdge.Top:
                    positioning = SpreadPositioning.TopBottom;
                    break;
                case BindingEdge.Bottom:
                    positioning = SpreadPositioning.BottomTop;
                    break;
                default:
                    positioning = SpreadPositioning.LeftRight;
                    break;
            }
            return new SpreadRenderingWithAssociatedSheets(before?.Sheet, after?.Sheet, new SpreadRendering
            {
                Positioning = positioning,
                First = before?.SecondPage ?? Empty(),
                Second = after?.FirstPage ?? Empty(),
                ShowSeparate = (before?.Info.ShowSeparate ?? false) || (after?.Info.ShowSeparate ?? false)
            });
        }
    }
}
