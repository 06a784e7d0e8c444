/*
 * Tests a place seen in a context against its base record. The internal enum pairs
 * POBRANIEZMIEJSCA with -1 and ODLOZENIENAMIEJSCE with +1.
 */
namespace Zalledor.Data.Scripts.Interfaces.BigSimulation.Magazyn.CTX {
	using DB;

	public interface IOgranicznikMiejscMagazynowych {
		bool IsOutOfContext(IMiejsceMagazynoweSimple miejsceMagazynoweWithCtx, IMiejsceMagazynoweSimple miejsceMagazynoweBase);
	}

	enum eMiejsceWplyw : int {
		POBRANIEZMIEJSCA = -1,
		ODLOZENIENAMIEJSCE = +1
	}

}
