/*
 * Optional hooks a simulation may implement; ClearOutputOrders calls OnMagazynViewCleared only
 * after a type check.
 */
namespace Zalledor.Data.Scripts.Interfaces.BigSimulation {
	using Output;

	public interface IBigSimulationPostExecEvent {
		void OnExecutedOrderGet(IOutputOrderGet order);
		void OnExecutedOrderPut(IOutputOrderPut order);
		void OnMagazynViewCleared();
	}
}
