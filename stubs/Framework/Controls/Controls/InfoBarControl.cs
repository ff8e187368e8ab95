// Stand-in for the absent host framework: a content control with an information bar above it.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Controls.Controls
{
	/// <summary>
	/// Shows a thin header bar with a text above a content control that fills the rest.
	/// </summary>
	public class InfoBarControl : Panel
	{
		private readonly Label _labelHeader;
		private Control _contentControl;
		private bool _bHeaderVisible = true;

		/// <summary>
		/// Creates the control with a visible, empty header and no content.
		/// </summary>
		public InfoBarControl()
		{
			_labelHeader = new Label();
			_labelHeader.AutoSize = false;
			_labelHeader.AutoEllipsis = true;
			_labelHeader.Dock = DockStyle.Top;
			_labelHeader.Height = _labelHeader.Font.Height + 6;
			_labelHeader.TextAlign = ContentAlignment.MiddleLeft;
			_labelHeader.BackColor = SystemColors.Info;
			_labelHeader.ForeColor = SystemColors.InfoText;
			Controls.Add(_labelHeader);
		}

		/// <summary>
		/// Shows or hides the header bar.
		/// </summary>
		public bool HeaderVisible
		{
			get { return _bHeaderVisible; }
			set
			{
				_bHeaderVisible = value;
				_labelHeader.Visible = value;
			}
		}

		/// <summary>
		/// The text of the header bar.
		/// </summary>
		public string HeaderText
		{
			get { return _labelHeader.Text; }
			set { _labelHeader.Text = value; }
		}

		/// <summary>
		/// The control shown below the header; it is moved into this control and fills it.
		/// </summary>
		public Control ContentControl
		{
			get { return _contentControl; }
			set
			{
				if (_contentControl != null)
				{
					Controls.Remove(_contentControl);
				}
				_contentControl = value;
				if (value != null)
				{
					value.Dock = DockStyle.Fill;
					Controls.Add(value);
					value.BringToFront();
				}
			}
		}
	}
}
