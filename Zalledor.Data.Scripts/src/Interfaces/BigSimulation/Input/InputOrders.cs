/*
 * Holds input orders as one list of main orders, created empty.
 */
namespace Zalledor.Data.Scripts.Interfaces.BigSimulation.Input {
    public class InputOrders {
        public InputOrders() {
            MainOrders = new MainOrderList();
        }

        public MainOrderList MainOrders { get; }
    }
}
