/*
 * Tree of menu entries for the flowchart editor, made of named items and named groups; each item
 * carries an element Type and an optional default value. Group derives from this class, so each
 * group keeps its own list and can hold items and further groups. GetAllItems walks the tree and
 * returns only the items, flattened.
 */
using System.Collections.Generic;
using System.Drawing;

namespace Zalledor.Controls.Flowchart
{
    public class FlowchartEditorMenuDefinition
    {
        public IEnumerable<ItemBase> Items => m_items;

        /// <summary>
        /// Only the name is set; Icon stays null unless the caller sets it on the returned group,
        /// which is also where that group's items are added.
        /// </summary>
        public Group AddGroup(string name)
        {
            var ret = new Group();
            ret.Name = name;
            m_items.Add(ret);

            return ret;
        }
        public Item AddItem(Item item)
        {
            m_items.Add(item);
            return item;
        }
        public Item AddItem(string name, System.Type type)
        {
            var ret = new Item();
            ret.Name = name;
            ret.Type = type;
            return AddItem(ret);
        }
        public Item AddItem(string name, System.Type type, object defaultValue)
        {
            var ret = new Item();
            ret.Name = name;
            ret.Type = type;
            ret.DefaultValue = defaultValue;
            return AddItem(ret);
        }

        public IEnumerable<Item> GetAllItems()
        {
            return GetAllItems(m_items);
        }
        /// <summary>
        /// Walks depth-first in insertion order: for [A, Group(B, C), D] it returns A, B, C, D.
        /// Groups themselves are left out, and a new list is built on each call.
        /// </summary>
        private static IEnumerable<Item> GetAllItems(List<ItemBase> items)
        {
            var ret = new List<Item>();
            foreach (var item in items)
            {
                if (item is Group)
                {
                    ret.AddRange((item as Group).GetAllItems());
                }
                else
                {
                    ret.Add((item as Item));
                }
            }

            return ret;
        }

        readonly List<ItemBase> m_items = new List<ItemBase>();


        public sealed class Group : FlowchartEditorMenuDefinition, ItemBase
        {
            public string Name { get; set; }
            public Image Icon { get; set; }
        }
        public sealed class Item : ItemBase
        {
            public string Name { get; set; }
            public Image Icon { get; set; }
            public System.Type Type { get; set; }
            public object DefaultValue { get; set; }
        }

        public interface ItemBase
        {
            string Name { get; }
            Image Icon { get; }
        }
    }

}
