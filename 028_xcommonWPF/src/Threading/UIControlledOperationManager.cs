/*
 * Runs queued operations one at a time on a single background STA thread and reports its state to
 * WPF bindings on the UI dispatcher. Callers add work with QueueNewOperation or DoInBackendThread.
 * Both post TellThreadToWork to the dispatcher, which starts the worker or wakes it. DoWork takes
 * operations from the front of the queue under one shared lock, runs each one outside the lock,
 * and recomputes the blocking and cancel flags after every change. Every PropertyChanged
 * notification is posted asynchronously to the dispatcher that was captured when the manager was
 * constructed.
 */
using x.common.WPF.Commands;
using x.common.WPF.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using System.Threading;
using System.ComponentModel;

namespace x.common.WPF.Threading
{
    public class UIControlledOperationManager : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public RelayCommand CancelCommand { get; private set; }

        #region Property
        public bool HasBlockingOperation
        {
            get
            {
                // The getters take the same lock that the worker thread holds while writing these
                // fields, so a reader sees a value the worker has finished setting.
                lock (queueWorkingThreadAccessLock)
                {
                    return _hasBlockingOperation;
                }
            }
        }

        public bool CanCancel
        {
            get
            {
                lock (queueWorkingThreadAccessLock)
                {
                    return _canCancel;
                }

            }
        }

        public bool IsCancelling
        {
            get
            {
                lock (queueWorkingThreadAccessLock)
                {
                    return _isCancelling;
                }
            }
        }

        public UIControlledOperation CurrentOperation
        {
            get
            {
                lock (queueWorkingThreadAccessLock)
                {
                    return _currentOperation;
                }
            }
        }

        public bool Working
        {
            get
            {
                lock (queueWorkingThreadAccessLock)
                {
                    return _working;
                }
            }
        }
        #endregion



        /// <summary>
        /// Guards the queue and every state field, and also serves as the Monitor that the worker
        /// waits on and that callers pulse to wake it.
        /// </summary>
        private readonly object queueWorkingThreadAccessLock = new object();
        private readonly Dispatcher _uiDispatcher;
        private Thread _workingThread = null;             // the thread that works on this
        private bool _working = false;                    // true while there is pending work to be done, else false
        private bool _quitWorkingThread = false;          // flag that wait for cleanup should stop
        private readonly List<UIControlledOperation> _operationQueue;
        private UIControlledOperation _currentOperation = null;
        private bool _hasBlockingOperation = false;       // flag if there is an operation that blocks ui
        private bool _canCancel = false;                      // flag if there is any cancleable operation
        private bool _isCancelling = false;               // flag if a cancelling was requested


        #region callbacks
        public UIControlledOperation.HandleQuestionInternalDelegate OnQuestion { get; set; }
        public UIControlledOperation.HandleErrorInternalDelegate OnError { get; set; }
        #endregion

        #region constructors
        public UIControlledOperationManager()
        {
            CancelCommand = new RelayCommand(RequestCancelling);
            _operationQueue = new List<UIControlledOperation>();
            // Dispatcher.CurrentDispatcher belongs to the calling thread, so the manager must be
            // constructed on the UI thread for notifications and TellThreadToWork to run there.
            _uiDispatcher = Dispatcher.CurrentDispatcher;
        }
        #endregion
        #region change property
        public void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        private delegate void RaisePropertyChangedDelegate(string property);

        private void RaisePropertyChangedInUiThread(string property)
        {
            // BeginInvoke is asynchronous, so a notification can arrive after the field has
            // changed again; handlers should re-read the property instead of trusting the order of
            // events.
            _uiDispatcher.BeginInvoke(new RaisePropertyChangedDelegate(OnPropertyChanged), property);
        }
        #endregion


        #region public methods for workingthread
        public void QueueNewOperation(UIControlledOperation operation)
        {
            // The manager's current callbacks are copied onto the operation when it is queued, so
            // assigning OnError or OnQuestion later does not affect operations already queued.
            operation.OnError = OnError;
            operation.OnQuestion = OnQuestion;

            lock (queueWorkingThreadAccessLock)
            {
                // An operation with a non-null ReplacementID replaces any queued operation with
                // the same id. For example, queue [A(id x), B] plus a new C(id x) gives [B, C].
                // The operation that is already running is not affected.
                string id = operation.ReplacementID;

                if (id != null)
                    for (int i = 0; i < _operationQueue.Count; ++i)
                    {
                        UIControlledOperation op = _operationQueue[i];
                        if (op.ReplacementID == id)     // if id fits
                        {
                            _operationQueue.RemoveAt(i);     // remove operation
                            break;                              // no more operation with the same id can exist!
                        }
                    }

                _operationQueue.Add(operation);  // insert at end of queue

                _working = true;
                RaisePropertyChangedInUiThread("Working");
                // The worker is started or woken from the dispatcher, so a thread created in
                // TellThreadToWork is created from the UI thread.
                _uiDispatcher.BeginInvoke(new Action(TellThreadToWork));
            }
        }

