/*
 * Picks the WPF data template for a phone-call view model by its runtime type, returning one of
 * three templates that are assigned from outside; any other item, including null, throws
 * NotImplementedException.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using VPhone.ViewModels;

namespace VPhone.Selectors
{
    class PhoneCallDateTemplateSelector : DataTemplateSelector
    {
        public DataTemplate StandardPhoneCallDataTemplate { get; set; }
        public DataTemplate ConferencePhoneCallDataTemplate { get; set; }
        public DataTemplate SecretaryPhoneCallDataTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The checks run in this order, so an item matching more than one type gets the first
            // match's template.
            if (item is StandardPhoneCallViewModel)
                return StandardPhoneCallDataTemplate;
            if (item is SecretaryPhoneCallViewModel)
                return SecretaryPhoneCallDataTemplate;
            if (item is ConferencePhoneCallViewModel)
                return ConferencePhoneCallDataTemplate;

            throw new NotImplementedException();
        }
    }
}
