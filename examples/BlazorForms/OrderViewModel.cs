/*
 * Declares an order view model and the controller its attributes point to. The model's attributes
 * place each property, choose date and multi-line editors and ask for a popup window. The
 * controller's methods change the model passed in.
 */
using FenraNix.UI;
using FenraNix.UI.Annotations;

namespace BlazorFormsExample;

public class OrderController
{
    public void Confirm(OrderViewModel order)
    {
        // The counter makes each confirmation visible in the console, for example "(2)" on the
        // second call.
        order.Confirmed++;
        Console.WriteLine($"Confirm reached the controller ({order.Confirmed}) for {order.Customer}.");
        UIManager.ShowMessageAsync(order, UIMessageType.Success, $"Order for {order.Customer} confirmed.");
    }
    public void Clear(OrderViewModel order)
    {
        Console.WriteLine("Clear reached the controller.");
        // Going through the Notes setter raises the change notification, so the cleared value is
        // announced.
        order.Notes = null;
    }
}

/// <summary>
/// One annotated view model: editors, a list and two commands of its controller.
/// </summary>
[UIController(typeof(OrderController)), UIWindow(UIWindowType.PopupWindow)]
public class OrderViewModel : FenraNix.UI.Components.BindableObjectBase
{
    private string _notes = "Leave at the door.";

    /// <summary>
    /// The first UILayout argument runs 0 to 5 down the properties while the second stays 0.
    /// </summary>
    [UILayout(0, 0)] public string Customer { get; set; } = "Northwind";
    [UILayout(1, 0)] public int Quantity { get; set; } = 3;
    [UILayout(2, 0), UIDateTime(UIDateTimeType.Date)] public DateTime Due { get; set; } = new DateTime(2025, 5, 1);
    [UILayout(3, 0)] public bool Express { get; set; }
    [UILayout(4, 0), UIString(UIStringType.MultiLine)]
    public string Notes
    {
        get => _notes;
        set
        {
            _notes = value;
            CallPropertyChanged(nameof(Notes));
        }
    }
    [UILayout(5, 0)] public List<string> Lines { get; } = new() { "Chai", "Chang", "Aniseed Syrup" };

    /// <summary>
    /// Carries no UILayout and is marked not browsable, unlike the laid-out properties.
    /// </summary>
    [System.ComponentModel.Browsable(false)] public int Confirmed { get; set; }
}
