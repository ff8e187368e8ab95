// Stand-in for the absent host framework: the online state of an editor.
using System;

namespace PELTELOR.ElreVia.OnlineUI
{
	/// <summary>
	/// OnlineState.
	/// </summary>
	public class OnlineState
	{
	}
}
