/*
 * Lets a user define filters on field changes of data records and writes a log entry, optionally
 * with a stack trace or a debugger break, whenever a matching change happens. Execute creates one
 * settings view per command instance and reuses it, so rows and logs survive reopening the window.
 * RefreshTriggers turns each settings row into a DTLogger and registers it as an IDTFunction
 * export, replacing the exports it registered before. DTLogger.Execute applies the row's filters
 * and passes matching changes to the view's Log, which appends to the Logs collection.
 */
using Zalledor.App.Attributes;
using Zalledor.App.Commands;
using Zalledor.Collections;
using Zalledor.Data.DB;
using Zalledor.Data.DT;
using Zalledor.Internal.Enums;
using Zalledor.UI;
using Zalledor.UI.Attributes;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using FenraNix.ComponentModel;
using FenraNix.ComponentModel.Composition;
using FenraNix.UI;
using FenraNix.UI.Annotations;

namespace Zalledor.App.Commands.Diagnostics
{
    [AllarenAppCommandExport]
    [AllarenAppCommandExport(AllarenAppElementUsage.Toolbar)]
    internal class DTFieldChangedLoggerCommand : AllarenAppCommandWithAutoRefresh
    {
        private DTFieldChangedLoggerSettingsVM _vm;

        public override Guid GroupId => AllarenAppCommandGroupIds.Diagnostyka;

        public override string Caption => "DT Field Changed Logger";

        public override object Image => AllarenIcons.Dynamic;

        public override float Order => 4;

        public override IUICommandStatus Status => GetStatusForAllarenService();

        public override void Execute()
        {
            if (_vm == null) _vm = new DTFieldChangedLoggerSettingsVM();
            AllarenUIManager.ShowUniqueView(_vm.GetType().FullName, _vm);
        }

        [UIAutoRefresh]
        [UIWindowLayout(LayoutType = UILayoutEngineType.VerticalLayout)]
        private class DTFieldChangedLoggerSettingsVM
        {
            /// <summary>
            /// Exports registered by the last RefreshTriggers call, kept so the next call can
            /// unregister exactly those.
            /// </summary>
            private readonly List<ExportComponent<IDTFunction>> _loggers = new List<ExportComponent<IDTFunction>>();

            [UILayout]
            public IList<DTFieldChangedLoggerSettingsItem> Settings { get; } = new List<DTFieldChangedLoggerSettingsItem>();

            [UILayout(RowSizeMode = SizeMode.Fill)]
            [UILabel(Show = false)]
            [AllarenUILogs(ShowLineNumbers = true)]
            public LogCollection Logs { get; } = new LogCollection();

            [UICommand(UICommandSection.StatusBar)]
            public void RefreshTriggers()
            {
                // Previous exports are removed first, so calling this twice does not leave two
                // loggers per row. With an empty Settings list the call just removes every logger.
                for (int i = _loggers.Count - 1; i >= 0; i--)
                    ApplicationComponentManager.Unregister(_loggers[i]);

                _loggers.Clear();

                foreach (var item in Settings)
                {
                    // Values are copied at this moment, so later edits to a settings row take
                    // effect only after RefreshTriggers runs again.
                    var instance = new DTLogger(this, item.Id)
                    {
                        DataType = item.DataType,
                        FieldName = item.FieldName,
                        OldFieldValue = item.OldFieldValue,
                        OldFieldValueAllowNullOrEmpty = item.OldFieldValueAllowNullOrEmpty,
                        NewFieldValue = item.NewFieldValue,
                        NewFieldValueAllowNullOrEmpty = item.NewFieldValueAllowNullOrEmpty,
                        DiagnosticFields = item.DiagnosticFields,
                        CaptureStackTrace = item.CaptureStackTrace,
                        Breakpoint = item.Breakpoint,
                    };

                    // The factory returns the instance already built here, and the export URI is
                    // derived from the logger Id, so each row gets its own URI.
                    var lc = new ExportComponent<IDTFunction>(null, typeof(IDTFunction), typeof(DTLogger), ExportComponentDefinition.GetDefaultUri(typeof(IDTFunction), instance.Id.ToString(), typeof(DTLogger)), () => instance, GetType().Assembly);
                    ApplicationComponentManager.Register(lc);
                    _loggers.Add(lc);
                }
            }

            [UICommand(UICommandSection.Toolbar)]
            public void ClearLogs() => Logs.Clear();

