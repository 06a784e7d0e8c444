/*
 * Script origins as distinct bit values, with NONE as zero.
 */
namespace Zalledor.Data.Scripts {
	public enum eScriptSource {
		NONE=0,
		DATABASE=1,
		PLUGINS=2,
		BigSimulation=4
	}
}
