// Stand-in for the absent host framework: the message storage contracts.
using System;

namespace PELTELOR.ElreVia.Core.Messages
{
	/// <summary>
	/// IMessage.
	/// </summary>
	public interface IMessage
	{
	}

	/// <summary>
	/// IMessageCategory.
	/// </summary>
	public interface IMessageCategory
	{
	}

	/// <summary>
	/// IMessageStorage2.
	/// </summary>
	public interface IMessageStorage2
	{
	}

	/// <summary>
	/// Severity.
	/// </summary>
	public enum Severity
	{
	}

	/// <summary>
	/// MessagesRemovedEventArgs.
	/// </summary>
	public class MessagesRemovedEventArgs
	{
	}
}
