/*
 * Calculator contract tagged as a database-script extension with a fixed GUID. It exposes input
 * orders, output orders, in-progress operations, the warehouse view and the place-state provider,
 * plus optional batch and place limits, and runs through ExecuteCalculation.
 */
namespace Zalledor.Data.Scripts.Interfaces.BigSimulation {
	using System.Runtime.InteropServices;
	using Zalledor.Data.Scripts.Attributes;
	using Input;
	using Input.WM;
	using Magazyn;
	using Magazyn.StanMiejsca;
	using Allaren;
	using WToku;
	using OutputOrders = Output.OutputOrders;

	[AllarenExtension(AllarenExtensionAttribute.Target.DBSCRIPT)]
	[Guid("8A27EE05-D5F6-4A78-A356-7B9754E7A0DB")]
	public interface IBigSimulationCalculator {
		InputOrders InputOrders { get; }
		OutputOrders OutputOrders { get; }
		IOperacjeWToku OperacjeWToku { get; }
		IMagazynView MagazynView { get; }
		IStanMiejscaProvider StanMiejsca { get; }

		/// <summary>
		/// Write-only: the host supplies the generator and cannot read it back through this
		/// interface.
		/// </summary>
		Magazyn.NumerObcy.INumerObcyGenerator GeneratorNumerowObcych { set; }


		//Ustawienia
		PartiaObjectID? OgraniczeniePartiiID { get; }
		AllarenObjectID? OgraniczenieMiejscaMagazynowego { get; }



		void ExecuteCalculation();
	}
}
