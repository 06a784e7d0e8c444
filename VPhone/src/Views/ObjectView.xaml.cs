/*
 * A control that hosts DV_View. ShowModel turns an IdentityModel or TypeAndID into a view through
 * IdentityViewManager and installs it as the view context. When phone calls change on the active
 * line, the displayed UIViewModel refreshes all bindings. VoipLinkResolver turns link data into
 * actions that place calls.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Web;

using FenraNix.UI.Components;

using VPhone.Models;
using VPhone.ViewModels;

namespace VPhone.Views
{
    /// <summary>
    /// Interaction logic for ObjectView.xaml
    /// </summary>
    public partial class ObjectView : UserControl
    {
        public ObjectView()
        {
            InitializeComponent();
            this.DV_View.ForeColor = System.Drawing.Color.Black;

            // The handler is attached once, only if a Voip instance with an active line exists
            // when the control is constructed.
            if (Program.Voip != null && Program.Voip.ActiveLine != null)
            {
                Program.Voip.ActiveLine.PhoneCallsChanged += (s, e) =>
                {
                    // Nothing is refreshed when there is no view context or its model is not a
                    // UIViewModel.
                    var model = this.DV_View.ViewContext?.ViewModel as UIViewModel;
                    if (model != null)
                        model.CallPropertyChanged();
                };
            }
        }

        public void ShowModel(object parameter)
        {
            if (parameter is IdentityModel)
            {
                var model = (IdentityModel)parameter;
                // Unknown identities leave the current view unchanged.
                if (model.IsUnknown)
                    return;
                // Type and ID are read with .Value, so both must be set on a known identity.
                parameter = IdentityViewManager.CreateView(new Logic.TypeAndID(model.Type.Value, model.ID.Value));
            }
            else if (parameter is Logic.TypeAndID)
                parameter = IdentityViewManager.CreateView((Logic.TypeAndID)parameter);

            // Any other parameter type is passed to the context unchanged.
            this.DV_View.ViewContext = new FenraNix.UI.UIModelContext(parameter, null);
        }
    }

    public class VoipLinkResolver : ILinkResolver
    {
        public FenraNix.UI.UIAction Resolve(object linkData)
        {
            // Blank or whitespace-only strings produce no action.
            if (linkData is string && string.IsNullOrWhiteSpace((string)linkData))
                return null;

            // The Voip instance is captured, so a returned action calls the instance read here.
            // For example, "123" yields an action running voip.Call("123").
            var voip = Program.Voip;
            if (voip != null)
            {
                if (linkData is string)
                    return FenraNix.UI.UICommand.Action(() => voip.Call((string)linkData));

                if (linkData is IdentityModel)
                    return FenraNix.UI.UICommand.Action(() => voip.Call((IdentityModel)linkData));
            }
            // Also null when there is no Voip instance or the link data is neither a string nor an
            // IdentityModel.
            return null;
        }
    }
}
