/*
 * Base class for behaviour per element type, where every hook has a default: saving does nothing,
 * details edit the value as text in a dialog, any two handles may connect, new values are null,
 * and conversions use ToString or pass the string through. The static constructor builds one
 * shared DefaultController instance.
 */
using Zalledor.Controls.Flowchart.Controllers;
using Zalledor.Controls.Flowchart.Dialogs;
using Zalledor.UI.Forms;
using System.Windows.Forms;

namespace Zalledor.Controls.Flowchart
{
    public abstract class ElementController
    {
        public static ElementController DefaultController { get; private set; }

        static ElementController()
        {
            DefaultController = new DefaultController();
        }

        public virtual void OnSave(IElementData data)
        {
        }
        public virtual void OnDetails(IElementData data)
        {
            TextValueEdit f = new TextValueEdit();
            f.Text = GetTitle();
            // A null value is shown as empty text. After OK the value becomes a string, whatever
            // its type was before.
            f.Value = data.Value != null ? data.Value.ToString() : "";
            if (f.SafeShowDialog() == DialogResult.OK)
            {
                data.Value = f.Value;
            }
        }
        public virtual string GetTitle()
        {
            return null;
        }
        /// <summary>
        /// Falls back to the parameterless title, which is null in this base class.
        /// </summary>
        public virtual string GetTitle(IElementData data)
        {
            return GetTitle();
        }
        public virtual bool CanConnect(ElementConnectorHandler fromHandler, ElementConnectorHandler toHandler)
        {
            return true;
        }
        public virtual bool CreateValue(out object value)
        {
            value = null;
            return true;
        }
        public virtual string ConvertValueToString(object data)
        {
            if (data == null) return null;
            return data.ToString();
        }
        public virtual object ConvertStringToValue(string value)
        {
            return value;
        }
    }
}
