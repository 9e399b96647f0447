/*
 * Translates between the Sheela library's objects and values and the Sheelai interface types, in
 * both directions. The ToSheelaI overloads carry library results, sheets, deliverset settings and
 * values out to the interface. The ToSheelaLib overloads rebuild library job, deliverset, page and
 * content settings from interface messages. Each composite conversion hands its parts to smaller
 * overloads, so nulls, presence flags and enum cases are settled at the leaves, and lengths leave
 * as millimetre numbers and return as LengthUnit.MM Lengths. The only state is the media lookup,
 * which is read when inbound media descriptions are built.
 */
using System;
using System.Collections.Generic;
using Ixvera.Ctlrsvc.Sheela.Lib;
using Ixvera.Ctlrsvc.Sheela.Lib.IFaces;
using Ixvera.Ctlrsvc.Sheela.Lib.Objects;
using Ixvera.IFace.Sheelai;
using Content = Ixvera.Ctlrsvc.Sheela.Lib.Objects.Content;
using Cover = Ixvera.Ctlrsvc.Sheela.Lib.Values.Cover;
using CoverPlexity = Ixvera.Ctlrsvc.Sheela.Lib.Values.CoverPlexity;
using DeliversetSettings = Ixvera.Ctlrsvc.Sheela.Lib.Objects.DeliversetSettings;
using Extractor = Ixvera.Ctlrsvc.Sheela.Lib.Extractor;
using FoldPrintSide = Ixvera.IFace.Sheelai.FoldPrintSide;
using HorizontalAlignment = Ixvera.Ctlrsvc.Sheela.Lib.Values.HorizontalAlignment;
using JobSettings = Ixvera.Ctlrsvc.Sheela.Lib.Objects.JobSettings;
using Length = Ixvera.Ctlrsvc.Sheela.Lib.Values.Length;
using LengthUnit = Ixvera.Ctlrsvc.Sheela.Lib.Values.LengthUnit;
using LibFoldPrintSide = Ixvera.Ctlrsvc.Sheela.Lib.Values.FoldPrintSide;
using LibFoldType = Ixvera.Ctlrsvc.Sheela.Lib.Values.FoldType;
using LibFolding = Ixvera.Ctlrsvc.Sheela.Lib.Values.Folding;
using PdlPageSettings = Ixvera.Ctlrsvc.Sheela.Lib.Objects.PdlPageSettings;
using Point = Ixvera.Ctlrsvc.Sheela.Lib.Values.Point;
using Rectangle = Ixvera.Ctlrsvc.Sheela.Lib.Values.Rectangle;
using Sheet = Ixvera.Ctlrsvc.Sheela.Lib.Objects.Sheet;
using SheetAvailability = Ixvera.Ctlrsvc.Sheela.Lib.IFaces.SheetAvailability;
using SheetResult = Ixvera.Ctlrsvc.Sheela.Lib.IFaces.SheetResult;
using SheetSettings = Ixvera.Ctlrsvc.Sheela.Lib.Objects.SheetSettings;
using Size = Ixvera.Ctlrsvc.Sheela.Lib.Values.Size;
using Spread = Ixvera.Ctlrsvc.Sheela.Lib.Objects.Spread;
using SpreadAvailability = Ixvera.Ctlrsvc.Sheela.Lib.IFaces.SpreadAvailability;
using SpreadResult = Ixvera.Ctlrsvc.Sheela.Lib.IFaces.SpreadResult;
using Values = Ixvera.Ctlrsvc.Sheela.Lib.Values;
using VerticalAlignment = Ixvera.Ctlrsvc.Sheela.Lib.Values.VerticalAlignment;

namespace Ixvera.Ctlrsvc.Sheela.Server
{
    /// <summary>
    /// Holds no mutable state. The media lookup is set once in the constructor and is only read by
    /// the inbound media description conversion.
    /// </summary>
    public class SheelaTypeConverter
    {
        /// <summary>
        /// Read only by ToSheelaLib(MediaDescription). It is never null after construction, because
        /// the constructor substitutes a NoMediaLookup when none is given.
        /// </summary>
        internal IMediaLookup MediaCatalog { get; }

        /// <summary>
        /// Internal, so converters are created inside this assembly. Omitting the lookup leaves
        /// inbound media descriptions to whatever a NoMediaLookup reports.
        /// </summary>
        internal SheelaTypeConverter(IMediaLookup mediaCatalog = null)
        {
            MediaCatalog = mediaCatalog ?? new NoMediaLookup();
        }

        /// <summary>
        /// Wraps a library sheet result. The availability is always mapped, while the sheet and its
        /// deliverset are both null when the library result carries no sheet.
        /// </summary>
        internal IFace.Sheelai.SheetResult ToSheelaI(SheetResult sheetResult)
        {
            return new IFace.Sheelai.SheetResult
            {
                SheetAvailability = ToSheelaI(sheetResult.SheetAvailability),
                Sheet = ToSheelaI(sheetResult.Sheet),
                Deliverset = sheetResult.Sheet == null
                    ? null
                    : ToSheelaI(sheetResult.Sheet.DeliversetSettings)
            };
        }

        /// <summary>
        /// Same shape as the sheet result, but for spreads, and no deliverset is attached.
        /// </summary>
        internal IFace.Sheelai.SpreadResult ToSheelaI(SpreadResult spreadResult)
        {
            return new IFace.Sheelai.SpreadResult
            {
                SpreadAvailability = ToSheelaI(spreadResult.SpreadAvailability),
                Spread = ToSheelaI(spreadResult.Spread)
            };
        }

        /// <summary>
        /// Maps the three library availability states onto Ready, NotAvailable and NotEnoughData.
        /// For example, MorePdlPagesNeeded becomes NotEnoughData.
        /// </summary>
        internal IFace.Sheelai.SheetAvailability ToSheelaI(SheetAvailability sheetAvailability)
        {
            switch (sheetAvailability)
            {
                case SheetAvailability.SheetAvailable:
                    return IFace.Sheelai.SheetAvailability.Ready;
                case SheetAvailability.NoMoreSheetsAvailable:
                    return IFace.Sheelai.SheetAvailability.NotAvailable;
                case SheetAvailability.MorePdlPagesNeeded:
                    return IFace.Sheelai.SheetAvailability.NotEnoughData;
					
                // Any other value, such as a member added to the library enum, ends in an
                // InvalidOperationException rather than a guessed state.
                default:
                    throw new InvalidOperationException("Unknown SheetAvailability"
                                                        + sheetAvailability);
            }
        }

        /// <summary>
        /// Same three-way mapping as the sheet overload, with MorePdlPages standing for the
        /// NotEnoughData case.
        /// </summary>
        internal IFace.Sheelai.SpreadAvailability ToSheelaI(SpreadAvailability spreadAvailability)
        {
            switch (spreadAvailability)
            {
                case SpreadAvailability.SpreadAvailable:
                    return IFace.Sheelai.SpreadAvailability.Ready;
                case SpreadAvailability.NoMoreSpreadsAvailable:
                    return IFace.Sheelai.SpreadAvailability.NotAvailable;
                case SpreadAvailability.MorePdlPages:
                    return IFace.Sheelai.SpreadAvailability.NotEnoughData;
					
                default:
                    throw new InvalidOperationException("Unknown SpreadAvailability"
                                                        + spreadAvailability);
            }
        }

