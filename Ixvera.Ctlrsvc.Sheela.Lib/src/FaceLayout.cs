using System;
using Ixvera.Ctlrsvc.Sheela.Lib.Objects;
using Ixvera.Ctlrsvc.Sheela.Lib.Values;

namespace Ixvera.Ctlrsvc.Sheela.Lib
{
    /// <summary>
    /// The geometry of a sheet's faces. Cells are laid out in a frame in which the pages stand
    /// upright: the sheet itself, or the sheet turned by 90° when its cells would otherwise not
    /// have the pages' orientation. The back face is laid out as seen after turning the sheet over
    /// its binding edge and mirrored into the sheet's coordinates.
    /// </summary>
    internal class FaceLayout
    {
        private readonly Sheet _sheet;
        private readonly int _columns;
        private readonly int _rows;

        /// <summary>
        /// The size of the upright frame.
        /// </summary>
        internal Size Frame { get; }

        /// <summary>
        /// From the upright frame to the sheet.
        /// </summary>
        internal Transformation ToSheet { get; }

        /// <summary>
        /// From the upright frame of the back face, as seen when turned over, to the sheet.
        /// </summary>
        internal Transformation BackToSheet { get; }

        internal Size CellSize => new Size(Frame.Width / _columns, Frame.Height / _rows);

        internal FaceLayout(Sheet sheet)
        {
            _sheet = sheet;
            var cells = sheet.Front.Length;
            var grid = Grid(cells, sheet.Size);
            var cellSize = new Size(sheet.Size.Width / grid[0], sheet.Size.Height / grid[1]);
            if (cellSize.AsContentOrientation() != sheet.ContentOrientation)
            {
                Frame = sheet.Size.Swapped();
                grid = Grid(cells, Frame);
                ToSheet = new Transformation(new Translation(sheet.Size.Width, Length.ZeroPT), Orientation.Rotate90);
            }
            else
            {
                Frame = sheet.Size;
                ToSheet = Transformation.Identity;
            }
            _columns = grid[0];
            _rows = grid[1];
            var overBinding = sheet.BindingEdge == BindingEdge.Left || sheet.BindingEdge == BindingEdge.Right
                ? new Transformation(new Translation(Frame.Width, Length.ZeroPT), Orientation.Flip180)
                : new Transformation(new Translation(Length.ZeroPT, Frame.Height), Orientation.Flip0);
            BackToSheet = ToSheet * overBinding;
        }

        /// <summary>
        /// Columns and rows for a number of cells, the larger count along the longer side: 2 gives
        /// 1×2, 4 gives 2×2, 6 gives 2×3 and 8 gives 2×4.
        /// </summary>
        private static int[] Grid(int cells, Size frame)
        {
            var small = (int)Math.Floor(Math.Sqrt(cells));
            while (cells % small != 0)
            {
                small--;
            }
            var large = cells / small;
            return frame.Width > frame.Height ? new[] { large, small } : new[] { small, large };
        }

        /// <summary>
        /// The cell in the upright frame. Cells fill row by row from the top left, or column by
        /// column for a column layout.
        /// </summary>
        internal Rectangle Cell(int index)
        {
            var byColumn = _sheet.DeliversetSettings?.MultipleUp?.LayoutDirection == LayoutDirection.Column;
            var column = byColumn ? index / _rows : index % _columns;
            var row = byColumn ? index % _rows : index / _columns;
            var size = CellSize;
            var lowerLeft = new Point(size.Width * column, Frame.Height - size.Height * (row + 1));
            return new Rectangle(lowerLeft, lowerLeft + size.AsPoint());
        }

        internal Transformation FaceToSheet(Face face)
        {
            return face == Face.Front
                ? Transformation.Identity.Translate(_sheet.FrontImpositionOffset) * ToSheet
                : Transformation.Identity.Translate(_sheet.BackImpositionOffset) * BackToSheet;
        }

        /// <summary>
        /// Places a page's content in its cell of the upright frame: scaled by its zoom factor or
        /// fitted into the cell, aligned, moved by the page offset and a booklet's creep, and
        /// turned by 180° for a turned sheet or stack.
        /// </summary>
        internal Transformation Placement(PlacedPage placed, int index, Face face)
        {
            var content = placed.Page.Content;
            var cell = Cell(index);
            var contentSize = content.ContentSize;
            var zoom = content.Zooming.AutomaticZoom
                ? Math.Min(cell.Size.Width / contentSize.Width, cell.Size.Height / contentSize.Height)
                : content.Zooming.ZoomFactor ?? 1;
            var placedSize = contentSize * zoom;
            var factors = content.Alignment.ToFactors();
            var offset = cell.LowerLeft + ((cell.Size - placedSize) * factors).AsPoint();
            var pageOffset = face == Face.Front ? placed.Page.FrontPageOffset : placed.Page.BackPageOffset;
            if (pageOffset != null)
            {
                offset = offset + pageOffset;
            }
            var towardsFold = index == 0 ? placed.Creep : -placed.Creep;
            offset = offset + new Point(towardsFold, Length.ZeroPT);

            var placement = Transformation.Identity.Translate((Translation)offset);
            if (_sheet.Rotate180 ^ placed.Turn180)
            {
                placement = placement * new Transformation(new Translation(placedSize.Width, placedSize.Height), Orientation.Rotate180);
            }
            return placement.Scale(zoom, zoom);
        }
    }
}
