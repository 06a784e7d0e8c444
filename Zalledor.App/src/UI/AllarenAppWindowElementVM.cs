/*
 * Gives view models a PropertyChanged event and a SetValue helper. SetValue writes a backing field
 * and notifies only when the value differs under the type's default equality comparer.
 */
using System;
using System.Collections.Generic;
using FenraNix.DB.Logic;
using System.Runtime.CompilerServices;
using Zalledor.Logic;
using System.ComponentModel;
using Zalledor.UI;
using Zalledor.App.Commands;
using FenraNix.UI.ComponentModel;
using Zalledor.Security;

namespace Zalledor.App.UI
{
    class AllarenAppWindowElementVM : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string member = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(member));
        }
        protected bool SetValue<T>(ref T field, T value, [CallerMemberName] string member = null)
        {
            // When the values are equal, the field is left untouched and the method returns false,
            // so callers can tell whether anything changed. For reference types this uses Equals,
            // so an equal but distinct object is not stored.
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                OnPropertyChanged(member);
                return true;
            }

            return false;
        }
    }
}
