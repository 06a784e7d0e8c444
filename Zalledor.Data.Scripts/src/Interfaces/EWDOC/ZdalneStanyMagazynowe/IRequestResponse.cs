/*
 * Indexed results: ReadyCount items, each with optional numeric stock and net price, a stock text
 * and a description.
 */
namespace Zalledor.Data.Scripts.Interfaces.EWDOC.ZdalneStanyMagazynowe {
	public interface IRequestResponse {
		int ReadyCount { get; }

		decimal? GetStanNumeric(int itemNo);
		decimal? GetCenaNetto(int itemNo);

		string GetStanTxt(int itemNo);

		string GetDescription(int itemNo);
	}
}
