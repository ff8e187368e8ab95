// Stand-in for the absent host framework: the auto-declare service contract.
using System;

namespace PELTELOR.ElreVia.AutoDeclare
{
	/// <summary>
	/// The service that declares variables a text uses but its POU lacks; the plug-in only holds
	/// a provider of it and calls none of its members.
	/// </summary>
	public interface IAutoDeclareService4
	{
	}
}
