/*
 * Root contract with an integer OrderID, shared by input, output and stock-detail records.
 */
namespace Zalledor.Data.Scripts.Interfaces.BigSimulation.Input {
	public interface IOrder {
		int OrderID { get; }
	}
}
