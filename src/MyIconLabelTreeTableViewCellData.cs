/*
 * Immutable cell value pairing an optional icon with a label object and a category flag, used for
 * the name column of the show-properties tree. Sorting compares labels: directly when both are
 * IComparable, otherwise by their ToString text.
 */
using System;
using System.Drawing;

namespace PELTELOR.ElreVia.SFCEditor
{
	#region class MyIconLabelTreeTableViewCellData
	public class MyIconLabelTreeTableViewCellData : IComparable
	{
		#region private fields
		//---------------------------------------------------------
		/// <summary>
		/// MyIconLabelTreeTableViewCellData
		/// </summary>
		private Image				_image;
		/// <summary>
		/// Kept as object rather than string, because the text editor converts edited text back to
		/// this label's runtime type.
		/// </summary>
		private object				_label;
      /// <summary>
      /// Drives the grid-line shading that the icon-label renderer paints behind category rows.
      /// </summary>
      private bool            _bCategory;
		#endregion
		#region constructor
		//---------------------------------------------------------
      /// <summary>
      /// MyIconLabelTreeTableViewCellData
      /// </summary>
      public MyIconLabelTreeTableViewCellData(Image image, object label, bool bCategory)
		{
         _image = image;
         _label = label;
         _bCategory = bCategory;
		}
		#endregion
		#region public properties
		//---------------------------------------------------------
      /// <summary>
		/// MyIconLabelTreeTableViewCellData
		/// </summary>
		public Image Image
		{
			get{return _image;}
		}
      //---------------------------------------------------------
		/// <summary>
		/// MyIconLabelTreeTableViewCellData
		/// </summary>
		public object Label
		{
			get{return _label;}
		}
		//---------------------------------------------------------
		/// <summary>
		/// MyIconLabelTreeTableViewCellData
		/// </summary>
		public bool IsCategory
		{
			get{return _bCategory;}
		}
      #endregion

      #region IComparable Members

      /// <summary>
      /// The argument is cast directly, so it must be another MyIconLabelTreeTableViewCellData. For
      /// example, the string labels "Alpha" and "Beta" compare through String.CompareTo and give a
      /// negative result.
      /// </summary>
      public int CompareTo(object obj)
      {
         object oLabel1 = _label;
         object oLabel2 = ((MyIconLabelTreeTableViewCellData)obj)._label;

         // If either label is not IComparable, the two ToString results are compared as strings
         // instead.
         if(oLabel1 is IComparable && oLabel2 is IComparable)
            return (((IComparable)oLabel1).CompareTo(oLabel2));
         else
            return oLabel1.ToString().CompareTo(oLabel2.ToString());
      }

      #endregion

   }
   #endregion
}
