/*
 * Groups several undo steps into one titled step whose undo and redo replay the inner steps.
 */
using System.Collections.Generic;

namespace x.common.WPF.Undo
{
    internal class CompositeStep : UndoStep
    {
        private readonly List<UndoStep> _innerSteps;

        public CompositeStep(List<UndoStep> innerSteps, string stepTitle)
            : base(stepTitle)
        {
            // The base constructor sets only the title, so both actions are wired here, and
            // Created keeps its default value.
            UndoAction = UndoAll;
            RedoAction = RedoAll;

            _innerSteps = innerSteps;
        }

        private void UndoAll()
        {
            // Go backwards
            for (int i = _innerSteps.Count - 1; i >= 0; i--)
            {
                // For steps A, B, C, undo runs C, B, A, so each step is undone from the state its
                // successors left.
                _innerSteps[i].UndoAction();
            }
        }

        private void RedoAll()
        {
            // Go forwards
            foreach (UndoStep step in _innerSteps)
            {
                step.RedoAction();
            }
        }
    }
}
