using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Menus;

namespace FenraNix.UI.Controls.Features
{
    public interface IToolTipManager
    {
        /// <summary>
        /// The text the control shows as its tooltip; null shows none.
        /// </summary>
        void SetToolTip(object control, string text);
    }
}