        /// <summary>
        /// Returns null for no sheet, so the result's Sheet field stays empty. Media fields draw on
        /// both the description and the source: the origin picks the interface media source and
        /// PageId becomes PageSource.
        /// </summary>
        internal IFace.Sheelai.Sheet ToSheelaI(Sheet sheet)
        {
            if (sheet == null)
                return null;
			
            return new IFace.Sheelai.Sheet
            {
                MediaFeedEdge = ToSheelaI(sheet.MediaFeedEdge),
                MediaDescription = ToSheelaI(sheet.MediaDescription),
                MediaColor = sheet.MediaDescription.RgbColor.Value,
                MediaSource = ToSheelaI(sheet.MediaSource.MediaOrigin),
                PageSource = sheet.MediaSource.PageId,
                UnusedPdlPageIds = new List<int>(),
                Punching = ToSheelaI(sheet.Punching),
                Folding = sheet.Folding == null ? (FoldType?)null : ToSheelaI(sheet.Folding).Type,
                SheetShapePath = sheet.SheetShapePath
            };
        }

        /// <summary>
        /// Null in gives null out. The optional parts go through overloads that return null for
        /// absent values, so a deliverset with only stapling set produces interface settings whose
        /// other parts are null. PerfectBound is copied as is.
        /// </summary>
        internal IFace.Sheelai.DeliversetSettings ToSheelaI(DeliversetSettings deliversetSettings)
        {
            if (deliversetSettings == null)
                return null;

            return new IFace.Sheelai.DeliversetSettings
            {
                LayoutMultipleUp = ToSheelaI(deliversetSettings.MultipleUp),
                Stapling = ToSheelaI(deliversetSettings.Stapling),
                Trimming = ToSheelaI(deliversetSettings.Trimming),
                ColorBar = ToSheelaI(deliversetSettings.ColorBar),
                InfoBar = ToSheelaI(deliversetSettings.InfoBar),
                LayoutBooklet = ToSheelaI(deliversetSettings.LayoutBooklet),
                LayoutSameUp = ToSheelaI(deliversetSettings.SameUp),
                MultiFolding = ToSheelaI(deliversetSettings.MultiFolding),
                PerfectBound = deliversetSettings.PerfectBound,
                PageNumbers = ToSheelaI(deliversetSettings.PageNumber)
            };
        }

        internal IFace.Sheelai.Spread ToSheelaI(Spread spread)
        {
            if (spread == null)
                return null;

            return new IFace.Sheelai.Spread();
        }

        /// <summary>
        /// A null punching stays null. Otherwise the position goes through the finishing-position
        /// overload and the hole kind through the punch type overload.
        /// </summary>
        private Punching ToSheelaI(Values.Punching punching)
        {
            if (punching == null)
                return null;
            return new Punching
            {
                Position = ToSheelaI(punching.PunchPosition),
                Type = ToSheelaI(punching.PunchType)
            };
        }

        /// <summary>
        /// Fixed pairing of library punch values to interface punch kinds: Two to Round2Hole, Four
        /// to Round4Hole, Three to Round14Hole and Fixed to Round16Hole. The inbound overload
        /// reverses exactly these four pairs.
        /// </summary>
        private PunchType ToSheelaI(Values.PunchType punchType)
        {
            switch (punchType)
            {
                case Values.PunchType.Two:
                    return PunchType.Round2Hole;
                case Values.PunchType.Four:
                    return PunchType.Round4Hole;
                case Values.PunchType.Three:
                    return PunchType.Round14Hole;
                case Values.PunchType.Fixed:
                    return PunchType.Round16Hole;
                default:
                    throw new InvalidOperationException("Unknown PunchType" + punchType);
            }
        }

        /// <summary>
        /// Absent page numbering maps to null. The starting number is copied unchanged, and the
        /// alignment goes through the null-tolerant Alignment overload.
        /// </summary>
        private PageNumberParameters ToSheelaI(Values.PageNumberParameters? pageNumber)
        {
            if (pageNumber == null)
                return null;
            return new PageNumberParameters()
            {
                StartingPageNumber = pageNumber.Value.StartingPageNumber,
                Alignment = ToSheelaI(pageNumber.Value.Alignment)
            };
        }

        /// <summary>
        /// A null library alignment gives a null interface alignment. Otherwise the horizontal and
        /// vertical parts convert independently, and each throws on an unknown value.
        /// </summary>
        private Alignment ToSheelaI(Values.Alignment alignment)
        {
            if (alignment == null)
                return null;
            return new Alignment()
            {
                Horizontal = ToSheelaI(alignment.Horizontal),
                Vertical = ToSheelaI(alignment.Vertical)
            };
        }

        /// <summary>
        /// The three vertical positions map one to one by name; anything else throws.
        /// </summary>
        private AlignmentVertical ToSheelaI(VerticalAlignment alignment)
        {
            switch (alignment)
            {
                case VerticalAlignment.Bottom:
                    return AlignmentVertical.Bottom;
                case VerticalAlignment.Center:
                    return AlignmentVertical.Center;
                case VerticalAlignment.Top:
                    return AlignmentVertical.Top;
                default:
                    throw new InvalidOperationException("Unknown VerticalAlignment: " + alignment);
            }
        }


        /// <summary>
        /// Takes the nullable Folding struct, so the null check covers the no-value case before
        /// .Value is read. The print side and the type each use their own switch.
        /// </summary>
        private Folding ToSheelaI(LibFolding? folding)
        {
            if (folding == null)
                return null;
            return new Folding
            {
                FoldPrintSide = ToSheelaI(folding.Value.FoldPrintSide),
                Type = ToSheelaI(folding.Value.Type)
            };
        }

        /// <summary>
        /// Library Inside becomes interface Front and Outside becomes Back.
        /// ToSheelaLib(FoldPrintSide) reverses this, so a round trip returns the same side.
        /// </summary>
        private FoldPrintSide ToSheelaI(LibFoldPrintSide foldPrintSide)
        {
            switch (foldPrintSide)
            {
                case LibFoldPrintSide.Inside:
                    return FoldPrintSide.Front;

                case LibFoldPrintSide.Outside:
                    return FoldPrintSide.Back;

                default:
                    throw new InvalidOperationException("Unknown FoldPrintSide: " + foldPrintSide);
            }
        }
        
        /// <summary>
        /// Eight library fold kinds map to eight interface fold kinds; for example, VFold becomes
        /// Folding1AsI and ZFoldLargeSheetsOnly becomes Folding3AsPlusNoCrease. The inbound
        /// FoldType overload uses the same pairs in reverse, so a new member has to be added to
        /// both switches to survive a round trip.
        /// </summary>
        private IFace.Sheelai.FoldType ToSheelaI(LibFoldType type)
        {
            switch (type)
            {
                case LibFoldType.ZFold:
                    return IFace.Sheelai.FoldType.ZFolding;

                case LibFoldType.VFold:
                    return IFace.Sheelai.FoldType.Folding1AsI;

                case LibFoldType.GateFold:
                    return IFace.Sheelai.FoldType.Folding1AsC;

                case LibFoldType.SimpleGateFold:
                    return IFace.Sheelai.FoldType.Folding1AsL;

                case LibFoldType.ParallelFold:
                    return IFace.Sheelai.FoldType.Folding2AsF;

                case LibFoldType.TriFoldIn:
                    return IFace.Sheelai.FoldType.Folding3AsR;

                case LibFoldType.TriFoldOut:
                    return IFace.Sheelai.FoldType.Folding3AsDI;

                case LibFoldType.ZFoldLargeSheetsOnly:
                    return IFace.Sheelai.FoldType.Folding3AsPlusNoCrease;

                default:
                    throw new InvalidOperationException("Unknown FoldType: " + type);
            }
        }

        /// <summary>
        /// A null same-up stays null. The page count is copied, and the two-up layout is converted
        /// and stays null when the library left it unset.
        /// </summary>
        private SameUp ToSheelaI(Values.SameUp? sameUp)
        {
            if (sameUp == null)
                return null;
            return new SameUp
            {
                NumberOfPages = sameUp.Value.NumberOfPages,
                Same2UpLayout = ToSheelaI(sameUp.Value.Same2UpLayout)
            };
        }

