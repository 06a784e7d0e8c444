// Plain stand-in for DevExpress v19.2 WinForms (not served here): DevExpress.LookAndFeel.
using System;
using System.Drawing;

namespace DevExpress.LookAndFeel
{
    /// <summary>The active skin of a control or of the application (Default).</summary>
    public class UserLookAndFeel
    {
        internal const string DefaultSkinName = "DevExpress Style";
        private string _skinName = DefaultSkinName;
        private Color _skinMaskColor;

        public static UserLookAndFeel Default { get; } = new UserLookAndFeel();

        public event EventHandler StyleChanged;

        public string SkinName
        {
            get => _skinName;
            set
            {
                if (_skinName == value) return;
                _skinName = value;
                StyleChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public Color SkinMaskColor
        {
            get => _skinMaskColor;
            set
            {
                if (_skinMaskColor == value) return;
                _skinMaskColor = value;
                StyleChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
