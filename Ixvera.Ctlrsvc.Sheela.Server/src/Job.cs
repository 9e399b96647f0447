/*
 * Holds per-job print state: settings converted once to library form, the converter, and an
 * imposition counter that each Deliverset of the job reads and advances. OpenDeliverset flags only
 * its first call as the first set; CloseJob drops the factory and settings.
 */
using Ixvera.IFace.Sheelai;
using Ixvera.Ctlrsvc.Sheela.Lib.IFaces;

namespace Ixvera.Ctlrsvc.Sheela.Server
{
	public class Job : IJob
	{
		private ISessionFactory _sessionFactory;

		private bool _nextSetIsFirstSetOfJob;

		internal Lib.Objects.JobSettings JobSettings { get; set; }

		internal SheelaTypeConverter TypeConverter { get; }

		/// <summary>
		/// Starts at 0 and is advanced by Deliverset once per flattened face with PDL content.
		/// </summary>
		internal int NextImpositionIndex { get; set; }

		
		public Job(ISessionFactory sessionFactory, JobSettings jobSettings, SheelaTypeConverter converter)
		{
			TypeConverter = converter;
			_nextSetIsFirstSetOfJob = true;
			NextImpositionIndex = 0;
			_sessionFactory = sessionFactory;
			JobSettings = TypeConverter.ToSheelaLib(jobSettings);
		}

		public void CloseJob()
		{
			_sessionFactory = null;
			JobSettings = null;
		}

		public IDeliverset OpenDeliverset(DeliversetSettings settings)
		{
			// Read then cleared, so only the first delivery set opened gets true.
			bool firstSetOfJob = _nextSetIsFirstSetOfJob;
			_nextSetIsFirstSetOfJob = false;
			return new Deliverset(_sessionFactory, this, firstSetOfJob, settings);
		}
	}
}
