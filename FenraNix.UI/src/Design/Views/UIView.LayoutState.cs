using System.Linq;
using System.Reflection;
using FenraNix.UI.Annotations;
using FenraNix.UI.Components;
using FenraNix.UI.Components.States;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Layouts;
using FenraNix.UI.Controls.Lists;

namespace FenraNix.UI.Design.Views
{
    public partial class UIView
    {
        /// <summary>
        /// Writes the layout of each control with a layout state name into the state container
        /// the view model's UIState names.
        /// </summary>
        public void SaveLayoutState()
        {
            var container = GetStateContainer(out _);
            if (container == null)
                return;

            foreach (var control in Controls.Where(x => x.LayoutStateName != null))
            {
                var layout = GetLayout(control.Control);
                if (layout != null)
                    container[control.LayoutStateName] = layout;
            }
        }
        /// <summary>
        /// Gives each control with a layout state name the layout its container keeps, when the
        /// view model's UIState says its state is restored.
        /// </summary>
        public void RestoreLayoutState()
        {
            var container = GetStateContainer(out var restore);
            if (container == null || !restore)
                return;

            foreach (var control in Controls.Where(x => x.LayoutStateName != null))
                SetLayout(control.Control, container[control.LayoutStateName]);
        }

        private IStateContainer GetStateContainer(out bool restore)
        {
            var instance = Logic?.Instance;
            var state = instance?.GetType().GetCustomAttribute<UIStateAttribute>(true);
            restore = state?.Restore == true;
            return state == null ? null : instance.GetType().GetProperty(state.Name)?.GetValue(instance, null) as IStateContainer;
        }

        /// <summary>
        /// A control's layout: its own, a grid's view as saved to text, a split's position and
        /// collapse.
        /// </summary>
        private static object GetLayout(object control)
        {
            switch (control)
            {
                case IControlWithLayoutState withLayout:
                    return withLayout.Layout;
                case IGridViewLegacy grid:
                    return grid.SaveLayoutToString();
                case ISplitLayoutControl split:
                    return new SplitterLayoutModel { Position = (int)split.SplitterPosition, Collapsed = split.IsCollapsed };
                default:
                    return null;
            }
        }
        private static void SetLayout(object control, object layout)
        {
            switch (control)
            {
                case IControlWithLayoutState withLayout when layout != null:
                    withLayout.Layout = layout;
                    break;
                // A grid with no layout kept shows the columns its source gives.
                case IGridViewLegacy grid when layout is null or string:
                    grid.RestoreLayoutFromString((string)layout);
                    break;
                case ISplitLayoutControl split when layout is SplitterLayoutModel splitter:
                    split.IsCollapsed = splitter.Collapsed;
                    // A position never saved (0) leaves the split where the view put it.
                    if (splitter.Position > 0)
                        split.SplitterPosition = splitter.Position;
                    break;
            }
        }
    }
}
