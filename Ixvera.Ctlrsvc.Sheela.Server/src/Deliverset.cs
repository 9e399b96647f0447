/*
 * Adapts a library sheet session to the interface-level sheet and spread results for one delivery
 * set of a job. The constructor opens the delivery set on a new sheet session, and callers then
 * feed PDL pages through AddPdlPage, pull results with GetNextSheet or GetNextSpread, and finally
 * call CloseDeliverset. Each produced sheet is flattened, and each face with PDL content takes the
 * next value of the job's imposition counter, so numbering continues across all delivery sets
 * opened from the same Job. For spreads, flattened sheets are buffered in a SheetToSpreadConvertor
 * until a spread can be built. Exceptions in the public methods are passed to Dus.FatalException.
 */
using System;
using System.Linq;
using Ixvera.Ctlrsvc.Sheela.Lib.IFaces;
using Ixvera.Ctlrsvc.SheelaI;
using Ixvera.Proglibs.Dus;
using Ixvera.IFace.Sheelai;
using Ixvera.Ctlrsvc.Sheela.Lib;
using SheetResult = Ixvera.IFace.Sheelai.SheetResult;
using SpreadResult = Ixvera.IFace.Sheelai.SpreadResult;

namespace Ixvera.Ctlrsvc.Sheela.Server
{
	public class Deliverset : IDeliverset
	{
		private readonly ISheetSession _sheetSession;

		private readonly IFlattener _flattener;

		/// <summary>
		/// Converts flattened rendering values (impositions, sheet marks, spread positioning),
		/// while TypeConverter converts settings and sheets.
		/// </summary>
		private RenderTypeConverter Rendering { get; }

		/// <summary>
		/// Taken from the job, so every delivery set of a job converts with the converter the job
		/// was created with.
		/// </summary>
		internal SheelaTypeConverter TypeConverter { get; set; }

		private readonly Job _job;

		/// <summary>
		/// Started once in the constructor, fed one flattened sheet at a time by GetNextSpread, and
		/// finished when the session reports no more sheets.
		/// </summary>
		private readonly SheetToSpreadConvertor _sheetToSpreadConvertor;

		public Deliverset(ISessionFactory sessionFactory, Job job, bool firstSetOfJob, DeliversetSettings deliversetSettings)
		{
			try
			{
				_job = job;
				TypeConverter = _job.TypeConverter;
				Rendering = new RenderTypeConverter();

				_flattener = Lib.Flattener.CreateInstance(sessionFactory.SystemConfiguration);
				_sheetToSpreadConvertor = new SheetToSpreadConvertor();
				_sheetToSpreadConvertor.Start();
				_sheetSession = sessionFactory.CreateSheetSession();
				// The delivery set settings are converted here, but the job settings were already
				// converted once by Job.
				_sheetSession.OpenDeliverset(firstSetOfJob, TypeConverter.ToSheelaLib(deliversetSettings), job.JobSettings);
			}
			catch (Exception e)
			{
				// Construction failures are only reported, so fields assigned after the failing
				// step stay unset.
				Dus.FatalException(e);
			}
		}

		public void AddPdlPage(PdlPageSettings settings, int id)
		{
			try
			{
				var pdlPageSettings = TypeConverter.ToSheelaLib(settings, id);
				_sheetSession.AddPdlPage(pdlPageSettings);
			}
			catch (Exception e)
			{
				Dus.FatalException(e);
			}
		}

		public void CloseDeliverset(bool lastSetOfJob)
		{
			try
			{
				_sheetSession.CloseDeliverset(lastSetOfJob);
			}
			catch (Exception e)
			{
				Dus.FatalException(e);
			}
		}
		
		/// <summary>
		/// Sheet and delivery set are filled only when a sheet is available; any other state
		/// returns just the converted availability, and null is returned after a fatal report.
		/// </summary>
		public SheetResult GetNextSheet()
		{

			try
			{
				var result = _sheetSession.GetNextSheet();
				if (result.SheetAvailability == Lib.IFaces.SheetAvailability.SheetAvailable)
				{
					return new SheetResult
					{
						SheetAvailability = TypeConverter.ToSheelaI(result.SheetAvailability),
                        Sheet = CreateSheelaISheet(result.Sheet),
						Deliverset = result.Sheet == null ? null : TypeConverter.ToSheelaI(result.Sheet.DeliversetSettings),
					};
				}
				else
				{
					return new SheetResult
					{
						SheetAvailability = TypeConverter.ToSheelaI(result.SheetAvailability),
						
					};	
				}                
			}
			catch (Exception e)
			{
				Dus.FatalException(e);
				return null;
			}
		}

        /// <summary>
        /// Flattening assigns imposition indices and advances the job counter, so converting the
        /// same sheet twice would consume extra indices. The converted sheet's front, back and
        /// sheet marks are then overwritten with the converted rendering.
        /// </summary>
        private Sheet CreateSheelaISheet(Lib.Objects.Sheet sheet)
	    {
	        var sheetRendering = FlattenAndIndexImpositions(sheet);
	        var sheelaISheet = TypeConverter.ToSheelaI(sheet);
	        sheelaISheet.Front = Rendering.ToSheelaI(sheetRendering.Front.Imposition);
            sheelaISheet.Back = Rendering.ToSheelaI(sheetRendering.Back.Imposition);
            sheelaISheet.SheetMarksFront = Rendering.ToSheelaISheetMarks(sheetRendering.Front.SheetMarks);
            sheelaISheet.SheetMarksBack = Rendering.ToSheelaISheetMarks(sheetRendering.Back.SheetMarks);

	        return sheelaISheet;
	    }

