/*
 * Wraps delegates as commands: the base class keeps object-typed execute and can-execute delegates
 * and forwards each call to them, while the generic subclass keeps its own typed delegates and
 * casts the parameter to T before calling them.
 */
using System;

namespace ClearMem.Models.Commands
{
	/// <summary>
	/// Commands without parameters.
	/// </summary>
	public class DelegateCommand : CommandBase
	{
		#region Fields

		readonly Action<object> _Execute;
		readonly Func<object, bool> _CanExecute;

		#endregion

		/// <summary>
		/// Only the generic subclass uses this constructor; it leaves the base delegates unset, and
		/// its overrides never read them.
		/// </summary>
		protected DelegateCommand() { }

		/// <summary>
		/// The parameter is ignored, and the command can always execute.
		/// </summary>
		public DelegateCommand(Action action)
			: this(_ => action(), _ => true)
		{
		}

		public DelegateCommand(Action<object> action)
			: this(action, _ => true)
		{
		}

		public DelegateCommand(Action<object> action, Func<object, bool> canExecute)
		{
			this._Execute = action;
			this._CanExecute = canExecute;
		}

		public override void Execute(object parameter)
		{
			_Execute(parameter);

		}

		public override bool CanExecute(object parameter)
		{
			return _CanExecute(parameter);
		}
	}

	/// <summary>
	/// Commands with parameters.
	/// </summary>
	/// <typeparam name="T">Your parameter type</typeparam>
	public sealed class DelegateCommand<T> : DelegateCommand
	{
		#region Fields

		readonly Action<T> _Execute;
		readonly Func<T, bool> _CanExecute;

		#endregion

		public DelegateCommand(Action<T> action)
			: this(action, _ => true)
		{
		}

		public DelegateCommand(Action<T> action, Func<T, bool> canExecute)
		{
			this._Execute = action;
			this._CanExecute = canExecute;
		}

		public override void Execute(object parameter)
		{
			// A parameter that is not a T makes this cast throw, and so does null when T is a
			// value type.
			_Execute((T)parameter);

		}

		public override bool CanExecute(object parameter)
		{
			return _CanExecute((T)parameter);
		}
	}

}
