/*
 * Keeps undo and redo stacks of UndoStep objects and exposes commands and titles for binding.
 * Changes are recorded through AddUndoStep or DoWithUndo. Undo runs the top undo step's undo
 * action and moves the step to the redo stack, and Redo does the reverse. Between the outermost
 * StartCompositeAction and its matching EndCompositeAction, steps collect in a buffer and are then
 * stored as one CompositeStep. A new step with the same replacement id as the previous one, and
 * arriving within MaxAgeForReplacement, is merged with it. After each change, CheckUndoSteps
 * refreshes command availability and titles.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using x.common.WPF.Commands;

namespace x.common.WPF.Undo
{
    public class UndoManager : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Nesting depth of composite actions. It is 0 outside any composite action.
        /// </summary>
        int _compositeActionLevel;
        string _compositeActionTitle;
        bool _compositeActionAppendToPrevious;
        /// <summary>
        /// Holds steps only between the outermost start and end. It is null at other times.
        /// </summary>
        List<UndoStep> _compositeActionSteps;

        bool _isDirty = false;
        string _undoTitle = null;
        string _redoTitle = null;

        readonly List<UndoStep> _undoSteps;
        readonly List<UndoStep> _redoSteps;

        /// <summary>
        /// Handed to every UndoStep created here and filled by TrackAdditionalProperty.
        /// </summary>
        readonly List<UndoTrackedProperty> _additionallyTrackedProperties;

        TimeSpan _maxAgeForReplacement = TimeSpan.FromSeconds(5);

        /// <summary>
        /// True while an undo or redo action runs, so AddUndoStep calls made by those actions are
        /// not recorded.
        /// </summary>
        bool _inOperation = false;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(property));
            }
        }

        public RelayCommand UndoCommand
        {
            get;
            protected set;
        }

        public RelayCommand RedoCommand
        {
            get;
            protected set;
        }

        /// <summary>
        /// -1 means no limit. With 0, each step added to the main stack is removed again at once.
        /// </summary>
        public int MaxUndoCount
        {
            get;
            set;
        }

        public bool IsDirty
        {
            get { return _isDirty; }
            set
            {
                if (_isDirty != value)
                {
                    _isDirty = value;
                    OnPropertyChanged("IsDirty");
                }
            }
        }

        public string UndoTitle
        {
            get { return _undoTitle; }
            protected set
            {
                if (_undoTitle != value)
                {
                    _undoTitle = value;
                    OnPropertyChanged("UndoTitle");
                    OnPropertyChanged("UndoTitleWithShortcut");
                }
            }
        }

        public string RedoTitle
        {
            get { return _redoTitle; }
            protected set
            {
                if (_redoTitle != value)
                {
                    _redoTitle = value;
                    OnPropertyChanged("RedoTitle");
                    OnPropertyChanged("RedoTitleWithShortcut");
                }
            }
        }

        public string UndoTitleWithShortcut
        {
            // Built from the raw field, so it still shows the shortcut label when the title is
            // null.
            get { return this._undoTitle + " (Strg+Z)"; }
        }
        public string RedoTitleWithShortcut
        {
            get { return this._redoTitle + " (Strg+Y)"; }
        }

        public TimeSpan MaxAgeForReplacement
        {
            get { return _maxAgeForReplacement; }
            set { _maxAgeForReplacement = value; }
        }

        public bool InCompositeAction
        {
            get { return _compositeActionLevel > 0; }
        }

        public CompositeActionToken StartCompositeAction(string title)
        {
            return StartCompositeAction(title, false);
        }

        public CompositeActionToken StartCompositeAction(string title, bool appendToPreviousStep)
        {
            // Only the outermost start sets the title and the append flag. Titles passed to nested
            // starts are ignored.
            if (_compositeActionLevel == 0)
            {
                _compositeActionSteps = new List<UndoStep>();
                _compositeActionTitle = title;
                _compositeActionAppendToPrevious = appendToPreviousStep;
            }
            // Each start must be matched by exactly one EndCompositeAction. Only the call that
            // brings the level back to 0 stores the buffered steps.
            _compositeActionLevel++;

            return new CompositeActionToken(this);
        }

        internal void EndCompositeAction()
        {
            _compositeActionLevel--;

            if (_compositeActionLevel == 0)
            {
                // A composite action that recorded no steps leaves both stacks untouched.
                if (_compositeActionSteps.Any())
                {
                    if (_compositeActionAppendToPrevious && _undoSteps.Count > 0)
                    {
                        // The previous top step becomes the first member of the new composite,
                        // which takes that step's title. This path bypasses AddUndoStep, so no
                        // replacement check or MaxUndoCount trim happens here.
                        this._compositeActionSteps.Insert(0, _undoSteps.Last());
                        _undoSteps[_undoSteps.Count - 1] = new CompositeStep(_compositeActionSteps, _undoSteps.Last().StepTitle);
                        this._redoSteps.Clear();
                        CheckUndoSteps();
                    }
                    else
                    {
                        // The level is already 0, so this goes through the main-stack path, with
                        // its replacement check, MaxUndoCount trim and redo clearing.
                        AddUndoStep(new CompositeStep(_compositeActionSteps, _compositeActionTitle));
                    }
                }

                _compositeActionSteps = null;
            }
        }

        public void AddUndoStep(Action undoAction, Action redoAction, string stepTitle)
        {
            AddUndoStep(new UndoStep(undoAction, redoAction, stepTitle, null, _additionallyTrackedProperties));
        }
        public void AddUndoStep(Action undoAction, Action redoAction, string stepTitle, string replacementId)
        {
            AddUndoStep(new UndoStep(undoAction, redoAction, stepTitle, replacementId, _additionallyTrackedProperties));
        }
        private void AddUndoStep(UndoStep step)
        {
            // Steps reported while an undo or redo runs are dropped, but IsDirty is still set
            // below.
            if (!_inOperation)
            {
                if (_compositeActionLevel == 0)
                {
                    //add to undostep list

                    //check for replacement
                    if (step.ReplacementId != null && _undoSteps.Any() && _undoSteps.Last().ReplacementId == step.ReplacementId && _undoSteps.Last().Created >= (DateTime.Now - _maxAgeForReplacement))
                    {
                        // Example with the default 5 seconds: a top step with id x created at t=0
                        // and a new step with id x at t=3 give 3 − 5 = −2 ≤ 0, so the two merge
                        // into one entry. A new step at t=6 would be pushed instead.
                        this._undoSteps[_undoSteps.Count - 1] = new ReplacedUndoStep(this._undoSteps.Last(), step, this._additionallyTrackedProperties); //replace
                    }
                    else
                    {
                        this._undoSteps.Add(step);
                    }

                    //check for MaxUndoCount
                    if (MaxUndoCount != -1 && _undoSteps.Count > MaxUndoCount) //if there is a maximum-count for the steps
                    {
                        // Removes only one step per add. If MaxUndoCount is lowered later, the
                        // stack shrinks by one entry on each subsequent add.
                        _undoSteps.RemoveAt(0); //remove the first
                    }

                    //clear the redo-steps
                    this._redoSteps.Clear();
                }
                else
                {
                    //add the step to the list
                    if (step.ReplacementId != null && this._compositeActionSteps.Any() && this._compositeActionSteps.Last().ReplacementId == step.ReplacementId && this._compositeActionSteps.Last().Created >= (DateTime.Now - this._maxAgeForReplacement))
                    {
                        this._compositeActionSteps[this._compositeActionSteps.Count - 1] = new ReplacedUndoStep(this._compositeActionSteps.Last(), step, this._additionallyTrackedProperties); //replace
                    }
                    else
                    {
                        this._compositeActionSteps.Add(step);
                    }
                }

                CheckUndoSteps();
            }

            // Set even when the step was not recorded.
            this.IsDirty = true;
        }

        public void Undo()
        {
            try
            {
                if (this._undoSteps.Count > 0)
                {
                    // Raises the guard so that any steps the undo action adds are ignored.
                    _inOperation = true;

                    //undo
                    this._undoSteps[this._undoSteps.Count - 1].UndoAction();

                    //move to the redo-stack
                    this._undoSteps[this._undoSteps.Count - 1].ReplacementId = null;
                    // Its replacement id was cleared just before, so once the step is redone a new
                    // step can never merge into it.
                    this._redoSteps.Add(this._undoSteps[this._undoSteps.Count - 1]);
                    this._undoSteps.RemoveAt(this._undoSteps.Count - 1);

                    _inOperation = false;

                    CheckUndoSteps();
                }
            }
            catch (Exception ex)
            {
                // If an action throws, both stacks are emptied and IsDirty becomes false before
                // the exception is rethrown.
                _inOperation = false;
                this.Clear();
                throw ex;
            }

            // Set even when there was nothing to undo.
            this.IsDirty = true;
        }

        public void Redo()
        {
            try
            {
                if (this._redoSteps.Count > 0)
                {
                    // The step is pushed onto the undo stack before RedoAction runs, and it leaves
                    // the redo stack only after the action succeeds.
                    _inOperation = true;

                    //move to the undo-stack
                    this._undoSteps.Add(this._redoSteps[this._redoSteps.Count - 1]);

                    //redo
                    this._redoSteps[this._redoSteps.Count - 1].RedoAction();

                    //remove from the redo-stack
                    this._redoSteps.RemoveAt(this._redoSteps.Count - 1);

                    _inOperation = false;

                    CheckUndoSteps();
                }
            }
            catch (Exception ex)
            {
                _inOperation = false;
                this.Clear();
                throw ex;
            }

            this.IsDirty = true;
        }

        private void CheckUndoSteps()
        {
            // Runs after every stack change. The title setters raise notifications only when the
            // text actually changes.
            this.UndoCommand.Executable = (this._undoSteps.Count > 0);
            this.RedoCommand.Executable = (this._redoSteps.Count > 0);

            if (this._undoSteps.Count == 0) UndoTitle = "Rückgängig: Nicht möglich";
            else UndoTitle = $"Rückgängig: {this._undoSteps.Last().StepTitle}";

            if (this._redoSteps.Count == 0) RedoTitle = "Wiederherstellen: Nicht möglich";
            else RedoTitle = $"Wiederherstellen: {this._redoSteps.Last().StepTitle}";
        }

        public void Clear()
        {
            _undoSteps.Clear();
            _redoSteps.Clear();

            CheckUndoSteps();

            IsDirty = false;
        }

        public void TrackAdditionalProperty(Func<object> getter, Action<object> setter)
        {
            _additionallyTrackedProperties.Add(new UndoTrackedProperty() { Getter = getter, Setter = setter });
        }
        public void TrackAdditionalProperty<T>(Func<T> getter, Action<T> setter)
        {
            // Wraps typed accessors as object-based ones. The setter casts its argument back to T.
            _additionallyTrackedProperties.Add(new UndoTrackedProperty() { Getter = () => getter(), Setter = v => setter((T)v) });
        }

        public UndoManager(int maxUndoCount = -1)
        {
            this.MaxUndoCount = maxUndoCount;

            this._undoSteps = new List<UndoStep>();
            this._redoSteps = new List<UndoStep>();
            _additionallyTrackedProperties = new List<UndoTrackedProperty>();

            UndoCommand = new RelayCommand(Undo, null);
            RedoCommand = new RelayCommand(this.Redo, null);

            // Must come after both commands are created, because it sets their Executable flags.
            CheckUndoSteps();
        }

        public object GetTokenRepresentingCurrentState()
        {
            // Returns the top undo step object, or null when the stack is empty. Adding, undoing,
            // redoing, replacing or appending to a composite all change which object is on top, so
            // it can be compared by reference with a later result.
            return _undoSteps?.LastOrDefault();
        }

        public void DoWithUndo(Action action, Action undoAction, string stepTitle)
        {
            // The step is recorded before the action runs, and the action doubles as the redo
            // action. Inside a composite action, the step goes into the buffer.
            this.AddUndoStep(undoAction, action, stepTitle);
            action();
        }
    }
}
