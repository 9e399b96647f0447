using Ixvera.Ctlrsvc.Sheela.Lib.Objects;

namespace Ixvera.Ctlrsvc.Sheela.Lib.IFaces
{
    /// <summary>
    /// Lays the pages of one deliverset out on sheets. Pages arrive one at a time; sheets are
    /// taken out with GetNextSheet as soon as they are finished.
    /// </summary>
    public interface ISheetSession
    {
        void OpenDeliverset(bool firstSetOfJob, DeliversetSettings deliversetSettings, JobSettings jobSettings);

        void AddPdlPage(PdlPageSettings pdlPageSettings);

        /// <summary>
        /// Releases the sheets held back; after it, GetNextSheet ends with NoMoreSheetsAvailable.
        /// </summary>
        void CloseDeliverset(bool lastSetOfJob);

        SheetResult GetNextSheet();
    }
}
