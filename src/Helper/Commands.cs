using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace DeepL.ViewModels.Helper
{
    /// <summary>
    /// A command that can always run.
    /// </summary>
    public class SimpleCommand : ICommand
    {
        private readonly Action execute;

        public event EventHandler? CanExecuteChanged { add { } remove { } }

        public SimpleCommand(Action execute)
        {
            this.execute = execute;
        }

        public bool CanExecute(object? parameter) => true;

        public void Execute(object? parameter) => execute();
    }

    /// <summary>
    /// A command that can always run and starts an asynchronous action with its parameter.
    /// </summary>
    public class SimpleAsyncCommand<T> : ICommand
    {
        private readonly Func<T, Task> execute;

        public event EventHandler? CanExecuteChanged { add { } remove { } }

        public SimpleAsyncCommand(Func<T, Task> execute)
        {
            this.execute = execute;
        }

        public bool CanExecute(object? parameter) => true;

        public async void Execute(object? parameter) => await execute((T)parameter!);
    }
}
