/*
 * Order that also carries a source document object ID.
 */
using AllarenObjectID = Zalledor.Data.Scripts.Interfaces.BigSimulation.Allaren.AllarenObjectID;

namespace Zalledor.Data.Scripts.Interfaces.BigSimulation.Input {
	public interface IInputOrder : IOrder {
		AllarenObjectID IDOrderDocSrc { get; }
	}
}