        /// <summary>
        /// Null passes through. IdenticalStacks becomes Multi2, RotateFirstStack becomes TopBottom
        /// and RotateSecondStack becomes LeftRight, and the inbound overload uses the same pairs.
        /// </summary>
        private IFace.Sheelai.Same2UpLayout? ToSheelaI(Values.Same2UpLayout? same2UpLayout)
        {
            if (same2UpLayout == null)
                return null;

            switch (same2UpLayout)
            {
                case Values.Same2UpLayout.IdenticalStacks:
                    return IFace.Sheelai.Same2UpLayout.Multi2;

                case Values.Same2UpLayout.RotateFirstStack:
                    return IFace.Sheelai.Same2UpLayout.TopBottom;

                case Values.Same2UpLayout.RotateSecondStack:
                    return IFace.Sheelai.Same2UpLayout.LeftRight;

                default:
                    throw new InvalidOperationException(
                        "Unknown Same2UpLayout: " + same2UpLayout);
            }
        }
        
        /// <summary>
        /// Null passes through. Each of the three booklet layouts has one interface counterpart,
        /// for example LayoutCreepOutsideIn becomes NoUnusedCoverSpotFirstPage, and
        /// ToSheelaLib(BookletLayout?) undoes the pairing.
        /// </summary>
        private IFace.Sheelai.BookletLayout? ToSheelaI(Values.BookletLayout? layout)
        {
            if (layout == null)
                return null;

            switch (layout)
            {
                case Values.BookletLayout.LayoutOnly:
                    return IFace.Sheelai.BookletLayout.UnusedCoverSpotLeftFirstPage;

                case Values.BookletLayout.LayoutCreepInsideOut:
                    return IFace.Sheelai.BookletLayout.UnusedCoverSpotRightFirstPage;

                case Values.BookletLayout.LayoutCreepOutsideIn:
                    return IFace.Sheelai.BookletLayout.NoUnusedCoverSpotFirstPage;

                default:
                    throw new InvalidOperationException("Unknown BookletLayout: " + layout);
            }
        }

        /// <summary>
        /// Serves both the colour bar and the info bar of a deliverset. Name, size, edge and
        /// alignment are carried over, but the library bar type is not. The inbound direction
        /// restores the bar type from the deliverset field the bar came from.
        /// </summary>
        private BarParameters ToSheelaI(Values.BarParameters? barParameters)
        {
            if (barParameters == null)
                return null;

            return new BarParameters
            {
                Alignment = ToSheelaI(barParameters.Value.Alignment),
                Edge = ToSheelaI(barParameters.Value.Edge),
                Size = ToSheelaI(barParameters.Value.Size),
                Name = barParameters.Value.Name
            };
        }

        /// <summary>
        /// The four sheet edges map by name and gain a SheetEdge prefix on the interface side.
        /// </summary>
        private SheetEdge ToSheelaI(Values.SheetEdge sheetEdge)
        {
            switch (sheetEdge)
            {
                case Values.SheetEdge.Top:
                    return SheetEdge.SheetEdgeTop;

                case Values.SheetEdge.Left:
                    return SheetEdge.SheetEdgeLeft;

                case Values.SheetEdge.Right:
                    return SheetEdge.SheetEdgeRight;

                case Values.SheetEdge.Bottom:
                    return SheetEdge.SheetEdgeBottom;

                default:
                    throw new InvalidOperationException("Unknown SheetEdge: "
                                                        + sheetEdge);
            }
        }

        /// <summary>
        /// Left, Center and Right map by name; unknown values throw.
        /// </summary>
        private AlignmentHorizontal ToSheelaI(HorizontalAlignment alignment)
        {
            switch (alignment)
            {
                case HorizontalAlignment.Left:
                    return AlignmentHorizontal.Left;
                case HorizontalAlignment.Center:
                    return AlignmentHorizontal.Center;
                case HorizontalAlignment.Right:
                    return AlignmentHorizontal.Right;

                default:
                    throw new InvalidOperationException("Unknown HorizontalAlignment: " + alignment);
            }
        }

        /// <summary>
        /// A null multiple-up stays null. The direction is converted, Row to Horizontal and Column
        /// to Vertical, and the page count is copied.
        /// </summary>
        private MultipleUp ToSheelaI(Values.MultipleUp? multipleUp)
        {
            if (multipleUp == null)
                return null;

            return new MultipleUp
            {
                LayoutDirection = ToSheelaI(multipleUp.Value.LayoutDirection),
                NumberOfPages = multipleUp.Value.NumberOfPages
            };
        }

        /// <summary>
        /// A null stapling stays null. The staple position reuses the finishing-position mapping,
        /// and the staple count is copied unchanged.
        /// </summary>
        private Stapling ToSheelaI(Values.Stapling? stapling)
        {
            if (stapling == null)
                return null;

            return new Stapling
            {
                Position = ToSheelaI(stapling.Value.StaplePosition),
                StapleAmount = stapling.Value.StapleAmount
            };
        }

        /// <summary>
        /// Shared by stapling and punching. Corners keep their names while edges drop the Edge
        /// suffix (for example LeftEdge becomes Left), and Middle becomes CenterH. The inbound
        /// overload carries the same nine pairs back.
        /// </summary>
        private FinishingPosition ToSheelaI(Values.FinishingPosition finishingPosition)
        {
            switch (finishingPosition)
            {
                case Values.FinishingPosition.TopLeft:
                    return FinishingPosition.TopLeft;
                case Values.FinishingPosition.TopRight:
                    return FinishingPosition.TopRight;
                case Values.FinishingPosition.BottomLeft:
                    return FinishingPosition.BottomLeft;
                case Values.FinishingPosition.BottomRight:
                    return FinishingPosition.BottomRight;
                case Values.FinishingPosition.LeftEdge:
                    return FinishingPosition.Left;
                case Values.FinishingPosition.RightEdge:
                    return FinishingPosition.Right;
                case Values.FinishingPosition.Middle:
                    return FinishingPosition.CenterH;
                case Values.FinishingPosition.TopEdge:
                    return FinishingPosition.Top;
                case Values.FinishingPosition.BottomEdge:
                    return FinishingPosition.Bottom;
                default:
                    throw new InvalidOperationException("Unknown FinishingPosition"
                                                        + finishingPosition);
            }
        }

        /// <summary>
        /// A null trimming stays null. The marks value is copied, and the trim size goes through
        /// the TrimSize overload.
        /// </summary>
        private Trimming ToSheelaI(Values.Trimming? trimming)
        {
            if (trimming == null)
                return null;

            return new Trimming
            {
                Marks = trimming.Value.Marks,
                TrimSize = ToSheelaI(trimming.Value.TrimSize)
            };
        }

        /// <summary>
        /// Width is required and is read in millimetres. Height is optional, so a missing height
        /// stays null instead of failing. For a 210 mm by 297 mm target the interface receives 210
        /// and 297.
        /// </summary>
        private TrimSize ToSheelaI(Values.TrimSize? trimSize)
        {
            if (trimSize == null)
                return null;

            return new TrimSize
            {
                TrimToTarget = trimSize.Value.TrimToTarget,
                Width = trimSize.Value.Width.As(LengthUnit.MM),
                Height = trimSize.Value.Height?.As(LengthUnit.MM)
            };
        }

        /// <summary>
        /// Row maps to Horizontal and Column to Vertical; other values throw.
        /// </summary>
        private LayoutDirection ToSheelaI(Values.LayoutDirection layoutDirection)
        {
            switch (layoutDirection)
            {
                case Values.LayoutDirection.Row:
                    return LayoutDirection.Horizontal;
                case Values.LayoutDirection.Column:
                    return LayoutDirection.Vertical;
                default:
                    throw new InvalidOperationException("Unknown LayoutDirection"
                                                        + layoutDirection);
            }
        }

