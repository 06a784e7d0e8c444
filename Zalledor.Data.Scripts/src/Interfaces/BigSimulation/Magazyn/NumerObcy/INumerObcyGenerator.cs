/*
 * Factory building a NumerObcy for a place; the calculator receives one through a setter.
 */
namespace Zalledor.Data.Scripts.Interfaces.BigSimulation.Magazyn.NumerObcy {
	using DB;

	public interface INumerObcyGenerator {
		INumerObcy Utworz(IMiejsceMagazynoweSimple miejsceSimple);
	}
}
