/*
 * Supplies the UI framework with a type descriptor for the client view model, adding action
 * methods for each unknown caller identity on the active VoIP line. It also opens the client
 * dialog through Integration.
 */
using System.Linq;
using FenraNix.UI.Annotations;
using FenraNix.UI.Components;
using FenraNix.UI.ComponentModel;
using FenraNix.UI.Controls;
using VPhone.Data.Allaren;
using VPhone.Models;
using VPhone.ResourcesClasses;
using VPhone.ViewModels.Object.Client;

namespace VPhone.Controllers
{
    [UIDisplay(typeof(ClientNames))]
    public class ClientController : ICustomTypeDescriptorProvider
    {
        /// <summary>
        /// Set by the framework's injection; the action lambdas read it when invoked, so it must be
        /// assigned before any action runs.
        /// </summary>
        [UIInject]
        public ClientViewModel ViewModel { get; set; }

        public ITypeDescriptor GetTypeDescriptor()
        {
            var builder = new TypeDescriptorBuilder(typeof(ClientViewModel));

            var identities = Program.Voip.ActiveLine.UnKnownIdentities;

            // With several identities, each one gets two grouped actions named by its number; for
            // example, numbers 101 and 102 produce AddPhoneNumber_101, AddPerson_101,
            // AddPhoneNumber_102 and AddPerson_102.
            if (identities.Count() > 1)
            {
                foreach (var identity in identities)
                {
                    var method = DelegateMethodDescriptor.Create(
                        $"AddPhoneNumber_{identity.Number}",
                        () => Integration.ShowClientNewPhoneNumerAllarenDialog(ViewModel.Model.ID, identity.Number),
                        new[] { new UIGroupAttribute() });

                    builder.Methods.Add(method);

                    var method2 = DelegateMethodDescriptor.Create(
                        $"AddPerson_{identity.Number}",
                        () => Integration.ShowClientPersonCreateAllarenDialog(ViewModel.Model.ID, identity.Number),
                        new[] { new UIGroupAttribute() });

                    builder.Methods.Add(method2);
                }
            }

            else if (identities.Count() == 1)
            {
                // A single identity gets the plain names AddPhoneNumber and AddPerson with no
                // group attribute. With no identities, only the base descriptor is returned.
                var identity = identities.First();

                var method = DelegateMethodDescriptor.Create(
                    "AddPhoneNumber",
                    () => Integration.ShowClientNewPhoneNumerAllarenDialog(ViewModel.Model.ID, identity.Number));

                builder.Methods.Add(method);

                var method2 = DelegateMethodDescriptor.Create(
                    "AddPerson",
                    () => Integration.ShowClientPersonCreateAllarenDialog(ViewModel.Model.ID, identity.Number));

                builder.Methods.Add(method2);
            }

            return builder.Create();
        }

        public void ShowDialog(ClientViewModel client)
        {
            Integration.ShowClientAllarenDialog(client.Model.ID);
        }
    }

}
