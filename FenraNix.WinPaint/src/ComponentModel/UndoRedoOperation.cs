namespace FenraNix.ComponentModel
{
    /// <summary>
    /// A change already made to OwnerObject. Its opposite is the change back; the manager
    /// executes opposites to undo and redo.
    /// </summary>
    internal abstract class UndoRedoOperation
    {
        public object OwnerObject { get; }

        protected UndoRedoOperation(object ownerObject)
        {
            OwnerObject = ownerObject;
        }

        protected abstract void Execute();
        protected abstract UndoRedoOperation CreateOposite();

        internal void CallExceute()
        {
            Execute();
        }
        internal UndoRedoOperation CallCreateOposite()
        {
            return CreateOposite();
        }
    }
}
