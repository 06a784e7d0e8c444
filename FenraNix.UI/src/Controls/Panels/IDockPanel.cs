/*
 * Defines the contract for a dockable panel: a captioned, closable content control with a settable
 * dock style and one permission flag per docking target.
 */
using FenraNix.UI.Controls.Panels;

namespace FenraNix.UI.Controls.Panels
{
    public interface IDockPanel : IDockElement, IContentControl, IVisualControl, IControl, IControlWithCaption, IControlWithClose
    {
        bool AllowDockAsTabbedDocument { get; set; }
        bool AllowDockFill { get; set; }
        bool AllowDockLeft { get; set; }
        bool AllowDockRight { get; set; }
        bool AllowDockTop { get; set; }
        bool AllowDockBottom { get; set; }
        DockPanelStyle Dock { get; set; }
    }
}
