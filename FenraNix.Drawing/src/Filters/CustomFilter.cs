/*
 * Wraps a caller-supplied per-pixel delegate as a filter: each constructor accepts one of three
 * delegate shapes, rejects null through Guard and keeps the delegate as a plain Delegate. Apply
 * tests the stored delegate's runtime type and hands it to the matching Bitmap Process overload,
 * so the bitmap does the pixel traversal.
 */
using System;
using FenraNix.Utils;

namespace FenraNix.Drawing.Filters
{
    public class CustomFilter<T> : IFilter<T>
        where T : unmanaged
    {
        #region Properties

        public Delegate Action { get; }

        #endregion

        #region Constructors

        public CustomFilter(PixelAction<T> action)
        {
            Guard.ArgumentNotNull(action, nameof(action));

            Action = action;
        }
        public CustomFilter(PixelWithIndexAction<T> action)
        {
            Guard.ArgumentNotNull(action, nameof(action));

            Action = action;
        }
        public CustomFilter(PixelWithLocationAction<T> action)
        {
            Guard.ArgumentNotNull(action, nameof(action));

            Action = action;
        }

        #endregion

        #region Apply

        public void Apply(Bitmap<T> bitmap)
        {
            if (Action is PixelAction<T> pa)
                bitmap.Process(pa);

            else if (Action is PixelWithIndexAction<T> pia)
                bitmap.Process(pia);

            else if (Action is PixelWithLocationAction<T> pla)
                bitmap.Process(pla);

            else
                throw new NotSupportedException();
        }

        #endregion
    }
}
