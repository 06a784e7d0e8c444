/*
 * Adds WinForms-specific setup to the generic view builder for every registered control: it starts
 * batch initialization, suspends layout and binds the focus events to actions. Components that
 * implement ISupportInitialize get BeginInit as they are registered. They get EndInit only in
 * Finish, after the base builder has finished, so Finish must run once every control is
 * registered.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using FenraNix.UI.Controls.Common;
using FenraNix.UI.Controls.Layouts;
using FenraNix.UI.Design;
using FenraNix.UI.Design.Views;
using FenraNix.UI.WinForms.Controls;
using FenraNix.UI.Windows;

namespace FenraNix.UI.WinForms.Design
{
    public class WinFormsViewBuilder : UIViewBuilder
    {
        /// <summary>
        /// Holds each component that received BeginInit, in registration order, so that Finish ends
        /// them in that same order.
        /// </summary>
        private readonly IList<ISupportInitialize> _initialize = new List<ISupportInitialize>();

        public WinFormsViewBuilder(UIView view, UIPlatform platform, UIViewModelResolverSettings settings)
            : base(view, platform, settings)
        {
        }

        public override void RegisterControl(object control)
        {
            base.RegisterControl(control);

            var instance = WinFormsControlManager.GetAsControl(control);

            // Initialize
            var initialize = control as ISupportInitialize ?? instance as ISupportInitialize;
            // The registered object is tried first and the converted instance only as a fallback,
            // so each registration calls BeginInit on at most one object.
            if (initialize != null)
            {
                initialize.BeginInit();
                _initialize.Add(initialize);
            }

            // Suspend
            if (WinFormsControlManager.Default.SuspendLayout(control))
                View.SuspendControls.Add(control);

            // Actions
            if (!(control is IPlaceholderControl || control is ILayoutControl || control is IWindow || instance is ILayoutControl))
            {
                // Placeholders, layouts and windows are skipped above. Every other control has its
                // GotFocus and LostFocus events mapped to the special focus action names.
                AddActionBinding(instance, nameof(Control.GotFocus), SpecialActionsNames.GotFocus);
                AddActionBinding(instance, nameof(Control.LostFocus), SpecialActionsNames.LostFocus);
            }
        }

        public override void Finish()
        {
            base.Finish();

            // EndInit runs after base.Finish, so the base builder's finishing work happens while
            // the components are still in their initializing state.
            foreach (var initialize in _initialize)
                initialize.EndInit();
        }
    }
}
