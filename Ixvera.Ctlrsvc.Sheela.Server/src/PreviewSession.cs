/*
 * Produces preview impositions for one job in chunks on the active object thread. Each calculate
 * request schedules work that installs a new chunker and listener for sheets or spreads and, when
 * no production loop is scheduled, starts one. ProduceChunk delivers one chunk per scheduled run
 * and reschedules itself until the chunker is done, so other active-object work can run between
 * chunks. A request made while a loop runs replaces the chunker and purpose, and the running loop
 * continues with the new ones; CloseSession clears the chunker so the next run stops.
 */
using Ixvera.IFace.AO;
using Ixvera.IFace.Sheelai;
using Ixvera.Proglibs.Dus;
using SL = Ixvera.Ctlrsvc.Sheela.Lib;
using AO = Ixvera.IFace.AO;

namespace Ixvera.Ctlrsvc.Sheela.Server
{
	public class PreviewSession : IPreviewSession
	{
		private readonly SL.IFaces.ISessionFactory _sessionFactory;

		private readonly IChunkerFactory _chunkerFactory;

		private readonly IActiveObject _activeObject;

		private readonly AO.Inner<IChunker> _chunker;

		private readonly AO.Inner<ISheetListener> _sheetListener;
		
		private readonly AO.Inner<ISpreadListener> _spreadListener;

		/// <summary>
		/// Prevents a second ProduceChunk loop; set when a loop is scheduled and cleared only when
		/// a chunker reports done.
		/// </summary>
		private readonly AO.Inner<bool> _produceChunkScheduled;

		private readonly int _jobId;

		private readonly AO.Inner<ChunkPurpose> _chunkPurpose;

		public PreviewSession(int jobId, SL.IFaces.ISessionFactory sessionFactory, IChunkerFactory chunkerFactory, IActiveObject activeObject)
		{
			_sessionFactory = sessionFactory;
			_chunkerFactory = chunkerFactory;
			_activeObject = activeObject;
			_chunker = _activeObject.CreateInner<IChunker>(null);
			_sheetListener = _activeObject.CreateInner<ISheetListener>(null);
			_spreadListener = _activeObject.CreateInner<ISpreadListener>(null);
			_produceChunkScheduled = _activeObject.CreateInner(false);
			_chunkPurpose = _activeObject.CreateInner(ChunkPurpose.Sheet);
			_jobId = jobId;
		}

		public void CalculateJobImpositionsForPrintPreview(JobModel jobModel, ISheetListener listener, int sheetChunkSize)
		{
			// The job id is fixed at construction, so each job needs its own session.
			Dus.Assert(jobModel.JobId == _jobId, "A preview session can only be used for one job");

			_activeObject.Schedule(() =>
			{
				_chunkPurpose.Value = ChunkPurpose.Sheet;
				_chunker.Value = _chunkerFactory.CreateChunker(ChunkPurpose.Sheet, _sessionFactory, jobModel, sheetChunkSize);

				_sheetListener.Value = listener;

				if (!_produceChunkScheduled.Value)
				{
					_activeObject.Schedule(ProduceChunk);
					_produceChunkScheduled.Value = true;
				}
			});
		}

		public void CalculateJobImpositionsForSpreadPreview(JobModel jobModel, ISpreadListener listener, int spreadChunkSize)
		{
			Dus.Assert(jobModel.JobId == _jobId, "A preview session can only be used for one job");

			_activeObject.Schedule(() =>
			{
				_chunkPurpose.Value = ChunkPurpose.Spread;
				_chunker.Value = _chunkerFactory.CreateChunker(ChunkPurpose.Spread, _sessionFactory, jobModel, spreadChunkSize);

				_spreadListener.Value = listener;

				if (!_produceChunkScheduled.Value)
				{
					_activeObject.Schedule(ProduceChunk);
					_produceChunkScheduled.Value = true;
				}
			});
		}

		public void CloseSession()
		{
			_activeObject.Schedule(() =>
			{
				_chunker.Value = null;
				if (_sheetListener != null)
				{
					_sheetListener.Value = null;
				}
				if (_spreadListener != null)
				{
					_spreadListener.Value = null;
				}
			});
		}

		private void ProduceChunk()
		{
			// Reached after CloseSession, which ends the rescheduling loop.
			if (_chunker.Value == null)
			{
				// Session closed
				return;
			}
			if (_chunkPurpose.Value == ChunkPurpose.Sheet)
			{
				var chunk = _chunker.Value.GetNextSheetChunk();
				// Done is read after taking the chunk, so the listener learns which chunk is the
				// last.
				_sheetListener.Value.SheetsCalculated(chunk, _chunker.Value.Done);
			}
			else if (_chunkPurpose.Value == ChunkPurpose.Spread)
			{
				var chunk = _chunker.Value.GetNextSpreadChunk();
				_spreadListener.Value.SpreadsCalculated(chunk, _chunker.Value.Done);
			}
			else
			{
				Dus.Fatal("Unknown chunk purpose");
			}
			// When done, chunker and listeners are dropped and the flag cleared so a later request
			// starts a fresh loop.
			if (_chunker.Value.Done)
			{
				_produceChunkScheduled.Value = false;
				_chunker.Value = null;
				_sheetListener.Value = null;
				_spreadListener.Value = null;
			}
			else
			{
				_activeObject.Schedule(ProduceChunk);
			}
		}
	}
}
