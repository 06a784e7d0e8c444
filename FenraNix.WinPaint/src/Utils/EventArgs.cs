/*
 * Event arguments that carry one read-only value of type T; when T is a class type, a null value
 * is rejected in the constructor.
 */
using System;

namespace FenraNix.Utils
{
    internal class EventArgs<T> : EventArgs
    {
        public T Value { get; }

        public EventArgs(T value)
        {
            if (typeof(T).IsClass)
                Guard.ArgumentNotNull(value, nameof(value));

            Value = value;
        }
    }


}
