/*
 * Stores one converter and passes it to every Chunker it creates, together with the purpose,
 * session factory, job model and chunk size, which are forwarded unchanged.
 */
using Ixvera.Ctlrsvc.Sheela.Lib.IFaces;
using Ixvera.IFace.Sheelai;

namespace Ixvera.Ctlrsvc.Sheela.Server
{
    public class ChunkerFactory : IChunkerFactory
    {
        public SheelaTypeConverter TypeConverter { get; }

        public ChunkerFactory(SheelaTypeConverter converter)
        {
            TypeConverter = converter;
        }

        public IChunker CreateChunker(ChunkPurpose chunkPurpose, ISessionFactory sessionFactory, JobModel jobModel, int chunkSize)
        {
            return new Chunker(chunkPurpose, sessionFactory, jobModel, chunkSize, TypeConverter);
        }
    }
}
