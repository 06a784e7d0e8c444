/*
 * Receives the new-orders state so it can read the main order list or mark orders for removal.
 */
namespace Zalledor.Data.Scripts.Interfaces.BigSimulation.DataPrepareProcess {
	public interface IBigSimulationDataPrepareProcessController {
		void OnOrdersFromNewDoc(IDataPrepareProcessStateNewOrders procState);
	}
}
