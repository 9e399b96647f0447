/*
 * Groups a lazily produced stream of sheets or spreads into lists of a fixed size and hands them
 * out one list per call. The stream comes from opening each deliverset of a job model in turn,
 * feeding it its PDL pages, and draining whatever output becomes available. The constructor builds
 * only the stream that matches the purpose, wraps it in Chunk, and fetches the first list ahead of
 * time, so Done is correct before any getter is called. Each getter returns the list fetched
 * earlier and then advances, so job work runs only as callers pull lists. Only the getter for the
 * chosen purpose has an enumerator behind it.
 */
using Ixvera.Ctlrsvc.Sheela.Lib.IFaces;
using Ixvera.IFace.Sheelai;
using System.Collections.Generic;
using SheetAvailability = Ixvera.IFace.Sheelai.SheetAvailability;
using SpreadAvailability = Ixvera.IFace.Sheelai.SpreadAvailability;

namespace Ixvera.Ctlrsvc.Sheela.Server
{
    public class Chunker : IChunker
    {
        private readonly IEnumerator<List<Sheet>> _sheetChunkStream;
        private readonly IEnumerator<List<Spread>> _spreadChunkStream;
        private List<Sheet> _nextSheetChunk;
        private List<Spread> _nextSpreadChunk;
        private readonly ChunkPurpose _chunkPurpose;

        /// <summary>
        /// Chunk never yields an empty list, so a null prefetched list is the only end signal for
        /// the active kind.
        /// </summary>
        public bool Done => _chunkPurpose == ChunkPurpose.Sheet ? _nextSheetChunk == null : _nextSpreadChunk == null;

        public Chunker(ChunkPurpose chunkPurpose, ISessionFactory sessionFactory, JobModel jobModel, int chunkSize, SheelaTypeConverter converter)
        {
            _chunkPurpose = chunkPurpose;
            if (chunkPurpose == ChunkPurpose.Sheet)
            {
                // Getting the enumerator runs none of the iterator body. The MoveNext inside
                // UpdateNextSheetChunk starts the job and runs it until the first full list is
                // ready or the stream ends.
                _sheetChunkStream = Chunk(GetSheetStream(sessionFactory, jobModel, converter), chunkSize).GetEnumerator();
                UpdateNextSheetChunk();
            }
            else
            {
                _spreadChunkStream = Chunk(GetSpreadStream(sessionFactory, jobModel, converter), chunkSize).GetEnumerator();
                UpdateNextSpreadChunk();
            }
        }

        /// <summary>
        /// Once Done is true this returns null, and it keeps returning null because MoveNext on a
        /// finished iterator keeps returning false.
        /// </summary>
        public List<Sheet> GetNextSheetChunk()
        {
            var result = _nextSheetChunk;
            UpdateNextSheetChunk();
            return result;
        }

        public List<Spread> GetNextSpreadChunk()
        {
            var result = _nextSpreadChunk;
            UpdateNextSpreadChunk();
            return result;
        }

        private void UpdateNextSheetChunk()
        {
            if (_sheetChunkStream.MoveNext())
                _nextSheetChunk = _sheetChunkStream.Current;
            else
                _nextSheetChunk = null; // No more chunks
        }

        private void UpdateNextSpreadChunk()
        {
            if (_spreadChunkStream.MoveNext())
                _nextSpreadChunk = _spreadChunkStream.Current;
            else
                _nextSpreadChunk = null; // No more chunks
        }

        /// <summary>
        /// Each yielded list is full except possibly the last. For example, a chunksize of 3 over 7
        /// items yields lists of 3, 3 and 1 items. An empty source yields nothing. A fresh list is
        /// allocated after every yield, so a list already handed out is never changed later. With a
        /// chunksize of 0 the count check never matches after an Add, so every item ends up in a
        /// single list.
        /// </summary>
        private static IEnumerable<List<T>> Chunk<T>(IEnumerable<T> source, int chunksize)
        {
            var result = new List<T>(chunksize);
            foreach (var item in source)
            {
                result.Add(item);
                if (result.Count == chunksize)
                {
                    yield return result;
                    result = new List<T>(chunksize);
                }
            }
            if (result.Count > 0)
                yield return result;
        }

