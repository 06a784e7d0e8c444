/*
 * Same lookups as the simple view but returning full places. NextMiejsce and PrevMiejsce step
 * through places in the view's own order.
 */
namespace Zalledor.Data.Scripts.Interfaces.BigSimulation.Magazyn {
	using DB;
	using StanMiejsca;
	using System.Collections.Generic;

	public interface IMagazynView {
		int IDMagazynu { get; }

		IMiejsceMagazynowe MiejsceZerowe { get; }

		IEnumerable<IMiejsceMagazynowe> FindMiejsca(System.Func<IMiejsceMagazynowe, bool> predicate);

		IMiejsceMagazynowe FindMiejsce(System.Func<IMiejsceMagazynowe, bool> predicate);

		IMiejsceMagazynowe FindMiejsceByID(int IDMiejsca);

		IMiejsceMagazynowe FindMiejsceByNumer(string numerMiejsca);
		/// <summary>
		/// Neighbours follow the implementation's ordering; the contract does not fix what happens
		/// at either end.
		/// </summary>
		IMiejsceMagazynowe NextMiejsce(IMiejsceMagazynowe miejsceSimple);
		IMiejsceMagazynowe PrevMiejsce(IMiejsceMagazynowe miejsceSimple);
	}
}
