/*
 * Lazily builds the list of in-progress operations: the first enumeration through either
 * GetEnumerator calls the derived FillList, and later enumerations reuse that list once it is
 * non-null.
 */
using System.Collections;
using System.Collections.Generic;
using Zalledor.Data.DB.Tables;

namespace Zalledor.Data.Scripts.Interfaces.BigSimulation.WToku
{
	public abstract class OperacjeWToku: IOperacjeWToku
	{
		protected List<OperacjaWToku> _operacjeWToku;
		protected abstract void FillList();
		#region IEnumerable Members

		public IEnumerator<IOperacjaWToku> GetEnumerator()
		{
			if ( _operacjeWToku == null )
				FillList();
			return _operacjeWToku.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			if ( _operacjeWToku == null )
				FillList();
			return _operacjeWToku.GetEnumerator();
		}

		#endregion
	}
}
