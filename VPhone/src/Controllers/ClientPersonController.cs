/*
 * Builds the client person view model's type descriptor with an add-phone-number action for each
 * unknown caller identity on the active line. It also opens the client dialog for the person's
 * client through Integration.
 */
using System.Linq;
using System.Windows.Controls;
using FenraNix.UI.Annotations;
using FenraNix.UI.Components;
using FenraNix.UI.ComponentModel;
using FenraNix.UI.Controls;
using FenraNix.UI.Windows;
using VPhone.Data.Allaren;
using VPhone.Models;
using VPhone.ResourcesClasses;
using VPhone.ViewModels.Object.ClientPerson;

namespace VPhone.Controllers
{
    [UIDisplay(typeof(ClientPersonNames))]
    public class ClientPersonController : ICustomTypeDescriptorProvider
    {
        [UIInject]
        public ClientPersonViewModel ViewModel { get; set; }

        /// <summary>
        /// Opens the dialog using the model's ClientID rather than the person's own ID.
        /// </summary>
        public void ShowDialog(ClientPersonViewModel clientPerson)
        {
            Integration.ShowClientAllarenDialog(clientPerson.Model.ClientID);
        }

        public ITypeDescriptor GetTypeDescriptor()
        {
            var builder = new TypeDescriptorBuilder(typeof(ClientPersonViewModel));

            var identities = Program.Voip.ActiveLine.UnKnownIdentities;

            // Unlike the client controller, both branches put the number in the name and add only
            // a phone-number action; for example, number 101 yields AddPhoneNumber_101.
            if (identities.Count() > 1)
            {
                foreach (var identity in identities)
                {
                    // The lambda reads ViewModel when invoked, so the injected view model must be
                    // set before the action runs.
                    var method = DelegateMethodDescriptor.Create(
                        $"AddPhoneNumber_{identity.Number}",
                        () => Integration.ShowClientPersonNewPhoneNumberAllarenDialog(ViewModel.Model.ID, identity.Number));

                    builder.Methods.Add(method);
                }
            }

            else if (identities.Count() == 1)
            {
                var identity = identities.First();

                var method = DelegateMethodDescriptor.Create(
                    $"AddPhoneNumber_{identity.Number}",
                    () => Integration.ShowClientPersonNewPhoneNumberAllarenDialog(ViewModel.Model.ID, identity.Number));

                builder.Methods.Add(method);
            }

            return builder.Create();
        }
    }
}
