// Stand-in for the absent host framework: the online manager contracts.
using System;

namespace PELTELOR.ElreVia.Core.Online
{
	/// <summary>
	/// IOnlineManager.
	/// </summary>
	public interface IOnlineManager
	{
	}

	/// <summary>
	/// IOnlineVarRef.
	/// </summary>
	public interface IOnlineVarRef
	{
	}

	/// <summary>
	/// OnlineVarRefEventHandler.
	/// </summary>
	public delegate void OnlineVarRefEventHandler(object sender, EventArgs e);
}
