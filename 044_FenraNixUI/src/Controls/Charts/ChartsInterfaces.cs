using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Menus;

namespace FenraNix.UI.Controls.Charts
{
    public interface IChartControl
    {
    }
    public interface IChartControlOld
    {
        object DataSource { get; set; }
    }
    public interface IControlWithRefreshItems
    {
    }
}
