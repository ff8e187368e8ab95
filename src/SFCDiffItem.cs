using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.SFCObject;

using PELTELOR.ElreVia.ProjectCompare;

namespace PELTELOR.ElreVia.SFCEditor
{
	/// <summary>
	/// Represents a difference between 2 SFC content parts. Simple shallow data container.
	/// </summary>
	internal class SFCDiffItem : IDiffItem
	{
		// Private Members

		// Implementation members

		ISFCElement _leftItem, _rightItem;
		DiffState _diffState;

		// Construction

		public SFCDiffItem( ISFCElement leftItem, ISFCElement rightItem, DiffState diffState )
		{
			_leftItem = leftItem;
			_rightItem = rightItem;
			_diffState = diffState;
		}

		#region IDiffItem Members

		public object LeftItem
		{
			get
			{
				return _leftItem;
			}
			set
			{
				// The cast uses "as", so a value that is not an ISFCElement is stored as null
				// instead of throwing.
				_leftItem = value as ISFCElement;
			}
		}

		public object RightItem
		{
			get
			{
				return _rightItem;
			}
			set
			{
				_rightItem = value as ISFCElement;
			}
		}

		/// <summary>
		/// DiffState has no setter: it is fixed at construction, while both sides can still be
		/// replaced later.
		/// </summary>
		public DiffState DiffState
		{
			get { return _diffState; }
		}

		#endregion
	}
}
