/*
 * Tests NumericEditControl, the editor the view engine builds for the int, byte and decimal
 * members, through its render tree: the value attribute it renders, and the onchange handler that
 * writes typed text back to the model. Attribute is also used by the other editor tests to read
 * any attribute of a control's input.
 */
using FenraNix.UI.Annotations;
using FenraNix.UI.BlazorForms.Controls;
using FenraNix.UI.Runtime;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.RenderTree;
using Xunit;

namespace FenraNix.UI.BlazorForms.Tests;

public class NumericEditControlTests
{
    public class Stock
    {
        [UILayout(0, 0)] public int Count { get; set; } = 3;
        [UILayout(1, 0)] public byte Shelf { get; set; } = 7;
        [UILayout(2, 0)] public decimal Price { get; set; } = 9.5m;
    }

    // The editors the view engine made for the members, in their order.
    private static List<NumericEditControl> Show(Stock stock)
    {
        if (!BlazorFormsPlatform.IsInitialized)
            ServerSideBlazorFormsPlatform.Initialize(_ => Task.CompletedTask);
        var manager = new DynamicViewManager(null) { Source = stock };
        return manager.Root.View.Controls.Select(x => x.Control).OfType<NumericEditControl>().ToList();
    }
    // The attribute of the input the editor renders (none: null).
    internal static object Attribute(WebControl editor, string name)
    {
        var builder = new RenderTreeBuilder();
        editor.BuildRenderTree(builder);
        // Only attribute frames are searched. When the name is absent, SingleOrDefault gives a
        // default frame, whose AttributeValue is null; two attributes with that name would throw.
        return builder.GetFrames().Array.Take(builder.GetFrames().Count).SingleOrDefault(x => x.FrameType == RenderTreeFrameType.Attribute && x.AttributeName == name).AttributeValue;
    }
    // The browser's change event of the input, with the text typed.
    private static void Type(NumericEditControl editor, string text) => ((Action<ChangeEventArgs>)Attribute(editor, "onchange"))(new ChangeEventArgs { Value = text });

    [Fact]
    public void NumberOutOfTheMembersRange_IsHeldInRange()
    {
        var stock = new Stock();
        var editors = Show(stock);

        // Out-of-range text is clamped: 99999999999 exceeds int.MaxValue (2147483647) and 300
        // exceeds byte's 255, so each member gets its type's maximum, and the input shows that
        // maximum.
        Type(editors[0], "99999999999");
        Type(editors[1], "300");

        Assert.Equal(int.MaxValue, stock.Count);
        Assert.Equal(255, stock.Shelf);
        Assert.Equal("255", Attribute(editors[1], "value"));
    }

    [Fact]
    public void DecimalMember_ShowsAndKeepsItsDecimals()
    {
        var stock = new Stock();
        var editors = Show(stock);

        // The decimal 9.5m is shown with two decimals as "9.50", and "12.25" is parsed back
        // exactly.
        Assert.Equal("9.50", Attribute(editors[2], "value"));
        Type(editors[2], "12.25");
        Assert.Equal(12.25m, stock.Price);
    }
}
