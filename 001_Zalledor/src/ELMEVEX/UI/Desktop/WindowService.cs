namespace ELMEVEX.UI.Desktop
{
    /// <summary>
    /// A service that lives with one window (IAppMainWindow.Services): Start hooks it up while the
    /// window runs, Stop unhooks it. Model is the window's view model, Target its form.
    /// </summary>
    public abstract class WindowService
    {
        public object Model { get; protected set; }
        public object Target { get; protected set; }

        protected abstract void Start();
        protected abstract void Stop();
    }
}
