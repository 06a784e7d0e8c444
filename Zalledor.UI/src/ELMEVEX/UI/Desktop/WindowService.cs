namespace ELMEVEX.UI.Desktop
{
    /// <summary>
    /// A service that lives with one window (the dynamic window's Services): it is started when
    /// the window is shown and stopped when it closes. Model is the window's view model, Target
    /// its form.
    /// </summary>
    public abstract class WindowService
    {
        public object Model { get; private set; }
        public object Target { get; private set; }
        /// <summary>
        /// The controller the window was opened with, if any.
        /// </summary>
        public object ExplicitController { get; private set; }

        protected abstract void Start();
        protected abstract void Stop();

        internal void Attach(object model, object target, object explicitController)
        {
            Model = model;
            Target = target;
            ExplicitController = explicitController;
            Start();
        }
        internal void Detach()
        {
            Stop();
            Model = null;
            Target = null;
            ExplicitController = null;
        }
    }
}
