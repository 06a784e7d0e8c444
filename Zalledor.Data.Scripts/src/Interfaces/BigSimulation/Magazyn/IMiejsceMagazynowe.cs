/*
 * Full place adding loaded stock details, a flag for whether they were read, and a NumerObcy
 * value.
 */
namespace Zalledor.Data.Scripts.Interfaces.BigSimulation.Magazyn {
	using DB;
	using NumerObcy;
	using StanMiejsca;
	using Allaren;
	public interface IMiejsceMagazynowe : IMiejsceMagazynoweSimple {

		
		bool StanMiejscaDetailsReaded { get; }

		StanMiejscaDetailsList StanMiejscaDetails { get; }
		INumerObcy NumerObcy { get; }
	}
}
