/*
 * Drives DialogManager over an export catalog that holds only TestDialog, with a UI platform that
 * stores messages in a list instead of showing them. The constructor clears the static call and
 * message lists and installs a new component manager, so each test starts with no calls and no
 * messages. TestAppContext answers window and file requests without any UI, recording the filter
 * passed to the file picker. Lookups by the dialog's exact name reach TestDialog; any other name,
 * including the same name in a different case, produces one warning message.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Threading;
using System.Threading.Tasks;
using FenraNix.ComponentModel.Composition;
using FenraNix.UI;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Menus;
using FenraNix.UI.Windows;
using Xunit;
using Zalledor.UI;
using Zalledor.UI.Dialogs.Interfaces.LegacyMode;

namespace Zalledor.Tests
{
    /// <summary>
    /// DialogManager over the app's exports, with a UI platform that records the messages shown.
    /// </summary>
    public class UITests
    {
        /// <summary>
        /// This export name is matched by exact case; "zalledortestd" is not found.
        /// </summary>
        [LegacyModeExport("ZalledorTestD")]
        public class TestDialog : ILegacyModeDialog
        {
            public static readonly List<LegacyModeParams> Calls = new List<LegacyModeParams>();

            /// <summary>
            /// The result is the main parameter and the "title" parameter joined with "|", for
            /// example "Tab 1|Name", and the method returns false only when the main parameter is
            /// "cancel".
            /// </summary>
            public bool Execute(LegacyModeParams prms)
            {
                Calls.Add(prms);
                prms.Params.TryGetValue("title", out var title);
                prms.Result = prms.MainParam + "|" + title;
                return prms.MainParam != "cancel";
            }
        }

        private class TestPlatform : UIPlatform
        {
            /// <summary>
            /// Created once; Create runs OnInitialize before it sets Context, which
            /// GetCurrentAppContext then returns.
            /// </summary>
            public static readonly TestPlatform Default = Create();
            public readonly List<UIMessage> Messages = new List<UIMessage>();
            public TestAppContext Context;

            public override UIPlatformKind Kind => UIPlatformKind.WinForms;
            public override string Name => "Test";

            private static TestPlatform Create()
            {
                var platform = new TestPlatform();
                platform.OnInitialize();
                platform.Context = new TestAppContext(platform);
                return platform;
            }
            protected override UIAppContext GetCurrentAppContext(bool forPost) => Context;
            protected override ControlFactory CreateControlFactory() => new ControlFactory();
            protected override ControlManager CreateControlManager() => null;
            /// <summary>
            /// Every message goes into Messages, so tests count warnings instead of showing a box.
            /// </summary>
            protected override IMessageHandler CreateDefaultMessageHandler() => new Handler(this);

            private class Handler : IMessageHandler
            {
                private readonly TestPlatform _platform;
                public Handler(TestPlatform platform) => _platform = platform;
                public void HandleMessage(object context, UIMessage message) => _platform.Messages.Add(message);
            }
        }

        private class TestAppContext : UIAppContext
        {
            public string SelectedFilter;

            public TestAppContext(UIPlatform platform) : base(platform, new SynchronizationContext()) { }

            protected override Task ShowAsyncCore(IWindow window, UIWindowOptions options) => Task.CompletedTask;
            protected override Task ShowContextMenuAsyncCore(object control, IList<MenuSourceItem> menuItems, string title) => Task.CompletedTask;
            protected override Task<bool> RequestFileSaveAsyncCore(UIFileSaveRequest request) => Task.FromResult(false);
            protected override Task<UIFileSource> RequestRequestFileSelectAsyncCore(UIFileSelectRequest request) => Task.FromResult<UIFileSource>(null);
            protected override Task<string> SelectNewFileAsyncCore(string filter, string fileName, string title) => Task.FromResult<string>(null);
            protected override Task<string> SelectFileAsyncCore(string filter, string fileName, string title)
            {
                // The WinForms file dialog takes description|pattern pairs only.
                SelectedFilter = filter;
                // Succeeds only when the filter splits into an even number of parts and does not
                // end with "|": "Pliki XML (*.xml)|*.xml|Wszystkie pliki (*.*)|*.*" has 4 parts
                // and gets "/tmp/chosen.xml", while the same text ending in "||" gets null.
                return Task.FromResult(filter.Split('|').Length % 2 == 0 && !filter.EndsWith("|") ? "/tmp/chosen.xml" : null);
            }
            protected override Task<string[]> SelectFilesAsyncCore(string filter, string initialDirectory, string title) => Task.FromResult<string[]>(null);
            protected override Task<string> SelectDirectoryAsyncCore(string directory, string description) => Task.FromResult<string>(null);
        }

        public UITests()
        {
            // These lists are static, and xUnit builds a new instance for each test, so they are
            // cleared here.
            TestPlatform.Default.Messages.Clear();
            TestDialog.Calls.Clear();
            // The catalog holds only TestDialog, so every other dialog name counts as unknown.
            ApplicationComponentManager.Manager = new ExportComponentManager(new TypeCatalog(typeof(TestDialog)));
        }

        [Fact]
        public void RegisteredDialogOpensWithItsParameters()
        {
            Assert.True(DialogManager.ShowDialog("ZalledorTestD", "17"));
            Assert.False(DialogManager.ShowDialog("ZalledorTestD", "cancel"));

            // Both calls reach the dialog even though the second one returns false, and neither
            // produces a message.
            Assert.Equal(new[] { "17", "cancel" }, TestDialog.Calls.ConvertAll(x => x.MainParam));
            Assert.Empty(TestPlatform.Default.Messages);
        }

        [Fact]
        public void DialogWithAValueGivesItBackWithItsNamedParameters()
        {
            var result = DialogManager.DefaultObjectDetailsDialogProvider.ShowDialog("ZalledorTestD", "Tab 1", new Dictionary<string, string> { { "title", "Name" } });
            var cancelled = DialogManager.DefaultObjectDetailsDialogProvider.ShowDialog("ZalledorTestD", "cancel", null);

            Assert.Equal("Tab 1|Name", result);
            // When Execute returns false the provider gives null and not the Result that was set.
            Assert.Null(cancelled);
        }

        [Fact]
        public void UnknownNameGivesTheNotAvailableMessage()
        {
            // Three unknown names, each reached through a different entry point, must each give
            // one Warning that names the dialog.
            Assert.False(DialogManager.ShowDialog("ImportCennikD"));
            DialogManager.Show(ViewName.ZalogowaniUzytkownicyD);
            Assert.Null(DialogManager.DefaultObjectDetailsDialogProvider.ShowDialog("CPowitalnaWiadomoscDniaD", "x", null));

            Assert.Empty(TestDialog.Calls);
            Assert.Equal(3, TestPlatform.Default.Messages.Count);
            Assert.All(TestPlatform.Default.Messages, x => Assert.Equal(UIMessageType.Warning, x.Type));
            Assert.Contains("ImportCennikD", TestPlatform.Default.Messages[0].Message);
            Assert.Contains("ZalogowaniUzytkownicyD", TestPlatform.Default.Messages[1].Message);
            Assert.Contains("CPowitalnaWiadomoscDniaD", TestPlatform.Default.Messages[2].Message);
        }

        [Fact]
        public void DialogIsNotFoundUnderAnotherName()
        {
            Assert.False(DialogManager.ShowDialog("zalledortestd"));
            Assert.Empty(TestDialog.Calls);
            Assert.Single(TestPlatform.Default.Messages);
        }

        [Fact]
        public void FileFilterOfTheOldCoreIsAcceptedByThePicker()
        {
            var file = "template.xml";
            // The filter ends with "||"; the picker must receive it without that trailing "||",
            // and the chosen path must come back through ref.
            Assert.True(AllarenUIFileManager.SelectFile(ref file, "Pliki XML (*.xml)|*.xml|Wszystkie pliki (*.*)|*.*||", "Template"));
            Assert.Equal("/tmp/chosen.xml", file);
            Assert.Equal("Pliki XML (*.xml)|*.xml|Wszystkie pliki (*.*)|*.*", TestPlatform.Default.Context.SelectedFilter);
        }
    }
}
