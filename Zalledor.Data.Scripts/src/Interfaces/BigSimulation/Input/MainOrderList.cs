/*
 * A plain list of main orders with no added behavior.
 */
using System.Collections.Generic;

namespace Zalledor.Data.Scripts.Interfaces.BigSimulation.Input {
    public class MainOrderList : List<IMainOrder> {
        public MainOrderList()
            : base() {
        }
    }
}
