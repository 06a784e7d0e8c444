/*
 * Two read-write flags shared by the data-prepare state classes.
 */
namespace Zalledor.Data.Scripts.Interfaces.BigSimulation.DataPrepareProcess {
	public interface IDataPrepareProcessState {
		bool ShouldFinishProcess { get; set; }
		bool ShouldResetMagazynView { get; set; }
	}
}
