/*
 * Names the two scheduler view kinds: days and month.
 */
namespace FenraNix.UI.BlazorForms.Controls.Views;

internal enum SchedulerViewType
{
    Days,
    Month
}
