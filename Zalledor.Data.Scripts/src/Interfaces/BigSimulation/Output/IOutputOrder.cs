namespace Zalledor.Data.Scripts.Interfaces.BigSimulation.Output {
	using Allaren;
	using Input;
	using InputOutput;

	//Numer PZ/DR jest informacja dodatkową lub szczególnym przypadkiem moze oznaczać id normalnego OutputOrdera
	public interface IOutputOrder : IOrderMiary, IOrder{
		/// <summary>
		/// The input order this output order was produced from.
		/// </summary>
		IInputOrder SrcInputOrder { get; }
		AllarenObjectID IDTowaru { get; }
		PartiaObjectID IDPartiiPZ { get; }

		/// <summary>
		/// Settable here, unlike the read-only quantity in IOrderMiary.
		/// </summary>
		decimal Ilosc { get; set; }
		string Opis { get; set; }

		/// <summary>
		/// Lock marks the order so it cannot be changed further.
		/// </summary>
		bool IsLocked { get; }
		void Lock();
	}
}
