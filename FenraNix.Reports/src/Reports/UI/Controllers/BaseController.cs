/*
 * Declares three string properties that always return null and only carry attributes for group,
 * layout order and command section; derived controllers put commands in a group by its property
 * name.
 */
using FenraNix.UI;
using FenraNix.UI.Annotations;

namespace FenraNix.Reports.UI.Controllers
{
    class BaseController
    {
        [UIGroup]
        [UILayout(7)]
        [UICommandSection(UICommandSection.Both)]
        public string General => null;

        [UIGroup]
        [UILayout(10)]
        [UICommandSection(UICommandSection.Both)]
        public string Reports => null;

        [UIGroup]
        [UILayout(13)]
        [UICommandSection(UICommandSection.Both)]
        public string Dictionaries => null;
    }
}
