/*
 * Comparable value with its own availability flag, built per place by INumerObcyGenerator.
 */
namespace Zalledor.Data.Scripts.Interfaces.BigSimulation.Magazyn.NumerObcy {
	using System;

	public interface INumerObcy : IComparable<INumerObcy> {
		bool Dostepne { get; }
	}
}
