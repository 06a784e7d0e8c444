using FenraNix.UI.BlazorForms.Controls;
using FenraNix.UI.Components;
using FenraNix.UI.Runtime;

namespace FenraNix.UI.BlazorForms.Runtime
{
    /// <summary>
    /// A view section in the browser: gives the view's controls their section and collects the
    /// keys of the view's commands, which the app registers in the browser.
    /// </summary>
    internal class BlazorFormsDynamicViewSection : DynamicViewSection
    {
        public ISet<UIKey> Hotkeys { get; } = new HashSet<UIKey>();

        protected override void OnCurrentViewChanged()
        {
            Hotkeys.Clear();
            if (View != null)
            {
                foreach (var control in View.Controls)
                    if (BlazorFormsControlManager.GetAsControl(control.Control) is IControlWithSectionController c)
                        c.SectionController = this;

                foreach (var element in View.Model.Logic.MenuElements)
                    if (element.Key != UIKey.None && element.ContextMemberName == null)
                        Hotkeys.Add(element.Key);
            }

            base.OnCurrentViewChanged();
        }

        /// <summary>
        /// An editor whose member is in error or valid carries the input class of that state;
        /// any other state clears it.
        /// </summary>
        protected override bool SetStyleForDataState(object control, DataStateType stateType)
        {
            if (!(BlazorFormsControlManager.GetAsControl(control) is EditControl editor))
                return false;

            editor.Class = stateType == DataStateType.Error ? CssClasses.InputDataStateError : stateType == DataStateType.Success ? CssClasses.InputDataStateSuccess : null;
            return true;
        }
    }
}
