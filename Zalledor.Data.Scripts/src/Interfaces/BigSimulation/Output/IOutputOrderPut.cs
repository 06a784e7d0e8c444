/*
 * Marks an output order that puts goods onto IDMiejscaDst; WMPossibilities acts only on these.
 */
namespace Zalledor.Data.Scripts.Interfaces.BigSimulation.Output {
	using Allaren;

	public interface IOutputOrderPut {
		AllarenObjectID IDMiejscaDst { get; }
	}
}
