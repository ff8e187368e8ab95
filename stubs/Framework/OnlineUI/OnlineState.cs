// Stand-in for the absent host framework: the online state of an editor.
using System;

namespace PELTELOR.ElreVia.OnlineUI
{
	/// <summary>
	/// Which running application and instance an editor shows; a new one is offline.
	/// </summary>
	public class OnlineState
	{
		/// <summary>
		/// An offline state.
		/// </summary>
		public OnlineState()
		{
		}

		/// <summary>
		/// The state of an editor showing the instance of the application.
		/// </summary>
		public OnlineState(Guid onlineApplication, string stInstancePath)
		{
			OnlineApplication = onlineApplication;
			InstancePath = stInstancePath;
		}

		/// <summary>
		/// The application the editor is logged in to; Guid.Empty offline.
		/// </summary>
		public Guid OnlineApplication { get; private set; }

		/// <summary>
		/// The instance shown ("App.SFC_PRG"), the prefix of the watched variables; null offline.
		/// </summary>
		public string InstancePath { get; private set; }
	}

	/// <summary>
	/// An editor that the host switches to and from online state at login and logout.
	/// </summary>
	public interface IOnlineStateEditor
	{
		/// <summary>
		/// The project of the edited object.
		/// </summary>
		int ProjectHandle { get; }

		/// <summary>
		/// The edited object.
		/// </summary>
		Guid ObjectGuid { get; }

		/// <summary>
		/// The editor's online state; setting it shows the new state.
		/// </summary>
		OnlineState OnlineState { get; set; }
	}
}
