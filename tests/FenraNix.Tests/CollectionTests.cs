/*
 * Exercises three list collection classes: a ListCollection subclass that logs every hook call,
 * the observable variant that raises CollectionChanged, and the owner variant that writes a parent
 * reference into its items. Each fact builds a fresh collection, runs a fixed sequence of edits,
 * and compares the recorded log, events or owner fields with the expected outcome. The log-based
 * facts pin down the order in which the base class calls its hooks, so they fail if that order
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using FenraNix.Collections.ObjectModel;
using Xunit;

namespace FenraNix.Tests
{
    public class CollectionTests
    {
        /// <summary>
        /// Test double that adds one log entry per hook call, so the exact order of inserting,
        /// inserted, removed and changed calls can be compared as a flat list of strings. Throwing
        /// for the item "bad" in the inserting hook lets a fact check that a rejected insert leaves
        /// the list unchanged.
        /// </summary>
        private class HookedList : ListCollection<string>
        {
            public readonly List<string> Log = new List<string>();
            public bool ReadOnly;
            /// <summary>
            /// IsReadOnly is read from a plain field so a fact can switch the list to read-only
            /// midway and check that later edits are refused.
            /// </summary>
            public override bool IsReadOnly => ReadOnly;

            protected override void OnItemInserting(int index, string item)
            {
                Log.Add("inserting " + index + " " + item);
                if (item == "bad")
                    throw new ArgumentException();
            }
            protected override void OnItemInserted(int index, string item) => Log.Add("inserted " + index + " " + item);
            protected override void OnItemRemoved(int index, string item) => Log.Add("removed " + index + " " + item);
            protected override void OnCollectionChanged() => Log.Add("changed");
        }

        /// <summary>
        /// Minimal item whose Parent field is read and written by the getter and setter delegates
        /// given to OwnerListCollection.
        /// </summary>
        private class Node
        {
            public Node Parent;
        }

        [Fact]
        public void ListCollectionRaisesHooksForEveryChange()
        {
            var list = new HookedList();
            list.AddRange(new[] { "a", "b" });
            list[1] = "c";
            list.Remove("a");
            list.Clear();

            // AddRange reports each item separately, each with its own changed entry. Setting
            // list[1] = "c" is logged as inserting 1 c, removed 1 b, inserted 1 c, then one
            // changed. Clear on the one remaining item gives removed 0 c and changed.
            Assert.Equal(new[]
            {
                "inserting 0 a", "inserted 0 a", "changed",
                "inserting 1 b", "inserted 1 b", "changed",
                "inserting 1 c", "removed 1 b", "inserted 1 c", "changed",
                "removed 0 a", "changed",
                "removed 0 c", "changed",
            }, list.Log);
        }

        [Fact]
        public void RejectedOrReadOnlyChangesLeaveTheListAsItWas()
        {
            var list = new HookedList();
            list.Add("a");
            // The inserting hook throws for "bad" before anything is stored, so the list still
            // holds only "a".
            Assert.Throws<ArgumentException>(() => list.Insert(0, "bad"));
            Assert.Equal(new[] { "a" }, list);

            list.ReadOnly = true;
            // With IsReadOnly true, Add and Clear throw NotSupportedException, yet Remove of an
            // absent item just returns false.
            Assert.Throws<NotSupportedException>(() => list.Add("b"));
            Assert.Throws<NotSupportedException>(() => list.Clear());
            Assert.Equal(new[] { "a" }, list);
            Assert.False(list.Remove("x"));
        }

        [Fact]
        public void ObservableListCollectionRaisesCollectionChanged()
        {
            var list = new ObservableListCollection<int>();
            var events = new List<NotifyCollectionChangedEventArgs>();
            list.CollectionChanged += (s, e) => events.Add(e);

            list.Add(1);
            list.Insert(0, 2);
            list.RemoveAt(1);
            list.Clear();

            // Add and Insert both report Add. Insert(0, 2) reports NewStartingIndex 0. RemoveAt(1)
            // removes the value 1, which the insert shifted to index 1. Clear reports Reset rather
            // than one Remove per item.
            Assert.Equal(new[] { NotifyCollectionChangedAction.Add, NotifyCollectionChangedAction.Add, NotifyCollectionChangedAction.Remove, NotifyCollectionChangedAction.Reset },
                events.ConvertAll(x => x.Action));
            Assert.Equal(0, events[1].NewStartingIndex);
            Assert.Equal(1, events[2].OldItems[0]);
        }

        [Fact]
        public void SuspendedChangesGiveOneResetWhenResumedUnlessSkipped()
        {
            var list = new ObservableListCollection<int>();
            var events = new List<NotifyCollectionChangedAction>();
            list.CollectionChanged += (s, e) => events.Add(e.Action);

            // Suspension nests: the scope and the explicit call are two levels. After one
            // ResumeCollectionChanged the list is still suspended and nothing has been raised.
            // Disposing the scope ends the last level, and the two queued Adds come out as a
            // single Reset.
            using (list.SuspendCollectionChangedScope())
            {
                list.SuspendCollectionChanged();
                list.Add(1);
                list.Add(2);
                list.ResumeCollectionChanged();
                Assert.True(list.IsCollectionChangedSuspended);
                Assert.Empty(events);
            }
            Assert.False(list.IsCollectionChangedSuspended);
            Assert.Equal(new[] { NotifyCollectionChangedAction.Reset }, events);

            list.SuspendCollectionChanged();
            list.Add(3);
            // Passing true drops the pending Reset. A suspend and resume with no change in between
            // raises nothing, so the count stays at one. Resuming when nothing is suspended throws
            // InvalidOperationException.
            list.ResumeCollectionChanged(true);
            list.SuspendCollectionChanged();
            list.ResumeCollectionChanged();
            Assert.Single(events);
            Assert.Throws<InvalidOperationException>(() => list.ResumeCollectionChanged());
        }

        [Fact]
        public void OwnerListCollectionSetsAndClearsOwners()
        {
            var owner = new Node();
            // The two delegates read and write an item's owner; the collection uses them to stamp
            // its owner into added items and clear it on removal.
            var list = new OwnerListCollection<Node, Node>(owner, x => x.Parent, (x, v) => x.Parent = v);
            var child = new Node();

            list.Add(child);
            Assert.Same(owner, child.Parent);
            // An item that still belongs to an owner must be removed from it first.
            var other = new OwnerListCollection<Node, Node>(new Node(), x => x.Parent, (x, v) => x.Parent = v);
            Assert.Throws<InvalidOperationException>(() => other.Add(child));
            // The failed add leaves the second collection empty, so ownership is checked before
            // the item is stored.
            Assert.Empty(other);

            // Clear resets the owner to null, after which the same child can join the other
            // collection.
            list.Clear();
            Assert.Null(child.Parent);
            other.Add(child);
            Assert.Same(child, other[0]);
        }
    }
}
