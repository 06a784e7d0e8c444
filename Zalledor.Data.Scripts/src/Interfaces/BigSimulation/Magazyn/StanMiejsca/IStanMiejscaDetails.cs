/*
 * One stock line at a place: an order ID and measures, plus place, goods and batch identifiers and
 * the place object itself.
 */
namespace Zalledor.Data.Scripts.Interfaces.BigSimulation.Magazyn.StanMiejsca {
	using Input;
	using Allaren;

	public interface IStanMiejscaDetails : IOrder, InputOutput.IOrderMiary{
		AllarenObjectID IDMiejsca { get; }
		IMiejsceMagazynowe MiejsceMagazynowe { get; }
		AllarenObjectID IDTowaru { get; }
		PartiaObjectID IDPartiiPZ { get; }
	}
}
