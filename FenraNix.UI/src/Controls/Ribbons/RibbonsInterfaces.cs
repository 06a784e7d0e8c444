/*
 * Declares the ribbon contracts a platform implements: a ribbon control that creates pages, page
 * groups and items, holds its pages and items, and keeps separate lists of item links for the
 * quick toolbar, the page headers and the status bar. A page holds groups and a group holds links,
 * each link pointing at one item, so an item appears in a group through a link to it rather than
 * by adding the item itself. The backstage and recent views are declared with a few members each,
 * and many of the item kinds are empty interfaces with no members.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Menus;

namespace FenraNix.UI.Controls.Ribbons
{
    public interface IBackstageViewButtonItem
    {
    }
    public interface IBackstageViewControl
    {
        IList<IBackstageViewItemBase> Items { get; }
        object Tag { get; set; }
    }
    public interface IBackstageViewItem
    {
    }
    public interface IBackstageViewItemBase
    {
    }
    public interface IBackstageViewItemSeparator
    {
    }
    public interface IBackstageViewTabItem
    {
    }
    public interface IControlWithSections
    {
        IList<ControlSectionAccessor> Sections { get; }
    }
    public interface IRecentView
    {
    }
    public interface IRecentViewButtonItem
    {
    }
    public interface IRecentViewControl
    {
        IRecentViewPanel MainPanel { get; }
        IRecentViewPanel DefaultContentPanel { get; }
        string Title { get; set; }
        object Tag { get; set; }
    }
    public interface IRecentViewItem
    {
    }
    public interface IRecentViewItemBase
    {
    }
    public interface IRecentViewItemSeparator
    {
    }
    public interface IRecentViewLabelItem
    {
    }
    public interface IRecentViewPanel
    {
    }
    public interface IRecentViewTabItem
    {
    }
    public interface IRibbonCheckButtonItem
    {
    }
    public interface IRibbonControl
    {
        IRibbonPage CreatePage();
        IRibbonPageGroup CreatePageGroup();
        /// <summary>
        /// The kind of item is chosen only here, at creation; IRibbonItem.ItemType has no setter,
        /// so the kind cannot be changed later.
        /// </summary>
        IRibbonItem CreateItem(RibbonItemType type);

        IList<IRibbonPage> Pages { get; }
        IList<IRibbonItem> Items { get; }
        IList<IRibbonItemLink> QuickToolbarItemLinks { get; }
        IList<IRibbonItemLink> PageHeaderItemLinks { get; }
        IList<IRibbonItemLink> StatusItemLinks { get; }
        /// <summary>
        /// The page currently shown; it is settable so a caller can switch pages.
        /// </summary>
        IRibbonPage SelectedPage { get; set; }
    }
    public interface IRibbonControlWithBackstageView : IRibbonControl
    {
        /// <summary>
        /// Puts the given content in the area opened by the application button;
        /// HideApplicationButtonContent takes it away again.
        /// </summary>
        void ShowApplicationButtonContent(object content);
        void HideApplicationButtonContent();
    }
    public interface IRibbonControlWithMenuButton : IRibbonControl
    {
    }
    public interface IRibbonItem
    {
        /// <summary>
        /// The native control that shows the item, when there is one.
        /// </summary>
        object Control { get; }
        string Caption { get; set; }
        object Icon { get; set; }
        bool Enabled { get; set; }
        bool Visible { get; set; }
        RibbonItemType ItemType { get; }
        /// <summary>
        /// Where the item sits among the links that show it.
        /// </summary>
        RibbonItemLinkAlignment Alignment { get; set; }

        event EventHandler Click;
    }
    public interface IRibbonItemLink
    {
        IRibbonItem Item { get; }
    }
    public interface IRibbonPage
    {
        string Caption { get; set; }
        IList<IRibbonPageGroup> Groups { get; }
    }
    public interface IRibbonPageGroup
    {
        string Caption { get; set; }
        IList<IRibbonItemLink> ItemLinks { get; }

        /// <summary>
        /// Inserts a link to the item at the given position among the group's links and returns
        /// that link, which also appears in ItemLinks.
        /// </summary>
        IRibbonItemLink InsertItemLink(int index, IRibbonItem item);
    }
}
