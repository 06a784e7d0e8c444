using System;

namespace FenraNix.UI.Controls
{
    /// <summary>
    /// A named place in a control that holds one child (a window's navigation area, for example),
    /// read and written through the given accessors.
    /// </summary>
    public class ControlSectionAccessor
    {
        private readonly Func<object> _getter;
        private readonly Action<object> _setter;

        public string Name { get; }
        public object Content
        {
            get => _getter();
            set => _setter(value);
        }

        public ControlSectionAccessor(string name, Func<object> getter, Action<object> setter)
        {
            Name = name;
            _getter = getter;
            _setter = setter;
        }
    }
}
