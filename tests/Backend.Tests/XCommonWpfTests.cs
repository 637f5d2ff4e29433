/*
 * Tests for WPF view-model helpers: undo and redo with merged edits and composite actions, typed
 * date validation that separates in-progress input from the final value, and a virtualizing tree
 * item that inserts and removes its children in a flat list. Each test builds its own UndoManager,
 * property or list.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using x.common.WPF.Interfaces;
using x.common.WPF.Undo;
using x.common.WPF.Validation;
using x.common.WPF.ViewModel;
using Xunit;

namespace Backend.Tests
{
    public class XCommonWpfTests
    {
        /// <summary>
        /// Each Person has its own UndoManager. The setter passes a lambda that assigns Name, which
        /// lets undo and redo write the value back through the same setter.
        /// </summary>
        private class Person : ViewModelBaseWithUndo
        {
            private string _name = "";
            public Person() { UndoManager = new UndoManager(); }
            public string Name { get => _name; set => SetPropertyWithUndo(nameof(Name), ref _name, value, "Name", v => Name = v, true); }
        }

        [Fact]
        public void UndoManager_MergesKeystrokesAndUndoesCompositeActionsAsOne()
        {
            var p = new Person();
            p.Name = "A";
            p.Name = "AB"; // same field within MaxAgeForReplacement -> one step
            // The undo title is built from the description "Name" given in the setter.
            Assert.Equal("Rückgängig: Name ändern", p.UndoManager.UndoTitle);
            // A single Undo returns to "", which shows the two assignments were stored as one
            // step; no further undo is left afterwards.
            p.UndoManager.Undo();
            Assert.Equal("", p.Name);
            Assert.False(p.UndoManager.UndoCommand.Executable);
            p.UndoManager.Redo();
            Assert.Equal("AB", p.Name);

            int x = 0, y = 0;
            // Disposing the scope closes the composite, so both DoWithUndo calls become one undo
            // step.
            using (p.UndoManager.StartCompositeAction("Beides"))
            {
                p.UndoManager.DoWithUndo(() => x = 1, () => x = 0, "x");
                p.UndoManager.DoWithUndo(() => y = 1, () => y = 0, "y");
            }
            // This one Undo reverts x and y together and leaves the earlier Name step alone.
            p.UndoManager.Undo();
            Assert.Equal((0, 0, "AB"), (x, y, p.Name));
        }

        [Fact]
        public void UndoManager_CompositeActionAppendedAfterUndo_ClearsRedo()
        {
            var undo = new UndoManager();
            int x = 0, y = 0;
            undo.DoWithUndo(() => x = 1, () => x = 0, "x");
            undo.DoWithUndo(() => y = 1, () => y = 0, "y");
            undo.Undo();
            // A composite action added after an Undo clears the redo step for y, so the Redo below
            // changes nothing.
            using (undo.StartCompositeAction("x2", true))
            {
                undo.DoWithUndo(() => x = 2, () => x = 1, "x2");
            }
            Assert.False(undo.RedoCommand.Executable);
            undo.Redo();
            Assert.Equal((2, 0), (x, y));
        }

        [Fact]
        public void ExtendedValidatedProperty_ShowsImmediateErrorsWhileTypingAndFinalErrorsAfter()
        {
            var property = new ExtendedValidatedProperty<string>(new DateValidator());
            // "1.13" already has an invalid month, so this error shows while typing.
            property.ImmediateValue = "1.13";
            Assert.Equal(new[] { "Der Monat darf maximal 12 sein." }, property.ValidationErrors);
            property.ImmediateValue = "29.02.20"; // year still being typed: no error yet
            Assert.Null(property.ValidationErrors);
            // Setting Value, not ImmediateValue, marks the input as final, and the leap-year error
            // now applies.
            property.Value = "29.02.2023";
            Assert.Equal(new[] { "2023 ist kein Schaltjahr." }, property.ValidationErrors);
            property.ImmediateValue = "29.02.2024";
            Assert.Null(property.ValidationErrors);
            property.ImmediateValue = "29.02.2023"; // back to the final value: its errors again
            Assert.Equal(new[] { "2023 ist kein Schaltjahr." }, property.ValidationErrors);
        }

        [Fact]
        public void DateValidator_FourDigitsAreCheckedAsDayAndMonth()
        {
            var validator = new DateValidator();
            // Four digits are read as day and month. Both parts of "3213" are out of range, and
            // the month error is listed first.
            Assert.Empty(validator.GetValueValidationErrors("0102"));
            Assert.Equal(new[] { "Der Monat darf maximal 12 sein.", "Der Tag darf maximal 31 sein." },
                validator.GetValueValidationErrors("3213"));
        }

        private class Node : VirtualizingTreeViewItemViewModelBase
        {
            /// <summary>
            /// All nodes share one flat list. Their Indentation tells root entries (0) apart from
            /// children (1).
            /// </summary>
            public Node(IList list, int indentation) : base(list, indentation, true, false) { }
            protected override IEnumerable<IVirtualizingTreeViewItemData> GetChildren()
                => Indentation == 0 ? new[] { new Node(List, 1), new Node(List, 1) } : null;
            public override void CleanUp() { }
        }

        [Fact]
        public void TreeItem_ExpandInsertsChildrenAndCollapseMovesSelectionToParent()
        {
            var list = new ObservableCollection<object>();
            var root = new Node(list, 0);
            var next = new Node(list, 0);
            list.Add(root);
            list.Add(next);
            // Expanding the root inserts its two children right after it, which moves next from
            // index 1 to index 3.
            root.IsExpanded = true;
            Assert.Equal(4, list.Count);
            Assert.Same(next, list[3]);
            ((Node)list[2]).IsSelected = true;
            // Collapsing removes the children again, and the selection on a removed child moves up
            // to the root.
            root.IsExpanded = false;
            Assert.Equal(new object[] { root, next }, list);
            Assert.True(root.IsSelected);
            var leaf = new Node(list, 1);
            list.Add(leaf);
            // The leaf's GetChildren returns null, so expanding it marks it as not expandable.
            leaf.IsExpanded = true; // no children: no longer expandable
            Assert.False(leaf.IsExpandable);
        }
    }
}
