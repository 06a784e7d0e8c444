/*
 * Shows every color of the DV skin in a read-only grid inside a full view, to developers only.
 * Each skin entry becomes one row holding its name and a text that describes the color.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.LookAndFeel;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using FenraNix.UI.DevForms;
using Zalledor.App.Resources;
using Zalledor.App.Attributes;
using Zalledor.App.Commands.Standard;
using Zalledor.UI.DV;

namespace Zalledor.App.Commands.Developers
{
    [AllarenAppCommandExport]
    class ShowDvStyleColorsCommand : ShowDataGridInFullViewCommandBase
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.Programisci;
        public override string Caption => Names.ShowDvStyleColorsCommand_Caption_Pokaz_kolory_stylu_DV;
        public override IUICommandStatus Status => this.GetStatusForAllarenDevelopers();


        protected override object GetData()
        {
            return DvSkinReader.GetDvColors().Select(x =>
            {
                var result = new StyleColorModel();
                result.Name = x.Name;
                // For example, R=255, G=128, B=0 becomes RGB(255,128,0), followed by " - " and the
                // color's own name.
                result.Color = $"RGB({x.Value.R},{x.Value.G},{x.Value.B}) - {x.Value.Name}";
                return result;
            }).ToList().AsReadOnly();
        }


        /// <summary>
        /// Row model of the grid; the column orders put Name first and Color second.
        /// </summary>
        private class StyleColorModel
        {
            [UIListColumn(Order = 0)] public string Name { get; internal set; }
            [UIListColumn(Order = 1)] public string Color { get; internal set; }
        }
    }
}
