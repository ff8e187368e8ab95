// Stand-in for the absent host framework: the contract of the property objects of a POU.
namespace PELTELOR.ElreVia.PropertyObject
{
	/// <summary>
	/// A property object below a POU (a sub-object that, like a transition, the chart may name).
	/// </summary>
	public interface IPropertyObject
	{
	}
}
