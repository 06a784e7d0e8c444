/*
 * Turns a client person's 'É'-separated phone and e-mail strings into contact items; unlike the
 * client view, it yields no website entries. The work runs lazily, when the iterator is
 * enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenraNix.UI.Annotations;
using VPhone.Models;
using VPhone.ResourcesClasses;
using FenraNix.UI;

namespace VPhone.ViewModels.Object.ClientPerson
{
    [UIDisplay(typeof(ClientPersonNames))]
    public class ClientPersonContactViewModel : UIContactViewModel<ClientPersonModel>
    {
        protected override IEnumerable<UIContactViewModelItem> GetItems()
        {
            var model = Model;

            if (model.PhoneNumbers != null)
            {
                // Empty pieces are dropped and each number is formatted for display, so "111ÉÉ222"
                // gives two items.
                var pns = model.PhoneNumbers.Split(new[] { 'É' }, StringSplitOptions.RemoveEmptyEntries).ToList().Select(x => VPhone.Logic.PhoneNumberHelper.FormatDisplayNumber(x)).ToArray();

                // Each phone item's identity is marked ClientPerson and named from the model
                // itself, so no parent view model is needed.
                foreach (var phoneNumber in pns)
                    yield return new UIContactViewModelItem("PhoneNumber", ContactType.PhoneNumber, new IdentityModel
                    {
                        Type = IdentityType.ClientPerson,
                        Name = model.Name,
                        ID = model.ID,
                        Number = phoneNumber
                    });
            }

            if (model.EmailAddresses != null)
            {
                var eds = model.EmailAddresses.Split(new[] { 'É' }, StringSplitOptions.RemoveEmptyEntries);

                foreach (var ed in eds)
                    yield return new UIContactViewModelItem("EmailAddress", ContactType.Email, ed);
            }
        }
    }
}
