/*
 * WinForms extensions that turn IconManager entries into a Bitmap, an Icon or native GDI handles.
 * A lookup by name goes through the manager's indexer, then picks one instance of the wanted size
 * from the item's instances; it matches the size exactly unless the caller passes a search mode.
 * The instance extensions then convert that instance's image.
 */
using System.ComponentModel;
using System.Drawing;
using FenraNix.UI.Drawing;

namespace FenraNix.UI.WinForms.Drawing
{
    public static class IconManagerExtensions
    {
        // By name

        public static Bitmap GetImage(this IconManager manager, string name, UIIconSize size)
        {
            // Returns null rather than throwing when no item has the name or the item has no
            // instance of exactly this size.
            var iconItem = manager[name];
            if (iconItem == null)
                return null;

            var instance = iconItem.Instances.Find(size, IconSizeSerachMode.Exactly);
            if (instance == null)
                return null;

            return instance.GetBitmap();
        }
        /// <summary>
        /// Same lookup as the overload above, but the caller's search mode goes to Find instead of
        /// Exactly.
        /// </summary>
        public static Bitmap GetImage(this IconManager manager, string name, UIIconSize size, IconSizeSerachMode searchMode)
        {
            var iconItem = manager[name];
            if (iconItem == null)
                return null;

            var instance = iconItem.Instances.Find(size, searchMode);
            if (instance == null)
                return null;

            return instance.GetBitmap();
        }

        /// <summary>
        /// Icon counterpart of GetImage: the same lookup and null results, with the instance
        /// converted through its GetIcon extension.
        /// </summary>
        public static Icon GetIcon(this IconManager manager, string name, UIIconSize size)
        {
            var iconItem = manager[name];
            if (iconItem == null)
                return null;

            var instance = iconItem.Instances.Find(size, IconSizeSerachMode.Exactly);
            if (instance == null)
                return null;

            return instance.GetIcon();
        }
        public static Icon GetIcon(this IconManager manager, string name, UIIconSize size, IconSizeSerachMode searchMode)
        {
            var iconItem = manager[name];
            if (iconItem == null)
                return null;

            var instance = iconItem.Instances.Find(size, searchMode);
            if (instance == null)
                return null;

            return instance.GetIcon();
        }

        // Instance

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static Icon GetIcon(this IconInstance instance)
            => ImageHelper.CreateIcon((Image)instance.GetImage());
        /// <summary>
        /// Clones the instance image, so the caller gets its own Bitmap to change or dispose.
        /// </summary>
        public static Bitmap GetBitmap(this IconInstance instance)
            => (Bitmap)((Image)instance.GetImage()).Clone();

        /// <summary>
        /// Both handle methods need the instance image to be a Bitmap. Each call makes a new native
        /// handle that the caller must release: DestroyIcon for the icon, DeleteObject for the
        /// bitmap.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static System.IntPtr GetHicon(this IconInstance instance)
             => ((Bitmap)instance.GetImage()).GetHicon();
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static System.IntPtr GetHbitmap(this IconInstance instance)
            => ((Bitmap)instance.GetImage()).GetHbitmap();
    }
}
