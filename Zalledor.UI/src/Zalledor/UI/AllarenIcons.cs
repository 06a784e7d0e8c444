/*
 * Gives each named icon as an Image made on first use and kept for later calls. Each property
 * passes its own name to Get, which looks the name up in a shared, locked cache and on a miss
 * stores a new blank 16x16 bitmap under it. GetIcon finds a property by its name at run time and
 * reads it, so it goes through the same cache: GetIcon("Add") and Add give the same Image.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;

namespace Zalledor.UI
{
    /// <summary>
    /// The program's icons, by name. The images are not shipped: each is a blank 16x16
    /// placeholder.
    /// </summary>
    public static class AllarenIcons
    {
        /// <summary>
        /// Maps each property name to its one bitmap. Entries are only added, never removed, so the
        /// cache holds at most one bitmap per property, made the first time that property is read.
        /// </summary>
        private static readonly Dictionary<string, Image> s_icons = new Dictionary<string, Image>();

        /// <summary>
        /// nameof makes the cache key equal the property name, which GetIcon relies on. A new icon
        /// needs only a new line of this form; a key that differs from its property name would be
        /// out of GetIcon's reach.
        /// </summary>
        public static Image Add => Get(nameof(Add));
        public static Image Agreement => Get(nameof(Agreement));
        public static Image Algorithm => Get(nameof(Algorithm));
        public static Image AlgorithmEdit => Get(nameof(AlgorithmEdit));
        public static Image Allaren => Get(nameof(Allaren));
        public static Image ArrowDown => Get(nameof(ArrowDown));
        public static Image ArrowUp => Get(nameof(ArrowUp));
        public static Image B2b => Get(nameof(B2b));
        public static Image Board => Get(nameof(Board));
        public static Image Book => Get(nameof(Book));
        public static Image Boxes => Get(nameof(Boxes));
        public static Image Boxes3 => Get(nameof(Boxes3));
        public static Image Bus => Get(nameof(Bus));
        public static Image Calendar => Get(nameof(Calendar));
        public static Image CashRegister => Get(nameof(CashRegister));
        public static Image Certificate => Get(nameof(Certificate));
        public static Image Chart => Get(nameof(Chart));
        public static Image Chat => Get(nameof(Chat));
        public static Image Check => Get(nameof(Check));
        public static Image Clients => Get(nameof(Clients));
        public static Image Clock2 => Get(nameof(Clock2));
        public static Image Coins => Get(nameof(Coins));
        public static Image ComplaintClient => Get(nameof(ComplaintClient));
        public static Image Copy => Get(nameof(Copy));
        public static Image CrossRed => Get(nameof(CrossRed));
        public static Image CurrentWorks => Get(nameof(CurrentWorks));
        public static Image DatabaseSettings => Get(nameof(DatabaseSettings));
        public static Image Delete => Get(nameof(Delete));
        public static Image Dictionaries => Get(nameof(Dictionaries));
        public static Image Document => Get(nameof(Document));
        public static Image DocumentAdd => Get(nameof(DocumentAdd));
        public static Image Documentation => Get(nameof(Documentation));
        public static Image Documents => Get(nameof(Documents));
        public static Image Dynamic => Get(nameof(Dynamic));
        public static Image Edit => Get(nameof(Edit));
        public static Image Error => Get(nameof(Error));
        public static Image Exit => Get(nameof(Exit));
        public static Image ExortExcel => Get(nameof(ExortExcel));
        public static Image Factory => Get(nameof(Factory));
        public static Image Favorites => Get(nameof(Favorites));
        public static Image FileMultidoc => Get(nameof(FileMultidoc));
        public static Image FolderOpen => Get(nameof(FolderOpen));
        public static Image House => Get(nameof(House));
        public static Image ListDefault => Get(nameof(ListDefault));
        public static Image ListLimited => Get(nameof(ListLimited));
        public static Image ListLoad => Get(nameof(ListLoad));
        public static Image ListReport => Get(nameof(ListReport));
        public static Image ListSave => Get(nameof(ListSave));
        public static Image ListSettings => Get(nameof(ListSettings));
        public static Image Mail => Get(nameof(Mail));
        public static Image Message => Get(nameof(Message));
        public static Image Minus => Get(nameof(Minus));
        public static Image Monitor => Get(nameof(Monitor));
        public static Image Phone => Get(nameof(Phone));
        public static Image Play => Get(nameof(Play));
        public static Image PlayPlus => Get(nameof(PlayPlus));
        public static Image Plus => Get(nameof(Plus));
        public static Image Printer => Get(nameof(Printer));
        public static Image Procedure => Get(nameof(Procedure));
        public static Image Refresh => Get(nameof(Refresh));
        public static Image SaveAutoOff => Get(nameof(SaveAutoOff));
        public static Image SaveAutoOn => Get(nameof(SaveAutoOn));
        public static Image Search => Get(nameof(Search));
        public static Image Settings => Get(nameof(Settings));
        public static Image SheetLoad => Get(nameof(SheetLoad));
        public static Image SheetLoadStar => Get(nameof(SheetLoadStar));
        public static Image SheetLock => Get(nameof(SheetLock));
        public static Image SheetSave => Get(nameof(SheetSave));
        public static Image SheetSaveStar => Get(nameof(SheetSaveStar));
        public static Image SheetUnlock => Get(nameof(SheetUnlock));
        public static Image Stamp => Get(nameof(Stamp));
        public static Image Star => Get(nameof(Star));
        public static Image Stop => Get(nameof(Stop));
        public static Image Task => Get(nameof(Task));
        public static Image Technology => Get(nameof(Technology));
        public static Image TextEdit => Get(nameof(TextEdit));
        public static Image Timer => Get(nameof(Timer));
        public static Image Tool1 => Get(nameof(Tool1));
        public static Image Tool2 => Get(nameof(Tool2));
        public static Image ToolTaking => Get(nameof(ToolTaking));
        public static Image Tools => Get(nameof(Tools));
        public static Image TreeNode => Get(nameof(TreeNode));
        public static Image Truck => Get(nameof(Truck));
        public static Image User => Get(nameof(User));
        public static Image UserPermissionsGiven => Get(nameof(UserPermissionsGiven));
        public static Image UserPermissionsNone => Get(nameof(UserPermissionsNone));
        public static Image UserPermissionsTaken => Get(nameof(UserPermissionsTaken));
        public static Image Users => Get(nameof(Users));
        public static Image ViewBasic => Get(nameof(ViewBasic));
        public static Image ViewDetails => Get(nameof(ViewDetails));
        public static Image ViewHistory => Get(nameof(ViewHistory));
        public static Image ViewSettings => Get(nameof(ViewSettings));
        public static Image WindowAdd => Get(nameof(WindowAdd));
        public static Image WindowEdit => Get(nameof(WindowEdit));
        public static Image Worker => Get(nameof(Worker));

        /// <summary>
        /// The icon of the name, or null when there is none of that name.
        /// </summary>
        public static object GetIcon(string name)
        {
            // Type.GetProperty throws on a null name, so null and empty names end here with null.
            if (string.IsNullOrEmpty(name))
                return null;

            // The match is exact and case-sensitive among public static properties: "Add" finds
            // the Add icon, while "add" or an unknown name gives null through ?. without reading
            // anything. The result is typed object and is whatever that property returns.
            return typeof(AllarenIcons).GetProperty(name, BindingFlags.Public | BindingFlags.Static)?.GetValue(null, null);
        }

        /// <summary>
        /// Returns the cached image of the name, creating it on first request. The cache owns the
        /// bitmap, and every caller of the name shares the same instance, so a caller that disposes
        /// it leaves a disposed image for all later callers.
        /// </summary>
        private static Image Get(string name)
        {
            // Dictionary is not safe for concurrent use, and icons can be read from any thread.
            // Holding the lock across both the lookup and the add means two first requests for one
            // name cannot both create and add a bitmap, which would make Add throw on the
            // duplicate key.
            lock (s_icons)
            {
                // On a miss the new bitmap is assigned to image and added in one step, so the
                // return below gives the stored instance in both cases.
                if (!s_icons.TryGetValue(name, out var image))
                    s_icons.Add(name, image = new Bitmap(16, 16));
                // Returned inside the lock, but the Image itself is shared and used after the lock
                // is released.
                return image;
            }
        }
    }
}
