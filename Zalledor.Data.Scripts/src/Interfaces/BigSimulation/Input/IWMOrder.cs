/*
 * Main order that also lists its possible placements as IWMPossibilities.
 */
namespace Zalledor.Data.Scripts.Interfaces.BigSimulation.Input {
	using WM;

	public interface IWMOrder : IMainOrder {
		IWMPossibilities MozliwosciRozmieszczenia { get; }
	}
}
