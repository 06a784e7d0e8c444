/*
 * Turns a client's packed contact strings into contact items for the UI: phone numbers, e-mail
 * addresses and website addresses, where each field holds a list separated by the character 'É'.
 * GetItems is an iterator, so Model is read and the splitting and formatting run only when the
 * items are enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenraNix.UI.Annotations;
using VPhone.Models;
using VPhone.ResourcesClasses;
using FenraNix.UI;

namespace VPhone.ViewModels.Object.Client
{
    [UIDisplay(typeof(ClientNames))]
    public class ClientContactViewModel : UIContactViewModel<ClientModel>
    {
        protected override IEnumerable<UIContactViewModelItem> GetItems()
        {
            var model = Model;

            if (model.PhoneNumbers != null)
            {
                // Empty pieces are dropped, so "123ÉÉ456É" yields two numbers. Each number goes
                // through FormatDisplayNumber before it is wrapped.
                var pns = model.PhoneNumbers.Split(new[] { 'É' }, StringSplitOptions.RemoveEmptyEntries).ToList().Select(x => VPhone.Logic.PhoneNumberHelper.FormatDisplayNumber(x)).ToArray();

                // Each phone item carries an IdentityModel that ties the number back to this
                // client. Its name is read from the ClientViewModel ancestor's identity text, so
                // this view model expects to sit under a ClientViewModel.
                foreach (var phoneNumber in pns)
                    yield return new UIContactViewModelItem("PhoneNumber", ContactType.PhoneNumber, new IdentityModel
                    {
                        Type = IdentityType.Client,
                        Name = GetParent<ClientViewModel>().General.General.Identity.ToString(),
                        ID = model.ID,
                        Number = phoneNumber
                    });
            }

            if (model.EmailAddresses != null)
            {
                // E-mail and website entries are passed on as the raw split strings, without
                // formatting.
                var eds = model.EmailAddresses.Split(new[] { 'É' }, StringSplitOptions.RemoveEmptyEntries);

                foreach (var ed in eds)
                    yield return new UIContactViewModelItem("EmailAddress", ContactType.Email, ed);
            }

            if (model.WebsiteAddress != null)
            {
                var eds = model.WebsiteAddress.Split(new[] { 'É' }, StringSplitOptions.RemoveEmptyEntries);

                foreach (var ed in eds)
                    yield return new UIContactViewModelItem("WebsiteAddress", ContactType.WebAddress, ed);
            }
        }
    }
}
