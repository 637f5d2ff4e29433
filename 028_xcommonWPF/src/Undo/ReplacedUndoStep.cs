/*
 * Merges two steps: undo restores the state from before the replaced step, while redo, title and
 * replacement id come from the replacing step.
 */
using System.Collections.Generic;

namespace x.common.WPF.Undo
{
    internal class ReplacedUndoStep : UndoStep
    {
        internal ReplacedUndoStep(UndoStep stepToReplace, UndoStep replaceBy, List<UndoTrackedProperty> additionallyTrackedProperties)
            : base(stepToReplace.UndoAction, replaceBy.RedoAction, replaceBy.StepTitle, replaceBy.ReplacementId, additionallyTrackedProperties)
        {
        }
    }
}
