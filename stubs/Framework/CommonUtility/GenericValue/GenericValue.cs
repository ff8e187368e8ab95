// Stand-in for the absent host framework: the contract of enumerated values.
namespace PELTELOR.ElreVia.CommonUtility.GenericValue
{
	/// <summary>
	/// A value of an enumeration, shown by its identifier.
	/// </summary>
	public interface IEnumValue
	{
		/// <summary>
		/// The value as a number.
		/// </summary>
		long LongValue { get; }

		/// <summary>
		/// The identifier shown for a value.
		/// </summary>
		string GetDisplayIdentifier(long lValue);
	}
}
