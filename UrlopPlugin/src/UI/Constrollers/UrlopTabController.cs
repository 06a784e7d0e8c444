/*
 * An empty controller typed to UrlopTabVM, which names it in its UIController attribute.
 */
using Zalledor.UI.Controllers;
using UrlopPlugin.UI.ViewModels;


namespace UrlopPlugin.UI.Constrollers
{
    public class UrlopTabController : AllarenController<UrlopTabVM>
    {
    }
}
