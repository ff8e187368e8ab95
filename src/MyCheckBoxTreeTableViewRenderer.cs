/*
 * Draws checkbox cells for the show-properties tree. Category rows are first filled with the grid
 * line color. Then one of four bitmaps is centered in the cell, chosen by the cell's checked state
 * and, in the show-name column, by whether the row's show-value box is checked. The cell's content
 * bounds serve as both the drawing area and the editable area. The preferred width is the checked
 * bitmap's width and the text form is empty. The bitmaps are loaded once into static fields from
 * resources next to TreeTableView.
 */
using System;
using System.Drawing;
using CDS = PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.UtilitiesContrib;

namespace PELTELOR.ElreVia.SFCEditor
{
	#region class MyCheckBoxTreeTableViewRenderer
	public class MyCheckBoxTreeTableViewRenderer : CDS.ITreeTableViewRenderer
	{
		#region ITreeTableViewRenderer Members
		//---------------------------------------------------------
		/// <summary>
		/// MyCheckBoxTreeTableViewRenderer
		/// </summary>
		public virtual void DrawCell(CDS.TreeTableViewNode node,int nColumnIndex,Graphics g)
		{
			if(node == null)
				throw new ArgumentNullException("node");

			// A value that is not checkbox data draws nothing, not even the category fill.
			MyCheckBoxTreeTableViewCellData data = node.CellValues[nColumnIndex] as MyCheckBoxTreeTableViewCellData; 

			Rectangle editableArea = node.GetBounds(nColumnIndex, CDS.CellBoundsPortion.Content);
			if(data != null)
			{
            // The fill happens before the hidden check, so hidden category cells still show the
            // shaded band.
            if(data.IsCategory)
            {
               using(Brush brush = new SolidBrush(CDS.TreeTableView.GridLineColor))
               {
                  g.FillRectangle(brush, editableArea.X, editableArea.Y, editableArea.Width, editableArea.Height);  
               }
            }
				if(!data.Hidden)
				{
					Image image = null;
               // This matches the editor's rule: a show-name box is drawn with a disabled image
               // while its row's show-value box is unchecked, because it cannot be toggled then.
               if (nColumnIndex == ShowPropertiesTreeModel.COLIDX_SHOWNAME)
               {
                  if ((node.CellValues[ShowPropertiesTreeModel.COLIDX_SHOWVALUE] as MyCheckBoxTreeTableViewCellData).Checked)
                     image = data.Checked ? s_checkedImage : s_uncheckedImage;
                  else
                     image = data.Checked ? s_checkedDisabledImage : s_uncheckedDisabledImage;
               }
               else
					   image = data.Checked ? s_checkedImage : s_uncheckedImage;
					// Centering uses integer division. For a 40x20 area at (100,50) and a 13x13
					// image, left = 100 + 27/2 = 113 and top = 50 + 7/2 = 53.
					g.DrawImageUnscaled(image, editableArea.Left + (editableArea.Width - image.Width) / 2, editableArea.Top + (editableArea.Height - image.Height) / 2, image.Width, image.Height);
				}
			}
		}
		//---------------------------------------------------------
		public virtual Rectangle GetEditableArea(CDS.TreeTableViewNode node,int nColumnIndex,Graphics g)
		{
			if(node == null)
				throw new ArgumentNullException("node");
			
			return node.GetBounds(nColumnIndex, CDS.CellBoundsPortion.Content);
		}
		//---------------------------------------------------------
      public virtual int GetPreferredWidth(CDS.TreeTableViewNode node, int nColumnIndex, Graphics g)
		{
			// Independent of the node and column; only the checked image's width is used.
			return s_checkedImage.Width;
		}
		//---------------------------------------------------------
		public virtual string GetStringRepresentation(CDS.TreeTableViewNode node,int nColumnIndex)
		{
			// Checkbox cells have no text form in any column.
			return string.Empty;
		}

		#endregion
		#region public static fields
		//---------------------------------------------------------
      /// <summary>
		/// MyCheckBoxTreeTableViewRenderer
		/// </summary>
		public static CDS.ITreeTableViewRenderer	CheckBox {get{return s_checkBox;}
		}
		#endregion
		/// <summary>
		/// Loaded once when the class initializes and shared by every draw.
		/// </summary>
		private static Image						s_checkedImage   = ResourceHelper.LoadBitmap(typeof(CDS.TreeTableView),"PELTELOR.ElreVia.Controls.Controls.Checked.bmp");
		private static Image						s_uncheckedImage = ResourceHelper.LoadBitmap(typeof(CDS.TreeTableView),"PELTELOR.ElreVia.Controls.Controls.Unchecked.bmp");
		private static Image						s_checkedDisabledImage   = ResourceHelper.LoadBitmap(typeof(CDS.TreeTableView),"PELTELOR.ElreVia.Controls.Controls.CheckedDisabled.bmp");
		private static Image						s_uncheckedDisabledImage = ResourceHelper.LoadBitmap(typeof(CDS.TreeTableView),"PELTELOR.ElreVia.Controls.Controls.UncheckedDisabled.bmp");
		private static CDS.ITreeTableViewRenderer	s_checkBox =new MyCheckBoxTreeTableViewRenderer();
   }
   #endregion
}
