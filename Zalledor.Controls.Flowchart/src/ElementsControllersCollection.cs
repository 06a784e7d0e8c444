/*
 * Maps element types to a controller and a uniqueness flag. Entries come from explicit Set calls,
 * or GetItem creates and caches them lazily as non-unique, using the DefaultController type named
 * in the type's ElementAttribute. A type with neither has no entry: GetController then returns the
 * shared default controller, and IsUnique returns false.
 */
using Zalledor.Controls.Flowchart.Controllers;
using System;
using System.Collections.Generic;

namespace Zalledor.Controls.Flowchart
{
    public class ElementsControllersCollection
    {
        /// <summary>
        /// A private implementation of the public interface, so callers can read an entry but
        /// cannot change it.
        /// </summary>
        private class ItemIMP : Item
        {
            public ElementController Controller
            {
                get;
                set;
            }
            public bool IsUnique
            {
                get;
                set;
            }
        }
        public interface Item
        {
            ElementController Controller
            {
                get;
            }
            bool IsUnique
            {
                get;
            }
        }
        Dictionary<Type, ItemIMP> m_items = new Dictionary<Type, ItemIMP>();


        /// <summary>
        /// Without a controller, it builds one from the attribute and throws if none is declared.
        /// Dictionary.Add throws if the type already has an entry, including one cached by an
        /// earlier lookup. Call Set before any GetItem, Contains, GetController or IsUnique call
        /// for that type.
        /// </summary>
        public Item Set(Type elementType, ElementController controller = null, bool isUnique = false)
        {
            if (controller == null)
            {
                controller = CreateController(elementType);
                if (controller == null)
                {
                    throw new ArgumentNullException();
                }
            }
            var item = new ItemIMP { Controller = controller, IsUnique = isUnique };
            m_items.Add(elementType, item);

            return item;
        }

        public Item GetItem(Type elementType)
        {
            ItemIMP value;
            if (m_items.TryGetValue(elementType, out value)) return value;

            var controller = CreateController(elementType);
            if (controller != null)
            {
                return Set(elementType, controller);
            }
            return null;
        }

        /// <summary>
        /// Like every lookup here, this can create and cache an entry as a side effect.
        /// </summary>
        public bool Contains(Type elementType)
        {
            return GetItem(elementType) != null;
        }
        public ElementController GetController(Type elementType)
        {
            var item = GetItem(elementType);
            return item == null ? ElementController.DefaultController : item.Controller;
        }
        public bool IsUnique(Type elementType)
        {
            var item = GetItem(elementType);
            return item != null && item.IsUnique;
        }


        private ElementController CreateController(Type elementType)
        {
            ElementController c = null;
            ElementAttribute ea = null;
            // Passing false ignores attributes declared on base types, and only the first
            // ElementAttribute found is used.
            var attrib = elementType.GetCustomAttributes(typeof(ElementAttribute), false);
            if (attrib != null && attrib.Length > 0) ea = (ElementAttribute)attrib[0];
            if (ea != null && ea.DefaultController != null)
            {
                c = (ElementController)Activator.CreateInstance(ea.DefaultController);
            }
            return c;
        }
    }
}
