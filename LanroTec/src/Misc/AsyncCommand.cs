/*
 * Wraps an async operation as an ICommand, in a plain form and a typed form that work the same
 * way. While a run is going, a flag keeps CanExecute false, so a repeated tap is refused and does
 * not start a second run. The explicit ICommand members used by bindings report exceptions to App
 * Center Crashes, while callers of ExecuteAsync receive them directly.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter.Crashes;

namespace LanroTec.Misc
{
    public interface IAsyncCommand : ICommand
    {
        Task ExecuteAsync();
        bool CanExecute();
        void RaiseCanExecuteChanged();
    }

    public interface IAsyncCommand<T> : ICommand
    {
        Task ExecuteAsync(T parameter);
        bool CanExecute(T parameter);
        void RaiseCanExecuteChanged();
    }

    /// <summary>
    /// Command that runs a task; it cannot run again while the task is still running.
    /// </summary>
    public class AsyncCommand : IAsyncCommand
    {
        readonly Func<Task> execute;
        readonly Func<bool> canExecute;
        bool isExecuting;

        public event EventHandler CanExecuteChanged;

        public AsyncCommand(Func<Task> execute, Func<bool> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        /// <summary>
        /// A missing canExecute delegate counts as always allowed, and during a run the delegate is
        /// not called at all.
        /// </summary>
        public bool CanExecute() => !isExecuting && (canExecute?.Invoke() ?? true);

        public async Task ExecuteAsync()
        {
            if (CanExecute())
            {
                try
                {
                    isExecuting = true;
                    await execute();
                }
                finally
                {
                    // The flag is reset in finally, so a run that throws does not leave the
                    // command disabled for good.
                    isExecuting = false;
                }
            }
            // Raised after every attempt, whether it ran or was refused, so bound controls ask
            // CanExecute again.
            RaiseCanExecuteChanged();
        }

        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);

        bool ICommand.CanExecute(object parameter) => CanExecute();

        /// <summary>
        /// This is async void because ICommand.Execute returns nothing, and the catch stops an
        /// exception from escaping to the caller's context, where it could end the app.
        /// </summary>
        async void ICommand.Execute(object parameter)
        {
            try
            {
                await ExecuteAsync();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }

    /// <summary>
    /// Command that runs a task with the command parameter.
    /// </summary>
    public class AsyncCommand<T> : IAsyncCommand<T>
    {
        readonly Func<T, Task> execute;
        readonly Func<T, bool> canExecute;
        bool isExecuting;

        public event EventHandler CanExecuteChanged;

        public AsyncCommand(Func<T, Task> execute, Func<T, bool> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public bool CanExecute(T parameter) => !isExecuting && (canExecute?.Invoke(parameter) ?? true);

        public async Task ExecuteAsync(T parameter)
        {
            if (CanExecute(parameter))
            {
                try
                {
                    isExecuting = true;
                    await execute(parameter);
                }
                finally
                {
                    isExecuting = false;
                }
            }
            RaiseCanExecuteChanged();
        }

        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// The parameter is cast to T, so a binding must pass a T; another type throws
        /// InvalidCastException, and null throws when T is a value type.
        /// </summary>
        bool ICommand.CanExecute(object parameter) => CanExecute((T)parameter);

        async void ICommand.Execute(object parameter)
        {
            try
            {
                await ExecuteAsync((T)parameter);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }
}
