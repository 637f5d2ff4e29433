/*
 * Provides a base for an operation that runs away from the UI thread and routes its status
 * updates, property notifications, error messages and questions back to the dispatcher captured at
 * construction. StartInNewThread runs RunInCurrentThread on a new thread, which calls the
 * subclass's PerformOperation. If that returns true, IsFinished and PerformOnFinish run
 * synchronously on the UI thread, and PerformAfterFinish is queued after them. During the work the
 * subclass calls UpdateUIStatusAsync or UpdateUIStatusSync and should stop once either returns
 * false, which means ShallCancel was set.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Input;
using System.Windows.Threading;

namespace x.common.WPF.Threading
{
    public abstract class UIControlledOperation : INotifyPropertyChanged
    {
        /// <summary>
        /// Counts asynchronous status updates that are queued on the dispatcher but have not run
        /// yet, so that ignorable updates can be dropped when newer ones are still waiting.
        /// </summary>
        private readonly object _waitingForUpdateLock = new object();
        private int _waitingForUpdateCount = 0;

        private readonly Dispatcher _uiDispatcher;

        /// <summary>
        /// ShallCancel is set on one thread and read on the worker, so every access goes through
        /// this lock.
        /// </summary>
        private readonly object _shallCancelLock = new object();
        private bool _shallCancel = false;

        public abstract string ReplacementID { get; }

        public abstract bool IsBlockingOperation { get; }

        public abstract bool IsCancellable { get; }
        public abstract bool IsSkippable { get; }

        public abstract string DisplayText { get; }

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
        private void RaisePropertyChangedInUiThread(string property)
        {
            // BeginInvoke does not wait, so the caller of the ShallCancel setter never blocks on
            // the handlers, and the handlers always run on the UI thread.
            _uiDispatcher.BeginInvoke(new RaisePropertyChangedDelegate(OnPropertyChanged), property);
        }
        private delegate void RaisePropertyChangedDelegate(string property);

        public bool ShallCancel
        {
            get
            {
                lock (_shallCancelLock)
                {
                    return _shallCancel;
                }
            }
            set
            {
                lock (_shallCancelLock)
                {
                    _shallCancel = value;
                }

                // Raised after the lock is released, so the lock is never held while notifications
                // are queued.
                RaisePropertyChangedInUiThread(nameof(ShallCancel));
            }
        }

        public bool IsFinished
        {
            get;
            private set;
        }

        protected UIControlledOperation() 
        {
            IsFinished = false;

            // Binds all marshalling to the constructing thread's dispatcher, so the instance has
            // to be created on the UI thread.
            _uiDispatcher = Dispatcher.CurrentDispatcher;
        }

        public void StartInNewThread()
        {
            // A new Thread is a foreground thread by default, so the process stays alive until the
            // operation ends.
            Thread thread = new Thread(RunInCurrentThread);
            thread.Start();
        }
        public void RunInCurrentThread()
        {
            // When PerformOperation returns false, neither finish callback runs and IsFinished
            // stays false.
            if (PerformOperation())
            {
                // Invoke blocks the worker until PerformOnFinish has completed. PerformAfterFinish
                // is queued only afterwards, so it runs later on the UI thread.
                _uiDispatcher.Invoke(new Action(delegate
                {
                    IsFinished = true;

                    PerformOnFinish();
                }));

                _uiDispatcher.BeginInvoke(new Action(PerformAfterFinish));
            }
        }

        protected abstract bool PerformOperation();

        protected abstract void PerformOnFinish();

        protected abstract void PerformAfterFinish();

        protected bool UpdateUIStatusAsync(object status = null, bool mayIgnore = false)
        {
            // The cancel flag is read before queuing. The return value reflects the flag at call
            // time, not when the update runs.
            bool shallCancel = ShallCancel;

            //wir erhöhen den Zähler, bevor wir den Dispatcher einschalten, da sonst möglich wäre, dass wir den Zähler sehr spät im Async-Auftrag erhöhen, sodass der Async-Auftrag den Zähler vorher schon prüft... möglich ist beides... wir wollen hier aber von Anfang an sicher gehen
            lock (_waitingForUpdateLock)
            {
                _waitingForUpdateCount++;
            }

            // Example: three calls with mayIgnore true before the UI catches up raise the count to
            // 3. The first wrapper drops it to 2 and is skipped, the second drops it to 1 and is
            // skipped, and the third reaches 0 and is shown. An update with mayIgnore false is
            // always shown.
            _uiDispatcher.BeginInvoke(new UpdateUiStatusAsyncDelegate(UpdateUiStatusAsyncWrapper), status, mayIgnore);

            return !shallCancel;
        }

        private void UpdateUiStatusAsyncWrapper(object status, bool mayIgnore)
        {
            bool doIgnoreThisUpdate = false;

            //wenn wir ignorable sind und noch Aufträge stehen, ignorieren wir die Aktualisierung
            lock (_waitingForUpdateLock)
            {
                _waitingForUpdateCount--;

                if (_waitingForUpdateCount > 0 && mayIgnore)
                {
                    doIgnoreThisUpdate = true;
                }
            }

            if (!doIgnoreThisUpdate)
            {
                PerformUpdateUIStatus(status);
            }
        }
        private delegate void UpdateUiStatusAsyncDelegate(object status, bool mayIgnore);

        protected bool UpdateUIStatusSync(object status = null)
        {
            bool shallCancel = ShallCancel;
            
            // Blocks the worker thread until PerformUpdateUIStatus has finished on the UI thread.
            _uiDispatcher.Invoke(new UpdateUiStatusDelegate(PerformUpdateUIStatus), status);

            return !shallCancel;
        }
        private delegate void UpdateUiStatusDelegate(object status);

        protected abstract void PerformUpdateUIStatus(object status);


        public delegate void HandleErrorInternalDelegate(string text, string title);
        /// <summary>
        /// Called without a null check, so it must be assigned before HandleError is used.
        /// </summary>
        public HandleErrorInternalDelegate OnError
        {
            get;
            set;
        }
        public void HandleError(string text, string title)
        {
            // Queued without waiting, so the worker carries on while the message is shown.
            _uiDispatcher.BeginInvoke(new HandleErrorInternalDelegate(HandleErrorInternal), text, title);
        }
        private void HandleErrorInternal(string text, string title)
        {
            // Clears any override cursor, such as a wait cursor, while the handler runs, then
            // restores it.
            Cursor overrideCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = null;
            OnError(text, title);
            Mouse.OverrideCursor = overrideCursor;
        }

        public delegate bool HandleQuestionInternalDelegate(string text, string title);
        public HandleQuestionInternalDelegate OnQuestion
        {
            get;
            set;
        }
        public bool HandleQuestion(string text, string title)
        {
            // Blocks the worker until OnQuestion returns, then unboxes its bool answer. OnQuestion
            // must be assigned.
            return (bool)_uiDispatcher.Invoke(new HandleQuestionInternalDelegate(HandleQuestionInternal), text, title);
        }
        private bool HandleQuestionInternal(string text, string title)
        {
            Cursor overrideCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = null;
            bool result = OnQuestion(text, title);
            Mouse.OverrideCursor = overrideCursor;
            return result;
        }
    }
}
