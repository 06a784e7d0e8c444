using System.Collections.Generic;

namespace FenraNix.UI.Components.States
{
    /// <summary>
    /// Saved state of a splitter: the position of the split and whether the panel is collapsed.
    /// </summary>
    public class SplitterLayoutModel
    {
        public int Position { get; set; }
        public bool Collapsed { get; set; }
    }

    /// <summary>
    /// Saved state of a dock group: a container lists its page ids, a group its child layouts.
    /// </summary>
    public class DockLayoutModel
    {
        public bool? IsVertical { get; set; }
        public bool IsFixed { get; set; }
        public double? Size { get; set; }
        public string ActivePage { get; set; }
        public List<string> Pages { get; set; } = new List<string>();
        public List<DockLayoutModel> Children { get; set; } = new List<DockLayoutModel>();
    }
}
