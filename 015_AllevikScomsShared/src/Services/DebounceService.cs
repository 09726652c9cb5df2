namespace Allevik.Scoms.Shared.Services
{
    /// <summary>
    /// A service to manage debouncing functionality.
    /// </summary>
    public class DebounceService
    {
        private CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// Debounces the given action by delaying its execution.
        /// </summary>
        /// <param name="action">The action to execute after the delay.</param>
        /// <param name="delayMilliseconds">The delay time in milliseconds before executing the action.</param>
        public async Task DebounceAsync(Func<Task> action, int delayMilliseconds = 500)
        {
            // Cancel any existing operation
            _cancellationTokenSource?.Cancel();
            // The replaced source is cancelled but not disposed.
            _cancellationTokenSource = new CancellationTokenSource();

            try
            {
                // Wait for the specified delay
                await Task.Delay(delayMilliseconds, _cancellationTokenSource.Token).ConfigureAwait(false);
            }
            catch (TaskCanceledException)
            {
                return; // Exit if the task was canceled
            }

            // Execute the action after the delay
            await action.Invoke();
        }
    }
}