        /// <summary>
        /// Five extractor value kinds map one to one by name; anything else throws.
        /// </summary>
        internal IFace.Sheelai.ValueType ToSheelaI(Extractor.ValueType type)
        {
            switch (type)
            {
                case Extractor.ValueType.InfoBar:
                    return IFace.Sheelai.ValueType.InfoBar;
                case Extractor.ValueType.ColorBar:
                    return IFace.Sheelai.ValueType.ColorBar;
                case Extractor.ValueType.PdlPage:
                    return IFace.Sheelai.ValueType.PdlPage;
                case Extractor.ValueType.Mark:
                    return IFace.Sheelai.ValueType.Mark;
                case Extractor.ValueType.PageNumber:
                    return IFace.Sheelai.ValueType.PageNumber;
                default:
                    throw new InvalidOperationException("Unknown ValueType" + type);
            }
        }

        /// <summary>
        /// Switches on the mark category only, and rebuilds the mark type with the matching
        /// interface category and the same MarkId. Trim, Stitch, Fold, Cut and Punch are the only
        /// categories accepted.
        /// </summary>
        internal IFace.Sheelai.MarkType ToSheelaI(Extractor.MarkType type)
        {
            switch (type.MarkCategory)
            {
                case Extractor.MarkCategory.Trim:
                    return new IFace.Sheelai.MarkType
                    {
                        MarkCategory = IFace.Sheelai.MarkCategory.Trim,
                        MarkId = type.MarkId
                    };

                case Extractor.MarkCategory.Stitch:
                    return new IFace.Sheelai.MarkType
                    {
                        MarkCategory = IFace.Sheelai.MarkCategory.Stitch,
                        MarkId = type.MarkId
                    };

                case Extractor.MarkCategory.Fold:
                    return new IFace.Sheelai.MarkType
                    {
                        MarkCategory = IFace.Sheelai.MarkCategory.Fold,
                        MarkId = type.MarkId
                    };

                case Extractor.MarkCategory.Cut:
                    return new IFace.Sheelai.MarkType
                    {
                        MarkCategory = IFace.Sheelai.MarkCategory.Cut,
                        MarkId = type.MarkId
                    };

                case Extractor.MarkCategory.Punch:
                    return new IFace.Sheelai.MarkType
                    {
                        MarkCategory = IFace.Sheelai.MarkCategory.Punch,
                        MarkId = type.MarkId
                    };

                // Any other category, for example one added to the extractor, throws with the
                // whole mark type in the message.
                default:
                    throw new InvalidOperationException("Unknown MarkType" + type);
            }
        }

        /// <summary>
        /// Copies the descriptive fields and converts the size and the tab. The RGB colour and
        /// thickness that the library description gets from the media catalog are not part of this
        /// interface description. The sheet conversion sends the colour separately as MediaColor.
        /// </summary>
        private MediaDescription ToSheelaI(Values.MediaDescription mediaDescription)
        {
            return new MediaDescription
            {
                Name = mediaDescription.Name,
                Description = mediaDescription.Description,
                Color = mediaDescription.Color,
                Size = ToSheelaI(mediaDescription.Size),
                Weight = mediaDescription.Weight,
                Tab = ToSheelaI(mediaDescription.Tab),
                Insert = mediaDescription.Insert,
                CycleLength = mediaDescription.CycleLength,
                PunchCount = mediaDescription.PunchCount
            };
        }

        /// <summary>
        /// Unlike the inbound Size overload, which returns null for null, this one always returns
        /// an object, so interface consumers never get a missing size. Both dimensions are
        /// expressed in millimetres.
        /// </summary>
        internal IFace.Sheelai.Size ToSheelaI(Values.Size size)
        {
            // Yuck You shouldn't pass if the value is null, but on the other 
            // hand maybe you should?
            if (size == null)
                return new IFace.Sheelai.Size();

            return new IFace.Sheelai.Size
            {
                Width = size.Width.As(LengthUnit.MM),
                Height = size.Height.As(LengthUnit.MM)

            };
        }

        /// <summary>
        /// A null rectangle stays null. Each corner goes through the point overload, which
        /// expresses both coordinates in millimetres.
        /// </summary>
        internal IFace.Sheelai.Rectangle ToSheelaI(Values.Rectangle rectangle)
        {
            if (rectangle == null)
                return null;

            return new IFace.Sheelai.Rectangle
            {
                LowerLeft = ToSheelaI(rectangle.LowerLeft),
                UpperRight = ToSheelaI(rectangle.UpperRight)
            };
        }

        /// <summary>
        /// Copies the six affine coefficients one for one. No As(LengthUnit.MM) call is made here,
        /// unlike in the point and size overloads; the coefficients are assigned as they stand.
        /// </summary>
        internal Transformation ToSheelaI(Values.Transformation transformation)
        {
            return new Transformation
            {
                A = transformation.A,
                B = transformation.B,
                C = transformation.C,
                D = transformation.D,
                Tx = transformation.Tx,
                Ty = transformation.Ty
            };
        }

        /// <summary>
        /// A null point stays null; X and Y are both read in millimetres.
        /// </summary>
        private IFace.Sheelai.Point ToSheelaI(Values.Point point)
        {
            if (point == null)
                return null;

            return new IFace.Sheelai.Point
            {
                X = point.X.As(LengthUnit.MM),
                Y = point.Y.As(LengthUnit.MM)
            };
        }

        /// <summary>
        /// A PdlPage origin maps to Pdl, and both cover origins map to Repo, so this mapping has no
        /// inverse. Inbound sheet settings take their media source from the page id instead.
        /// </summary>
        private MediaSource ToSheelaI(Values.MediaOrigin mediaOrigin)
        {
            switch (mediaOrigin)
            {
                case Values.MediaOrigin.PdlPage:
                    return MediaSource.Pdl;

                case Values.MediaOrigin.FrontCover:
                    return MediaSource.Repo;

                case Values.MediaOrigin.BackCover:
                    return MediaSource.Repo;

                default:
                    throw new InvalidOperationException("Unknown MediaOrigin" + mediaOrigin);
            }
        }

        /// <summary>
        /// No becomes Normal and Inclusive becomes Inverted. The inbound MediaTab overload reverses
        /// both.
        /// </summary>
        private MediaTab ToSheelaI(Values.MediaTab mediaTab)
        {
            switch (mediaTab)
            {
                case Values.MediaTab.No:
                    return IFace.Sheelai.MediaTab.Normal;
                case Values.MediaTab.Inclusive:
                    return IFace.Sheelai.MediaTab.Inverted;
                default:
                    throw new InvalidOperationException("Unknown MediaTab" + mediaTab);
            }
        }

        /// <summary>
        /// SEF maps to Short and LEF to Long. ToSheelaLib(MediaFeedEdge) reverses the pair.
        /// </summary>
        private MediaFeedEdge ToSheelaI(Values.MediaFeedEdge mediaFeedEdge)
        {
            switch (mediaFeedEdge)
            {
                case Values.MediaFeedEdge.SEF:
                    return MediaFeedEdge.Short;
                case Values.MediaFeedEdge.LEF:
                    return MediaFeedEdge.Long;
                default:
                    throw new InvalidOperationException("Unknown MediaFeedEdge" + mediaFeedEdge);
            }
        }

		// ReSharper disable once UnusedMember.Global
        public JobSettings ToSheelaLib(IFace.Sheelai.JobSettings jobSettings)
        {
            // Builds library job settings from the two optional covers. The presence flags decide:
            // a cover whose Has flag is false is passed as null whatever its field holds, and
            // ToSheelaLib(Cover) then returns null for it.
            return new JobSettings(
                ToSheelaLib(jobSettings.HasFrontCover ? jobSettings.FrontCover : null),
                ToSheelaLib(jobSettings.HasBackCover ? jobSettings.BackCover : null));
        }

