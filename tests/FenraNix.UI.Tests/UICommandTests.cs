/*
 * Tests UICommandStatus factories and the chaining of command results. Then wraps a first result
 * and a factory for the next one in a UIThenResult. Nothing runs until something carries the chain
 * out, which Run does here in order, recursing into actions and nested chains.
 */
using System.Collections.Generic;
using FenraNix.UI;
using Xunit;

namespace FenraNix.UI.Tests
{
    public class UICommandTests
    {
        [Theory]
        [InlineData(true, true)]
        [InlineData(true, false)]
        [InlineData(false, true)]
        [InlineData(false, false)]
        public void Create_CombinesAvailabilityAndVisibility(bool available, bool visible)
        {
            var status = UICommandStatus.Create(available, visible);

            Assert.Equal(available, status.IsAvailable);
            Assert.Equal(visible, status.IsVisible);
            Assert.Null(status.Prompt);
        }

        [Fact]
        public void PlainNoDisablesButAbsoluteNoHides()
        {
            // A plain false keeps the command visible but disabled, while CreateAbsolute(false)
            // hides it too; each call returns a shared instance.
            Assert.Same(UICommandStatus.Unavailable, UICommandStatus.Create(false));
            Assert.Same(UICommandStatus.UnavailableHidden, UICommandStatus.CreateAbsolute(false));
            Assert.Same(UICommandStatus.Available, UICommandStatus.CreateAbsolute(true));

            var prompt = UICommandStatus.CreatePrompt("Sure?");
            Assert.True(prompt.IsAvailable && prompt.IsVisible);
            Assert.Equal("Sure?", prompt.Prompt);
        }

        [Fact]
        public void Then_RunsFollowUpsInOrderAfterTheFirstResult()
        {
            var log = new List<string>();
            // The nested chain in a follow-up runs completely before the outer chain moves on,
            // which gives a b c d e.
            var result = UICommand.Action(() => log.Add("a"))
                .Then(() => log.Add("b"))
                .Then(() => UICommand.Action(() => log.Add("c")).Then(() => log.Add("d")))
                .Then(() => log.Add("e"));

            Assert.Empty(log);
            Run(result);
            Assert.Equal(new[] { "a", "b", "c", "d", "e" }, log);
        }

        [Fact]
        public void Then_KeepsTheFirstResultForTheEngine()
        {
            // Result holds the first result unchanged, and Next builds the message only when it is
            // called.
            var then = Assert.IsType<UIThenResult>(UICommand.Close().Then(() => UICommand.Message(UIMessageType.Success, "done")));

            Assert.Same(UICloseResult.Instance, then.Result);
            var message = Assert.IsType<UIMessage>(then.Next());
            Assert.Equal(UIMessageType.Success, message.Type);
            Assert.Equal("done", message.Message);
        }

        [Fact]
        public void Menu_ItemsReturnTheirResults()
        {
            // Each entry of the collection initializer is an icon (null here), a caption and an
            // action.
            var menu = new UIMenu
            {
                { null, "Chart", () => UICommand.Link("x") },
                { null, "Pivot", () => { } },
            };

            Assert.Equal(new[] { "Chart", "Pivot" }, new List<UIMenuItem>(menu).ConvertAll(x => x.Caption));
            Assert.IsType<UILinkResult>(menu.Items[0].Action.InvokeAsync().Result);
            // A void action yields null, and an action that returns a result yields that result.
            Assert.Null(menu.Items[1].Action.InvokeAsync().Result);
        }

        // Carries out actions and chains the way the view engine does, ignoring other results.
        private static void Run(IUICommandResult result)
        {
            switch (result)
            {
                case UIAction action:
                    Run(action.InvokeAsync().Result);
                    break;
                case UIThenResult then:
                    Run(then.Result);
                    // Next is called only after Result has been carried out, so a follow-up sees
                    // the effects of the steps before it.
                    Run(then.Next());
                    break;
            }
        }
    }
}
