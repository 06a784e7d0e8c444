/*
 * Tests parent tracking and validation of tree models built on TreeRelationModelBase. Node stores
 * values through SetValue, which raises PropertyChanged only for a changed value and becomes the
 * parent of a model value that has no parent yet. ChildCollection does the same for list items.
 * Validation reads each member's data annotations, and for members marked UIRecursiveValidation it
 * folds the children's results into the parent's DataStateBuilder under the member's name.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using FenraNix.UI.Components;
using Xunit;

namespace FenraNix.UI.Tests
{
    public class TreeRelationModelTests
    {
        private class Unique : UIValidationAttribute
        {
            /// <summary>
            /// Valid when no two children share a name: the count of distinct names must equal the
            /// child count, so two nodes named "same" fail.
            /// </summary>
            public override bool IsValid(object value) => ((IEnumerable<Node>)value).Select(x => x.Name).Distinct().Count() == ((IEnumerable<Node>)value).Count();
        }

        private class Node : TreeRelationModelBase
        {
            private string _name;
            private Node _detail;

            [Required]
            public string Name { get => _name; set => SetValue(nameof(Name), ref _name, value); }
            [UIRecursiveValidation]
            public Node Detail { get => _detail; set => SetValue(nameof(Detail), ref _detail, value); }
            /// <summary>
            /// UIRecursiveValidation folds each child's result in, and InvalidState turns a Unique
            /// failure into a Warning instead of an Error.
            /// </summary>
            [UIRecursiveValidation]
            [Unique(InvalidState = DataStateType.Warning)]
            public ChildCollection<Node> Children { get; }

            /// <summary>
            /// Every (old, new) pair passed to OnParentChanged, in order.
            /// </summary>
            public List<(TreeRelationObjectBase, TreeRelationObjectBase)> ParentChanges { get; } = new List<(TreeRelationObjectBase, TreeRelationObjectBase)>();

            public Node(string name = "n")
            {
                _name = name;
                Children = new ChildCollection<Node>(this);
            }

            public Node Clone() => (Node)ShallowClone();
            protected override void OnParentChanged(TreeRelationObjectBase oldValue, TreeRelationObjectBase newValue) => ParentChanges.Add((oldValue, newValue));
        }

        private class RootNode : Node
        {
            public RootNode() : base("root") { }
        }

        [Fact]
        public void SetValue_RaisesChangeOnlyForNewValues_AndParentsModelValues()
        {
            var root = new RootNode();
            var names = new List<string>();
            root.PropertyChanged += (s, e) => names.Add(e.PropertyName);

            // The constructor already set "root", so this changes nothing and raises no event.
            root.Name = "root";
            root.Name = "other";
            var detail = new Node("detail");
            root.Detail = detail;
            var deep = new Node("deep");
            // Raised on detail, not on root, so root's list stays at two names.
            detail.Detail = deep;

            Assert.Equal(new[] { "Name", "Detail" }, names);
            Assert.Same(root, detail.Parent);
            Assert.Same(detail, deep.GetParent<Node>());
            // GetParent<T> walks up past parents of other types: deep's parent is detail, whose
            // parent is the RootNode.
            Assert.Same(root, deep.GetParent<RootNode>());

            // Clearing the value releases the old model, so its Parent becomes null.
            root.Detail = null;
            Assert.Null(detail.Parent);
        }

        [Fact]
        public void SetValue_DoesNotTakeAModelThatHasAnotherParent()
        {
            var a = new Node("a");
            var b = new Node("b");
            var child = new Node("c");
            a.Detail = child;
            // b now holds child, but child keeps a as its parent, and clearing b's value leaves
            // that parent untouched.
            b.Detail = child;

            Assert.Same(a, child.Parent);
            b.Detail = null;
            Assert.Same(a, child.Parent);
        }

        [Fact]
        public void ChildCollection_ParentsItemsOnInsertReplaceAndRemove()
        {
            var owner = new Node("owner");
            var first = new Node("1");
            var second = new Node("2");
            var changes = 0;
            owner.Children.CollectionChanged += (s, e) => changes++;

            owner.Children.Add(first);
            owner.Children.Insert(0, second);
            Assert.Same(owner, first.Parent);
            Assert.Same(owner, second.Parent);

            var third = new Node("3");
            // Replacing by index releases the old item and parents the new one.
            owner.Children[0] = third;
            Assert.Null(second.Parent);
            Assert.Same(owner, third.Parent);

            owner.Children.Remove(first);
            Assert.Null(first.Parent);
            owner.Children.Clear();
            Assert.Null(third.Parent);
            // Add, Insert, replace, Remove and Clear raise one CollectionChanged each.
            Assert.Equal(5, changes);
            // first was parented once and released once; the replace at index 0 did not touch it.
            Assert.Equal(new (TreeRelationObjectBase, TreeRelationObjectBase)[] { (null, owner), (owner, null) }, first.ParentChanges);
        }

        [Fact]
        public void ShallowClone_IsDetachedAndSilent()
        {
            var owner = new Node("owner");
            var item = new Node("i");
            owner.Children.Add(item);
            var raised = false;
            item.PropertyChanged += (s, e) => raised = true;

            // The clone starts with no parent and without the original's handlers, so changing it
            // raises nothing on item.
            var clone = item.Clone();
            clone.Name = "x";

            Assert.Null(clone.Parent);
            Assert.False(raised);
        }

        [Fact]
        public void Validate_ChecksAttributes_AndTakesTheWorstStateOfChildren()
        {
            var valid = new Node("ok");
            var validBuilder = new DataStateBuilder();
            valid.Validate(validBuilder);
            Assert.Equal(DataStateType.None, validBuilder.StateType);
            Assert.Empty(validBuilder.Entries);

            var root = new Node("root");
            root.Children.Add(new Node("same"));
            // Two children with the same name break the Unique rule, which is reported as a
            // Warning under "Children".
            root.Children.Add(new Node("same"));
            var builder = new DataStateBuilder();
            root.Validate(builder);
            Assert.Equal(DataStateType.Warning, builder.StateType);
            Assert.Equal(DataStateType.Warning, builder.Entries["Children"].Type);

            // A null Name breaks Required inside the detail; the error shows up under the root's
            // "Detail" entry, not as a "Name" entry.
            root.Detail = new Node(null);
            builder = new DataStateBuilder();
            root.Validate(builder);
            Assert.Equal(DataStateType.Error, builder.StateType);
            Assert.Equal(DataStateType.Error, builder.Entries["Detail"].Type);
            Assert.False(builder.Entries.ContainsKey("Name"));
        }

        [Fact]
        public void DataStateBuilder_KeepsTheWorstStatePerProperty()
        {
            var builder = new DataStateBuilder();
            // The second entry for A is milder, so the first message stays.
            builder.Add("A", DataStateType.Error, "bad");
            builder.Add("A", DataStateType.Warning, "meh");
            builder.Add("B", DataStateType.Information);

            Assert.Equal("bad", builder.Entries["A"].Message);
            Assert.Equal(DataStateType.Error, builder.StateType);
            // Error maps to the danger color; Information has no color of its own and gives
            // Default.
            Assert.Equal(UIColors.Danger, UIColors.DataStateColor(builder.StateType));
            Assert.Equal(UIColors.Default, UIColors.DataStateColor(DataStateType.Information));
        }
    }
}
