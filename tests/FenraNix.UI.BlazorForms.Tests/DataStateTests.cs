/*
 * Checks that the text editor built for a required member renders the "is-invalid" class while the
 * member is empty, and drops it once a change event sets a value. The test reuses
 * NumericEditControlTests.Attribute to read the rendered input's class and to get its onchange
 * handler.
 */
using System.ComponentModel.DataAnnotations;
using FenraNix.UI.Annotations;
using FenraNix.UI.BlazorForms.Controls;
using FenraNix.UI.Components;
using FenraNix.UI.Runtime;
using Microsoft.AspNetCore.Components;
using Xunit;

namespace FenraNix.UI.BlazorForms.Tests;

public class DataStateTests
{
    public class Customer : TreeRelationObjectBase
    {
        [UILayout(0, 0), Required] public string Name { get; set; }
    }

    [Fact]
    public void InputOfAMemberFailingValidation_CarriesTheErrorClass_UntilTheMemberIsValid()
    {
        // The platform is one per process, so whichever test runs first initializes it.
        if (!BlazorFormsPlatform.IsInitialized)
            ServerSideBlazorFormsPlatform.Initialize(_ => Task.CompletedTask);
        var customer = new Customer();
        var manager = new DynamicViewManager(null) { Source = customer };
        var editor = manager.Root.View.Controls.Select(x => x.Control).OfType<TextEditControl>().Single();

        Assert.Equal("is-invalid", NumericEditControlTests.Attribute(editor, "class")?.ToString());
        // The browser's change event of the input, with the name typed.
        ((Action<ChangeEventArgs>)NumericEditControlTests.Attribute(editor, "onchange"))(new ChangeEventArgs { Value = "Zl" });
        Assert.Equal("Zl", customer.Name);
        Assert.True(string.IsNullOrEmpty(NumericEditControlTests.Attribute(editor, "class")?.ToString()));
    }
}
