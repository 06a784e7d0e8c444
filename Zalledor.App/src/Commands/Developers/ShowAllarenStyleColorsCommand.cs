/*
 * Shows the colours of the current skin to developers as a grid: GetData reads every Color-typed
 * property of DvSkinInfo by reflection, turns each into a StyleColorModel row, and returns the
 * rows sorted by name as a read-only list for the full-view base command.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using Zalledor.App.Resources;
using Zalledor.App.Attributes;
using Zalledor.App.Commands.Standard;
using Zalledor.UI.DV;

namespace Zalledor.App.Commands.Developers
{
    [AllarenAppCommandExport]
    class ShowAllarenStyleColorsCommand : ShowDataGridInFullViewCommandBase
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.Programisci;
        public override string Caption => Names.ShowAllarenStyleColorsCommand_Caption_Pokaz_kolory_stylu_Allaren;
        public override IUICommandStatus Status => this.GetStatusForAllarenDevelopers();


        protected override object GetData()
        {
            var list = new List<StyleColorModel>();
            // Only public instance properties of type Color are listed.
            foreach (var skinProp in typeof(DvSkinInfo).GetProperties(BindingFlags.Instance | BindingFlags.Public))
                if (skinProp.PropertyType == typeof(Color))
                {
                    // The colours of the skin the program draws with.
                    var color = (Color)skinProp.GetValue(DvSkinManager.CurrentSkin, null);

                    // The colour column joins the RGB parts with the colour name, so a colour with
                    // R=255, G=0, B=0 named Red becomes "RGB(255,0,0) - Red".
                    list.Add(new StyleColorModel
                    {
                        Name = skinProp.Name,
                        Color = $"RGB({color.R},{color.G},{color.B}) - {color.Name}"
                    });
                }

            // Rows are sorted by property name, because reflection does not promise any order.
            return list.OrderBy(x => x.Name).ToList().AsReadOnly();
        }


        /// <summary>
        /// Each instance is one grid row, and the UIListColumn Order values put Name in the first
        /// column and Color in the second.
        /// </summary>
        private class StyleColorModel
        {
            [UIListColumn(Order = 0)] public string Name { get; internal set; }
            [UIListColumn(Order = 1)] public string Color { get; internal set; }
        }
    }
}
