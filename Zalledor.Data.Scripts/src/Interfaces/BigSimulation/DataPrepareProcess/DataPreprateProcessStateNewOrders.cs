/*
 * Gathers main orders to add and orders to drop; both lists are created lazily on first use.
 * ProcessIt then removes the dropped orders and copies the rest into the simulation's input
 * orders. ClearOutputOrders empties a simulation's output separately.
 */
namespace Zalledor.Data.Scripts.Interfaces.BigSimulation.DataPrepareProcess {
	using System.Collections.Generic;
	using IMainOrder = Input.IMainOrder;
	using MainOrderList = Input.MainOrderList;

	public class DataPreprateProcessStateNewOrders : IDataPrepareProcessStateNewOrders, IDataPrepareProcessState {
		public bool ShouldFinishProcess { get; set; }
		/// <summary>
		/// Unlike DataPrepareProcessState this starts as true, so the view is reset unless a caller
		/// clears the flag.
		/// </summary>
		public bool ShouldResetMagazynView { get; set; } = true;
		
		MainOrderList _mainOrderList;
		List<IMainOrder> _ordersToRemove;

		public IEnumerable<IMainOrder> OrdersToRemove => _ordersToRemove;
		public void RemoveOrder(IMainOrder mainOrder) {
			if (_ordersToRemove == null)
				_ordersToRemove = new List<IMainOrder>();
			_ordersToRemove.Add(mainOrder);
		}

		public MainOrderList MainOrderList {
			get { 
				if(_mainOrderList==null)
					_mainOrderList=new MainOrderList(); 
				return _mainOrderList; 
			}
			set { 
				_mainOrderList = value; 
			}
		}

		/// <summary>
		/// Notifies the simulation only when it also implements IBigSimulationPostExecEvent.
		/// </summary>
		public static void ClearOutputOrders(BigSimulation bs) {
			bs.OutputOrders.RemoveAll();
			(bs as IBigSimulationPostExecEvent)?.OnMagazynViewCleared();
		}
		public void AddOrder(IMainOrder mainOrder) {
			MainOrderList.Add(mainOrder);
		}

		/// <summary>
		/// Removal runs first, so an order both added and removed is not copied. If neither list
		/// was ever created, nothing happens.
		/// </summary>
		public void ProcessIt(BigSimulation bs) {
			if(_ordersToRemove!=null)
				foreach (var x in _ordersToRemove) {
					_mainOrderList?.Remove(x);
				}
			if(_mainOrderList!=null)
				foreach (var x in _mainOrderList) {
					bs.InputOrders.MainOrders.Add(x);
				}
		}
	}
}