        /// <summary>
        /// A null cover stays null. Otherwise the plexity and the cover media description are
        /// converted, and the media description conversion consults the media catalog.
        /// </summary>
        private Cover ToSheelaLib(IFace.Sheelai.Cover cover)
        {
            if (cover == null)
                return null;
            return new Cover(ToSheelaLib(cover.CoverPlexity), ToSheelaLib(cover.CoverMedia));
        }

        /// <summary>
        /// Simplex becomes FrontOnly, and all three duplex variants become Both. The left, right or
        /// two-up choice is therefore lost and cannot be recovered from the library cover.
        /// </summary>
        private CoverPlexity ToSheelaLib(IFace.Sheelai.CoverPlexity coverPrintSides)
        {
            switch (coverPrintSides)
            {
                case IFace.Sheelai.CoverPlexity.Simplex:
                    return CoverPlexity.FrontOnly;
                case IFace.Sheelai.CoverPlexity.DuplexLeft:
                    return CoverPlexity.Both;
                case IFace.Sheelai.CoverPlexity.DuplexRight:
                    return CoverPlexity.Both;
                case IFace.Sheelai.CoverPlexity.Duplex2Up:
                    return CoverPlexity.Both;
                default:
                    throw new InvalidOperationException("Unknown CoverPlexity" + coverPrintSides);
            }
        }

        /// <summary>
        /// Converts every part of an interface deliverset into library values. Info bar, colour bar
        /// and page numbers are converted only when their Has flags are set; booklet, multiple-up,
        /// same-up, stapling, trimming and folding use overloads that turn null into null. An
        /// unknown enum value, or a trimming without a trim size, throws InvalidOperationException.
        /// </summary>
        public DeliversetSettings ToSheelaLib(IFace.Sheelai.DeliversetSettings deliversetSettings)
        {
            var layoutBooklet = ToSheelaLib(deliversetSettings.LayoutBooklet);
            var layoutMultipleUp = ToSheelaLib(deliversetSettings.LayoutMultipleUp);
            var layoutSameUp = ToSheelaLib(deliversetSettings.LayoutSameUp);
            // The bar type is supplied here because the interface bar parameters don't carry it.
            // The info bar field always yields BarType.InfoBar and the colour bar field
            // BarType.ColorBar.
            var infoBar = deliversetSettings.HasInfoBar
                ? ToSheelaLib(deliversetSettings.InfoBar, Values.BarType.InfoBar)
                : null;
            var colorBar = deliversetSettings.HasColorBar
                ? ToSheelaLib(deliversetSettings.ColorBar, Values.BarType.ColorBar)
                : null;
            var stapling = ToSheelaLib(deliversetSettings.Stapling);
            // Throws when a trimming is present without a trim size.
            var trimming = ToSheelaLib(deliversetSettings.Trimming);
            var perfectBound = deliversetSettings.PerfectBound;
            var multiFolding = ToSheelaLib(deliversetSettings.MultiFolding);
            var pageNumbers = deliversetSettings.HasPageNumbers
                ? ToSheelaLib(deliversetSettings.PageNumbers)
                : null;

            // The constructor takes stapling and trimming before the bars, and the colour bar
            // before the info bar. The two bars share one type, so swapping them would still
            // compile but would exchange the bars.
            return new DeliversetSettings(layoutBooklet,
                                          layoutMultipleUp,
                                          layoutSameUp,
                                          stapling,
                                          trimming,
                                          colorBar,
                                          infoBar,
                                          perfectBound,
                                          multiFolding,
                                          pageNumbers);
        }

        /// <summary>
        /// Null stays null. The three interface layouts map back to the library values they are
        /// paired with in ToSheelaI(BookletLayout?).
        /// </summary>
        private Values.BookletLayout? ToSheelaLib(IFace.Sheelai.BookletLayout? layout)
        {
            if (layout == null)
                return null;

            switch (layout)
            {
                case IFace.Sheelai.BookletLayout.UnusedCoverSpotLeftFirstPage:
                    return Values.BookletLayout.LayoutOnly;

                case IFace.Sheelai.BookletLayout.UnusedCoverSpotRightFirstPage:
                    return Values.BookletLayout.LayoutCreepInsideOut;

                case IFace.Sheelai.BookletLayout.NoUnusedCoverSpotFirstPage:
                    return Values.BookletLayout.LayoutCreepOutsideIn;

                default:
                    throw new InvalidOperationException("Unknown BookletLayout" + layout);
            }
        }


        /// <summary>
        /// Null stays null. Unlike the outbound sheet path, both the fold type and the print side
        /// are kept.
        /// </summary>
        private Values.Folding? ToSheelaLib(Folding folding)
        {
            if (folding == null)
                return null;

            // The library constructor takes the fold type first and the print side second.
            return new Values.Folding(ToSheelaLib(folding.Type),
                                      ToSheelaLib(folding.FoldPrintSide));
        }

        /// <summary>
        /// Front becomes Inside and Back becomes Outside, undoing the outbound mapping.
        /// </summary>
        private Values.FoldPrintSide ToSheelaLib(FoldPrintSide foldPrintSide)
        {
            switch (foldPrintSide)
            {
                case FoldPrintSide.Front:
                    return Values.FoldPrintSide.Inside;

                case FoldPrintSide.Back:
                    return Values.FoldPrintSide.Outside;

                default:
                    throw new InvalidOperationException("Unknown FoldPrintSide: " + foldPrintSide);
            }
        }

        /// <summary>
        /// Reverses the eight fold pairs of ToSheelaI(LibFoldType); for example, Folding2AsF
        /// becomes ParallelFold.
        /// </summary>
        private Values.FoldType ToSheelaLib(IFace.Sheelai.FoldType type)
        {
            switch (type)
            {
                case IFace.Sheelai.FoldType.ZFolding:
                    return Values.FoldType.ZFold;

                case IFace.Sheelai.FoldType.Folding1AsI:
                    return Values.FoldType.VFold;

                case IFace.Sheelai.FoldType.Folding1AsC:
                    return Values.FoldType.GateFold;

                case IFace.Sheelai.FoldType.Folding1AsL:
                    return Values.FoldType.SimpleGateFold;

                case IFace.Sheelai.FoldType.Folding2AsF:
                    return Values.FoldType.ParallelFold;

                case IFace.Sheelai.FoldType.Folding3AsR:
                    return Values.FoldType.TriFoldIn;

                case IFace.Sheelai.FoldType.Folding3AsDI:
                    return Values.FoldType.TriFoldOut;

                case IFace.Sheelai.FoldType.Folding3AsPlusNoCrease:
                    return Values.FoldType.ZFoldLargeSheetsOnly;

                default:
                    throw new InvalidOperationException("Unknown FoldType: " + type);
            }
        }

        /// <summary>
        /// Always returns a value, never null, because the caller checks HasInfoBar or HasColorBar
        /// before calling. The size conversion returns null when the size is absent, while the
        /// alignment must be present because its overload reads both parts directly.
        /// </summary>
        private Values.BarParameters? ToSheelaLib(IFace.Sheelai.BarParameters barParameters, Values.BarType barType)
        {
            return new Values.BarParameters(barParameters.Name,
                                     ToSheelaLib(barParameters.Size),
                                     ToSheelaLib(barParameters.Edge),
                                     ToSheelaLib(barParameters.Alignment),
                                     barType);
        }

        /// <summary>
        /// The starting page number is optional: without HasStartingPageNumber it becomes null
        /// instead of whatever the field holds. The alignment is required, since its overload has
        /// no null check.
        /// </summary>
        private Values.PageNumberParameters? ToSheelaLib(
            IFace.Sheelai.PageNumberParameters pageNumberParameters)
        {
            return new Values.PageNumberParameters(
                pageNumberParameters.HasStartingPageNumber
                    ? pageNumberParameters.StartingPageNumber
                    : null,
                ToSheelaLib(pageNumberParameters.Alignment));
        }

