// Stand-in for the absent host framework: the message storage contracts.
using System;

namespace PELTELOR.ElreVia.Core.Messages
{
	/// <summary>
	/// A message about an object, e.g. from the compiler.
	/// </summary>
	public interface IMessage
	{
		/// <summary>
		/// The project of the object; -1 for any.
		/// </summary>
		int ProjectHandle { get; }

		/// <summary>
		/// The object the message is about.
		/// </summary>
		Guid ObjectGuid { get; }

		/// <summary>
		/// How grave it is.
		/// </summary>
		Severity Severity { get; }

		/// <summary>
		/// Where in the object: the id of the item and a position inside it, packed by
		/// PositionHelper.CombinePosition.
		/// </summary>
		long Position { get; }

		/// <summary>
		/// The text.
		/// </summary>
		string Text { get; }
	}

	/// <summary>
	/// A kind of message (compile, pre-check, ...), known by the type guid of its class.
	/// </summary>
	public interface IMessageCategory
	{
		/// <summary>
		/// The name shown with its messages.
		/// </summary>
		string Text { get; }
	}

	/// <summary>
	/// How grave a message is.
	/// </summary>
	public enum Severity
	{
		/// <summary>
		/// The work cannot go on.
		/// </summary>
		FatalError,
		/// <summary>
		/// An error.
		/// </summary>
		Error,
		/// <summary>
		/// A warning.
		/// </summary>
		Warning,
		/// <summary>
		/// Only for information.
		/// </summary>
		Information
	}

	/// <summary>
	/// Holds the messages of the categories and tells of their changes.
	/// </summary>
	public interface IMessageStorage2
	{
		/// <summary>
		/// The categories that hold messages or have held some.
		/// </summary>
		IMessageCategory[] Categories { get; }

		/// <summary>
		/// The messages of the category, in the order they were added.
		/// </summary>
		IMessage[] GetMessages(IMessageCategory category);

		/// <summary>
		/// Adds a message to the category.
		/// </summary>
		void AddMessage(IMessageCategory category, IMessage message);

		/// <summary>
		/// Removes the messages of the category that the predicate matches.
		/// </summary>
		void RemoveMessages(IMessageCategory category, Predicate<IMessage> match);

		/// <summary>
		/// Removes every message of the category.
		/// </summary>
		void ClearMessages(IMessageCategory category);

		/// <summary>
		/// Raised after a message was added.
		/// </summary>
		event MessageEventHandler MessageAdded;

		/// <summary>
		/// Raised after all messages of a category were removed.
		/// </summary>
		event MessageCategoryEventHandler MessagesCleared;

		/// <summary>
		/// Raised after some messages of a category were removed.
		/// </summary>
		event EventHandler<MessagesRemovedEventArgs> MessagesRemoved;
	}

	/// <summary>
	/// The handler of <see cref="IMessageStorage2.MessageAdded"/>.
	/// </summary>
	public delegate void MessageEventHandler(IMessageCategory category, IMessage message);

	/// <summary>
	/// The handler of <see cref="IMessageStorage2.MessagesCleared"/>.
	/// </summary>
	public delegate void MessageCategoryEventHandler(IMessageCategory category);

	/// <summary>
	/// Tells which messages of a category were removed.
	/// </summary>
	public class MessagesRemovedEventArgs : EventArgs
	{
		private Predicate<IMessage> _match;

		/// <summary>
		/// The removal of the messages of the category that the predicate matches.
		/// </summary>
		public MessagesRemovedEventArgs(IMessageCategory category, Predicate<IMessage> match)
		{
			Category = category;
			_match = match;
		}

		/// <summary>
		/// The category the messages were removed from.
		/// </summary>
		public IMessageCategory Category { get; private set; }

		/// <summary>
		/// True for a message that was removed.
		/// </summary>
		public bool Match(IMessage message)
		{
			return _match(message);
		}
	}
}
