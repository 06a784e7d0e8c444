/*
 * Input order with IOrderMiary measures plus IDTowaru, IDPartiiPZ and IDMiejscaSrc identifiers.
 */
namespace Zalledor.Data.Scripts.Interfaces.BigSimulation.Input {
	using Allaren;
	using InputOutput;

	public interface IMainOrder : IInputOrder, IOrderMiary {
		AllarenObjectID IDTowaru { get; }
		PartiaObjectID IDPartiiPZ { get; }
		AllarenObjectID IDMiejscaSrc { get; }
	}
}
