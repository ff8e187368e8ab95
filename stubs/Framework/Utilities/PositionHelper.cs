// Stand-in for the absent host framework: packs an item id and a position inside the item into one message position.
namespace PELTELOR.ElreVia.Utilities
{
	/// <summary>
	/// A message position holds the id of the item it names in its upper bits and a position
	/// inside that item in its lowest 16 bits.
	/// </summary>
	public static class PositionHelper
	{
		/// <summary>
		/// The position of the local position inside the item.
		/// </summary>
		public static long CombinePosition(long lItemId, short sLocalPosition)
		{
			return (lItemId << 16) | (ushort)sLocalPosition;
		}

		/// <summary>
		/// The item id and the local position of a position.
		/// </summary>
		public static void SplitPosition(long lPosition, out long lItemId, out short sLocalPosition)
		{
			lItemId = lPosition >> 16;
			sLocalPosition = (short)(lPosition & 0xFFFF);
		}
	}
}
