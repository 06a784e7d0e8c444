/*
 * Runs a request and passes the response by ref, so an implementation can replace the caller's
 * object.
 */
namespace Zalledor.Data.Scripts.Interfaces.EWDOC.ZdalneStanyMagazynowe {
	using System.Runtime.InteropServices;

	[Guid("3393000C-FA72-4A7E-86E8-9E54BD8AC996")]
	public interface IZdalneStanyMagazynoweController {
			void Execute(RequestParams prms, ref IRequestResponse response);
		}
	}