        /// <summary>
        /// Example: with the counter at 4 and PDL content on both faces, front gets 4, back gets 5
        /// and the counter ends at 6; a face without PDL content takes no index and leaves the
        /// counter unchanged.
        /// </summary>
        private RenderValues.SheetRendering FlattenAndIndexImpositions(Lib.Objects.Sheet sheet)
        {
            var sheetRendering = _flattener.Flatten(sheet);

			if (sheetRendering.Front.Imposition.HasPdlContent)
			{
				sheetRendering.Front.Imposition.Index = _job.NextImpositionIndex;
                _job.NextImpositionIndex++;
			}
			if (sheetRendering.Back.Imposition.HasPdlContent)
	        {
                sheetRendering.Back.Imposition.Index = _job.NextImpositionIndex;
                _job.NextImpositionIndex++;
			}

            return sheetRendering;
        }

        /// <summary>
        /// Always reports SpreadAvailable; a leaf face is null when its rendering has no sheet
        /// face.
        /// </summary>
        private SpreadResult FillSpread(SpreadRenderingWithAssociatedSheets spreadRendering)
        {
            return new SpreadResult
            {
                SpreadAvailability = TypeConverter.ToSheelaI(Lib.IFaces.SpreadAvailability.SpreadAvailable),
                Spread = new Spread
                {
                    FirstLeafFace = CreateSheelaILeafFace(spreadRendering.FirstSheet, spreadRendering.Spread.First),
                    SecondLeafFace = CreateSheelaILeafFace(spreadRendering.SecondSheet, spreadRendering.Spread.Second),
                    Positioning = Rendering.ToSheelaISpreadPositioning(spreadRendering.Spread.Positioning),
                    SpreadsSeparated = spreadRendering.Spread.ShowSeparate
                }
            };
        }

        /// <summary>
        /// Front and back of the returned sheet are both built from the single sheet face, and the
        /// leaf is reported as Face.Front with the imposition index assigned during flattening.
        /// </summary>
        private LeafFace CreateSheelaILeafFace(Lib.Objects.Sheet sheet, RenderValues.LeafFace leafFace)
        {
            if (leafFace.SheetFace == null)
            {
                return null;
            }

            var sheelaISheet = TypeConverter.ToSheelaI(sheet);
            sheelaISheet.Front = Rendering.ToSheelaI(leafFace.SheetFace.Imposition);
            sheelaISheet.Back = Rendering.ToSheelaI(leafFace.SheetFace.Imposition);
            sheelaISheet.SheetMarksFront = Rendering.ToSheelaISheetMarks(leafFace.SheetFace.SheetMarks);
            sheelaISheet.SheetMarksBack = Rendering.ToSheelaISheetMarks(leafFace.SheetFace.SheetMarks);

            return new LeafFace
            {
                Face = Face.Front,
                Leaf = new Leaf()
                {
                    CtmToSheet = TypeConverter.ToSheelaI(leafFace.Transformation),
                    Size = TypeConverter.ToSheelaI(leafFace.Size),
                    Sheet = sheelaISheet,
                    LeafShapePath = leafFace.LeafShape
                },
                ImpositionIndex = leafFace.SheetFace.Imposition.Index
            };
        }

        /// <summary>
        /// Each pass takes one sheet from the session; when the convertor cannot yet form a spread
        /// the method calls itself, so one call may consume several sheets before returning.
        /// </summary>
        public SpreadResult GetNextSpread()
        {
            try
            {
                var result = _sheetSession.GetNextSheet();
                switch (result.SheetAvailability)
                {
                    case Lib.IFaces.SheetAvailability.SheetAvailable:
                        Dus.Trace2("SheetAvailable");
                        var sheetRendering = FlattenAndIndexImpositions(result.Sheet);
                        _sheetToSpreadConvertor.Add(sheetRendering, result.Sheet);
                        var spreadRendering = _sheetToSpreadConvertor.Get();
                        if (spreadRendering != null)
                        {
                            Dus.Trace2("SpreadAvailable");
                            return FillSpread(spreadRendering);

                        }
                        return GetNextSpread();

                    // Passed through so the caller can add more pages with AddPdlPage and call
                    // again.
                    case Lib.IFaces.SheetAvailability.MorePdlPagesNeeded:
                        Dus.Trace2("MorePdlPagesNeeded");
                        return new SpreadResult
                        {
                            SpreadAvailability = TypeConverter.ToSheelaI(Lib.IFaces.SpreadAvailability.MorePdlPages)
                        };
                    case Lib.IFaces.SheetAvailability.NoMoreSheetsAvailable:
                        Dus.Trace2("NoMoreSheetsAvailable");
                        // Finish lets the convertor release sheets still waiting to be paired;
                        // only one spread is taken per call, so the caller keeps calling until
                        // NoMoreSpreadsAvailable.
                        _sheetToSpreadConvertor.Finish();
                        var spread = _sheetToSpreadConvertor.Get();
                        if (spread != null)
                        {
                            Dus.Trace2("SpreadAvailable");
                            return FillSpread(spread);
                        }
                        Dus.Trace2("NoMoreSpreadsAvailable");
                        return new SpreadResult
                        {
                            SpreadAvailability = TypeConverter.ToSheelaI(Lib.IFaces.SpreadAvailability.NoMoreSpreadsAvailable)
                        };
                    default:
                        Dus.Fatal("Unknown SheetAvailability " + result.SheetAvailability);
                        return null;
                }
            }
            catch (Exception e)
            {
                Dus.FatalException(e);
                return null;
            }
        }
	}
}
