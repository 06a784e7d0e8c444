/*
 * Marks an output order that takes goods from IDMiejscaSrc.
 */
namespace Zalledor.Data.Scripts.Interfaces.BigSimulation.Output {
	using Allaren;

	public interface IOutputOrderGet {
		AllarenObjectID IDMiejscaSrc { get; }
	}
}
