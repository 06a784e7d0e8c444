/*
 * Reserved place IDs: zero for the zero place and -200 for the context place.
 */
namespace Zalledor.Data.Scripts.Interfaces.BigSimulation.Output {
	public enum eSpecjalneMiejscaMagazynowe {
		MIEJSCEMAG_ZEROWE=0,
		MIEJSCEMAG_CONTEXTOWE=-200,
	}
}
