using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using FenraNix.Reports.Models;
using FenraNix.Reports.Settings;
using FenraNix.Utils;

namespace FenraNix.Reports
{
    /// <summary>
    /// Serialize and deserialize data models.
    /// </summary>
    public static class ReportModelManager
    {
        /// <summary>
        /// Load an object from json string.
        /// </summary>
        /// <exception cref="NoDataException">JSON string is empty.</exception>
        public static ReportUnitModel LoadUnitModelFromString(string json)
        {
            // Upgrades older file formats in place before deserializing. A json of null would
            // throw here, before any NoDataException.
            json = UpdateUnitJsonVersion(json, false);

            return ModelManagerHelper<ReportUnitModel>.FromString(json);
        }
        /// <summary>
        /// Save an object to compact JSON string format.
        /// </summary>
        public static string SaveUnitModelToString(ReportUnitModel model)
        {
            return SaveUnitModelToString(model, false);
        }
        /// <summary>
        /// Save an object to JSON string format.
        /// </summary>
        /// <param name="indentedFormat">If it is <c>true</c>, JSON string will have indentation.</param>
        public static string SaveUnitModelToString(ReportUnitModel model, bool indentedFormat)
        {
            // Empty keys are removed after serializing, which keeps the saved files compact.
            return ModelManager.RemoveEmptyKeys(ModelManagerHelper<ReportUnitModel>.ToString(model, indentedFormat), indentedFormat);
        }

        /// <summary>
        /// Load an object from json file.
        /// </summary>
        /// <exception cref="NoDataException">File is empty.</exception>
        public static ReportUnitModel LoadUnitModelFromFile(string fileName)
        {
            Guard.ArgumentNotNullOrEmpty(fileName, nameof(fileName));

            return LoadUnitModelFromString(File.ReadAllText(fileName));
        }
        /// <summary>
        /// Save an object to compact JSON file.
        /// </summary>
        public static void SaveUnitModelToFile(string fileName, ReportUnitModel model)
        {
            SaveUnitModelToFile(fileName, model, false);
        }
        /// <summary>
        /// Save an object to JSON file.
        /// </summary>
        /// <param name="indentedFormat">If it is <c>true</c>, JSON string will have indentation.</param>
        public static void SaveUnitModelToFile(string fileName, ReportUnitModel model, bool indentedFormat)
        {
            Guard.ArgumentNotNullOrEmpty(fileName, nameof(fileName));

            File.WriteAllText(fileName, SaveUnitModelToString(model, indentedFormat));
        }

        public static ReportViewModel LoadViewFromString(string json)
        {
            json = UpdateUnitJsonVersion(json, false);

            var container = ModelManagerHelper<ReportViewContainerModel>.FromString(json);
            // Single views are wrapped in a container with one view so that they share the unit
            // format. Returns null when the container or its list is empty.
            return container?.Views.FirstOrDefault();
        }
        public static string SaveViewToString(ReportViewModel model, bool indentedFormat)
        {
            return ModelManager.RemoveEmptyKeys(ModelManagerHelper<ReportViewContainerModel>.ToString(new ReportViewContainerModel { Views = { model } }, indentedFormat), indentedFormat);
        }

        #region Backward compatibility

        /// <summary>
        /// Load a dictionary for a view unit (columns list widget) from serialized string (JSON format).
        /// </summary>
        /// <param name="json">JSON string.</param>
        internal static StaticDictionaryModel LoadDictionaryFromString(string json)
        {
            return ModelManagerHelper<StaticDictionaryModel>.FromString(json);
        }
        /// <summary>
        /// Save the dictionary for a view unit (columns list widget) to serialized string (JSON format).
        /// </summary>
        /// <param name="model">Report dictionary.</param>
        internal static string SaveDictionaryToString(StaticDictionaryModel model, bool indentedFormat)
        {
            return ModelManager.RemoveEmptyKeys(ModelManagerHelper<StaticDictionaryModel>.ToString(model, indentedFormat), indentedFormat);
        }

        /// <summary>
        /// Load a report view control settings from serialized string.
        /// Used only for backward compatibility after update to versions 1.0!
        /// Should be loaded by the ReportWidget.
        /// </summary>
        /// <param name="json">JSON string.</param>
        public static ListReportContext LoadListReportContextFromString(string json)
        {
            return ModelManagerHelper<ListReportContext>.FromString(UpdateJsonVersion(json));
        }
        /// <summary>
        /// Save a report view control settings to serialized string.
        /// Used only for backward compatibility after update to versions 1.0!
        /// </summary>
        /// <param name="model">Report view control settings object.</param>
        public static string SaveListReportContextToString(ListReportContext model)
        {
            return ModelManager.RemoveEmptyKeys(ModelManagerHelper<ListReportContext>.ToString(model));
        }

