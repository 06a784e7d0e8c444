namespace Zalledor.Data.DT
{
    /// <summary>
    /// When a DT function is called.
    /// </summary>
    public enum DTFunctionTrigger
    {
        /// <summary>
        /// After a field of a record was set (DTRecord.SetField).
        /// </summary>
        AfterSetField
    }

    /// <summary>
    /// A hook on records: every IDTFunction export is called at each trigger.
    /// </summary>
    public interface IDTFunction
    {
        void Execute(DTFunctionCallContext context);
    }

    /// <summary>
    /// The trigger, the record and, for AfterSetField, the field and its value before it was set.
    /// </summary>
    public class DTFunctionCallContext
    {
        public DTFunctionTrigger Trigger { get; }
        public DT DT { get; }
        public RecordTID TID => DT.TID;
        public string ChangedFieldName { get; }
        public string ChangedFieldOldValue { get; }

        public DTFunctionCallContext(DTFunctionTrigger trigger, DT dt, string changedFieldName, string changedFieldOldValue)
        {
            Trigger = trigger;
            DT = dt;
            ChangedFieldName = changedFieldName;
            ChangedFieldOldValue = changedFieldOldValue;
        }

        /// <summary>
        /// Calls the exported DT functions with the context.
        /// </summary>
        internal static void Run(DTFunctionCallContext context)
        {
            foreach (var function in ApplicationComponentManager.GetExportInstances<IDTFunction>())
                function.Execute(context);
        }
    }
}
