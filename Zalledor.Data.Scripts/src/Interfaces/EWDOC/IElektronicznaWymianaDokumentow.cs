/*
 * GUID-tagged contract that hands out a remote stock controller for a config key and a Windows
 * Forms settings control for a key.
 */
using System.Windows.Forms;

namespace Zalledor.Data.Scripts.Interfaces.EWDOC {
	using ZdalneStanyMagazynowe;
	using System.Runtime.InteropServices;
	[Guid("533EA3C9-8248-4DDE-A28F-44AE79C98EE2")]
	public interface IElektronicznaWymianaDokumentow {
		IZdalneStanyMagazynoweController GetZdalneStanyMagazynowe(string configKey);
		Control GetSettings(string key);
	}
}
