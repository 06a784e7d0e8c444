/*
 * Event data that carries one caller object for a menu source button click.
 */
using System;
using FenraNix.UI.ComponentModel;

namespace FenraNix.UI.Controls.Menus;

internal class MenuSourceButtonClickEventArgs : EventArgs
{
    public object Caller { get; }

    public MenuSourceButtonClickEventArgs(object caller)
    {
        Caller = caller;
    }
}
