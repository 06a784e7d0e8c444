/*
 * Assembly-only unlock, and applying the order to its input order with an int kierunek.
 */
namespace Zalledor.Data.Scripts.Interfaces.BigSimulation.Output {
	internal interface IOutputOrderInternal {
		void UnLock();
		void UwzglednijOnInputOrder(int kierunek);
	}
}