        public void DoInBackendThread(Action action)
        {

            var priorityOperation = new PriorityBackendOperation(action);
            priorityOperation.OnError = OnError;
            priorityOperation.OnQuestion = OnQuestion;

            lock (queueWorkingThreadAccessLock)
            {
                // Priority actions run in first-in order among themselves but ahead of normal
                // operations. For example, with the queue [P1, P2, N1], the loop ends with
                // insertIndex 2 and the result is [P1, P2, new, N1]. An empty queue or a normal
                // operation at the front gives index 0.
                int insertIndex = 0;
                for (int i = 0; i < _operationQueue.Count; ++i)
                {
                    if (_operationQueue[i] is PriorityBackendOperation)
                    {
                        insertIndex = i + 1;     // insert after this backend operation in queue
                    }
                    else
                    {
                        break;      // no more priority operation -- insert in front of that non-priority ops
                    }
                }

                _operationQueue.Insert(insertIndex, priorityOperation);

                _working = true;
                RaisePropertyChangedInUiThread("Working");
                _uiDispatcher.BeginInvoke(new Action(TellThreadToWork));
            }
        }
        #endregion

        #region methods for workingthread
        private void TellThreadToWork()
        {
            lock (queueWorkingThreadAccessLock)
            {
                // _workingThread is set back to null by DoWork when the worker exits, so a later
                // call creates a new thread.
                if (_workingThread == null)  // no thread exists
                {
                    _workingThread = new Thread(DoWork);      // create one
                    // The apartment state must be set before Start; the worker runs operations in
                    // an STA thread.
                    _workingThread.SetApartmentState(ApartmentState.STA);
                    _workingThread.Start();
                }
                else // thread exists so...wakeup
                {
                    Monitor.PulseAll(queueWorkingThreadAccessLock);
                }
            }
        }

        /// <summary>
        /// Rebuilds the three flags from scratch and raises change notifications only for flags
        /// that changed. It must be called while holding the lock. Queued operations count as
        /// cancellable through IsSkippable, and the running operation counts through IsCancellable.
        /// </summary>
        private void CheckForBlockingAndCancellableOperation()
        {
            bool oldHasBlockingOperation = _hasBlockingOperation;
            bool oldCanCancel = _canCancel;
            bool oldIsCancelling = _isCancelling;

            _hasBlockingOperation = false;
            _canCancel = false;
            _isCancelling = false;

            foreach (UIControlledOperation op in _operationQueue)
            {
                if (op.IsBlockingOperation)
                {
                    _hasBlockingOperation = true;
                }

                if (op.IsSkippable)
                {
                    _canCancel = true;
                }

                if (op.ShallCancel)
                {
                    _isCancelling = true;
                }
            }

            if (_currentOperation != null)
            {
                if (_currentOperation.IsBlockingOperation)
                {
                    _hasBlockingOperation = true;
                }

                if (_currentOperation.IsCancellable)
                {
                    _canCancel = true;
                }

                if (_currentOperation.ShallCancel)
                {
                    _isCancelling = true;
                }
            }

            // Once any operation is marked ShallCancel, CanCancel is reported as false even when
            // other cancellable operations remain.
            if (_isCancelling)    // already occured, ignore further cancels!
                _canCancel = false;


            if (oldHasBlockingOperation != _hasBlockingOperation)
                RaisePropertyChangedInUiThread("HasBlockingOperation");


            if (oldCanCancel != _canCancel)
            {
                // we assume CanCancel is bound to CancelCommand.IsEnabled so we have to update this property before we do the call
                // Due to that Command is raising a exception if CanExecute is changed during a call of Execute. (CancelCommand)
                _uiDispatcher.BeginInvoke(new Action(() => { CancelCommand.Executable = this._canCancel; }));
                RaisePropertyChangedInUiThread("CanCancel");
            }


            if (oldIsCancelling != _isCancelling)
                RaisePropertyChangedInUiThread("IsCancelling");
        }