            internal void Log(DTLogger logger, DTFunctionCallContext context, string newValue)
            {
                var sb = new StringBuilder();
                // The header names the settings row by Id, then the record's data type, the record
                // ID and the changed field.
                sb.AppendLine($"Trigger: {logger.Id}, Data Type: {(eDataType)((IRecordDataType)context.TID).DataType}, ID: {context.TID.ID}, Field Name: '{context.ChangedFieldName}'");
                sb.AppendLine("# Old Value: '" + context.ChangedFieldOldValue + "'");
                sb.AppendLine("# New Value: '" + newValue + "'");
                if (!string.IsNullOrWhiteSpace(logger.DiagnosticFields))
                {
                    // Field names may be separated by commas, spaces or semicolons, so "Name;
                    // Code" gives Name and Code. When context.DT is null, the value prints as
                    // empty quotes.
                    var names = logger.DiagnosticFields.Split(new[] { ',', ' ', ';' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var name in names)
                        sb.AppendLine("# " + name + ": '" + (context.DT?.Record.GetField(name)) + "'");
                }

                if (logger.CaptureStackTrace)
                {
                    sb.AppendLine("# StackTrace:");
                    // The stack trace is taken inside Log, so its top frames are Log and
                    // DTLogger.Execute, above the caller that changed the field.
                    sb.AppendLine(Environment.StackTrace);
                }

                Logs.Add(sb.ToString());
            }
        }

        private class DTFieldChangedLoggerSettingsItem
        {
            /// <summary>
            /// Shared by all rows. Each new row takes the next value, starting at 1, and numbers
            /// are not reused after a row is removed.
            /// </summary>
            private static int s_nextId;

            [UIListColumn]
            public int Id { get; } = ++s_nextId;

            [UIListColumn]
            public eDataType? DataType { get; set; }

            [UIListColumn]
            public string FieldName { get; set; }

            [UIListColumn]
            public string OldFieldValue { get; set; }

            [UIListColumn]
            public bool OldFieldValueAllowNullOrEmpty { get; set; }

            [UIListColumn]
            public string NewFieldValue { get; set; }

            [UIListColumn]
            public bool NewFieldValueAllowNullOrEmpty { get; set; }

            [UIListColumn]
            public string DiagnosticFields { get; set; }

            [UIListColumn]
            public bool CaptureStackTrace { get; set; }

            [UIListColumn]
            public bool Breakpoint { get; set; }
        }

        /// <summary>
        /// Filter copy of one settings row. Every non-empty criterion must match, and an empty
        /// criterion lets any value through unless its AllowNullOrEmpty flag is set.
        /// </summary>
        private class DTLogger : IDTFunction
        {
            private readonly DTFieldChangedLoggerSettingsVM _owner;

            public int Id { get; }
            public eDataType? DataType { get; set; }
            public string FieldName { get; set; }
            public string OldFieldValue { get; set; }
            public bool OldFieldValueAllowNullOrEmpty { get; set; }
            public string NewFieldValue { get; set; }
            public bool NewFieldValueAllowNullOrEmpty { get; set; }
            public string DiagnosticFields { get; set; }
            public bool CaptureStackTrace { get; set; }
            public bool Breakpoint { get; internal set; }

            public DTLogger(DTFieldChangedLoggerSettingsVM owner, int id)
            {
                _owner = owner;
                Id = id;
            }

            public void Execute(DTFunctionCallContext context)
            {
                // Only the after-set-field trigger is handled, so the record already holds the new
                // value when it is read below.
                if (context.Trigger != DTFunctionTrigger.AfterSetField) return;
                if (DataType.HasValue && ((IRecordDataType)context.TID).DataType != (int)DataType.Value) return;
                if (!string.IsNullOrEmpty(FieldName) && context.ChangedFieldName != FieldName) return;
                // An empty old value counts as a filter only when AllowNullOrEmpty is set; it then
                // matches an old value that is null or empty. Other values need an exact ordinal match.
                if (!string.IsNullOrEmpty(OldFieldValue) || OldFieldValueAllowNullOrEmpty)
                    if (string.IsNullOrEmpty(OldFieldValue) ? !string.IsNullOrEmpty(context.ChangedFieldOldValue) : !string.Equals(context.ChangedFieldOldValue, OldFieldValue, StringComparison.Ordinal)) return;

                // Same rule as for the old value, but compared with the value the record now holds
                // for the changed field.
                if (!string.IsNullOrEmpty(NewFieldValue) || NewFieldValueAllowNullOrEmpty)
                    if (string.IsNullOrEmpty(NewFieldValue) ? !string.IsNullOrEmpty(context.DT.Record.GetField(context.ChangedFieldName)) : !string.Equals(context.DT.Record.GetField(context.ChangedFieldName), NewFieldValue, StringComparison.Ordinal)) return;

                _owner.Log(this, context, context.DT.Record.GetField(context.ChangedFieldName));
                // The break comes after the entry is logged, so the log already shows the change
                // when the debugger stops.
                if (Breakpoint)
                    Debugger.Break();
            }
        }
    }
}
