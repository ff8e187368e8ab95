// Stand-in for the absent host framework: the navigator contract.
using PELTELOR.ElreVia.Core.Views;

namespace PELTELOR.ElreVia.NavigatorControl
{
	/// <summary>
	/// A view that shows a project's objects as a tree.
	/// </summary>
	public interface INavigatorControl : IView
	{
		/// <summary>
		/// Fills the tree anew from the projects.
		/// </summary>
		void Refill();
	}
}
