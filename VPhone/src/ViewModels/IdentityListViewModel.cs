/*
 * A list view model for one identity type. It hands the table settings to the list base and lazily
 * creates a command that opens object cards for that type.
 */
using System;

using VPhone.Data;
using VPhone.Settings;
using VPhone.Commands;
using VPhone.Models;

namespace VPhone.ViewModels
{
    public class IdentityListViewModel : ListViewModel
    {
        private readonly IdentityType m_type;
        private System.Windows.Input.ICommand _openCardCommand;

        public IdentityType Type { get { return this.m_type; } }
        public System.Windows.Input.ICommand OpenCardCommand
        {
            // The command is built on first read and cached, so every later read returns the same
            // instance.
            get { return _openCardCommand ?? (_openCardCommand = new Commands.OpenObjectCardCommand(this.m_type)); }
        }

        public IdentityListViewModel(IdentityType type, TableSettings settings)
            : base(settings)
        {
            this.m_type = type;
        }
    }
}
