/*
 * Fills an outgoing transfer either generally or for one payment ID, and records it as exported,
 * optionally with a message ID. Each of the three methods returns a bool.
 */
namespace Zalledor.Data.Scripts.Interfaces.HomeBanking.Helpers {
	using Zalledor.Data.Scripts.Interfaces.HomeBanking.Singles;
	public interface IOutTransferInitializer {
		bool Init(HBSingleOutTransfer outTransfer);
		bool InitByIDPlatnosci(HBSingleOutTransfer outTransfer, int idPlatnosciFor);
		bool MarkAsExportedInDatabase(HBSingleOutTransfer outTransfer, int idPlatnosciFor, string messageID = null);
	}
}
