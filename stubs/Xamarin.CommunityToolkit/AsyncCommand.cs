// Stand-in for Xamarin.CommunityToolkit's AsyncCommand and AsyncCommand<T> (the package is not
// served here): commands that run an asynchronous delegate, with the members the app calls.
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.CommunityToolkit.ObjectModel
{
    /// <summary>
    /// A command whose work is a task; <see cref="IAsyncCommand{T}.ExecuteAsync"/> lets a caller
    /// await it, <see cref="ICommand.Execute"/> starts it and returns.
    /// </summary>
    public interface IAsyncCommand<T> : ICommand
    {
        Task ExecuteAsync(T parameter);
    }

    public class AsyncCommand<T> : IAsyncCommand<T>
    {
        private readonly Func<T, Task> _execute;

        public AsyncCommand(Func<T, Task> execute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public Task ExecuteAsync(T parameter) => _execute(parameter);

        public bool CanExecute(object parameter) => true;

        public async void Execute(object parameter) => await ExecuteAsync(parameter is null ? default : (T)parameter);
    }

    public class AsyncCommand : AsyncCommand<object>
    {
        public AsyncCommand(Func<Task> execute) : base(_ => execute())
        {
        }
    }
}
