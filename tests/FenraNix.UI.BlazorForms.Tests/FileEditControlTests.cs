/*
 * Checks that choosing a file in a FileEditControl reads the file's bytes through JS interop in
 * several calls and stores the result as the member's UIFileSource. The control is rendered inside
 * the small Host component by an HtmlRenderer whose services hold the Browser runtime, so the
 * control's script calls reach that runtime. The private ScriptObject's NotifyChange is called by
 * reflection, as the browser script would call it. The test then polls until the model's
 * Attachment is set, and compares its name, its content and the number of reads.
 */
using System.Reflection;
using FenraNix.UI.Annotations;
using FenraNix.UI.BlazorForms.Controls;
using FenraNix.UI.BlazorForms.Files;
using FenraNix.UI.Runtime;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.JSInterop;
using Xunit;

namespace FenraNix.UI.BlazorForms.Tests;

public class FileEditControlTests
{
    public class Letter
    {
        [UILayout(0, 0), UIFile] public UIFileSource Attachment { get; set; }
    }
    // The browser side: the file input holds one file and gives its bytes as asked.
    private sealed class Browser(byte[] file) : IJSRuntime
    {
        /// <summary>
        /// Counts the readFileData calls; the test expects one per chunk.
        /// </summary>
        public int Reads;
        public ValueTask<TValue> InvokeAsync<TValue>(string identifier, object[] args) => InvokeAsync<TValue>(identifier, CancellationToken.None, args);
        public ValueTask<TValue> InvokeAsync<TValue>(string identifier, CancellationToken cancellationToken, object[] args)
        {
            // Any other script call gets default, which for a ValueTask<TValue> is a completed
            // task holding default(TValue).
            if (identifier != "FenraNix.InputFile.readFileData")
                return default;
            Reads++;
            // args[2] and args[3] are used as the offset and length of the slice. Take stops at
            // the end of the array, so Skip(40000).Take(20000) on 50,000 bytes yields the last
            // 10,000.
            return new ValueTask<TValue>((TValue)(object)file.Skip(Convert.ToInt32(args[2])).Take(Convert.ToInt32(args[3])).ToArray());
        }
    }
    private sealed class Host : ComponentBase
    {
        [Parameter] public WebControl Control { get; set; }
        protected override void BuildRenderTree(RenderTreeBuilder builder) => new DynamicRenderTreeBuilder(builder).AddWebControl(Control);
    }

    [Fact]
    public async Task ChosenFile_IsReadFromTheBrowserInMessages_AndBecomesTheModelsValue()
    {
        if (!BlazorFormsPlatform.IsInitialized)
            ServerSideBlazorFormsPlatform.Initialize(_ => Task.CompletedTask);
        var letter = new Letter();
        var manager = new DynamicViewManager(null) { Source = letter };
        var editor = manager.Root.View.Controls.Select(x => x.Control).OfType<FileEditControl>().Single();

        // Byte i holds i mod 256, so a chunk put in the wrong place changes the content and fails
        // the comparison.
        var file = Enumerable.Range(0, 50_000).Select(i => (byte)i).ToArray();
        var browser = new Browser(file);
        var services = new ServiceCollection().AddSingleton<IJSRuntime>(browser).BuildServiceProvider();
        await using var renderer = new HtmlRenderer(services, NullLoggerFactory.Instance);
        await renderer.Dispatcher.InvokeAsync(async () =>
        {
            await renderer.RenderComponentAsync<Host>(ParameterView.FromDictionary(new Dictionary<string, object> { ["Control"] = editor }));
            // The script reports the choice.
            var scriptObject = typeof(FileEditControl).GetNestedType("ScriptObject", BindingFlags.NonPublic)!;
            await (Task)scriptObject.GetMethod("NotifyChange")!.Invoke(Activator.CreateInstance(scriptObject, editor), new object[] { new[] { new FileListEntryImpl { Id = 1, Name = "scan.pdf", Size = file.Length } } })!;
        });
        // The value may be set only after the dispatcher call returns, so the test waits up to
        // about 2 seconds (100 × 20 ms).
        for (var i = 0; i < 100 && letter.Attachment == null; i++)
            await Task.Delay(20);

        Assert.Equal("scan.pdf", letter.Attachment.FileName);
        // 50,000 bytes in chunks of at most 20 KB take two full reads and one partial read, three
        // in all, which the last assertion counts.
        var content = new MemoryStream();
        await (await letter.Attachment.GetContentStreamAsync()).CopyToAsync(content);
        Assert.Equal(file, content.ToArray());
        // Messages of at most 20 KB.
        Assert.Equal(3, browser.Reads);
    }
}
