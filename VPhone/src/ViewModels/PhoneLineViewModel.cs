/*
 * Keeps one PhoneLine model for binding, so the phone view model's line commands can reach the
 * underlying line through Model.
 */
using FenraNix.UI.Components;
using VPhone.Framework;
using VPhone.Logic.Voip;
using VPhone.Models;
using VPhone.Commands;

namespace VPhone.ViewModels
{
    /// <summary>
    /// Wraps one phone line for binding.
    /// </summary>
    public class PhoneLineViewModel : MyViewModelBase
    {
        public PhoneLine Model { get; }

        public PhoneLineViewModel(PhoneLine model)
        {
            // A null model is stored as given, with no check.
            this.Model = model;
        }
    }
}
