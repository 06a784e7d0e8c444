using System;
using System.Collections.Generic;

namespace FenraNix.UI
{
    [Flags]
    public enum UIMouseKey
    {
        None = 0,
        Left = 1,
        Right = 2,
        Middle = 4
    }

    /// <summary>
    /// What is being dropped on a control: its data formats and the keys held down.
    /// </summary>
    public abstract class UIDropInfo
    {
        public abstract IList<string> DataFormats { get; }
        public UIMouseKey PressedMouseKeys { get; protected set; }
        public UIKey PressedKeys { get; protected set; }
        /// <summary>
        /// The index in the source of the row dropped on; null off the rows.
        /// </summary>
        public int? DestinationIndex { get; set; }

        public abstract object GetData(string format);
        public abstract object GetData(Type type);
        public abstract bool HasData(string format);
        public abstract bool HasData(Type type);
    }
}
