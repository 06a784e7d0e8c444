/*
 * Marks an element type and records its default controller type, falling back to ElementController
 * when none is given.
 */
using System;

namespace Zalledor.Controls.Flowchart
{
    public class ElementAttribute : Attribute
    {
        public Type DefaultController { get; set; }

        public ElementAttribute(Type defaultController = null)
        {
            DefaultController = defaultController != null ? defaultController : typeof(ElementController);
        }
    }
}
