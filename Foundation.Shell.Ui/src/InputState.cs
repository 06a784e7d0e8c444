/*
 * Holds one bindable flag, with Instance as the shared copy; KeyboardNavActive raises
 * PropertyChanged only when its value actually changes, so setting the same value again notifies
 * nobody.
 */
using System.ComponentModel;

namespace Foundation.Shell.Ui
{
    public sealed class InputState : INotifyPropertyChanged
    {
        public static InputState Instance { get; } = new InputState();

        private bool _keyboardNavActive;
        public bool KeyboardNavActive
        {
            get => _keyboardNavActive;
            set
            {
                if (_keyboardNavActive == value) return;
                _keyboardNavActive = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(KeyboardNavActive)));
            }
        }

        public event PropertyChangedEventHandler? PropertyChanged;
        public InputState() { }
    }
}
