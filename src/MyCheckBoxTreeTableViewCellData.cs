/*
 * Immutable value for one checkbox cell in the show-properties tree. It holds a checked state, a
 * hidden flag and a category flag, and is never changed after construction: toggling a box
 * produces a new instance. Sorting compares the checked state only.
 */
using System;

namespace PELTELOR.ElreVia.SFCEditor
{
	#region class MyCheckBoxTreeTableViewCellData
	public class MyCheckBoxTreeTableViewCellData : IComparable
	{
		#region private fields
		//---------------------------------------------------------
		/// <summary>
		/// MyCheckBoxTreeTableViewCellData
		/// </summary>
		private bool				_bChecked;
		/// <summary>
		/// When set, the renderer still applies the category shading but draws no checkbox image.
		/// </summary>
		private bool				_bHidden;
      /// <summary>
      /// When set, the renderer fills the cell with the grid line color before drawing anything
      /// else.
      /// </summary>
      private bool            _bCategory;
		#endregion
		#region constructor
		//---------------------------------------------------------
		/// <summary>
		/// MyCheckBoxTreeTableViewCellData
		/// </summary>
      public MyCheckBoxTreeTableViewCellData(bool bChecked, bool bHidden, bool bCategory)
		{
			_bChecked         = bChecked;
			_bHidden          = bHidden;
         _bCategory        = bCategory;
		}
		#endregion
		#region public properties
		//---------------------------------------------------------
		/// <summary>
		/// MyCheckBoxTreeTableViewCellData
		/// </summary>
		public bool Checked
		{
			get{return _bChecked;}
		}
		//---------------------------------------------------------
		/// <summary>
		/// MyCheckBoxTreeTableViewCellData
		/// </summary>
		public bool Hidden
		{
			get{return _bHidden;}
      }
      //---------------------------------------------------------
      /// <summary>
      /// MyCheckBoxTreeTableViewCellData
      /// </summary>
      public bool IsCategory
      {
         get { return _bCategory; }
      }
      #endregion

      #region IComparable Members

      /// <summary>
      /// The argument is cast directly, so it must be another MyCheckBoxTreeTableViewCellData.
      /// </summary>
      public int CompareTo(object obj)
      {
         object oChecked1 = _bChecked;
         object oChecked2 = ((MyCheckBoxTreeTableViewCellData)obj)._bChecked;

         // A boxed bool is IComparable, so Boolean.CompareTo decides the order: an unchecked cell
         // compared with a checked one gives a negative result.
         if (oChecked1 is IComparable && oChecked2 is IComparable)
            return (((IComparable)oChecked1).CompareTo(oChecked2));
         else
            return oChecked1.ToString().CompareTo(oChecked2.ToString());
      }

      #endregion
   }
   #endregion
}
