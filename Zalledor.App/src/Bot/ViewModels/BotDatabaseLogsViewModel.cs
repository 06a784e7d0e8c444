/*
 * Models the database-log tab as a single property drawn by a custom editor. The nested attribute
 * builds a panel that holds a docked toolbox control. The layout attributes place that panel as an
 * auto-sized row with no label.
 */
using System.Windows.Forms;

using Zalledor.UI.Forms.CommonDialogs;

using FenraNix.UI;
using FenraNix.UI.Annotations;

using ELMEVEX.ComponentModel;
using ELMEVEX.Controls;

namespace Zalledor.App.Bot.ViewModels
{
    public class BotDatabaseLogsViewModel : FenraNix.UI.Components.TreeRelationModelBase
    {
        private class EditorAttribute : UIEditorAttribute
        {
            public EditorAttribute()
                : base(typeof(Control))
            {
            }

            /// <summary>
            /// The toolbox fills a panel so it sizes with the auto-sized layout row.
            /// </summary>
            public override object CreateControl()
            {
                return new ColorPanel
                {
                    Controls = { new DatabaseLogToolbox { Dock = DockStyle.Fill } }
                };
            }
        }

        /// <summary>
        /// [Editor] resolves to the nested EditorAttribute, because attribute name lookup inside
        /// this class finds the nested type before any outer type with that name.
        /// </summary>
        [UILayout(19, RowSizeMode = SizeMode.AutoSize)]
        [UILabel(Show = false)]
        [Editor]
        public object? DatabaseLogs { get; set; } = new object();
    }
}
