using Zalledor.UI.Controllers;
using ReklamacjePlugin.UI.VM;

namespace ReklamacjePlugin.UI.Controllers
{
    /// <summary>
    /// Controller ustawiania rozwiązań
    /// </summary>
    public class SetSolutionController : AllarenController<SetSolutionVM>
    {
        /// <summary>
        /// Widok tylko z przyciskiem Ok
        /// </summary>
        protected override bool HasOkButton => true;
        /// <summary>
        /// Only Ok is offered, so the dialog has neither a Cancel nor an Apply button.
        /// </summary>
        protected override bool HasCancelButton => false;
        protected override bool HasApplyButton => false;
    }
}
