namespace Zalledor.Data.Scripts.Interfaces.BigSimulation.Context {
	/// <summary>
	/// The simulation's global context, injected into the objects that use it.
	/// </summary>
	public interface IBigSimulationGlobalContext {
	}
}