        /// <summary>
        /// The four interface edges map back by name and drop the SheetEdge prefix.
        /// </summary>
        private Values.SheetEdge ToSheelaLib(IFace.Sheelai.SheetEdge edge)
        {
            switch (edge)
            {
                case IFace.Sheelai.SheetEdge.SheetEdgeTop:
                    return Values.SheetEdge.Top;
                case IFace.Sheelai.SheetEdge.SheetEdgeLeft:
                    return Values.SheetEdge.Left;
                case IFace.Sheelai.SheetEdge.SheetEdgeRight:
                    return Values.SheetEdge.Right;
                case IFace.Sheelai.SheetEdge.SheetEdgeBottom:
                    return Values.SheetEdge.Bottom;
                default:
                    throw new InvalidOperationException("Unknown SheetEdge: " + edge);
            }
        }


        /// <summary>
        /// Null stays null. Without a two-up layout the single-argument SameUp constructor is used;
        /// with one, the converted layout is passed as a second argument.
        /// </summary>
        private Values.SameUp? ToSheelaLib(SameUp layoutSameUp)
        {
            if (layoutSameUp == null)
                return null;

            return layoutSameUp.Same2UpLayout == null
                ? new Values.SameUp(layoutSameUp.NumberOfPages)
                : new Values.SameUp(layoutSameUp.NumberOfPages, ToSheelaLib(layoutSameUp.Same2UpLayout));
        }

        /// <summary>
        /// Reverses the outbound pairs: Multi2 to IdenticalStacks, TopBottom to RotateFirstStack,
        /// LeftRight to RotateSecondStack.
        /// </summary>
        private Values.Same2UpLayout? ToSheelaLib(IFace.Sheelai.Same2UpLayout? same2UpLayout)
        {
            if (same2UpLayout == null)
                return null;

            switch (same2UpLayout.Value)
            {
                case IFace.Sheelai.Same2UpLayout.Multi2:
                    return Values.Same2UpLayout.IdenticalStacks;

                case IFace.Sheelai.Same2UpLayout.TopBottom:
                    return Values.Same2UpLayout.RotateFirstStack;

                case IFace.Sheelai.Same2UpLayout.LeftRight:
                    return Values.Same2UpLayout.RotateSecondStack;

                default:
                    throw new InvalidOperationException("Unknown Same2UpLayout: " + same2UpLayout);
            }
        }

        /// <summary>
        /// Null stays null. The library constructor takes the page count first and the direction
        /// second.
        /// </summary>
        private Values.MultipleUp? ToSheelaLib(MultipleUp layoutMultipleUp)
        {
            if (layoutMultipleUp == null)
                return null;

            return new Values.MultipleUp(layoutMultipleUp.NumberOfPages,
                                         ToSheelaLib(layoutMultipleUp.LayoutDirection));
        }

        /// <summary>
        /// Horizontal becomes Row and Vertical becomes Column; other values throw.
        /// </summary>
        private Values.LayoutDirection ToSheelaLib(
            IFace.Sheelai.LayoutDirection layoutDirection)
        {
            switch (layoutDirection)
            {
                case IFace.Sheelai.LayoutDirection.Horizontal:
                    return Values.LayoutDirection.Row;
                case IFace.Sheelai.LayoutDirection.Vertical:
                    return Values.LayoutDirection.Column;
                default:
                    throw new InvalidOperationException("Unknown LayoutDirection: "
                                                        + layoutDirection);
            }
        }

        /// <summary>
        /// Null stays null. The position reuses the finishing-position mapping, and the staple
        /// count is copied.
        /// </summary>
        private Values.Stapling? ToSheelaLib(Stapling stapling)
        {
            if (stapling == null)
                return null;

            return new Values.Stapling(ToSheelaLib(stapling.Position), stapling.StapleAmount);
        }

        /// <summary>
        /// Edge positions get the Edge suffix back and CenterH becomes Middle, mirroring
        /// ToSheelaI(FinishingPosition).
        /// </summary>
        private Values.FinishingPosition ToSheelaLib(FinishingPosition finishingPosition)
        {
            switch (finishingPosition)
            {
                case FinishingPosition.TopLeft:
                    return Values.FinishingPosition.TopLeft;

                case FinishingPosition.TopRight:
                    return Values.FinishingPosition.TopRight;

                case FinishingPosition.BottomLeft:
                    return Values.FinishingPosition.BottomLeft;

                case FinishingPosition.BottomRight:
                    return Values.FinishingPosition.BottomRight;

                case FinishingPosition.Left:
                    return Values.FinishingPosition.LeftEdge;

                case FinishingPosition.Right:
                    return Values.FinishingPosition.RightEdge;

                case FinishingPosition.CenterH:
                    return Values.FinishingPosition.Middle;

                case FinishingPosition.Top:
                    return Values.FinishingPosition.TopEdge;

                case FinishingPosition.Bottom:
                    return Values.FinishingPosition.BottomEdge;

                default:
                    throw new InvalidOperationException("Unknown FinishingPosition: " +
                                                        finishingPosition);
            }
        }

        /// <summary>
        /// A present trimming must carry a trim size, and the HasTrimSize check keeps a trimming
        /// without one from reaching the library. For example, a message with Marks set but no trim
        /// size raises InvalidOperationException instead of building a Trimming.
        /// </summary>
        private Values.Trimming? ToSheelaLib(Trimming trimming)
        {
            if (trimming == null)
                return null;

            if (!trimming.HasTrimSize)
                throw new InvalidOperationException(
                    "Setting not yet supported trimming.HasTrimSize == null");

            return new Values.Trimming
            {
                Marks = trimming.Marks,
                TrimSize = ToSheelaLib(trimming.TrimSize)
            };
        }

        /// <summary>
        /// Width and height go through the double? length overload, so a value of 210 becomes a 210
        /// mm Length and a dimension without a value becomes null.
        /// </summary>
        private Values.TrimSize ToSheelaLib(TrimSize trimSize)
        {
            return new Values.TrimSize
            {
                TrimToTarget = trimSize.TrimToTarget,
                Width = ToSheelaLib(trimSize.Width),
                Height = ToSheelaLib(trimSize.Height)
            };
        }

        /// <summary>
        /// Builds library page settings for the page identified by pdlPageId. The id is used twice:
        /// as the settings' own id, and inside ToSheelaLibForSheetSettings as the media source,
        /// which ties the sheet's media to this page.
        /// </summary>
        public PdlPageSettings ToSheelaLib(IFace.Sheelai.PdlPageSettings pdlPageSettings, int pdlPageId)
        {
            // A page marked as last of its leaf must not carry content parameters. That
            // combination is rejected before any conversion runs, so no partial settings are
            // built.
            if (pdlPageSettings.LastPageOfLeaf && pdlPageSettings.HasContentParameters)
                throw new InvalidOperationException(
                    "LastPageOfLeaf only supported when page is a insert page and thus has no content");

            return new PdlPageSettings(
                pdlPageId,
                pdlPageSettings.HasContentParameters
                    ? ToSheelaLib(pdlPageSettings.ContentParameters)
                    : null,
                ToSheelaLibForSheetSettings(pdlPageSettings, pdlPageId),
                ToSheelaLib(pdlPageSettings.ContentOrientation),
                pdlPageSettings.HasFrontPageOffset
                    ? ToSheelaLib(pdlPageSettings.FrontPageOffset)
                    : null,
                pdlPageSettings.HasBackPageOffset
                    ? ToSheelaLib(pdlPageSettings.BackPageOffset)
                    : null,
                pdlPageSettings.FirstPageOfLeaf);
        }

