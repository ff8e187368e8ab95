// Stand-in for the absent host framework: the contract of an editor of a project object.
using System;

namespace PELTELOR.ElreVia.Core.Objects
{
	/// <summary>
	/// An editor of an object.
	/// </summary>
	public interface IEditor
	{
		/// <summary>
		/// The project's handle.
		/// </summary>
		int ProjectHandle { get; }

		/// <summary>
		/// The edited object's guid.
		/// </summary>
		Guid ObjectGuid { get; }

		/// <summary>
		/// Opens the object of the project in the editor (the host calls it once, after the
		/// factory made the view).
		/// </summary>
		void SetObject(int nProjectHandle, Guid objectGuid);

		/// <summary>
		/// Stores what the editor holds in its object.
		/// </summary>
		void Save(bool bCommit);
	}
}
