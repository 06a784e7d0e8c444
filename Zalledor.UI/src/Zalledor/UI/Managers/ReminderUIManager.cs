using System;
using Zalledor.UI;

namespace Zalledor.Services.Messaging
{
    /// <summary>
    /// The reminders screen; it is not part of this program yet.
    /// </summary>
    public static class ReminderUIManager
    {
        public static void Show(DateTime date) => NotAvailable.Show("Reminders");
    }
}
