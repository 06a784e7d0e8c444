/*
 * Declares what an undo/redo manager state change carries: a delegate for the handler, an enum
 * naming the cause, and event arguments that hold only that cause, fixed at construction.
 */
using System;

namespace FenraNix.ComponentModel
{
    internal delegate void UndoRedoManagerStateChangeEventHandler(object sender, UndoRedoManagerStateEventArgs e);

    internal enum UndoRedoManagerStateChangeReason
    {
        DataChanged,
        AfterUndo,
        AfterRedo,
        Commit,
        SetUncommitted,
        Rollback,
        Reset
    }

    internal class UndoRedoManagerStateEventArgs : EventArgs
    {
        public UndoRedoManagerStateChangeReason Reason { get; }

        public UndoRedoManagerStateEventArgs(UndoRedoManagerStateChangeReason reason)
        {
            Reason = reason;
        }
    }
}
