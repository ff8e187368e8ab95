// Stand-in for the absent host framework: the POU editor contracts.
using System;
using System.Drawing;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.EditorControl;
using PELTELOR.ElreVia.POUObject;

namespace PELTELOR.ElreVia.POUEditor
{
	/// <summary>
	/// The host's editor of a POU: the declaration above, the implementation's editor control below.
	/// </summary>
	public interface IPOUEditor : IEditorView, IEditorControlHost
	{
		/// <summary>
		/// Takes the editor control of the POU's implementation.
		/// </summary>
		void Initialize(IEditorControl editorControl);
	}

	/// <summary>
	/// The POU editor shell: the declaration text of the POU above, the implementation's editor
	/// control below. The declaration edits the POU's declaration object in the shell's copy of
	/// the POU, which is stored when the text loses the focus.
	/// </summary>
	[TypeGuid("{4E8B2C71-3A5D-4F09-9B6E-1C7D2A8F5E34}")]
	public class POUEditorShell : EditorShell, IPOUEditor
	{
		#region fields

		private SplitContainer _splitContainer;
		private TextBox _textDeclaration;
		private bool _bSplitSet;
		private bool _bShowingDeclaration;

		#endregion

		#region construction

		/// <summary>
		/// Creates the shell with an empty declaration.
		/// </summary>
		public POUEditorShell()
		{
			_textDeclaration = CreateDeclarationTextBox();
			_textDeclaration.AcceptsTab = true;
			_textDeclaration.TextChanged += OnDeclarationTextChanged;
			_textDeclaration.Leave += OnDeclarationLeave;
			_splitContainer = new SplitContainer();
			_splitContainer.Orientation = Orientation.Horizontal;
			_splitContainer.Dock = DockStyle.Fill;
			_splitContainer.FixedPanel = FixedPanel.Panel1;
			_splitContainer.Panel1.Controls.Add(_textDeclaration);
			Controls.Add(_splitContainer);
		}

		/// <summary>
		/// Shows the editor control below the declaration.
		/// </summary>
		public void Initialize(IEditorControl editorControl)
		{
			SetEditorControl(editorControl);
			editorControl.Control.Dock = DockStyle.Fill;
			_splitContainer.Panel2.Controls.Add(editorControl.Control);
		}

		/// <summary>
		/// Gives the declaration a quarter of the first full height shown (at most 140 pixels); it
		/// keeps that height when the view is resized.
		/// </summary>
		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			if (!_bSplitSet && Height >= 200)
			{
				_bSplitSet = true;
				_splitContainer.SplitterDistance = Math.Min(140, Height / 4);
			}
		}

		#endregion

		#region declaration

		/// <summary>
		/// A multi-line text box in a fixed-width font for a declaration, filling its parent.
		/// </summary>
		internal static TextBox CreateDeclarationTextBox()
		{
			TextBox text = new TextBox();
			text.Multiline = true;
			text.ScrollBars = ScrollBars.Both;
			text.WordWrap = false;
			text.Font = new Font(FontFamily.GenericMonospace, 9f);
			text.Dock = DockStyle.Fill;
			return text;
		}

		/// <summary>
		/// The declaration text of the POU with CR LF line breaks; empty for another object or none.
		/// </summary>
		internal static string GetDeclarationText(IMetaObject metaObject)
		{
			IPOUObject pou = metaObject != null ? metaObject.Object as IPOUObject : null;
			return pou != null && pou.Declaration != null ? (pou.Declaration.Text ?? string.Empty).Replace("\r\n", "\n").Replace("\n", "\r\n") : string.Empty;
		}

		/// <summary>
		/// Shows the declaration of the opened POU.
		/// </summary>
		protected override void OnObjectLoaded()
		{
			_bShowingDeclaration = true;
			try
			{
				_textDeclaration.Text = GetDeclarationText(GetObjectToRead());
			}
			finally
			{
				_bShowingDeclaration = false;
			}
		}

		private void OnDeclarationTextChanged(object sender, EventArgs e)
		{
			if (_bShowingDeclaration)
			{
				return;
			}
			IMetaObject metaObject = GetObjectToModify();
			IPOUObject pou = metaObject != null ? metaObject.Object as IPOUObject : null;
			if (pou != null && pou.Declaration != null)
			{
				pou.Declaration.Text = _textDeclaration.Text.Replace("\r\n", "\n");
			}
		}

		private void OnDeclarationLeave(object sender, EventArgs e)
		{
			Save(true);
		}

		#endregion

		#region edit commands

		/// <summary>
		/// The declaration text takes the commands while it has the focus, else the editor control.
		/// </summary>
		public override bool CanExecuteEditCommand(EditCommand command)
		{
			if (!_textDeclaration.ContainsFocus)
			{
				return base.CanExecuteEditCommand(command);
			}
			switch (command)
			{
				case EditCommand.Undo:
					return _textDeclaration.CanUndo;
				case EditCommand.Cut:
				case EditCommand.Copy:
				case EditCommand.Delete:
					return _textDeclaration.SelectionLength > 0;
				case EditCommand.Paste:
					return Clipboard.ContainsText();
				case EditCommand.SelectAll:
					return _textDeclaration.TextLength > 0;
				default:
					return false;
			}
		}

		/// <summary>
		/// Runs the command in the declaration text while it has the focus, else in the editor control.
		/// </summary>
		public override void ExecuteEditCommand(EditCommand command)
		{
			if (!_textDeclaration.ContainsFocus)
			{
				base.ExecuteEditCommand(command);
				return;
			}
			switch (command)
			{
				case EditCommand.Undo:
					_textDeclaration.Undo();
					break;
				case EditCommand.Cut:
					_textDeclaration.Cut();
					break;
				case EditCommand.Copy:
					_textDeclaration.Copy();
					break;
				case EditCommand.Paste:
					_textDeclaration.Paste();
					break;
				case EditCommand.Delete:
					_textDeclaration.SelectedText = string.Empty;
					break;
				case EditCommand.SelectAll:
					_textDeclaration.SelectAll();
					break;
			}
		}

		#endregion
	}
}
