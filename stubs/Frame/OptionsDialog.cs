// Stand-in for the absent host program: the options dialog listing every option page.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Options;

namespace PELTELOR.ElreVia.Frame
{
	/// <summary>
	/// Lists the option pages on the left and shows the chosen page's control; OK saves every page.
	/// </summary>
	public class OptionsDialog : Form
	{
		private IList<IOptionEditor> _editors;
		private List<Control> _controls = new List<Control>();
		private ListBox _pages = new ListBox();
		private Panel _pagePanel = new Panel();
		private Button _btnOK = new Button();
		private Button _btnCancel = new Button();

		/// <summary>
		/// Makes the dialog and the control of each page.
		/// </summary>
		public OptionsDialog(IList<IOptionEditor> editors)
		{
			_editors = editors;
			Text = "Options";
			ClientSize = new Size(760, 560);
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = false;
			MaximizeBox = false;
			ShowInTaskbar = false;

			_pages.SetBounds(8, 8, 160, 504);
			_pages.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
			_pagePanel.SetBounds(176, 8, 576, 504);
			_pagePanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			_btnOK.Text = "OK";
			_btnOK.SetBounds(596, 524, 75, 25);
			_btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			_btnOK.Click += delegate { Accept(); };
			_btnCancel.Text = "Cancel";
			_btnCancel.SetBounds(677, 524, 75, 25);
			_btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			_btnCancel.DialogResult = DialogResult.Cancel;
			AcceptButton = _btnOK;
			CancelButton = _btnCancel;
			Controls.AddRange(new Control[] { _pages, _pagePanel, _btnOK, _btnCancel });

			foreach (IOptionEditor editor in _editors)
			{
				Control control = editor.CreateControl();
				control.Dock = DockStyle.Fill;
				control.Visible = false;
				_pagePanel.Controls.Add(control);
				_controls.Add(control);
				_pages.Items.Add(editor.Name);
			}
			_pages.SelectedIndexChanged += delegate { ShowPage(_pages.SelectedIndex); };
			if (_pages.Items.Count > 0)
				_pages.SelectedIndex = 0;
		}

		/// <summary>
		/// The controls of the pages, in the order of the pages.
		/// </summary>
		public IList<Control> PageControls
		{
			get { return _controls; }
		}

		private void ShowPage(int nIndex)
		{
			for (int i = 0; i < _controls.Count; i++)
				_controls[i].Visible = i == nIndex;
		}

		/// <summary>
		/// Saves every page; where one refuses, shows its message and keeps the dialog open.
		/// </summary>
		public bool Accept()
		{
			for (int i = 0; i < _editors.Count; i++)
			{
				string stMessage = null;
				Control failedControl = null;
				if (!_editors[i].Save(_controls[i], ref stMessage, ref failedControl))
				{
					_pages.SelectedIndex = i;
					if (!string.IsNullOrEmpty(stMessage))
						MessageBox.Show(this, stMessage, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					if (failedControl != null)
						failedControl.Focus();
					return false;
				}
			}
			DialogResult = DialogResult.OK;
			return true;
		}
	}
}
