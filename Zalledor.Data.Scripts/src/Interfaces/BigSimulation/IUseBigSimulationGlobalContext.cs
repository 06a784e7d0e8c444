/*
 * Lets a component receive and expose the simulation's global context.
 */
namespace Zalledor.Data.Scripts.Interfaces.BigSimulation {
	using Context;

	public interface IUseBigSimulationGlobalContext {
		IBigSimulationGlobalContext GlobalContext { get; set; }
	}
}