        public static ReportViewTemplate LoadReportViewTemplateFromString(string json)
        {
            return ModelManagerHelper<ReportViewTemplate>.FromString(UpdateJsonVersion(json));
        }
        public static string SaveReportViewTemplateToString(ReportViewTemplate model)
        {
            return ModelManager.RemoveEmptyKeys(ModelManagerHelper<ReportViewTemplate>.ToString(model));
        }

        #endregion
        #region Private methods

        private sealed class ReportViewContainerModel
        {
            public IList<ReportViewModel> Views { get; } = new List<ReportViewModel>();
        }

        private static string UpdateUnitJsonVersion(string json, bool onlyLatest = false)
        {
            // Files in the oldest format are recognised by their DataList type name. Their type
            // names and property keys are rewritten to the ELMEVEX.Reports names, and each later
            // block then carries them forward.
            if (!onlyLatest && json.Contains("ELMEVEX.Data.List.Models.DataList"))
            {
                // Order matters, because Replace is plain substring replacement. Longer names such
                // as DataGridContextProperty and DataListUnitModel+DataListCollection must be
                // rewritten before their prefixes DataGridContext and DataListUnitModel, or they
                // would be cut apart.
                json = json
                    .Replace("ELMEVEX.Data.Grid.DataGridContextProperty", "ELMEVEX.Reports.Settings.ListReportContextColumn")
                    .Replace("ELMEVEX.Data.Grid.DataGridContextFilterProperty", "ELMEVEX.Reports.Settings.ListReportContextFilterColumn")
                    .Replace("ELMEVEX.Data.Grid.MyGridContext", "ELMEVEX.Reports.Settings.ListReportContext")
                    .Replace("ELMEVEX.Data.Grid.DataGridContext", "ELMEVEX.Reports.Settings.ListReportContext")
                    .Replace("ELMEVEX.Data.List.Models.SourceDataListModel", "ELMEVEX.Reports.DataModels.ReportSourceViewModel")
                    .Replace("ELMEVEX.Data.List.Models.ComplexDataListModel", "ELMEVEX.Reports.DataModels.ReportExtensionViewModel")
                    .Replace("ELMEVEX.Data.List.Models.ReportDataListModel", "ELMEVEX.Reports.DataModels.ReportComplexViewModel")
                    .Replace("ELMEVEX.Data.List.Models.DataListPropertyModel", "ELMEVEX.Reports.DataModels.ReportViewColumnModel")
                    .Replace("ELMEVEX.Data.List.Models.DataListCustomPropertyModel", "ELMEVEX.Reports.DataModels.ReportViewCustomColumnModel")
                    .Replace("ELMEVEX.Data.List.Models.DataListUnitModel+DataListCollection", "ELMEVEX.Reports.DataModels.ReportUnitModel+ViewCollection")
                    .Replace("ELMEVEX.Data.List.Models.DataListUnitModel", "ELMEVEX.Reports.DataModels.ReportUnitModel")
                    .Replace("ELMEVEX.Data.List.Models.DataList", "ELMEVEX.Reports.DataModels.ReportView")
                    .Replace("ELMEVEX.Data.List.Models.", "ELMEVEX.Reports.DataModels.")
                    .Replace(", ELMEVEX.Data", ", ELMEVEX.Reports.Core")
                    .Replace("\"CustomPropertyDisplayName\"", "\"CustomColumnDisplayName\"")
                    .Replace("\"PropertyFullPath\"", "\"ColumnFullPath\"")
                    .Replace("\"ListCollection\"", "\"Views\"")
                    .Replace("\"ArgumentCollection\"", "\"Arguments\"")
                    .Replace("\"PrimitiveCollection\"", "\"Primitives\"")
                    .Replace("\"ListRelationSourceCollection\"", "\"ViewSourceRelations\"")
                    .Replace("\"ListRelationComplexCollection\"", "\"ViewComplexRelations\"")
                    .Replace("\"ForeignListName\"", "\"ForeignViewName\"")
                    .Replace("\"ListName\"", "\"ViewName\"")
                    .Replace("\"IsRequiredForRootList\"", "\"IsRequiredForRootView\"")
                    .Replace("\"ParentListAlias\"", "\"ParentViewAlias\"")
                    .Replace("\"RootSourceListAlias\"", "\"RootSourceViewAlias\"")
                    .Replace("\"DefaultSearchProperty\"", "\"DefaultSearchColumn\"")
                    .Replace("\"DefaultDisplayProperty\"", "\"DefaultDisplayColumn\"")
                    .Replace("\"PropertyCollection\"", "\"Columns\"")
                    .Replace("\"PropertyType\"", "\"ColumnType\"");
            }
            // Handles a middle format in which the model types lived in Reports.Core. Drawing
            // types are rewritten into style expressions here.
            if (!onlyLatest && json.Contains("Model, ELMEVEX.Reports.Core\""))
            {
                json = json
                    .Replace("Model, ELMEVEX.Reports.Core\"", "Model, ELMEVEX.Reports.Design\"")

                    .Replace("System.Drawing.FontStyle.", "ELMEVEX.UI.StyleFont.")
                    .Replace("System.Drawing.Color.FromArgb(", "new ELMEVEX.UI.StyleColor(");

                // Remove system colors
                int index;
                const string findText = "System.Drawing.Color.";
                // Every named System.Drawing.Color reference is replaced with an RGB constructor.
                // For example, "System.Drawing.Color.Red" becomes "new ELMEVEX.UI.StyleColor(255,
                // 0, 0)". The loop stops only when no occurrence is left, because each pass
                // removes the one it found.
                while ((index = json.IndexOf(findText, StringComparison.Ordinal)) != -1)
                {
                    var colorNameIndex = index + findText.Length;
                    var lastIndex = colorNameIndex;
                    // Scans forward over letters and digits to find the end of the color name.
                    // lastIndex ends on the name's last character.
                    while (lastIndex + 1 < json.Length && char.IsLetterOrDigit(json[lastIndex + 1]))
                        lastIndex++;

                    var colorName = json.Substring(colorNameIndex, lastIndex - colorNameIndex + 1);
                    // Unknown names, and Color.Empty, fall back to black, so the output always
                    // holds a valid RGB triple.
                    var color = typeof(Color).GetProperty(colorName, BindingFlags.Static | BindingFlags.Public)?.GetValue(null) as Color? ?? Color.Black;
                    if (color == Color.Empty)
                        color = Color.Black;

                    json = json.Remove(index, lastIndex - index + 1);
                    json = json.Insert(index, $"new ELMEVEX.UI.StyleColor({color.R}, {color.G}, {color.B})");
                }
            }
            // The final step renames the product prefix and maps the UI types. It runs for every
            // format that still holds ELMEVEX, including output from the two blocks above.
            if (json.Contains("ELMEVEX."))
            {
                // "ELMEVEX.DataHelper." has to be rewritten before the global ELMEVEX rename, or
                // it would become FenraNix.DataHelper and never match.
                json = json
                    .Replace("ELMEVEX.DataHelper.", "Functions.")

                    .Replace("ELMEVEX", "FenraNix")
                    .Replace("FenraNix.Reports.Core", "FenraNix.Reports")

                    .Replace(@"new FenraNix.UI.StyleColor(", @"UIColor.FromRgb(")
                    .Replace(@".FontStyle", ".Font")
                    .Replace(@"FenraNix.DataTimeRange", @"DataTimeRange")
                    .Replace(@"FenraNix.DateTimeInterval", @"DateTimeRangeValue")

                    .Replace(@"FenraNix.UI.StyleColor", @"UIColor")
                    .Replace(@"FenraNix.UI.StyleFont", @"UIFont")
                    .Replace(@"FenraNix.Reports.DataModels", @"FenraNix.Reports.Models")

                    .Replace(@"FenraNix.UI.HorizontalAlignment.Near", @"TextAlignment.Start")
                    .Replace(@"FenraNix.UI.HorizontalAlignment.Center", @"TextAlignment.Center")
                    .Replace(@"FenraNix.UI.HorizontalAlignment.Far", @"TextAlignment.End")

                    .Replace("+DataListArgumentTypeModel, FenraNix.Reports.Design", "+DataListArgumentTypeModel, FenraNix.Reports")
                    .Replace("+DateTimeRangeModel, FenraNix.Reports.Design", "+DateTimeRangeModel, FenraNix.Reports")
                    .Replace("+ArrayModel, FenraNix.Reports.Design", "+ArrayModel, FenraNix.Reports")
                    .Replace("FenraNix.DateTimeRange", "FenraNix.UI.DateTimeRange");
            }
            return json;
        }
        private static string UpdateJsonVersion(string json)
        {
            // Context files predate the unit format. Their grid type names are renamed first, and
            // then the full unit upgrade is applied.
            if (json.Contains("ELMEVEX.Data.Grid.MyGridContext") || json.Contains("ELMEVEX.Data.Grid.DataGridContext"))
            {
                json = json
                    .Replace("ELMEVEX.Data.Grid.DataGridContextProperty", "ELMEVEX.Reports.Settings.ListReportContextColumn")
                    .Replace("ELMEVEX.Data.Grid.DataGridContextFilterProperty", "ELMEVEX.Reports.Settings.ListReportContextFilterColumn")
                    .Replace("ELMEVEX.Data.Grid.MyGridContext", "ELMEVEX.Reports.Settings.ListReportContext")
                    .Replace("ELMEVEX.Data.Grid.DataGridContext", "ELMEVEX.Reports.Settings.ListReportContext")
                    .Replace(", ELMEVEX.Data", ", ELMEVEX.Reports.Core")
                    .Replace("\"CustomPropertyDisplayName\"", "\"CustomColumnDisplayName\"")
                    .Replace("\"PropertyFullPath\"", "\"ColumnFullPath\"")
                    .Replace("\"ListName\"", "\"ViewName\"");
            }
            return UpdateUnitJsonVersion(json, false);
        }

        #endregion
    }
}
