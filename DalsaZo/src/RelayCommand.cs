/*
 * Implements ICommand by passing Execute and CanExecute to delegates given to the constructor.
 */
using System;
using System.Windows.Input;

namespace DalsaZo
{
	/// <summary>
	/// Команда, передающая выполнение делегату; без условия команда всегда доступна.
	/// </summary>
	public class RelayCommand : ICommand
	{
		readonly Action<object> _execute;
		readonly Predicate<object> _canExecute;

		public RelayCommand(Action<object> execute, Predicate<object> canExecute = null)
		{
			// Rejecting a null action here means Execute never calls a null delegate.
			if (execute == null) throw new ArgumentNullException("execute");
			_execute = execute;
			_canExecute = canExecute;
		}

		public bool CanExecute(object parameter)
		{
			// With no predicate the command is always enabled.
			return _canExecute == null || _canExecute(parameter);
		}

		public event EventHandler CanExecuteChanged
		{
			// Handlers are attached to CommandManager.RequerySuggested, so WPF asks CanExecute
			// again when input or focus changes. CommandManager holds these handlers by weak
			// reference.
			add { CommandManager.RequerySuggested += value; }
			remove { CommandManager.RequerySuggested -= value; }
		}

		public void Execute(object parameter)
		{
			_execute(parameter);
		}
	}
}