        /// <summary>
        /// One Job serves every deliverset. Each deliverset's settings are looked up by index in
        /// the model's shared tables of unique settings. After each page is added, the sheets it
        /// makes available are yielded at once, and the rest are drained after the deliverset is
        /// closed.
        /// </summary>
        private static IEnumerable<Sheet> GetSheetStream(ISessionFactory sessionFactory, JobModel jobModel, SheelaTypeConverter converter)
        {
            var job = new Job(sessionFactory, jobModel.JobSettings, converter);
            for (int i = 0; i < jobModel.Deliversets.Count; i++)
            {
                var deliversetDescription = jobModel.Deliversets[i];
                var deliversetSettings = jobModel.UniqueDeliversetSettings[deliversetDescription.DeliversetSettingsIndex];

                var deliverset = job.OpenDeliverset(deliversetSettings);

                var pdlPagesList = deliversetDescription.PdlPagesList;
                if (pdlPagesList.Count > 0)
                {
                    foreach (var pdlPages in pdlPagesList)
                    {
                        var pdlPageSettings = jobModel.UniquePdlPageSettings[pdlPages.PdlPageSettingsIndex];
                        foreach (var pdlPageId in pdlPages.PdlPageIds)
                        {
                            deliverset.AddPdlPage(pdlPageSettings, pdlPageId);
                            var deliverySheet = deliverset.GetNextSheet();
                            // A page may release zero, one or several sheets. The loop stops at
                            // the first availability other than Sheet.
                            while (deliverySheet.SheetAvailability == SheetAvailability.Sheet)
                            {
                                yield return deliverySheet.Sheet;
                                deliverySheet = deliverset.GetNextSheet();
                            }
                        }
                    }

                    // The flag is true only for the last deliverset. With 3 deliversets, it is
                    // true only when i is 2.
                    deliverset.CloseDeliverset(i == jobModel.Deliversets.Count - 1);
                    var deliverySheet2 = deliverset.GetNextSheet();
                    while (deliverySheet2.SheetAvailability == SheetAvailability.Sheet)
                    {
                        yield return deliverySheet2.Sheet;
                        deliverySheet2 = deliverset.GetNextSheet();
                    }
                }
                else
                {
                    // A deliverset with no pages is still opened and closed, but nothing is
                    // drained from it.
                    deliverset.CloseDeliverset(i == jobModel.Deliversets.Count - 1);
                }
            }
        }

        /// <summary>
        /// Mirrors GetSheetStream step for step, using GetNextSpread and stopping when the
        /// availability is not Spread.
        /// </summary>
        private static IEnumerable<Spread> GetSpreadStream(ISessionFactory sessionFactory, JobModel jobModel, SheelaTypeConverter converter)
        {
            var job = new Job(sessionFactory, jobModel.JobSettings, converter);
            for (int i = 0; i < jobModel.Deliversets.Count; i++)
            {
                var deliversetDescription = jobModel.Deliversets[i];
                var deliversetSettings = jobModel.UniqueDeliversetSettings[deliversetDescription.DeliversetSettingsIndex];

                var deliverset = job.OpenDeliverset(deliversetSettings);

                var pdlPagesList = deliversetDescription.PdlPagesList;
                if (pdlPagesList.Count > 0)
                {
                    foreach (var pdlPages in pdlPagesList)
                    {
                        var pdlPageSettings = jobModel.UniquePdlPageSettings[pdlPages.PdlPageSettingsIndex];
                        foreach (var pdlPageId in pdlPages.PdlPageIds)
                        {
                            deliverset.AddPdlPage(pdlPageSettings, pdlPageId);
                            var deliverySpread = deliverset.GetNextSpread();
                            while (deliverySpread.SpreadAvailability == SpreadAvailability.Spread)
                            {
                                yield return deliverySpread.Spread;
                                deliverySpread = deliverset.GetNextSpread();
                            }
                        }
                    }

                    deliverset.CloseDeliverset(i == jobModel.Deliversets.Count - 1);
                    var deliverySpread2 = deliverset.GetNextSpread();
                    while (deliverySpread2.SpreadAvailability == SpreadAvailability.Spread)
                    {
                        yield return deliverySpread2.Spread;
                        deliverySpread2 = deliverset.GetNextSpread();
                    }
                }
                else
                {
                    deliverset.CloseDeliverset(i == jobModel.Deliversets.Count - 1);
                }
            }
        }
    }
}
