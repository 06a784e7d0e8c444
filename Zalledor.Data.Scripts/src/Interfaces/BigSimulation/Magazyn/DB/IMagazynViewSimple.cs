/*
 * Read-only lookup over one warehouse's places by predicate, ID or number, plus a special zero
 * place.
 */
namespace Zalledor.Data.Scripts.Interfaces.BigSimulation.Magazyn.DB {
	using System.Collections.Generic;

	public interface IMagazynViewSimple {
		int IDMagazynu { get; }

		IMiejsceMagazynoweSimple MiejsceZerowe { get; }

		IEnumerable<IMiejsceMagazynoweSimple> FindMiejsca(System.Func<IMiejsceMagazynoweSimple, bool> predicate);

		/// <summary>
		/// Single-result form of FindMiejsca; the implementation decides which match is returned.
		/// </summary>
		IMiejsceMagazynoweSimple FindMiejsce(System.Func<IMiejsceMagazynoweSimple, bool> predicate);

		IMiejsceMagazynoweSimple FindMiejsceByID(int IDMiejsca);

		IMiejsceMagazynoweSimple FindMiejsceByNumer(string numerMiejsca);
	}
}