        /// <summary>
        /// Builds the sheet-level part of a page's settings. Media feed edge, media description
        /// (with catalog lookup), punching, folding and Rotate180 come from the message. The media
        /// source is the given page id, and the content orientation is fixed.
        /// </summary>
        public SheetSettings ToSheelaLibForSheetSettings(IFace.Sheelai.PdlPageSettings pdlPageSettings, int pdlPageId)
        {
            var mediaFeedEdge = ToSheelaLib(pdlPageSettings.MediaFeedEdge);
            var mediaDescription = ToSheelaLib(pdlPageSettings.MediaDescription);
            // Every sheet built from page settings takes its media source from the page id, never
            // from a cover origin.
            var mediaSource = Values.MediaSource.PdlPage(pdlPageId);
            var contentOrientation = Values.ContentOrientation.Portrait;
            var rotate180 = pdlPageSettings.Rotate180;
            // Imposition offsets come from interface points cast to library translations. An
            // absent offset means no shift, given as Translation.Origin().
            var frontImpositionOffset = pdlPageSettings.HasFrontImpositionOffset
                ? (Values.Translation)ToSheelaLib(pdlPageSettings.FrontImpositionOffset)
                : Values.Translation.Origin();
            var backImpositionOffset = pdlPageSettings.HasBackImpositionOffset
                ? (Values.Translation)ToSheelaLib(pdlPageSettings.BackImpositionOffset)
                : Values.Translation.Origin();

            return new SheetSettings(mediaFeedEdge,
                                     mediaDescription,
                                     mediaSource,
                                     contentOrientation,
                                     ToSheelaLib(pdlPageSettings.Punching),
                                     ToSheelaLib(pdlPageSettings.Folding),
                                     frontImpositionOffset,
                                     backImpositionOffset,
                                     rotate180);
        }

        /// <summary>
        /// Null stays null. The position converts through the finishing-position overload and the
        /// hole kind through the punch type overload.
        /// </summary>
        private Values.Punching ToSheelaLib(Punching punching)
        {
            if (punching == null)
                return null;

            return new Values.Punching(ToSheelaLib(punching.Position), ToSheelaLib(punching.Type));
        }

        /// <summary>
        /// Reverses the four outbound pairs; for example, Round14Hole becomes Three and Round16Hole
        /// becomes Fixed.
        /// </summary>
        private Values.PunchType ToSheelaLib(PunchType punchType)
        {
            switch (punchType)
            {
                case PunchType.Round2Hole:
                    return Values.PunchType.Two;
                case PunchType.Round4Hole:
                    return Values.PunchType.Four;
                case PunchType.Round14Hole:
                    return Values.PunchType.Three;
                case PunchType.Round16Hole:
                    return Values.PunchType.Fixed;
                default:
                    throw new InvalidOperationException("Unknown PunchType: " + punchType);
            }
        }

        /// <summary>
        /// The only member that reads the media catalog. The lookup receives the interface
        /// description as it arrives. If the lookup returns null, the null-conditional reads pass
        /// null RGB colour and thickness to the library description. The remaining fields are
        /// copied or converted one to one.
        /// </summary>
        public Values.MediaDescription ToSheelaLib(IFace.Sheelai.MediaDescription mediaDescription)
        { 
            var mediaProperties = MediaCatalog.FindMediaProperties(mediaDescription);

            return new Values.MediaDescription
                (
                 mediaDescription.Name,
                 mediaDescription.Description,
                 mediaDescription.Color,
                 ToSheelaLib(mediaDescription.Size),
                 mediaDescription.Weight,
                 ToSheelaLib(mediaDescription.Tab),
                 mediaDescription.Insert,
                 mediaDescription.CycleLength,
                 mediaDescription.PunchCount,
                 mediaProperties?.RgbColor,
				 mediaProperties?.Thickness);
        }

        /// <summary>
        /// Long becomes LEF and Short becomes SEF. A value matching neither falls out of the switch
        /// to the throw after it.
        /// </summary>
        private Values.MediaFeedEdge ToSheelaLib(MediaFeedEdge mediaFeedEdge)
        {
            switch (mediaFeedEdge)
            {
                case MediaFeedEdge.Long:
                    return Values.MediaFeedEdge.LEF;
                case MediaFeedEdge.Short:
                    return Values.MediaFeedEdge.SEF;
            }

            throw new InvalidOperationException("Unknown MediaFeedEdge" + mediaFeedEdge);
        }

        /// <summary>
        /// The four leaf edges map by name; other values throw.
        /// </summary>
        private Values.LeafEdge ToSheelaLib(IFace.Sheelai.LeafEdge leafEdge)
        {
            switch (leafEdge)
            {
                case IFace.Sheelai.LeafEdge.Left:
                    return Values.LeafEdge.Left;
                case IFace.Sheelai.LeafEdge.Right:
                    return Values.LeafEdge.Right;
                case IFace.Sheelai.LeafEdge.Top:
                    return Values.LeafEdge.Top;
                case IFace.Sheelai.LeafEdge.Bottom:
                    return Values.LeafEdge.Bottom;
                default:
                    throw new InvalidOperationException("Unknown LeafEdge: " + leafEdge);

            }
        }

        /// <summary>
        /// Normal becomes No and Inverted becomes Inclusive; other values throw.
        /// </summary>
        private Values.MediaTab ToSheelaLib(IFace.Sheelai.MediaTab mediaTab)
        {
            switch (mediaTab)
            {
                case IFace.Sheelai.MediaTab.Normal:
                    return Values.MediaTab.No;
                case IFace.Sheelai.MediaTab.Inverted:
                    return Values.MediaTab.Inclusive;

                default:
                    throw new InvalidOperationException("Unknown MediaTab" + mediaTab);
            }
        }

        /// <summary>
        /// The four binding edges map by name; other values throw.
        /// </summary>
        private Values.BindingEdge ToSheelaLib(IFace.Sheelai.BindingEdge bindingEdge)
        {
            switch (bindingEdge)
            {
                case IFace.Sheelai.BindingEdge.Left:
                    return Values.BindingEdge.Left;
                case IFace.Sheelai.BindingEdge.Right:
                    return Values.BindingEdge.Right;
                case IFace.Sheelai.BindingEdge.Top:
                    return Values.BindingEdge.Top;
                case IFace.Sheelai.BindingEdge.Bottom:
                    return Values.BindingEdge.Bottom;

                default:
                    throw new InvalidOperationException("Unknown BindingEdge: " + bindingEdge);


            }
        }

        /// <summary>
        /// Null stays null. Trim and bleed boxes are optional and fall back to the rectangle that
        /// AsRectangle builds from the content size. The media box has no such fallback and is
        /// converted directly, so it must be present. Margin erase, when set, shrinks the
        /// content-size rectangle; otherwise the whole content-size rectangle is used.
        /// </summary>
        internal Content ToSheelaLib(ContentParameters content)
        {
            if (content == null)
                return null;

            var effectiveTrimBox = content.HasTrimBox
                ? ToSheelaLib(content.TrimBox)
                : ToSheelaLib(content.ContentSize).AsRectangle();
            // There is no presence check here, so the media box reaches ToSheelaLib(Rectangle),
            // which reads both corners directly.
            var effectiveMediaBox = ToSheelaLib(content.MediaBox);
            var effectiveBleedBox = content.HasBleedBox
                ? ToSheelaLib(content.BleedBox)
                : ToSheelaLib(content.ContentSize).AsRectangle();

            var effectiveLeafEdge = ToSheelaLib(content.LeafEdge);
            var effectiveBindingEdge = ToSheelaLib(content.BindingEdge);
            var effectiveContentSize = ToSheelaLib(content.ContentSize);
            var effectivePlexity = ToSheelaLib(content.Plexity);
            var effectiveRequiredLeafSide = ToSheelaLib(content.RequiredLeafSide);
            var effectiveAlignment = ToSheelaLib(content.Alignment);

            // Without a zoom factor, the library gets a fixed factor of 1 with automatic zoom
            // turned off.
            var effectiveZoomFactor = content.HasZoomFactor
                ? ToSheelaLib(content.ZoomFactor)
                : new Values.Zooming(1f, false);

            // Argument order matters: the trim, media, bleed and erase rectangles come first, in
            // that order. They all share the Rectangle type, so a swap would compile silently.
            return new Content(
                
                effectiveTrimBox,
                effectiveMediaBox,
                effectiveBleedBox,

                content.HasMarginErase
                    ? ToSheelaLib(ToSheelaLib(content.ContentSize).AsRectangle(), content.MarginErase)
                    : ToSheelaLib(content.ContentSize).AsRectangle(),

                effectiveContentSize,
                effectiveBindingEdge,
                effectiveLeafEdge,
                effectivePlexity,
                effectiveRequiredLeafSide,
                effectiveAlignment,
                effectiveZoomFactor);
        }

