/*
 * Snapshot of one place: identity, batch marker, summed quantity, weight and volume, their limits
 * and availability.
 */
namespace Zalledor.Data.Scripts.Interfaces.BigSimulation.Magazyn.DB {
	using Allaren;

	public interface IMiejsceMagazynoweSimple {
		AllarenObjectID IDMiejsca { get; }
		string NumerMiejsca { get; }
		string ZnacznikPartii { get; }
		decimal SumaIlosci { get; }
		decimal SumaWagi { get; }
		decimal SumaObjetosci { get; }

		decimal MaxWaga { get; }
		decimal MaxObjetosc { get; }
		bool Dostepne { get; }
	}
}
