/*
 * Export helper variant that carries a settable output stream.
 */
namespace Zalledor.Data.Scripts.Interfaces.HomeBanking.Helpers {
	using System.IO;

	public interface IHBExportHelperViaStream {
		Stream OutputStream { get; set; }
	}

}
