/*
 * Contract for commands that can refresh themselves, joining the command interface with
 * IAdnotationRefreshable; the obsolete alias adds nothing.
 */
using System;
using System.ComponentModel;
using FenraNix.ComponentModel;

namespace Zalledor.App.Commands
{
    public interface IAllarenAppCommandWithAutoRefresh : IAllarenAppCommand, IAdnotationRefreshable
    {
    }
    [Obsolete("Please use IAllarenAppCommandWithAutoRefresh instead.")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface IAllarenAppAutoRefreshCommand : IAllarenAppCommandWithAutoRefresh
    {
    }
}
