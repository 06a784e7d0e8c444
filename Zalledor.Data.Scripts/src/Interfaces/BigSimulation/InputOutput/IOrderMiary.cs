/*
 * Quantity with base weight and volume and their totals, which WMPossibility derives as quantity
 * times base.
 */
namespace Zalledor.Data.Scripts.Interfaces.BigSimulation.InputOutput {
	public interface IOrderMiary {
		decimal Ilosc { get; }
		decimal Waga { get; }
		decimal WagaBazowa { get; }
		decimal Objetosc { get; }
		decimal ObjetoscBazowa { get; }
	}
}
