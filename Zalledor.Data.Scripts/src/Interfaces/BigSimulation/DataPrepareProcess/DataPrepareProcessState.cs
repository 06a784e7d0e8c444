/*
 * Plain data-prepare state; finishing is set off in the constructor and the reset flag keeps its
 * default of false.
 */
namespace Zalledor.Data.Scripts.Interfaces.BigSimulation.DataPrepareProcess {
	public class DataPrepareProcessState : IDataPrepareProcessState {
		public bool ShouldFinishProcess { get; set; }
		public bool ShouldResetMagazynView { get; set; }

		public DataPrepareProcessState() {
			ShouldFinishProcess = false;
		}

	}
}
