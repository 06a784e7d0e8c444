/*
 * Editor-hidden, obsolete factory for DynamicListSource; the overload taking a parameterless
 * provider wraps it in a lambda that ignores the model.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace FenraNix.UI.WinForms.Collections
{
    [Obsolete]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class DynamicListSourceHelper
    {
        public static DynamicListSource<T> CreateModelDynamicDataSource<T>(T model, Func<IEnumerable> listProvider, params Func<T, object>[] listRefreshProperties) where T : INotifyPropertyChanged
        {
            return CreateModelDynamicDataSource(model, x => listProvider(), listRefreshProperties);
        }
        /// <summary>
        /// Passes the params array on unchanged, so a call with no selectors hands the constructor
        /// an empty array.
        /// </summary>
        public static DynamicListSource<T> CreateModelDynamicDataSource<T>(T model, Func<T, IEnumerable> listProvider, params Func<T, object>[] listRefreshProperties) where T : INotifyPropertyChanged
        {
            return new DynamicListSource<T>(model, listProvider, listRefreshProperties);
        }
    }
}
