// Stand-in for the absent host framework: the attribute naming a class's online-help topic.
using System;

namespace PELTELOR.ElreVia.Core.OnlineHelp
{
	/// <summary>
	/// Names a help topic of a class.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class AssociatedOnlineHelpTopicAttribute : Attribute
	{
		private string _stTopic;

		/// <summary>
		/// Creates the attribute with the topic.
		/// </summary>
		public AssociatedOnlineHelpTopicAttribute(string stTopic)
		{
			_stTopic = stTopic;
		}

		/// <summary>
		/// The topic.
		/// </summary>
		public string Topic
		{
			get { return _stTopic; }
		}
	}
}