        /// <summary>
        /// Shrinks a rectangle inward by the margins, working in millimetres: left and bottom are
        /// added to the lower-left corner, and right and top are subtracted from the upper-right. A
        /// 0,0 to 210,297 rectangle with margins left 5, bottom 10, right 5 and top 10 becomes 5,10
        /// to 205,287. The margin values are therefore taken as millimetres.
        /// </summary>
        private Rectangle ToSheelaLib(Rectangle contentSize, Margins margins)
        {
            var rectangle = new Rectangle(contentSize);

            var lowerLeft = new Point(new Length(rectangle.LowerLeft.X.As(LengthUnit.MM) + margins.Left, LengthUnit.MM),
                                      new Length(rectangle.LowerLeft.Y.As(LengthUnit.MM) + margins.Bottom, LengthUnit.MM));
            var upperRight = new Point(new Length(rectangle.UpperRight.X.As(LengthUnit.MM) - margins.Right, LengthUnit.MM),
                                       new Length(rectangle.UpperRight.Y.As(LengthUnit.MM) - margins.Top, LengthUnit.MM));

            return new Rectangle(lowerLeft, upperRight);
        }

        /// <summary>
        /// Automatic zoom sends no factor, only the flag. Otherwise the interface factor is divided
        /// by 1000, so 1500 becomes 1.5 and 1000 becomes 1.0. The double divisor keeps the result
        /// fractional.
        /// </summary>
        private Values.Zooming ToSheelaLib(Zooming zooming)
        {
            return new Values.Zooming(
                zooming.AutomaticZoom
                    ? (double?)null
                    : zooming.ZoomFactor / 1000d,
                zooming.AutomaticZoom);
        }

        /// <summary>
        /// Portrait and Landscape map by name; other values throw.
        /// </summary>
        private Values.ContentOrientation ToSheelaLib(
            IFace.Sheelai.ContentOrientation contentOrientation)
        {
            switch (contentOrientation)
            {
                case IFace.Sheelai.ContentOrientation.Portrait:
                    return Values.ContentOrientation.Portrait;
                case IFace.Sheelai.ContentOrientation.Landscape:
                    return Values.ContentOrientation.Landscape;
                default:
                    throw new InvalidOperationException("Unknown ContentOrientation"
                                                        + contentOrientation);
            }
        }

        /// <summary>
        /// No null check: the alignment must be present, because both parts are read straight from
        /// it.
        /// </summary>
        private Values.Alignment ToSheelaLib(IFace.Sheelai.Alignment alignment)
        {
            return new Values.Alignment(ToSheelaLib(alignment.Horizontal),
                                        ToSheelaLib(alignment.Vertical));
        }

        /// <summary>
        /// Left, Center and Right map by name; other values throw.
        /// </summary>
        private HorizontalAlignment ToSheelaLib(IFace.Sheelai.AlignmentHorizontal alignment)
        {
            switch (alignment)
            {
                case IFace.Sheelai.AlignmentHorizontal.Left:
                    return HorizontalAlignment.Left;
                case IFace.Sheelai.AlignmentHorizontal.Center:
                    return HorizontalAlignment.Center;
                case IFace.Sheelai.AlignmentHorizontal.Right:
                    return HorizontalAlignment.Right;

                default:
                    throw new InvalidOperationException("Unknown horizontal alignment"
                                                        + alignment);
            }
        }

        /// <summary>
        /// Bottom, Center and Top map by name; other values throw.
        /// </summary>
        private VerticalAlignment ToSheelaLib(IFace.Sheelai.AlignmentVertical alignment)
        {
            switch (alignment)
            {
                case IFace.Sheelai.AlignmentVertical.Bottom:
                    return VerticalAlignment.Bottom;
                case IFace.Sheelai.AlignmentVertical.Center:
                    return VerticalAlignment.Center;
                case IFace.Sheelai.AlignmentVertical.Top:
                    return VerticalAlignment.Top;

                default:
                    throw new InvalidOperationException("Unknown vertical alignment"
                                                        + alignment);
            }
        }

        /// <summary>
        /// Null passes through. A value is handed to the non-nullable overload, which throws on
        /// unknown members.
        /// </summary>
        internal Values.Plexity? ToSheelaLib(IFace.Sheelai.Plexity? plexity)
        {
            if (plexity == null)
                return null;
            return ToSheelaLib(plexity.Value);
        }

        /// <summary>
        /// Duplex and Simplex map by name; other values throw.
        /// </summary>
        private Values.Plexity ToSheelaLib(IFace.Sheelai.Plexity plexity)
        {
            switch (plexity)
            {
                case IFace.Sheelai.Plexity.Duplex:
                    return Values.Plexity.Duplex;
                case IFace.Sheelai.Plexity.Simplex:
                    return Values.Plexity.Simplex;
                default:
                    throw new InvalidOperationException("Unknown Plexity" + plexity);
            }
        }

        /// <summary>
        /// FrontOnly becomes ForceToFront, BackOnly becomes ForceToBack and Any becomes Automatic.
        /// </summary>
        private Values.RequiredLeafSide ToSheelaLib(IFace.Sheelai.RequiredLeafSide requiredLeafSide)
        {
            switch (requiredLeafSide)
            {
                case IFace.Sheelai.RequiredLeafSide.FrontOnly:
                    return Values.RequiredLeafSide.ForceToFront;
                case IFace.Sheelai.RequiredLeafSide.BackOnly:
                    return Values.RequiredLeafSide.ForceToBack;
                case IFace.Sheelai.RequiredLeafSide.Any:
                    return Values.RequiredLeafSide.Automatic;
                default:
                    throw new InvalidOperationException("Unknown RequiredLeafSide"
                                                        + requiredLeafSide);
            }
        }

        /// <summary>
        /// Interface lengths are plain millimetre numbers: 12.5 becomes a 12.5 mm Length, and a
        /// missing value becomes null.
        /// </summary>
        private Length ToSheelaLib(double? length)
        {
            return length.HasValue ? new Length(length.Value, LengthUnit.MM) : null;
        }


        /// <summary>
        /// No null check: the rectangle and both corners must be present, unlike the outbound
        /// Rectangle overload, which maps null to null.
        /// </summary>
        private Rectangle ToSheelaLib(IFace.Sheelai.Rectangle rectangle)
        {
            return new Rectangle(ToSheelaLib(rectangle.LowerLeft), ToSheelaLib(rectangle.UpperRight));
        }

        /// <summary>
        /// Both coordinates are taken as millimetres, matching the outbound point overload.
        /// </summary>
        private Point ToSheelaLib(IFace.Sheelai.Point point)
        {
            return new Point(new Length(point.X, LengthUnit.MM),
                             new Length(point.Y, LengthUnit.MM));
        }

        /// <summary>
        /// Null stays null here. The outbound Size overload turns a null into an empty interface
        /// size, so a null library size does not come back as null after a round trip.
        /// </summary>
        internal Values.Size ToSheelaLib(IFace.Sheelai.Size size)
        {
            if (size == null)
                return null;
            return new Values.Size(new Length(size.Width, LengthUnit.MM),
                                   new Length(size.Height, LengthUnit.MM));
        }
    }
}
