/*
 * Declares the progress and spinner control contracts; only the progress bar has a member, its
 * Value.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Menus;

namespace FenraNix.UI.Controls.Widgets
{
    public interface IMarqueeProgressBarControl
    {
    }
    public interface IProgressBarControl
    {
        double Value { get; set; }
    }
    public interface ISpinnerControl
    {
    }
}
