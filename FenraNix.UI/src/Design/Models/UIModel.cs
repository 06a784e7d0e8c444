using System;
using System.Collections.Generic;
using System.Linq;
using FenraNix.UI.Annotations;
using FenraNix.UI.Design.Descriptors;

namespace FenraNix.UI.Design.Models
{
    /// <summary>
    /// A view model read by the model resolver: its members as properties, its commands (from its
    /// own methods and its controllers') and the window it asks for.
    /// </summary>
    public partial class UIModel
    {
        public object Instance { get; }
        public Type Type => Instance.GetType();
        public List<UIModelController> Controllers { get; } = new List<UIModelController>();
        public List<UIProperty> Properties { get; } = new List<UIProperty>();
        /// <summary>
        /// Every command of the view, in the order found; the view resolver sorts them by section
        /// and order.
        /// </summary>
        public List<UIElementCommand> MenuElements { get; } = new List<UIElementCommand>();
        public string Caption { get; set; }
        public UIWindowType WindowType { get; set; }
        public UIWindowLayoutAttribute Layout { get; set; }

        public UIModel(object instance)
        {
            Instance = instance ?? throw new ArgumentNullException(nameof(instance));
        }

        public UIProperty FindProperty(string name) => Properties.FirstOrDefault(x => x.Name == name);
        /// <summary>
        /// None for no name (a list's menu commands have none: a list naming no Add took another's).
        /// </summary>
        public UIElementCommand FindCommand(string name) => name == null ? null : MenuElements.FirstOrDefault(x => x.Name == name);
    }

    /// <summary>
    /// An object whose public methods serve the view: the view model itself or a UIController.
    /// Controller methods receive the view model when they take one argument.
    /// </summary>
    public class UIModelController
    {
        private readonly UIModel _model;

        public object Instance { get; }
        public Type Type => Instance.GetType();
        /// <summary>
        /// The commands bound to this controller.
        /// </summary>
        public List<UIElementCommand> Items => _model.MenuElements.Where(x => x.Controller == this).ToList();

        public UIModelController(UIModel model, object instance)
        {
            _model = model;
            Instance = instance;
        }
    }
}
