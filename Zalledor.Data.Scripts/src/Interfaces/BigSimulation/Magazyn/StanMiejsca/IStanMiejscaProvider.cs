/*
 * Loads stock-detail lists for several places, for one place given as an object or as an integer
 * ID, or for one batch ID.
 */
using System.Collections.Generic;

namespace Zalledor.Data.Scripts.Interfaces.BigSimulation.Magazyn.StanMiejsca {
	using System.Collections.Generic;
	using DB;

	public interface IStanMiejscaProvider {
		StanMiejscaDetailsList GetDetailsForMiejsca(IEnumerable<IMiejsceMagazynowe> enumerator);
		StanMiejscaDetailsList GetDetailsForMiejsce(IMiejsceMagazynoweSimple mm);
		StanMiejscaDetailsList GetDetailsForMiejsce(int IDMiejscaMagazynowego);
		StanMiejscaDetailsList GetDetailsForPartia(int IDPartiiPZ); 
	}
}
