namespace Zalledor.Data.Scripts.Interfaces.BigSimulation.WToku {
	using System.Collections.Generic;

	/// <summary>
	/// The operations in progress a simulation starts from.
	/// </summary>
	public interface IOperacjeWToku : IEnumerable<IOperacjaWToku> {
	}
}
