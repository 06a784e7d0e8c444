/*
 * Server-side platform that keeps the current app context in an AsyncLocal, so each async flow
 * sees its own context. It resolves image URLs through ResourceUrlProvider, and Initialize hands a
 * new instance and the startup callback to the base class.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using FenraNix.UI.BlazorForms.Utils;

namespace FenraNix.UI.BlazorForms
{
    internal class ServerSideBlazorFormsPlatform : BlazorFormsPlatform
    {
        #region Fields

        private readonly AsyncLocal<BlazorFormsAppContext> _currentAppContext = new AsyncLocal<BlazorFormsAppContext>();

        #endregion

        #region Control

        internal override BlazorFormsAppContext InitializeAppContext()
        {
            // Passing true skips the synchronization-context match. Any context already visible to
            // this flow, whether stored or found through CurrentForSynchContext, therefore blocks
            // a second one.
            if (this.GetCurrentAppContext(true) != null)
                throw new InvalidOperationException("Can not register more then one app context.");

            var appContext = new BlazorFormsAppContext(SynchronizationContext.Current);
            _currentAppContext.Value = appContext;
            return appContext;
        }
        protected override UIAppContext GetCurrentAppContext(bool forPost)
        {
            var appContext = _currentAppContext.Value;
            if (appContext != null)
            {
                // Ordinary lookups accept the stored context only on the synchronization context
                // it was created with; posts accept it from anywhere.
                if (!forPost && appContext.SynchronizationContext != SynchronizationContext.Current)
                    return null;

                return appContext;
            }

            return (BlazorFormsAppContext)UIAppContext.CurrentForSynchContext;
        }
        protected override void EnsureAppContext(UIAppContext appContext)
        {
            _currentAppContext.Value = (BlazorFormsAppContext)appContext;
        }

        protected override string GetResourceImageUrl(UIResourceImage image)
        {
            return ResourceUrlProvider.GetUrl(image);
        }

        #endregion

        #region Initialize

        public static void Initialize(Func<CancellationToken, Task> startupAction)
        {
            InitializeCore(new ServerSideBlazorFormsPlatform(), startupAction);
        }

        #endregion
    }
}
