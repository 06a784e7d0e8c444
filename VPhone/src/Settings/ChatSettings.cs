/*
 * Chat section of the persisted settings; LastUsedDateTime reads as DateTime.MinValue until a
 * value is stored.
 */
using System;

namespace VPhone.Settings
{
    [Serializable]
    public class ChatSettings
    {
        public DateTime LastUsedDateTime { get; set; } = DateTime.MinValue;
    }
}
