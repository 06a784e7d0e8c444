/*
 * Checks that a view model marked as a window with a controller is shown in a BlazorRibbonWindow.
 * The controller's Post method must appear as the one visible ribbon item, and clicking it must
 * run Post on the view model.
 */
using System.Reflection;
using FenraNix.UI.Annotations;
using FenraNix.UI.BlazorForms.Controls.Menus;
using FenraNix.UI.BlazorForms.Windows;
using FenraNix.UI.Controls.Ribbons;
using FenraNix.UI.Design.Views;
using FenraNix.UI.Runtime;
using Xunit;

namespace FenraNix.UI.BlazorForms.Tests;

public class RibbonWindowTests
{
    public class InvoiceController
    {
        public void Post(Invoice invoice) => invoice.Posted++;
    }
    /// <summary>
    /// The controller's Post, which takes an Invoice, is the one command the ribbon is expected to
    /// show.
    /// </summary>
    [UIController(typeof(InvoiceController)), UIWindow(UIWindowType.Window)]
    public class Invoice
    {
        [UILayout(0, 0)] public string Number { get; set; } = "FV/1";
        /// <summary>
        /// Posted counts the calls to Post; unlike Number, it has no layout and is marked not
        /// browsable.
        /// </summary>
        [System.ComponentModel.Browsable(false)] public int Posted { get; set; }
    }

    [Fact]
    public void WindowOfTheView_IsARibbonWindow_WhoseRibbonRunsTheViewsCommand()
    {
        if (!BlazorFormsPlatform.IsInitialized)
            ServerSideBlazorFormsPlatform.Initialize(_ => Task.CompletedTask);
        BlazorFormsPlatform.Instance.InitializeAppContext();
        var invoice = new Invoice();
        // IsWindow in the resolver settings makes the root's Content the window that is read
        // below.
        var manager = new DynamicViewManager(null, BlazorFormsPlatform.Instance, new UIViewModelResolverSettings { IsWindow = true }) { Source = invoice };

        var window = Assert.IsType<BlazorRibbonWindow>(manager.Root.Content);
        var ribbon = (RibbonControl)typeof(BlazorRibbonWindow).GetProperty("Ribbon", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(window)!;
        // The ribbon must have exactly one page, and its groups together exactly one item link.
        var item = Assert.Single(Assert.Single(ribbon.Pages).Groups.SelectMany(x => x.ItemLinks)).Item;
        Assert.Equal("Post", item.Caption);
        Assert.True(item.Visible);

        ((RibbonControl.Item)item).OnClick();
        Assert.Equal(1, invoice.Posted);
    }
}