        #region methods for cancelling
        /// <summary>
        /// Bound to CancelCommand. It marks the running operation for cancellation if that
        /// operation allows it, and drops every skippable queued operation. The loop goes backwards
        /// so RemoveAt does not shift entries it has not checked yet. Nothing is done while no
        /// operation is running.
        /// </summary>
        public void RequestCancelling()
        {
            lock (queueWorkingThreadAccessLock)
            {
                if (_currentOperation != null)
                {
                    if (_currentOperation.IsCancellable)
                    {
                        _currentOperation.ShallCancel = true;
                        // The flags are recomputed before the skippable operations are removed, so
                        // CanCancel can still count removed entries until the worker next calls
                        // CheckForBlockingAndCancellableOperation.
                        CheckForBlockingAndCancellableOperation();
                    }
                    for (int i = _operationQueue.Count - 1; i >= 0; --i)
                    {
                        if (_operationQueue[i].IsSkippable)
                        {
                            _operationQueue.RemoveAt(i);
                        }
                    }
                }
            }
        }
        #endregion
        #endregion


        #region public main-thread methods that can block
        /// <summary>
        /// Setting the quit flag only makes the worker exit once it finds the queue empty; queued
        /// operations still run first.
        /// </summary>
        public void Cleanup()
        {
            lock (queueWorkingThreadAccessLock)
            {
                _quitWorkingThread = true;
                Monitor.PulseAll(queueWorkingThreadAccessLock);
            }
        }

        /// <summary>
        /// waits until all operations have completed. If withUI is true,
        /// a dialog is displayed to show the progress of the operations.
        /// </summary>
        /// <param name="withUi"></param>
        public void WaitForIdle(bool withUi = true)
        {
            // Pumps the dispatcher between short sleeps so that Working notifications and
            // dispatcher-posted worker starts can go through. With withUi true, after four rounds
            // of about 50 ms each, OperationFinishingDialog is shown if work remains. With withUi
            // false, waitCount never grows and the loop runs until Working becomes false.
            if (Working)
            {
                int waitCount = 0;

                while (waitCount < 4)
                {
                    DispatcherTools.DoEvents();
                    if (!Working)
                        break;

                    Thread.Sleep(50);
                    if (!Working)
                        break;

                    if (waitCount == 0)
                    {
                        // The wait cursor is set only after the first pass finds work still
                        // pending, so very short waits do not flicker the cursor.
                        System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                    }

                    if (withUi)
                        waitCount++;
                }

                if (Working)
                    OperationFinishingDialog.Show(this);

                // The cursor override is cleared after both the loop and the dialog have finished.
                System.Windows.Input.Mouse.OverrideCursor = null;
            }
        }
        #endregion


        /// <summary>
        /// This is the worker thread's loop: it takes the head of the queue under the lock, then
        /// runs it after releasing the lock, so new work can be queued while an operation is
        /// running.
        /// </summary>
        private void DoWork()
        {
            for (; ; )
            {

                lock (queueWorkingThreadAccessLock)
                {
                    // check if we have to tell the form there is no working currently
                    if (_operationQueue.Count == 0)
                    {
                        _working = false;
                        RaisePropertyChangedInUiThread("Working");

                        _currentOperation = null;
                        RaisePropertyChangedInUiThread("CurrentOperation");

                        CheckForBlockingAndCancellableOperation();        // set hasBlockingOperation and canCancel to false
                    }

                    // The while loop rechecks the condition after every wakeup; a PulseAll from
                    // queueing or from Cleanup ends the wait.
                    while (_operationQueue.Count == 0 && _quitWorkingThread == false)
                        Monitor.Wait(queueWorkingThreadAccessLock);         // wait for signal for more work


                    // The queue can only still be empty here when Cleanup has set the quit flag;
                    // that path clears the thread reference and then returns below.
                    if (_operationQueue.Count == 0)
                    {
                        _workingThread = null;          // erase references to this thread so a new thread will be created for further work
                        _currentOperation = null;
                    }
                    else
                    {
                        if (_working == false)          // if we were idle before, tell that we are working now...
                        {
                            _working = true;
                            RaisePropertyChangedInUiThread("Working");
                        }

                        // Operations are removed from the front; because DoInBackendThread inserts
                        // ahead of normal operations, priority actions are taken first.
                        _currentOperation = _operationQueue.First();
                        _operationQueue.RemoveAt(0);
                    }

                    RaisePropertyChangedInUiThread("CurrentOperation");
                    CheckForBlockingAndCancellableOperation();            // set hasBlockingOperation and canCancel to new value
                }

                // RunInCurrentThread runs without the lock held, so RequestCancelling can set
                // ShallCancel on this operation while it runs.
                if (_currentOperation != null)
                    _currentOperation.RunInCurrentThread();
                else
                    return;               // nothing left to do, finish thread
            }
        }
    }
}
