/*
 * Tests the Guard argument checks, the Recursive walker over parent and child links, and
 * BlockingSynchronizationContext. The Guard facts fix which inputs each check rejects and with
 * which exception type. The Recursive fact fixes the visiting order, and the context fact checks
 * that work sent from another thread runs on the thread blocked in Wait.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FenraNix.Threading;
using FenraNix.Utils;
using Xunit;

namespace FenraNix.Tests
{
    public class UtilsTests
    {
        private class Item
        {
            public Item Parent;
            public Item[] Children = new Item[0];
            public string Name;
        }

        [Fact]
        public void GuardRejectsInvalidArguments()
        {
            // The thrown exception carries the parameter name it was given.
            Assert.Equal("name", Assert.Throws<ArgumentNullException>(() => Guard.ArgumentNotNull(null, "name")).ParamName);
            // A member name may start with an underscore and contain digits. It may not start with
            // a digit, contain a dot or be empty.
            Guard.ArgumentIsValidMemberName("_a1", "n");
            Assert.Throws<ArgumentException>(() => Guard.ArgumentIsValidMemberName("1a", "n"));
            Assert.Throws<ArgumentException>(() => Guard.ArgumentIsValidMemberName("a.b", "n"));
            Assert.Throws<ArgumentException>(() => Guard.ArgumentIsValidMemberName("", "n"));
            Assert.Throws<ArgumentException>(() => Guard.ArgumentNotNullOrEmpty(new int[0], "n"));
            Assert.Throws<ArgumentException>(() => Guard.ArgumentNotNullOrEmpty("", "n"));
            Assert.Throws<ArgumentException>(() => Guard.ArgumentNotNullWithNotNullItems(new object[] { 1, null }, "n"));
            Assert.Throws<ArgumentException>(() => Guard.ArgumentIsType<string>(1, "n"));
            Assert.Throws<ArgumentException>(() => Guard.ArgumentIsEnumType(typeof(int), "n"));
            // ArgumentPositive rejects zero and also NaN.
            Assert.Throws<ArgumentOutOfRangeException>(() => Guard.ArgumentPositive(0, "n"));
            Assert.Throws<ArgumentOutOfRangeException>(() => Guard.ArgumentPositive(float.NaN, "n"));
            Assert.Throws<ArgumentOutOfRangeException>(() => Guard.ThrowNotSupportedArgumentValue(DayOfWeek.Monday, "n"));
        }

        [Fact]
        public void IndexInRangeAcceptsStartToCountExclusive()
        {
            Guard.ArgumentIndexInRange(0, "i", 1);
            // The fourth argument is the start: index 2 is valid for start 2 and count 3, but 1
            // falls below the start. An index equal to the count is rejected.
            Guard.ArgumentIndexInRange(2, "i", 3, 2);
            Assert.Throws<ArgumentOutOfRangeException>(() => Guard.ArgumentIndexInRange(1, "i", 1));
            Assert.Throws<ArgumentOutOfRangeException>(() => Guard.ArgumentIndexInRange(-1, "i", 1));
            Assert.Throws<ArgumentOutOfRangeException>(() => Guard.ArgumentIndexInRange(1, "i", 3, 2));
            // The 3x3 minimum of a structural element: 9 fits only when Length + 1 > 9.
            Assert.Throws<ArgumentOutOfRangeException>(() => Guard.ArgumentIndexInRange(9, "e", 8 + 1));
        }

        [Fact]
        public void RecursiveWalksParentsAndChildren()
        {
            var root = new Item { Name = "r" };
            var a = new Item { Name = "a", Parent = root };
            var b = new Item { Name = "b", Parent = a };
            // c has null children, which the walk treats as having none.
            root.Children = new[] { a, new Item { Name = "c", Children = null } };
            a.Children = new[] { b };

            // Following Parent from b yields b, a, then r, and a null start yields nothing.
            // Walking Children visits depth-first: r, then a and its child b, then c.
            Assert.Equal("bar", string.Concat(b.Recursive(x => x.Parent).Select(x => x.Name)));
            Assert.Empty(((Item)null).Recursive(x => x.Parent));
            Assert.Equal("rabc", string.Concat(CollectionHelper.Recursive(root, x => x.Children).Select(x => x.Name)));
        }

        [Fact]
        public void BlockingContextRunsPostedWorkOnTheWaitingThread()
        {
            var context = new BlockingSynchronizationContext();
            var waitingThread = Thread.CurrentThread.ManagedThreadId;
            int postedOn = -1, sentOn = -1;

            // The task runs on a pool thread and posts and sends work back to the context. The
            // test thread runs that work inside Wait until the task completes.
            var task = Task.Run(() =>
            {
                context.Post(_ => postedOn = Thread.CurrentThread.ManagedThreadId, null);
                context.Send(_ => sentOn = Thread.CurrentThread.ManagedThreadId, null);
                // An exception thrown by sent work reaches the sender wrapped in
                // TargetInvocationException.
                Assert.Throws<System.Reflection.TargetInvocationException>(() => context.Send(_ => throw new InvalidOperationException(), null));
            });
            // Wait keeps running queued callbacks while the condition holds, so the blocking Send
            // gets its callback run on this thread and returns.
            context.Wait(() => !task.IsCompleted);
            // Rethrows any assertion failure raised inside the task.
            task.GetAwaiter().GetResult();

            Assert.Equal(waitingThread, postedOn);
            Assert.Equal(waitingThread, sentOn);
        }
    }
}
