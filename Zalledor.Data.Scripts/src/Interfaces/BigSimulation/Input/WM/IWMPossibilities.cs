/*
 * Enumerable possibilities plus a DowolneRozmieszczenie measure, which WMPossibilities uses as the
 * last fallback.
 */
using System.Collections.Generic;

namespace Zalledor.Data.Scripts.Interfaces.BigSimulation.Input.WM {
	using InputOutput;

	public interface IWMPossibilities : IEnumerable<IWMPossibility> {
		IOrderMiary DowolneRozmieszczenie { get; }
	}
}
