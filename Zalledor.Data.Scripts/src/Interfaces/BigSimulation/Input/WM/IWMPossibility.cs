/*
 * Measured possibility with a nullable IDMiejscaDst and IDPartiiPZ. WMPossibilities chooses
 * entries by which of these are set.
 */
namespace Zalledor.Data.Scripts.Interfaces.BigSimulation.Input.WM {
	using AllarenObjectID = Allaren.AllarenObjectID;
	using PartiaObjectID = Allaren.PartiaObjectID;
	using InputOutput;

	public interface IWMPossibility :IOrderMiary{
		AllarenObjectID? IDMiejscaDst { get; }
		PartiaObjectID? IDPartiiPZ { get; }
	}
}
