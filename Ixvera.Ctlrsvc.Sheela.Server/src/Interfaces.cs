/*
 * Declares the contracts for splitting a job model into sheet or spread chunks, and for looking up
 * media properties by media description.
 */
using System.Collections.Generic;
using Ixvera.Ctlrsvc.Sheela.Lib;
using Ixvera.Ctlrsvc.Sheela.Lib.IFaces;

using Ixvera.IFace.Sheelai;

namespace Ixvera.Ctlrsvc.Sheela.Server
{
   public enum ChunkPurpose
   {
      Sheet,
      Spread
   };

   public interface IChunker
   {
      bool Done { get; }

      List<Sheet> GetNextSheetChunk();
      List<Spread> GetNextSpreadChunk();
   }

   public interface IChunkerFactory
   {
      /// <summary>
      /// The chunk purpose picks which of the two chunk methods the returned chunker is built to
      /// serve.
      /// </summary>
      IChunker CreateChunker( ChunkPurpose chunkPurpose, ISessionFactory sessionFactory, JobModel jobModel, int chunkSize );
   }

   public interface IMediaLookup
   {
      /// <summary>
      /// The nullable result lets an implementation report that no entry matches.
      /// </summary>
      MediaProperties? FindMediaProperties( MediaDescription mediaKey );
   }
}
