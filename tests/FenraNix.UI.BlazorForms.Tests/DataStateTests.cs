using System.ComponentModel.DataAnnotations;
using FenraNix.UI.Annotations;
using FenraNix.UI.BlazorForms.Controls;
using FenraNix.UI.Components;
using FenraNix.UI.Runtime;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.RenderTree;
using Xunit;

namespace FenraNix.UI.BlazorForms.Tests;

public class DataStateTests
{
    public class Customer : TreeRelationObjectBase
    {
        [UILayout(0, 0), Required] public string Name { get; set; }
    }

    // The attribute of the input the editor renders (none: null).
    private static object Attribute(TextEditControl editor, string name)
    {
        var builder = new RenderTreeBuilder();
        editor.BuildRenderTree(builder);
        return builder.GetFrames().Array.Take(builder.GetFrames().Count).SingleOrDefault(x => x.FrameType == RenderTreeFrameType.Attribute && x.AttributeName == name).AttributeValue;
    }

    [Fact]
    public void InputOfAMemberFailingValidation_CarriesTheErrorClass_UntilTheMemberIsValid()
    {
        if (!BlazorFormsPlatform.IsInitialized)
            ServerSideBlazorFormsPlatform.Initialize(_ => Task.CompletedTask);
        var customer = new Customer();
        var manager = new DynamicViewManager(null) { Source = customer };
        var editor = manager.Root.View.Controls.Select(x => x.Control).OfType<TextEditControl>().Single();

        Assert.Equal("is-invalid", Attribute(editor, "class")?.ToString());
        // The browser's change event of the input, with the name typed.
        ((Action<ChangeEventArgs>)Attribute(editor, "onchange"))(new ChangeEventArgs { Value = "Zl" });
        Assert.Equal("Zl", customer.Name);
        Assert.True(string.IsNullOrEmpty(Attribute(editor, "class")?.ToString()));
    }
}
