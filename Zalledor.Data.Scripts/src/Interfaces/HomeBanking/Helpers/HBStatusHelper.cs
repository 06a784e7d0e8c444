/*
 * Requests status checks by payment ID or message ID and reads the resulting status in the same
 * two ways.
 */
namespace Zalledor.Data.Scripts.Interfaces.HomeBanking.Helpers {
	using Singles;
	public interface HBStatusHelper {
		void CreateCheckStatusTransferByPlatnosc(int PlatnoscID);
		void CreateCheckStatusTransferByMessageID(string MessageID);
		HBSingleStatus GetStatusByIDPlatnosci(int IDPlatnosci);
		HBSingleStatus GetStatusByMessageID(string MessageID);
	}
}
