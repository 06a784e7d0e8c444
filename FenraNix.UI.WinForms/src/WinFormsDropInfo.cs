/*
 * Exposes a WinForms drag-and-drop payload through the framework's drop info. The pressed mouse
 * buttons and modifier keys are read from the event's KeyState bits, and data access passes
 * straight to the IDataObject.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using FenraNix.UI.Drawing;

namespace FenraNix.UI.WinForms
{
    public class WinFormsDropInfo : UIDropInfo
    {
        private readonly IDataObject _data;

        public override IList<string> DataFormats { get; }

        public WinFormsDropInfo(DragEventArgs e)
            : this(e.Data)
        {
            // KeyState bits are 1 left, 2 right and 16 middle button; 4 Shift, 8 Ctrl and 32 Alt.
            // For example, 9 gives Left and Control.
            if ((e.KeyState & 1) != 0)
                PressedMouseKeys |= UIMouseKey.Left;
            if ((e.KeyState & 2) != 0)
                PressedMouseKeys |= UIMouseKey.Right;
            if ((e.KeyState & 16) != 0)
                PressedMouseKeys |= UIMouseKey.Middle;

            if ((e.KeyState & 4) != 0)
                PressedKeys |= UIKey.Shift;
            if ((e.KeyState & 8) != 0)
                PressedKeys |= UIKey.Control;
            if ((e.KeyState & 32) != 0)
                PressedKeys |= UIKey.Alt;
        }

        public WinFormsDropInfo(IDataObject data)
        {
            _data = data ?? throw new ArgumentNullException(nameof(data));
            // The format list is read once here, so it reflects the data at construction time.
            DataFormats = _data.GetFormats();
        }

        public override object GetData(string format)
        {
            return _data.GetData(format);
        }
        public override object GetData(Type type)
        {
            return _data.GetData(type);
        }
        public override bool HasData(string format)
        {
            return _data.GetDataPresent(format);
        }
        public override bool HasData(Type type)
        {
            return _data.GetDataPresent(type);
        }
    }
}
