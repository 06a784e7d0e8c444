/*
 * Serializable network settings: a local IP plus port-range bounds that default to 5700 and 5750,
 * with no IP set.
 */
using System;

namespace VPhone.Settings
{
    [Serializable]
    public class PhoneSettings
    {
        public string LocalIP { get; set; }
        public Int32 MinPort { get; set; }
        public Int32 MaxPort { get; set; }

        public PhoneSettings()
        {
            MinPort = 5700;
            MaxPort = 5750;
        }
    }
}
