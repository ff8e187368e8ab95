/*
 * Text box editor for icon-label cells. BeginEdit starts the base text box only when the cell
 * holds icon-label data and tags the control with that data. AcceptEdit converts the edited text
 * back to the type of the original label and keeps the icon and category flag. Cells holding other
 * values are not edited.
 */
using System.Windows.Forms;
using CDS = PELTELOR.ElreVia.Controls.Controls;

namespace PELTELOR.ElreVia.SFCEditor
{
	#region class MyIconTextBoxTreeTableViewEditor
	public class MyIconTextBoxTreeTableViewEditor : CDS.TextBoxTreeTableViewEditor
	{
		#region public static fields
		//---------------------------------------------------------
		/// <summary>
		/// MyIconTextBoxTreeTableViewEditor
		/// </summary>
		public static CDS.ITreeTableViewEditor	TextBox{ get{return s_textBox;}
		}
		#endregion
		#region private static fields
		/// <summary>
		/// Stateless, so one shared instance serves every icon-label column.
		/// </summary>
		private static CDS.ITreeTableViewEditor	s_textBox = new MyIconTextBoxTreeTableViewEditor();
		#endregion
		#region constructor
		public MyIconTextBoxTreeTableViewEditor()
			: base()
		{
		}
		#endregion
		#region public  methods
		//---------------------------------------------------------
      public override Control BeginEdit(CDS.TreeTableViewNode node, int nColumnIndex, char cImmediate, ref bool bEditComplete)
		{
			MyIconLabelTreeTableViewCellData data = node.CellValues[nColumnIndex] as MyIconLabelTreeTableViewCellData;
			if (null != data)
			{
				// Tagging keeps the original data, so AcceptEdit can recover the image, the
				// category flag and the label's type.
				Control control = base.BeginEdit(node, nColumnIndex, cImmediate,ref bEditComplete);
				control.Tag = data;
				return control;
			}
			else 
				return null;
      }
		//---------------------------------------------------------
      public override object AcceptEdit(CDS.TreeTableViewNode node, Control control)
		{
			// Controls that were not tagged by BeginEdit give null.
			if (control.Tag is MyIconLabelTreeTableViewCellData)
			{
				MyIconLabelTreeTableViewCellData data = (MyIconLabelTreeTableViewCellData) control.Tag;
				// A null label leaves no target type to convert to, so the edit yields null.
				if (data.Label !=null)
				{
					// The label's runtime type is the conversion target, so a label that started
					// as an int is converted from the text to int rather than stored as text.
					object label = ConvertFromString(control.Text, data.Label.GetType());
					return new MyIconLabelTreeTableViewCellData(data.Image, label, data.IsCategory);
				}
			}

			return null;
		}
		#endregion
		#region protected  methods
		//---------------------------------------------------------
		protected override string ConvertToString(object value)
		{
			MyIconLabelTreeTableViewCellData iconData = value as MyIconLabelTreeTableViewCellData;
			
			if (iconData == null)
				return string.Empty;

			// Uses the label's own ToString, unlike the renderer, which goes through the base
			// conversion.
			return iconData.Label.ToString();
		}
		#endregion
	}
	#endregion
}
