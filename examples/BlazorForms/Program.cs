/*
 * Hosts the order form as an interactive server Blazor app on a loopback address. Once the UI
 * starts, it shows the order window and writes any exception to standard error.
 */
using BlazorFormsExample;
using FenraNix.UI;
using FenraNix.UI.BlazorForms;

// Start: dotnet run --project examples/BlazorForms -- --urls http://127.0.0.1:5080
// (or the port alone as the first argument).
var port = args.Length > 0 && int.TryParse(args[0], out var p) ? p : (int?)null;
var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseStaticWebAssets();
if (port != null)
    builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
else if (string.IsNullOrEmpty(builder.Configuration["urls"]))
    builder.WebHost.UseUrls("http://127.0.0.1:5080");

builder.Services.AddRazorComponents().AddInteractiveServerComponents();
builder.Services.AddFenraNixUI();

var app = builder.Build();
app.UseStaticFiles();
app.UseAntiforgery();
app.UseFenraNixUI(async () =>
{
    try
    {
        await UIManager.ShowWindowAsync(new OrderViewModel());
    }
    catch (Exception e)
    {
        Console.Error.WriteLine(e);
    }
});
app.MapRazorComponents<BlazorFormsExample.Components.App>().AddInteractiveServerRenderMode();
app.Run();
