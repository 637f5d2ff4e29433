/*
 * Starts awaiting a task without the caller waiting for it. Cancellation is silently ignored. Only
 * the second method hands other exceptions to a caller-supplied callback.
 */
using System;
using System.Threading.Tasks;

namespace x.common.Net.Extensions
{
    /// <summary>
    /// https://github.com/dotnet/roslyn/issues/1354
    /// </summary>
    public static class TaskExtensions
    {
        /// <summary>
        /// Startet einen Task, auf den nicht gewartet wird; ein Abbruch (OperationCanceledException) wird ignoriert
        /// </summary>
        public static async void FireAndForget(this Task task, bool returnToCallingContext = false)
        {
            try
            {
                // The default false lets the continuation run without returning to the captured
                // context. Exceptions other than cancellation are not caught in this method.
                await task.ConfigureAwait(returnToCallingContext);
            }
            catch (OperationCanceledException) { }
        }

        public static async void SafeFireAndForget(
            this Task task,
            Action<Exception> onException,
            bool returnToCallingContext = false)
        {
            try
            {
                await task.ConfigureAwait(returnToCallingContext);
            }
            catch (OperationCanceledException) { }
            catch (Exception ex)
            {
                // Every exception except OperationCanceledException reaches the callback, which
                // runs after the awaited task has faulted.
                onException(ex);
            }
        }
    }
}
