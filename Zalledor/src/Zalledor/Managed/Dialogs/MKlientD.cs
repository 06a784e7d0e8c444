/*
 * Declares a dialog class that two attributes register as a standard dialog for the MBasicObject
 * data type: once for the Launch call type and once for the Result call type. Construction runs
 * InitializeComponent and then InitializeDialog. Disposal follows the IDisposable pattern with a
 * virtual overload.
 */
using System;
using System.Data.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Runtime.ExceptionServices;


using Zalledor.Internal.Constants;
using Zalledor.Internal.Enums;
using Zalledor.Internal.Interfaces;
using Zalledor.Managed;
using Zalledor.UI.Dialogs.Interfaces;
using Zalledor.Common.Support;
using Zalledor.UI;
using Zalledor.Common.ApplicationDC.DB;
using Zalledor.UI.Core;
using Zalledor.Data;
using Zalledor.Common.Defines.ExceptionBaseDC.DataAccessDCs;
using Zalledor.Common.Exceptions.HandlingDC;
using Zalledor.Common.Exceptions.BaseDC;
using Zalledor.Common.Instances;
using Zalledor.Modules.Dlg.Interfaces;
using Zalledor.Services.Dto.DC;
using Zalledor.UI.Defines.GeneralDC;
using Zalledor.Common.Defines.GeneralDC.UI.Grid;
using System.Windows.Forms;

namespace Zalledor.Managed.Dialogs
{
	[StandardDialogExportAttribute(eDataType.MBasicObject, eCallType.Launch)]
	[StandardDialogExportAttribute(eDataType.MBasicObject, eCallType.Result)]
	public partial class MKlientD  
		:IStandardDialog, IDisposable
	{


		public MKlientD()
		{
			this.InitializeComponent();
			this.InitializeDialog();
		}

		[HandleProcessCorruptedStateExceptions()]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
		}

		public void Dispose()
		{
			this.Dispose(true);
			// Dispose(true) has already run the cleanup path, so the runtime is told not to
			// finalize this instance.
			GC.SuppressFinalize(this);
		}
	}
}
