// Stand-in for the absent host framework: the message storage, messages kept per category.
using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Core.Messages
{
	/// <summary>
	/// Keeps the messages per category (categories told apart by their type guid) and raises the
	/// add, remove and clear events.
	/// </summary>
	[TypeGuid("{C3A1F7D0-5E2B-4B86-9D14-0F8E6A2B7C59}")]
	public class MessageStorage : IMessageStorage2
	{
		private List<IMessageCategory> _categories = new List<IMessageCategory>();
		private Dictionary<Guid, List<IMessage>> _messages = new Dictionary<Guid, List<IMessage>>();

		/// <summary>
		/// Raised after a message was added.
		/// </summary>
		public event MessageEventHandler MessageAdded;

		/// <summary>
		/// Raised after all messages of a category were removed.
		/// </summary>
		public event MessageCategoryEventHandler MessagesCleared;

		/// <summary>
		/// Raised after some messages of a category were removed.
		/// </summary>
		public event EventHandler<MessagesRemovedEventArgs> MessagesRemoved;

		/// <summary>
		/// The categories that hold messages or have held some.
		/// </summary>
		public IMessageCategory[] Categories
		{
			get { return _categories.ToArray(); }
		}

		/// <summary>
		/// The messages of the category, in the order they were added.
		/// </summary>
		public IMessage[] GetMessages(IMessageCategory category)
		{
			List<IMessage> messages;
			return _messages.TryGetValue(GetGuid(category), out messages) ? messages.ToArray() : new IMessage[0];
		}

		/// <summary>
		/// Adds a message to the category.
		/// </summary>
		public void AddMessage(IMessageCategory category, IMessage message)
		{
			if (message == null)
				throw new ArgumentNullException("message");
			GetList(category).Add(message);
			if (MessageAdded != null)
				MessageAdded(category, message);
		}

		/// <summary>
		/// Removes the messages of the category that the predicate matches.
		/// </summary>
		public void RemoveMessages(IMessageCategory category, Predicate<IMessage> match)
		{
			if (GetList(category).RemoveAll(match) > 0 && MessagesRemoved != null)
				MessagesRemoved(this, new MessagesRemovedEventArgs(category, match));
		}

		/// <summary>
		/// Removes every message of the category.
		/// </summary>
		public void ClearMessages(IMessageCategory category)
		{
			GetList(category).Clear();
			if (MessagesCleared != null)
				MessagesCleared(category);
		}

		private List<IMessage> GetList(IMessageCategory category)
		{
			Guid guid = GetGuid(category);
			List<IMessage> messages;
			if (!_messages.TryGetValue(guid, out messages))
			{
				messages = new List<IMessage>();
				_messages[guid] = messages;
				_categories.Add(category);
			}
			return messages;
		}

		private static Guid GetGuid(IMessageCategory category)
		{
			if (category == null)
				throw new ArgumentNullException("category");
			TypeGuidAttribute attribute = category.GetType().GetCustomAttributes(typeof(TypeGuidAttribute), false).OfType<TypeGuidAttribute>().FirstOrDefault();
			if (attribute == null)
				throw new ArgumentException("The category has no type guid.", "category");
			return attribute.Guid;
		}
	}

	/// <summary>
	/// A message.
	/// </summary>
	public class SimpleMessage : IMessage
	{
		/// <summary>
		/// A message about the position of the object.
		/// </summary>
		public SimpleMessage(int nProjectHandle, Guid objectGuid, long lPosition, Severity severity, string stText)
		{
			ProjectHandle = nProjectHandle;
			ObjectGuid = objectGuid;
			Position = lPosition;
			Severity = severity;
			Text = stText;
		}

		/// <summary>
		/// The project of the object.
		/// </summary>
		public int ProjectHandle { get; private set; }

		/// <summary>
		/// The object.
		/// </summary>
		public Guid ObjectGuid { get; private set; }

		/// <summary>
		/// The position in the object.
		/// </summary>
		public long Position { get; private set; }

		/// <summary>
		/// How grave it is.
		/// </summary>
		public Severity Severity { get; private set; }

		/// <summary>
		/// The text.
		/// </summary>
		public string Text { get; private set; }
	}
}
