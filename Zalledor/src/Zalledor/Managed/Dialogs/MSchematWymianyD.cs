/*
 * Provides a dialog type for MSchematWymiany data that is registered for both new-item and edit
 * calls, and releases itself through the standard two-step dispose pattern.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Zalledor.Internal.Enums;
using Zalledor.UI.Dialogs.Interfaces;

namespace Zalledor.Managed.Dialogs
{
	[StandardDialogExport(eDataType.MSchematWymiany, eCallType.NewDialog)]
	[StandardDialogExport(eDataType.MSchematWymiany, eCallType.EditDialog)]
	public class MSchematWymianyD : IStandardDialog, IDisposable
	{
		public MSchematWymianyD()
		{
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
		}

		public void Dispose()
		{
			// Passing true marks an explicit call rather than finalization.
			this.Dispose(true);
			// Cleanup has already run, so the garbage collector need not finalize this object.
			GC.SuppressFinalize(this);
		}
	}
}
