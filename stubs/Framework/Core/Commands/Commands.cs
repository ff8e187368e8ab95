// Stand-in for the absent host framework: the command contracts.
using System;

namespace PELTELOR.ElreVia.Core.Commands
{
	/// <summary>
	/// A group of commands; the frame shows each category as a menu.
	/// </summary>
	public interface ICommandCategory
	{
		/// <summary>
		/// The menu text.
		/// </summary>
		string Text { get; }
	}

	/// <summary>
	/// A command the frame offers in menus and that a batch file can run.
	/// </summary>
	public interface ICommand
	{
		/// <summary>
		/// The type guid of the command's category.
		/// </summary>
		Guid Category { get; }

		/// <summary>
		/// The menu text.
		/// </summary>
		string Name { get; }

		/// <summary>
		/// True where the command can run now.
		/// </summary>
		bool Enabled { get; }

		/// <summary>
		/// True where the command is shown in a menu, or in a context menu.
		/// </summary>
		bool IsVisible(bool bContextMenu);

		/// <summary>
		/// The arguments of a run that the user started from a menu.
		/// </summary>
		string[] CreateBatchArguments();

		/// <summary>
		/// Runs the command.
		/// </summary>
		void ExecuteBatch(string[] arguments);
	}

	/// <summary>
	/// A command of the standard menus.
	/// </summary>
	public interface IStandardCommand : ICommand
	{
	}

	/// <summary>
	/// A command shown with a check mark.
	/// </summary>
	public interface IToggleCommand : ICommand
	{
		/// <summary>
		/// True where the mark is shown.
		/// </summary>
		bool Checked { get; }
	}

	/// <summary>
	/// Thrown where a command that needs the user interface runs without it.
	/// </summary>
	public class BatchInteractiveException : Exception
	{
		/// <summary>
		/// Creates the exception for the command.
		/// </summary>
		public BatchInteractiveException(string[] batchCommand)
			: base("The command '" + string.Join(" ", batchCommand) + "' needs the user interface.")
		{
		}
	}

	/// <summary>
	/// Thrown where a command is given more arguments than it takes.
	/// </summary>
	public class BatchTooManyArgumentsException : Exception
	{
		/// <summary>
		/// Creates the exception for the command, with the numbers of arguments given and taken.
		/// </summary>
		public BatchTooManyArgumentsException(string[] batchCommand, int nActual, int nExpected)
			: base("The command '" + string.Join(" ", batchCommand) + "' takes " + nExpected + " arguments, not " + nActual + ".")
		{
		}
	}
}
