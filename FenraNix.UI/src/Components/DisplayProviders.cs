using System;
using System.Collections.Generic;
using FenraNix.UI.ComponentModel;

namespace FenraNix.UI.Components
{
    /// <summary>
    /// Display names of values: an enum value's UI display name, else the value's text.
    /// </summary>
    public class DefaultDisplayProvider : IDisplayProvider
    {
        public string GetName(object value)
        {
            if (value is Enum)
                return UIMemberDisplayDescriptorProvider.GetDescriptorForEnumValue(value)?.DisplayName ?? value.ToString();
            return value?.ToString();
        }
    }
}

namespace FenraNix.UI
{
    /// <summary>
    /// The icons of enum values (their UIIcon attribute), read once per value.
    /// </summary>
    public class EnumIconCache
    {
        private readonly Dictionary<object, object> _icons = new Dictionary<object, object>();

        public object GetEnumIcon(object value)
        {
            if (value == null)
                return null;
            lock (_icons)
            {
                if (!_icons.TryGetValue(value, out var icon))
                    _icons[value] = icon = UIMemberDisplayDescriptorProvider.GetDescriptorForEnumValue(value)?.GetImage();
                return icon;
            }
        }
    }

    /// <summary>
    /// Shows a message no window handles: an error with its exception through the exception
    /// handler, any other message in the app context's message box.
    /// </summary>
    public class DefaultMessageHandler : IMessageHandler
    {
        public void HandleMessage(object context, UIMessage message)
        {
            var appContext = UIAppContext.Current;
            if (appContext == null)
                return;
            if (message.Exception != null)
                appContext.ShowExceptionAsync(context, message.Exception);
            else
                appContext.ShowConfirmationAsync(string.IsNullOrEmpty(message.Title) ? message.Message : message.Title + "\n\n" + message.Message);
        }
    }
}
