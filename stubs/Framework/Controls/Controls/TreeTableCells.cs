// Stand-in for the absent host framework: the cell renderers and editors of the tree-table view.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Controls.Controls
{
	/// <summary>
	/// The part of a cell <see cref="TreeTableViewNode.GetBounds"/> returns.
	/// </summary>
	public enum CellBoundsPortion
	{
		/// <summary>
		/// The whole cell, including the tree indentation of the first column.
		/// </summary>
		Whole,
		/// <summary>
		/// The part of the cell that shows the value: without indentation, expand box and grid lines.
		/// </summary>
		Content
	}

	/// <summary>
	/// Draws the cells of one column.
	/// </summary>
	public interface ITreeTableViewRenderer
	{
		/// <summary>
		/// Draws the cell of the node in the column.
		/// </summary>
		void DrawCell(TreeTableViewNode node, int nColumnIndex, Graphics g);

		/// <summary>
		/// Returns the area an edit control is placed in.
		/// </summary>
		Rectangle GetEditableArea(TreeTableViewNode node, int nColumnIndex, Graphics g);

		/// <summary>
		/// Returns the width the cell needs to show its whole value.
		/// </summary>
		int GetPreferredWidth(TreeTableViewNode node, int nColumnIndex, Graphics g);
	}

	/// <summary>
	/// Edits the cells of one column.
	/// </summary>
	public interface ITreeTableViewEditor
	{
		/// <summary>
		/// Starts an edit and returns its control (null: no edit). cImmediate is the typed character
		/// that started the edit, or 0. Setting bEditComplete tells the view to accept at once.
		/// </summary>
		Control BeginEdit(TreeTableViewNode node, int nColumnIndex, char cImmediate, ref bool bEditComplete);

		/// <summary>
		/// Returns the new value from the edit control (null: no change).
		/// </summary>
		object AcceptEdit(TreeTableViewNode node, Control control);

		/// <summary>
		/// Whether a single click on the cell starts the edit.
		/// </summary>
		bool OneClickEdit(TreeTableViewNode node, int nColumnIndex);
	}

	/// <summary>
	/// Draws the cell value as one line of text.
	/// </summary>
	public class LabelTreeTableViewRenderer : ITreeTableViewRenderer
	{
		/// <summary>
		/// A shared renderer that cuts long texts with an ellipsis at the end.
		/// </summary>
		public static ITreeTableViewRenderer NormalString
		{
			get { return s_normalString; }
		}

		/// <summary>
		/// Creates the renderer; with bPathEllipses long texts are cut in the middle, as paths are.
		/// </summary>
		public LabelTreeTableViewRenderer(bool bPathEllipses)
		{
			_bPathEllipses = bPathEllipses;
		}

		/// <summary>
		/// Fills the cell with the back colour and draws the text.
		/// </summary>
		public virtual void DrawCell(TreeTableViewNode node, int nColumnIndex, Graphics g)
		{
			Rectangle area = node.GetBounds(nColumnIndex, CellBoundsPortion.Content);
			using (Brush brush = GetBackColorBrush(node, nColumnIndex))
				g.FillRectangle(brush, area);
			string st = ConvertToString(node.CellValues[nColumnIndex]);
			if (string.IsNullOrEmpty(st))
				return;
			area.X += 2;
			area.Width -= 4;
			using (StringFormat format = GetStringFormat(node.View, nColumnIndex))
			using (Brush brush = GetForeColorBrush(node, nColumnIndex))
			using (Font font = new Font(node.View.Font, GetFontStyle(node, nColumnIndex)))
				g.DrawString(st, font, brush, area, format);
		}

		/// <summary>
		/// The content area of the cell.
		/// </summary>
		public virtual Rectangle GetEditableArea(TreeTableViewNode node, int nColumnIndex, Graphics g)
		{
			return node.GetBounds(nColumnIndex, CellBoundsPortion.Content);
		}

		/// <summary>
		/// The width of the text plus its margins.
		/// </summary>
		public virtual int GetPreferredWidth(TreeTableViewNode node, int nColumnIndex, Graphics g)
		{
			string st = ConvertToString(node.CellValues[nColumnIndex]);
			if (string.IsNullOrEmpty(st))
				return 4;
			using (Font font = new Font(node.View.Font, GetFontStyle(node, nColumnIndex)))
				return (int)Math.Ceiling(g.MeasureString(st, font).Width) + 4;
		}

		/// <summary>
		/// Turns a cell value into the text shown; null gives an empty text.
		/// </summary>
		protected virtual string ConvertToString(object value)
		{
			return TextBoxTreeTableViewEditor.ValueToString(value);
		}

		/// <summary>
		/// The format of the text: one line, vertically centred, aligned as the column says.
		/// </summary>
		protected StringFormat GetStringFormat(TreeTableView view, int nColumnIndex)
		{
			StringFormat format = new StringFormat(StringFormatFlags.NoWrap);
			HorizontalAlignment alignment = HorizontalAlignment.Left;
			if (view != null && nColumnIndex >= 0 && nColumnIndex < view.Columns.Count)
				alignment = view.Columns[nColumnIndex].Alignment;
			format.Alignment = (alignment == HorizontalAlignment.Center) ? StringAlignment.Center : (alignment == HorizontalAlignment.Right) ? StringAlignment.Far : StringAlignment.Near;
			format.LineAlignment = StringAlignment.Center;
			format.Trimming = _bPathEllipses ? StringTrimming.EllipsisPath : StringTrimming.EllipsisCharacter;
			return format;
		}

		/// <summary>
		/// A new brush for the cell background: the selection colour on a selected row, else
		/// transparent (the view has already painted the row).
		/// </summary>
		protected virtual Brush GetBackColorBrush(TreeTableViewNode node, int nColumnIndex)
		{
			return new SolidBrush(node.View.GetSelectionBackColor(node));
		}

		/// <summary>
		/// A new brush for the text: the view's fore colour.
		/// </summary>
		protected virtual Brush GetForeColorBrush(TreeTableViewNode node, int nColumnIndex)
		{
			return new SolidBrush(node.View.ForeColor);
		}

		/// <summary>
		/// The style of the font the text is drawn with: that of the view's font.
		/// </summary>
		protected virtual FontStyle GetFontStyle(TreeTableViewNode node, int nColumnIndex)
		{
			return node.View.Font.Style;
		}

		private bool _bPathEllipses;
		private static ITreeTableViewRenderer s_normalString = new LabelTreeTableViewRenderer(false);
	}

	/// <summary>
	/// Edits the cell value in a text box; the text is converted back to the type of the old value.
	/// </summary>
	public class TextBoxTreeTableViewEditor : ITreeTableViewEditor
	{
		/// <summary>
		/// A shared text box editor.
		/// </summary>
		public static ITreeTableViewEditor TextBox
		{
			get { return s_textBox; }
		}

		/// <summary>
		/// Returns a text box over the editable area of the cell, holding the value as text (or the
		/// typed character) and the old value in its Tag.
		/// </summary>
		public virtual Control BeginEdit(TreeTableViewNode node, int nColumnIndex, char cImmediate, ref bool bEditComplete)
		{
			object value = node.CellValues[nColumnIndex];
			TextBox textBox = new TextBox();
			textBox.AutoSize = false;
			textBox.BorderStyle = BorderStyle.FixedSingle;
			textBox.Font = node.View.Font;
			using (Graphics g = node.View.CreateMeasureGraphics())
				textBox.Bounds = node.View.Columns[nColumnIndex].Renderer.GetEditableArea(node, nColumnIndex, g);
			textBox.Text = (cImmediate != '\0') ? cImmediate.ToString() : ConvertToString(value);
			textBox.Tag = value;
			if (cImmediate != '\0')
				textBox.Select(textBox.Text.Length, 0);
			else
				textBox.SelectAll();
			return textBox;
		}

		/// <summary>
		/// Returns the text converted to the type of the old value (kept in the control's Tag), or
		/// null if it does not convert.
		/// </summary>
		public virtual object AcceptEdit(TreeTableViewNode node, Control control)
		{
			if (control.Tag == null)
				return control.Text;
			return ConvertFromString(control.Text, control.Tag.GetType());
		}

		/// <summary>
		/// A text edit starts with a double click or a key, not with a single click.
		/// </summary>
		public virtual bool OneClickEdit(TreeTableViewNode node, int nColumnIndex)
		{
			return false;
		}

		/// <summary>
		/// Turns a cell value into the text edited; null gives an empty text.
		/// </summary>
		protected virtual string ConvertToString(object value)
		{
			return ValueToString(value);
		}

		/// <summary>
		/// Converts the text to the type; null if the text is no valid value of it.
		/// </summary>
		protected object ConvertFromString(string st, Type type)
		{
			if (type == null || type == typeof(string) || type == typeof(object))
				return st;
			TypeConverter converter = TypeDescriptor.GetConverter(type);
			if (!converter.CanConvertFrom(typeof(string)))
				return null;
			try
			{
				return converter.ConvertFromString(st);
			}
			catch (Exception)
			{
				// Converters report a text that is no valid value with a plain Exception.
				return null;
			}
		}

		internal static string ValueToString(object value)
		{
			if (value == null)
				return string.Empty;
			if (value is string)
				return (string)value;
			return TypeDescriptor.GetConverter(value).ConvertToString(value) ?? string.Empty;
		}

		private static ITreeTableViewEditor s_textBox = new TextBoxTreeTableViewEditor();
	}

	/// <summary>
	/// Packs the selection start and length of an edit control into one number and back.
	/// </summary>
	public static class ControlPositionHelper
	{
		/// <summary>
		/// Packs start (low half) and length (high half) into one number.
		/// </summary>
		public static long CombinePosition(int nSelectionStart, int nSelectionLength)
		{
			return ((long)nSelectionLength << 32) | (uint)nSelectionStart;
		}

		/// <summary>
		/// Splits a number made by <see cref="CombinePosition"/> into start and length.
		/// </summary>
		public static void SplitPosition(long lPosition, out int nSelectionStart, out int nSelectionLength)
		{
			nSelectionStart = (int)(lPosition & 0xFFFFFFFFL);
			nSelectionLength = (int)(lPosition >> 32);
		}
	}
}
