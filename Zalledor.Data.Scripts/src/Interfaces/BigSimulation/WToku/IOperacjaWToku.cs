/*
 * In-progress operation: an input order with measures, goods and batch IDs and an optional
 * destination place.
 */
namespace Zalledor.Data.Scripts.Interfaces.BigSimulation.WToku {
	using Input;
	using Allaren;

	public interface IOperacjaWToku : IInputOrder, InputOutput.IOrderMiary {
		AllarenObjectID IDTowaru { get; }
		PartiaObjectID IDPartiiPZ { get; }
		AllarenObjectID? IDMiejscaDst { get; }
	}
}
