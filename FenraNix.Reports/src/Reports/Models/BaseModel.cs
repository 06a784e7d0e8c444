/*
 * Gives every model node lookups into its enclosing ReportUnitModel, which is the node itself or
 * its nearest such parent. Views, columns, dictionaries and icons are then found by name. Each
 * lookup checks the unit's own collections first and falls back to the providers on the unit's
 * UnitBase. Without a unit, the lookups return null or false.
 */
using System;
using System.Drawing;
using System.Linq;
using FenraNix.Reports.Design.Resources;
using FenraNix.UI.Annotations;
using FenraNix.UI.Components;
using FenraNix.Utils;
using FenraNix.Reports.UI.Controllers;
using FenraNix.Reports.Data;

namespace FenraNix.Reports.Models
{
    [UIDisplay(typeof(ModelNames))]
    public class BaseModel : TreeRelationModelBase
    {
        /// <summary>
        /// A ReportUnitModel resolves to itself. Any other node asks GetParent, so a node not
        /// attached under a unit gets null.
        /// </summary>
        public ReportUnitModel GetUnitModel() => this as ReportUnitModel ?? GetParent<ReportUnitModel>();
        public String GetUnitPrefix() => GetUnitModel()?.UnitPrefix;
        public Type GetType(string typeName)
        {
            // Both spellings of the image type map straight to System.Drawing.Image. Every other
            // name goes to TypeHelper.
            if (typeName == "Image" || typeName == "System.Drawing.Image")
                return typeof(Image);
            return TypeHelper.GetType(typeName, true);
        }

        internal IReportViewDefinition GetView(string name)
        {
            var unit = this.GetUnitModel();
            if (unit == null)
                return null;

            // A view defined on the unit takes precedence over a provider view with the same name.
            var view = unit.Views.FirstOrDefault(x => x.Name == name);
            if (view != null)
                return view;

            return unit.UnitBase?.ViewDefinitionProvider.FirstOrDefault(x => x.Name == name);
        }
        internal IReportViewDefinition GetView(string name, ReportViewType type)
        {
            var unit = this.GetUnitModel();
            if (unit == null)
                return null;

            // Both type and name must match, so a same-named view of another type is skipped in
            // both sources.
            var view = unit.Views.FirstOrDefault(x => x.Type == type && x.Name == name);
            if (view != null)
                return view;

            return unit.UnitBase?.ViewDefinitionProvider.FirstOrDefault(x => x.Type == type && x.Name == name);
        }
        internal IReportViewColumn GetColumn(string viewName, string columnName)
        {
            // Uses the type-agnostic lookup, so the first view with this name wins whatever its
            // type.
            var view = GetView(viewName);
            if (view == null)
                return null;
            return view.Columns.FirstOrDefault(x => x.Name == columnName);
        }
        internal bool HasDictionary(string name)
        {
            var unit = this.GetUnitModel();
            if (unit == null)
                return false;

            // The provider indexer is consulted only when no local dictionary has this name.
            if (unit.Dictionaries.FirstOrDefault(x => x.Name == name) == null)
                return unit.UnitBase?.DictionaryProvider[name] != null;

            return true;
        }
        internal Image GetIcon(string name)
        {
            var unit = this.GetUnitModel();
            if (unit == null)
                return null;

            var image = unit.Icons.FirstOrDefault(x => x.Name == name)?.Bitmap;
            if (image == null)
                image = unit.UnitBase?.ImageProvider?.GetImage(name) as Bitmap;

            return image;
        }
    }
}
