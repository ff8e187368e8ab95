// Stand-in for the absent host framework: the contract of the components that hide objects from the project tree.
using System;

namespace PELTELOR.ElreVia.Core.Objects
{
	/// <summary>
	/// A component (found by its type guid) that tells the project tree which objects not to show.
	/// </summary>
	public interface IHiddenObjectAdorner
	{
		/// <summary>
		/// True where an object with this content is to be hidden.
		/// </summary>
		bool ShouldBeHidden(IObject obj);

		/// <summary>
		/// True where the object is to be hidden.
		/// </summary>
		bool ShouldBeHidden(IMetaObjectStub mos);

		/// <summary>
		/// True where the object of the project is to be hidden.
		/// </summary>
		bool ShouldBeHidden(int nProjectHandle, Guid guidObject);
	}
}
