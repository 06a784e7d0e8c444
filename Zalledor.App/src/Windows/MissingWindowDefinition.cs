/*
 * Placeholder definition that keeps a given window type and caption, belongs to no group
 * (Guid.Empty) and shows a centred "Window not found." label. Other members keep the base
 * defaults, so it is available and cannot be duplicated.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ELMEVEX.App.Windows;

namespace Zalledor.App.Windows
{
    internal class MissingWindowDefinition : AllarenAppWindowDefinitionBase
    {
        public override AppWindowType WindowType { get; }
        public override Guid GroupId => Guid.Empty;
        public override String Caption { get; }

        public MissingWindowDefinition(AppWindowType windowType, String caption)
        {
            WindowType = windowType;
            Caption = caption;
        }

        public override Control CreateContent(AllarenAppWindowCreateArguments arguments)
        {
            return new Label { Text = "Window not found.", AutoSize = false, TextAlign = ContentAlignment.MiddleCenter };
        }
    }
}
