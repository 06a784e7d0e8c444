/*
 * Declares the chart contracts a platform control implements: a chart control that only takes a
 * data source, an older one that adds a setup wizard and saving and restoring its layout through
 * streams, and an empty marker interface.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Menus;

namespace FenraNix.UI.Controls.Charts
{
    public interface IChartControl
    {
        object DataSource { get; set; }
    }
    public interface IChartControlOld
    {
        object DataSource { get; set; }

        /// <summary>
        /// False when the user cancels the wizard.
        /// </summary>
        bool ShowWizard();
        void SaveLayoutToStream(System.IO.Stream stream);
        void RestoreLayoutFromStream(System.IO.Stream stream);
    }
    public interface IControlWithRefreshItems
    {
    }
}
