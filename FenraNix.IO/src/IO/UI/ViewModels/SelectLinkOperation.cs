/*
 * Names the three picker operations; SelectLinkViewModel shows the chosen name as its select text.
 */
using FenraNix.UI.Annotations;
using FenraNix.UI;

namespace FenraNix.IO.UI.ViewModels
{
    internal enum SelectLinkOperation
    {
        Select,
        Open,
        Save
    }
}
