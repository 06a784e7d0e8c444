namespace FenraNix.UI
{
    /// <summary>
    /// A view model shown with the controller given here instead of its UIController.
    /// </summary>
    public class UIModelContext
    {
        public object ViewModel { get; }
        public object Controller { get; }

        public UIModelContext(object viewModel, object controller)
        {
            ViewModel = viewModel;
            Controller = controller;
        }
    }
}
