/*
 * Narrow view for controllers: read the main order list and mark orders for removal, with no
 * direct add.
 */
namespace Zalledor.Data.Scripts.Interfaces.BigSimulation.DataPrepareProcess {
	using Input;

	public interface IDataPrepareProcessStateNewOrders : IDataPrepareProcessState {
		MainOrderList MainOrderList { get; }
		void RemoveOrder(IMainOrder mainOrder);
	}
}
