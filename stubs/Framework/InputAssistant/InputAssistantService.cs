// Stand-in for the absent host framework: the input assistant dialog.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.InputAssistant
{
	/// <summary>
	/// Shows the input assistant dialog.
	/// </summary>
	[TypeGuid("{9E27B5A3-6D14-4C0F-A8B2-3F71C5E9D064}")]
	internal class InputAssistantService : IInputAssistantService
	{
		/// <summary>
		/// Shows the dialog modally over the owner's window; returns the chosen name or null.
		/// </summary>
		public string Invoke(IInputAssistantCategory[] categories, IInputAssistantArgumentsFormatter functionBlockFormatter, IInputAssistantArgumentsFormatter functionFormatter,
			IInputAssistantArgumentsFormatter actionFormatter, IInputAssistantArgumentsFormatter programFormatter, IInputAssistantArgumentsFormatter methodFormatter,
			int nProjectHandle, Guid objectGuid, IWin32Window owner)
		{
			using (InputAssistantDialog dialog = new InputAssistantDialog(categories ?? new IInputAssistantCategory[0], nProjectHandle, objectGuid))
			{
				Control control = owner as Control;
				IWin32Window window = control != null ? (IWin32Window)control.FindForm() ?? control.TopLevelControl : owner;
				DialogResult result = window != null ? dialog.ShowDialog(window) : dialog.ShowDialog();
				return result == DialogResult.OK ? dialog.SelectedText : null;
			}
		}
	}

	/// <summary>
	/// The input assistant: the categories on the left, the items of the chosen one (name, type,
	/// comment) on the right, a filter above them; OK or a double click takes the chosen item.
	/// </summary>
	internal class InputAssistantDialog : Form
	{
		private IInputAssistantCategory[] _categories;
		private int _nProjectHandle;
		private Guid _guidObject;
		private ListBox _lbCategories = new ListBox();
		private ListView _lvItems = new ListView();
		private TextBox _tbFilter = new TextBox();
		private Button _btnOk = new Button();
		private ImageList _images = new ImageList();

		/// <summary>
		/// Creates the dialog for the categories in the context of the object.
		/// </summary>
		public InputAssistantDialog(IInputAssistantCategory[] categories, int nProjectHandle, Guid objectGuid)
		{
			_categories = categories;
			_nProjectHandle = nProjectHandle;
			_guidObject = objectGuid;

			Text = "Input Assistant";
			ClientSize = new Size(600, 380);
			MinimizeBox = false;
			MaximizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;

			Label lblFilter = new Label { Text = "Filter:", Location = new Point(8, 11), AutoSize = true };
			_tbFilter.Bounds = new Rectangle(56, 8, 536, 20);
			_tbFilter.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			_tbFilter.TextChanged += (s, e) => FillItems();

			_lbCategories.Bounds = new Rectangle(8, 36, 150, 300);
			_lbCategories.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
			_lbCategories.IntegralHeight = false;
			_lbCategories.Items.AddRange(categories.Select(c => (object)c.Name).ToArray());
			_lbCategories.SelectedIndexChanged += (s, e) => FillItems();

			_images.ColorDepth = ColorDepth.Depth32Bit;
			_images.ImageSize = new Size(16, 16);
			_lvItems.Bounds = new Rectangle(166, 36, 426, 300);
			_lvItems.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			_lvItems.View = View.Details;
			_lvItems.FullRowSelect = true;
			_lvItems.MultiSelect = false;
			_lvItems.HideSelection = false;
			_lvItems.SmallImageList = _images;
			_lvItems.Columns.Add("Name", 140);
			_lvItems.Columns.Add("Type", 110);
			_lvItems.Columns.Add("Comment", 170);
			_lvItems.SelectedIndexChanged += (s, e) => _btnOk.Enabled = _lvItems.SelectedItems.Count > 0;
			_lvItems.DoubleClick += (s, e) =>
			{
				if (_lvItems.SelectedItems.Count > 0)
					DialogResult = DialogResult.OK;
			};

			_btnOk.Text = "OK";
			_btnOk.Bounds = new Rectangle(436, 346, 75, 25);
			_btnOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			_btnOk.DialogResult = DialogResult.OK;
			_btnOk.Enabled = false;
			Button btnCancel = new Button { Text = "Cancel", Bounds = new Rectangle(517, 346, 75, 25), Anchor = AnchorStyles.Bottom | AnchorStyles.Right, DialogResult = DialogResult.Cancel };
			AcceptButton = _btnOk;
			CancelButton = btnCancel;

			Controls.AddRange(new Control[] { lblFilter, _tbFilter, _lbCategories, _lvItems, _btnOk, btnCancel });
			if (_lbCategories.Items.Count > 0)
				_lbCategories.SelectedIndex = 0;
		}

		/// <summary>
		/// The name of the chosen item, or null.
		/// </summary>
		public string SelectedText
		{
			get { return _lvItems.SelectedItems.Count > 0 ? _lvItems.SelectedItems[0].Text : null; }
		}

		private void FillItems()
		{
			_lvItems.BeginUpdate();
			_lvItems.Items.Clear();
			_images.Images.Clear();
			int nCategory = _lbCategories.SelectedIndex;
			if (nCategory >= 0)
			{
				foreach (IInputAssistantItem item in _categories[nCategory].GetItems(_tbFilter.Text.Trim(), _nProjectHandle, _guidObject).Where(i => i.Selectable))
				{
					InputAssistantItem own = item as InputAssistantItem;
					IInputAssistantItem2 item2 = item as IInputAssistantItem2;
					int nImage = -1;
					if (item.Icon != null)
					{
						_images.Images.Add(item.Icon);
						nImage = _images.Images.Count - 1;
					}
					ListViewItem lvi = new ListViewItem(new[] { item.Name, own != null ? own.Type ?? string.Empty : string.Empty, item2 != null ? item2.Comment ?? string.Empty : string.Empty }, nImage);
					_lvItems.Items.Add(lvi);
				}
			}
			_lvItems.EndUpdate();
			_btnOk.Enabled = false;
		}
	}
}
