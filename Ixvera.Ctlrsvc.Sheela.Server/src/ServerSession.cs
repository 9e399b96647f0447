/*
 * Creates print jobs and preview sessions that share one library session factory. Two converters
 * are kept: print jobs get one backed by NoMediaLookup, so print conversion never queries the
 * media catalog, while preview sessions get one backed by the catalog passed in, through a
 * ChunkerFactory.
 */
using System.Dynamic;
using MediaCatalogInterface = Ixvera.IFace.Mcat.IMediaCatalog;
using Ixvera.Ctlrsvc.Sheela.Lib.IFaces;
using Ixvera.IFace.Sheelai;
using SL = Ixvera.Ctlrsvc.Sheela.Lib;
using AO = Ixvera.IFace.AO;
using Ixvera.Proglibs.Dus;

namespace Ixvera.Ctlrsvc.Sheela.Server
{
	public class ServerSession : IServerSession
	{
		private SL.IFaces.ISessionFactory SessionFactory { get; }

		private SheelaTypeConverter TypeConverterWithMediaLookup { get; }

		private SheelaTypeConverter TypeConverterWithoutMediaLookup { get; }

		private AO.IActiveObject ActiveObject { get; }

		public ServerSession(SL.IFaces.ISessionFactory sessionFactory, IMediaLookup mediaCatalog, AO.IActiveObject activeObject)
		{
			SessionFactory = sessionFactory;
			ActiveObject = activeObject;
			TypeConverterWithMediaLookup = new SheelaTypeConverter(mediaCatalog);
			TypeConverterWithoutMediaLookup = new SheelaTypeConverter(new NoMediaLookup());
		}

		public IJob OpenJobForPrinting(int jobId, JobSettings jobSettings)
		{
			return new Job(SessionFactory, jobSettings, TypeConverterWithoutMediaLookup);
		}

		public IPreviewSession OpenPreviewSession(int jobId)
		{
			// A new chunker factory per preview session, all sharing one media-lookup converter
			// and therefore one catalog cache.
			return new PreviewSession(jobId, SessionFactory, new ChunkerFactory(TypeConverterWithMediaLookup), ActiveObject);
		}
	}
}
