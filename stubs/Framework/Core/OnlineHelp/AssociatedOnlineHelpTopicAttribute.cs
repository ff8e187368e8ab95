// Stand-in for the absent host framework: the attribute naming a class's online-help topic.
using System;

namespace PELTELOR.ElreVia.Core.OnlineHelp
{
	/// <summary>
	/// Names a help topic of a class; there is no help system here to show it.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class AssociatedOnlineHelpTopicAttribute : Attribute
	{
		/// <summary>
		/// Creates the attribute with the topic.
		/// </summary>
		public AssociatedOnlineHelpTopicAttribute(string stTopic)
		{
		}
	}
}
