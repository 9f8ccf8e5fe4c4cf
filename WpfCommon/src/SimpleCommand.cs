/*
 * Wraps an execute delegate and an optional canExecute predicate as a WPF command; the class never
 * raises CanExecuteChanged itself but forwards subscriptions to CommandManager.RequerySuggested,
 * so bound controls re-query CanExecute whenever WPF suggests it.
 */
using System;
using System.Windows.Input;

namespace WpfCommon
{
    /// <summary>
    /// Command built from delegates; without a canExecute it can always run.
    /// </summary>
    public class SimpleCommand : ICommand
    {
        private readonly Action<object> execute;
        private readonly Predicate<object> canExecute;

        public SimpleCommand(Action<object> execute, Predicate<object> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public bool CanExecute(object parameter)
        {
            return canExecute == null || canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            // Runs the delegate without consulting CanExecute first.
            execute(parameter);
        }
    }
}
