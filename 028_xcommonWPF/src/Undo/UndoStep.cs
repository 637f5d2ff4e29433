/*
 * Holds the undo and redo actions, the title and an optional replacement id of one step. The full
 * constructor stamps the creation time. For each additionally tracked property, it reads the value
 * once and appends a restore of that value to both actions.
 */
using System;
using System.Collections.Generic;

namespace x.common.WPF.Undo
{
    internal class UndoStep
    {
        public Action UndoAction { get; protected set; }

        public Action RedoAction { get; protected set; }

        public string StepTitle { get; protected set; }

        public string ReplacementId { get; protected internal set; }

        protected internal DateTime Created { get; protected set; }

        protected UndoStep(string stepTitle)
        {
            StepTitle = stepTitle;
        }

        internal UndoStep(Action undoAction, Action redoAction, string stepTitle, string replacementId, IEnumerable<UndoTrackedProperty> additionallyTrackedProperties)
        {
            UndoAction = undoAction;
            RedoAction = redoAction;
            StepTitle = stepTitle;
            ReplacementId = replacementId;
            Created = DateTime.Now;

            if (additionallyTrackedProperties != null)
            {
                // Apply any properties that should also be tracked
                foreach (var item in additionallyTrackedProperties)
                {
                    var currentProperty = item;
                    // Read at construction, so both undo and redo set the property back to its
                    // value when the step was created.
                    var currentValue = item.Getter();
                    Action restoreAction = () => currentProperty.Setter(currentValue);
                    // += combines delegates, so the restore runs after the given action; a null
                    // action becomes just the restore.
                    UndoAction += restoreAction;
                    RedoAction += restoreAction;
                }
            }
        }
    }
}
