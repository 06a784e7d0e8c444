/*
 * Subclasses override OnApply to commit the model and override the Has...Button properties to hide
 * buttons, in which case the matching Can method returns UnavailableHidden. The buttons sit at the
 * bottom in the order 1000, 1001 and 1002 given by their attributes, with OK as the primary one.
 */
using System.ComponentModel;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using FenraNix.UI.Windows;

namespace Zalledor.UI.Controllers
{
    /// <summary>
    /// Controller of a view model's window with the OK, Apply and Cancel buttons; OK and Apply
    /// call <see cref="OnApply"/>, OK and Cancel close the window with their result.
    /// </summary>
    public abstract class AllarenController<T> where T : class
    {
        protected virtual bool HasOkButton => true;
        protected virtual bool HasApplyButton => true;
        protected virtual bool HasCancelButton => true;

        protected virtual void OnApply(T model)
        {
        }

        [DisplayName("OK")]
        [UICommand(UICommandSection.Bottom, UICommandBehavior.Primary, UIKey.None, 1000)]
        public void Ok(T model)
        {
            OnApply(model);
            // OnApply runs first, so if it throws, Close is not reached and the window stays open.
            Close(model, true);
        }
        public IUICommandStatus CanOk(T model) => HasOkButton ? UICommandStatus.Available : UICommandStatus.UnavailableHidden;

        [DisplayName("Apply")]
        [UICommand(UICommandSection.Bottom, 1001)]
        public void Apply(T model) => OnApply(model);
        public IUICommandStatus CanApply(T model) => HasApplyButton ? UICommandStatus.Available : UICommandStatus.UnavailableHidden;

        [DisplayName("Cancel")]
        [UICommand(UICommandSection.Bottom, 1002)]
        public void Cancel(T model) => Close(model, false);
        public IUICommandStatus CanCancel(T model) => HasCancelButton ? UICommandStatus.Available : UICommandStatus.UnavailableHidden;

        private static void Close(T model, bool result)
        {
            // The window is looked up by the model it shows as its context; when none is found,
            // nothing is closed and no result is set.
            var window = UIManager.FindWindowByContext(model);
            if (window == null)
                return;

            window.Result = result;
            window.Close();
        }
    }
}
