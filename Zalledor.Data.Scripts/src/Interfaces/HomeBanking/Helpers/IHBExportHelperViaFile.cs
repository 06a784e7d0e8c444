/*
 * Export helper variant that carries an output file name.
 */
namespace Zalledor.Data.Scripts.Interfaces.HomeBanking.Helpers {
	public interface IHBExportHelperViaFile {
		string OutFileFileName { get; set; }
	}

}
