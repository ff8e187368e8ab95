/*
 * Checkbox editor that flips a cell's state on a single click without showing a visible control.
 * BeginEdit returns a zero-size TextBox that carries the current cell data in Tag and reports the
 * edit as already complete. AcceptEdit then reads that Tag and returns new cell data with the
 * checked state inverted. One shared instance is exposed through CheckBox.
 */
using System.Windows.Forms;
using CDS = PELTELOR.ElreVia.Controls.Controls;

namespace PELTELOR.ElreVia.SFCEditor
{
	#region class MyCheckBoxTreeTableViewEditor
	public class MyCheckBoxTreeTableViewEditor : CDS.ITreeTableViewEditor
	{
      #region ITreeTableViewEditor Members
      //---------------------------------------------------------
      public Control BeginEdit(CDS.TreeTableViewNode node, int nColumnIndex, char cImmediate, ref bool bEditComplete)
      {
         // In the show-name column no edit starts while the same row's show-value box is
         // unchecked, so a name flag can only be toggled once the value is shown. This relies on
         // the show-value cell holding checkbox data.
         if(nColumnIndex == ShowPropertiesTreeModel.COLIDX_SHOWNAME && !(node.CellValues[ShowPropertiesTreeModel.COLIDX_SHOWVALUE] as MyCheckBoxTreeTableViewCellData).Checked)
            return null;
         
         MyCheckBoxTreeTableViewCellData data = node.CellValues[nColumnIndex] as MyCheckBoxTreeTableViewCellData;
         if (null != data)
         {
				// Empty bounds keep the box invisible. Setting bEditComplete tells the view to
				// accept at once, so AcceptEdit follows immediately.
				TextBox textBox = new TextBox();
				textBox.Bounds = System.Drawing.Rectangle.Empty;
				textBox.Tag = data;
				bEditComplete = true;
				return textBox;
         }
         else return null;
      }
      //---------------------------------------------------------
		public object AcceptEdit(CDS.TreeTableViewNode node, Control control)
		{
			// Tag holds the data attached in BeginEdit. Any other control or tag yields null.
			if (control.Tag is MyCheckBoxTreeTableViewCellData)
			{
				MyCheckBoxTreeTableViewCellData data = control.Tag as MyCheckBoxTreeTableViewCellData;
				if (data != null)
				{
					// Only the checked state is inverted; the hidden and category flags carry over
					// unchanged.
					return new MyCheckBoxTreeTableViewCellData(!data.Checked, data.Hidden, data.IsCategory);
				}
			}
			return null;
		}
      //---------------------------------------------------------
		public virtual bool OneClickEdit(CDS.TreeTableViewNode node,int nColumnIndex)
		{
			// A single click starts an edit in every column, which lets each click toggle the box.
			return true;
		}
      #endregion
      #region public static fields
      //---------------------------------------------------------
      /// <summary>
      /// MyCheckBoxTreeTableViewEditor
      /// </summary>
      public static CDS.ITreeTableViewEditor	CheckBox {get{return s_checkBox;}
		}
		#endregion
		#region private static fields
		/// <summary>
		/// Stateless, so a single instance serves every checkbox column.
		/// </summary>
		private static CDS.ITreeTableViewEditor	s_checkBox = new MyCheckBoxTreeTableViewEditor();
		#endregion
	}
	#endregion
}
