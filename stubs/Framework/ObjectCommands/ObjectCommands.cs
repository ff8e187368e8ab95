// Stand-in for the absent host framework: the add-object service contract.
using System;

namespace PELTELOR.ElreVia.ObjectCommands
{
	/// <summary>
	/// IAddObjectService.
	/// </summary>
	public interface IAddObjectService
	{
	}
}
