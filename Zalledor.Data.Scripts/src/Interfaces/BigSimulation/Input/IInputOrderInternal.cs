/*
 * Assembly-only hooks that expose IloscOrg and take an output order's measures together with an
 * int kierunek.
 */
namespace Zalledor.Data.Scripts.Interfaces.BigSimulation.Input {
	using Allaren;
	using Magazyn.StanMiejsca;
	using Output;
	using InputOutput;

	internal interface IInputOrderInternal {
		decimal IloscOrg { get; }
		void UwzglednijOutOrder(IOrderMiary m, int kierunek);
	}
}
