/*
 * Label renderer that puts an optional small icon in front of the label text and shades category
 * rows. Drawing, editable area, preferred width and font style each check whether the cell holds
 * icon-label data with a non-null image; if so they shift, widen or bold accordingly. The text is
 * taken from the data's label through the base conversion. The two shared instances differ only in
 * the path-ellipsis flag passed to the base class.
 */
using System;
using System.Drawing;
using CDS = PELTELOR.ElreVia.Controls.Controls;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.SFCEditor
{
	#region class MyIconLabelTreeTableViewRenderer
	public class MyIconLabelTreeTableViewRenderer : CDS.LabelTreeTableViewRenderer
	{
		#region public static fields
		//---------------------------------------------------------
		/// <summary>
      /// MyIconLabelTreeTableViewRenderer
		/// </summary>
		public static CDS.ITreeTableViewRenderer	NormalString {get{return s_normalString;}
		}
		//---------------------------------------------------------
		/// <summary>
		/// MyIconLabelTreeTableViewRenderer
		/// </summary>
		public static CDS.ITreeTableViewRenderer	PathString   {get{return s_pathString;}
		}
		#endregion
		#region private static fields
		/// <summary>
		/// Passes false to the base constructor's path-ellipsis flag.
		/// </summary>
		private static CDS.ITreeTableViewRenderer	s_normalString = new MyIconLabelTreeTableViewRenderer(false);
		/// <summary>
		/// Passes true to the base constructor's path-ellipsis flag.
		/// </summary>
		private static CDS.ITreeTableViewRenderer	s_pathString   = new MyIconLabelTreeTableViewRenderer(true);
		#endregion
		#region constructor
		public MyIconLabelTreeTableViewRenderer(bool bPathEllipses)
			: base(bPathEllipses)
		{
		}
		#endregion
		#region public overridden methods
		//---------------------------------------------------------
      public override void DrawCell(CDS.TreeTableViewNode node, int nColumnIndex, Graphics g)
		{
			if(node == null)
				throw new ArgumentNullException("node");
			if(g == null)
				throw new ArgumentNullException("g");

			// The view supplies the font and string format used for the text.
			CDS.TreeTableView treeTableView = node.View; 
			if(treeTableView == null)
				throw new ArgumentException("The node is not associated with a view.");

			// A value that is not icon-label data draws nothing.
			MyIconLabelTreeTableViewCellData data = node.CellValues[nColumnIndex] as MyIconLabelTreeTableViewCellData;

			Rectangle editableArea = node.GetBounds(nColumnIndex, CDS.CellBoundsPortion.Content);
			if(data != null)
			{
            // The background fill below repaints the text area afterwards, so the shading remains
            // visible only where the text does not cover it, such as the icon strip.
            if(data.IsCategory)
            {
               using(Brush brush = new SolidBrush(CDS.TreeTableView.GridLineColor))
               {
                  g.FillRectangle(brush, editableArea.X, editableArea.Y, editableArea.Width, editableArea.Height);  
               }
            }
				if(data.Image != null)
				{
					// The icon is drawn at the system small-icon size, 2 px from the left and
					// vertically centered. With 16x16 icons and a 20 px high area, it sits 2 px
					// below the top.
					g.DrawImageUnscaled(data.Image, editableArea.Left + 2, editableArea.Top + (editableArea.Height - SystemInformation.SmallIconSize.Height) / 2, SystemInformation.SmallIconSize.Width, SystemInformation.SmallIconSize.Height);
					// The text is moved past the icon plus a gap, 6 px in total beyond the icon
					// width. With 16 px icons, X grows by 22 and the width shrinks by 22.
					editableArea.X = editableArea.X + SystemInformation.SmallIconSize.Width + 6;
					editableArea.Width = editableArea.Width - (SystemInformation.SmallIconSize.Width + 6);
				}
				// The override below unwraps the label, so the base class formats the label rather
				// than the wrapper.
				string stringRepresentation = this.ConvertToString(data);
				if(stringRepresentation != null)
				{
					StringFormat stringFormat = GetStringFormat(treeTableView, nColumnIndex);
					using(Brush brush = GetBackColorBrush(node, nColumnIndex))
						g.FillRectangle(brush, editableArea);
					using(Brush brush = GetForeColorBrush(node, nColumnIndex))
					using(Font font = new Font(treeTableView.Font, GetFontStyle(node, nColumnIndex)))
						g.DrawString(stringRepresentation, font, brush, editableArea, stringFormat);
				}
			}
		}
		//---------------------------------------------------------
		public override Rectangle GetEditableArea(CDS.TreeTableViewNode node, int nColumnIndex, Graphics g)
		{
			// The editor box starts at icon width + 4 (20 px with 16 px icons), which is 2 px left
			// of where DrawCell begins the text.
			Rectangle editableArea = base.GetEditableArea(node,nColumnIndex,g);

			MyIconLabelTreeTableViewCellData data = node.CellValues[nColumnIndex] as MyIconLabelTreeTableViewCellData;
         if (data != null && data.Image != null)
			{
				editableArea.X = editableArea.X + SystemInformation.SmallIconSize.Width + 4;
				editableArea.Width = editableArea.Width - (SystemInformation.SmallIconSize.Width + 4);
			}
			
			return editableArea;
		}
		//---------------------------------------------------------
		public override int GetPreferredWidth(CDS.TreeTableViewNode node, int nColumnIndex, Graphics g)
		{
			MyIconLabelTreeTableViewCellData data = node.CellValues[nColumnIndex] as MyIconLabelTreeTableViewCellData;

			// Adds the same icon width + 6 that DrawCell moves the text by, so an icon row needs
			// that much more space.
			int nPreferredWidth = base.GetPreferredWidth(node,nColumnIndex,g);
			if(data != null && data.Image != null)
				nPreferredWidth = nPreferredWidth + SystemInformation.SmallIconSize.Width + 6;

			return nPreferredWidth;
		}
		//---------------------------------------------------------
		protected override string ConvertToString(object value)
		{
			// Values that are not icon-label data become an empty string instead of going to the
			// base conversion.
			MyIconLabelTreeTableViewCellData data = value as MyIconLabelTreeTableViewCellData;
			if(data == null)
				return string.Empty;

			return base.ConvertToString(data.Label);
		}
		#endregion
		#region protected overridden methods
		//---------------------------------------------------------
      protected override FontStyle GetFontStyle(CDS.TreeTableViewNode node, int nColumnIndex)
      {
         // Cells with an image, such as the ones ClassNode supplies, draw their label in bold. All
         // others use the base style.
         MyIconLabelTreeTableViewCellData data = node.CellValues[nColumnIndex] as MyIconLabelTreeTableViewCellData;
         if (data != null && data.Image != null)
            return FontStyle.Bold;

         return base.GetFontStyle(node, nColumnIndex);
      }
      #endregion
   }
   #endregion
}
