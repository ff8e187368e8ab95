// Stand-in for the absent host program: Project > Compare with project file..., and the compare dialog.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.ProjectCompare;
using CM = PELTELOR.ElreVia.Core.ComponentModel.ComponentModel;

namespace PELTELOR.ElreVia.Frame
{
	public partial class MainForm
	{
		/// <summary>
		/// The Project menu: Compare with project file...
		/// </summary>
		private ToolStripMenuItem BuildProjectMenu()
		{
			ToolStripMenuItem menu = new ToolStripMenuItem("&Project");
			menu.DropDownItems.Add(new ToolStripMenuItem("&Compare with project file...", null, delegate { CompareWithProjectFile(); }));
			return menu;
		}

		/// <summary>
		/// Asks for a saved project and compares the object selected in the project tree with the
		/// object of the same name in it.
		/// </summary>
		private void CompareWithProjectFile()
		{
			FrameProject project = _projects.PrimaryProject as FrameProject;
			ISVNode node = project != null ? project.SelectedSVNodes.FirstOrDefault() : null;
			if (node == null)
			{
				MessageBox.Show(this, "Select an SFC POU or action in the project tree first.", "Compare", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			using (OpenFileDialog dialog = new OpenFileDialog())
			{
				dialog.Filter = FILE_FILTER;
				if (dialog.ShowDialog(this) != DialogResult.OK)
					return;
				try
				{
					CompareWithProjectFile(node.ObjectGuid, dialog.FileName);
				}
				catch (Exception ex)
				{
					MessageBox.Show(this, ex.Message, "Compare", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		/// <summary>
		/// Opens the project file under a second handle and shows the compare dialog for the object
		/// of the primary project and the object of the same name in the file; the second project
		/// is closed afterwards.
		/// </summary>
		public void CompareWithProjectFile(Guid guidObject, string stPath)
		{
			FrameProject project = (FrameProject)_projects.PrimaryProject;
			IObjectManager objectManager = _host.ObjectManager;
			// The open editors store what they hold, so that it is what is compared.
			_editors.SaveAll();
			int nRightHandle = objectManager.LoadProject(stPath);
			try
			{
				objectManager.FinishLoadProject(nRightHandle);
				IEmbeddedDiffViewer viewer = CompareDialog.CreateViewer(objectManager, project.Handle, guidObject, nRightHandle, "Open project: " + project.Id, "File: " + Path.GetFileName(stPath));
				using (CompareDialog dialog = new CompareDialog(viewer, objectManager.GetMetaObjectStub(project.Handle, guidObject).Name))
				{
					dialog.ShowDialog(this);
				}
			}
			finally
			{
				objectManager.CloseProject(nRightHandle);
			}
		}
	}

	/// <summary>
	/// Shows the diff viewer of two objects with the commands to walk through the differences,
	/// accept them and write the merge into the left object.
	/// </summary>
	public class CompareDialog : Form
	{
		private IEmbeddedDiffViewer _viewer;
		private bool _bFinished;
		private Control _focusInViewer;
		private ToolStrip _toolStrip = new ToolStrip();
		private ToolStripButton _buttonPrevious;
		private ToolStripButton _buttonNext;
		private ToolStripButton _buttonAccept;
		private ToolStripButton _buttonAcceptAll;
		private ToolStripLabel _labelCounts = new ToolStripLabel();
		private Button _buttonFinish = new Button();
		private Button _buttonCancel = new Button();

		/// <summary>
		/// The viewer made by the embedded diff viewer factory that accepts the object, for the
		/// object of the left project and the object at the same place (same names from the top) in
		/// the right project.
		/// </summary>
		public static IEmbeddedDiffViewer CreateViewer(IObjectManager objectManager, int nLeftHandle, Guid guidLeft, int nRightHandle, string stLeftLabel, string stRightLabel)
		{
			IMetaObjectStub left = objectManager.GetMetaObjectStub(nLeftHandle, guidLeft);
			List<string> path = new List<string>();
			for (IMetaObjectStub stub = left; stub != null; stub = stub.ParentObjectGuid == Guid.Empty ? null : objectManager.GetMetaObjectStub(nLeftHandle, stub.ParentObjectGuid))
				path.Insert(0, stub.Name);
			IMetaObjectStub right = null;
			Guid[] candidates = objectManager.GetRootObjectGuids(nRightHandle);
			foreach (string stName in path)
			{
				right = candidates.Select(g => objectManager.GetMetaObjectStub(nRightHandle, g)).FirstOrDefault(s => string.Equals(s.Name, stName, StringComparison.OrdinalIgnoreCase));
				if (right == null)
					throw new InvalidOperationException("The project file holds no object " + string.Join(".", path) + ".");
				candidates = right.SubObjectGuids;
			}
			IEmbeddedDiffViewerFactory factory = CM.Singleton.CreateInstances<IEmbeddedDiffViewerFactory>()
				.FirstOrDefault(f => f.AcceptsObjectType(left.ObjectType, left.EmbeddedObjectTypes) && f.AcceptsObjectType(right.ObjectType, right.EmbeddedObjectTypes));
			if (factory == null)
				throw new InvalidOperationException(left.Name + " cannot be compared: no compare view accepts it.");
			return factory.Create(nLeftHandle, left.ObjectGuid, nRightHandle, right.ObjectGuid, false, false, false, stLeftLabel, stRightLabel);
		}

		/// <summary>
		/// Creates the dialog around the viewer; the diff is computed when the dialog is shown.
		/// </summary>
		public CompareDialog(IEmbeddedDiffViewer viewer, string stObjectName)
		{
			_viewer = viewer;
			Text = "Compare " + stObjectName + ": " + viewer.LeftLabel + " / " + viewer.RightLabel;
			Size = new Size(1000, 700);
			StartPosition = FormStartPosition.CenterParent;
			ShowInTaskbar = false;

			_buttonPrevious = new ToolStripButton("Previous difference", null, delegate { RunInViewer(_viewer.PreviousDiff); });
			_buttonNext = new ToolStripButton("Next difference", null, delegate { RunInViewer(_viewer.NextDiff); });
			_buttonAccept = new ToolStripButton("Accept", null, delegate { RunInViewer(_viewer.AcceptSingle); });
			_buttonAcceptAll = new ToolStripButton("Accept all", null, delegate { AcceptAll(); });
			_toolStrip.Items.AddRange(new ToolStripItem[] { _buttonPrevious, _buttonNext, new ToolStripSeparator(), _buttonAccept, _buttonAcceptAll, new ToolStripSeparator(), _labelCounts });

			_buttonFinish.Text = "Finish";
			_buttonFinish.Click += delegate { FinishCompare(true); };
			_buttonCancel.Text = "Cancel";
			_buttonCancel.Click += delegate { FinishCompare(false); };
			FlowLayoutPanel buttons = new FlowLayoutPanel();
			buttons.FlowDirection = FlowDirection.RightToLeft;
			buttons.Dock = DockStyle.Bottom;
			buttons.Height = _buttonFinish.Height + 12;
			buttons.Controls.Add(_buttonCancel);
			buttons.Controls.Add(_buttonFinish);
			CancelButton = _buttonCancel;

			Control view = viewer.EmbeddedControl;
			view.Dock = DockStyle.Fill;
			Controls.Add(view);
			Controls.Add(buttons);
			Controls.Add(_toolStrip);
			Application.Idle += OnIdle;
		}

		/// <summary>
		/// Accepts every difference.
		/// </summary>
		public void AcceptAll()
		{
			IEmbeddedDiffViewer2 viewer = _viewer as IEmbeddedDiffViewer2;
			if (viewer != null)
				viewer.SetAllAcceptStates(AcceptState.Accept);
			UpdateCommands();
		}

		/// <summary>
		/// Ends the viewer (writing the accepted differences into the left object where bCommit is
		/// set) and closes the dialog.
		/// </summary>
		public void FinishCompare(bool bCommit)
		{
			Finish(bCommit);
			DialogResult = bCommit ? DialogResult.OK : DialogResult.Cancel;
		}

		private void Finish(bool bCommit)
		{
			if (!_bFinished)
			{
				_bFinished = true;
				_viewer.Finish(bCommit);
			}
		}

		/// <summary>
		/// Stops following the idle time.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			Application.Idle -= OnIdle;
			base.Dispose(disposing);
		}

		/// <summary>
		/// Computes the diff and selects its first difference.
		/// </summary>
		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			_viewer.UpdateContents(true);
			// The viewer works on the selection of the pane that has the focus: the left pane gets it
			// first, after showing the dialog has focused the dialog's first control.
			BeginInvoke((Action)delegate
			{
				_viewer.Panes[0].Focus();
				RunInViewer(_viewer.NextDiff);
			});
		}

		/// <summary>
		/// Closing the dialog another way cancels the compare.
		/// </summary>
		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			Finish(false);
			base.OnFormClosed(e);
		}

		/// <summary>
		/// Runs a command of the viewer, which works on the selection of the pane that has the
		/// focus: the focus goes back there first where a click on the tool bar took it.
		/// </summary>
		private void RunInViewer(Action command)
		{
			if (_focusInViewer != null && !_viewer.EmbeddedControl.ContainsFocus)
				_focusInViewer.Focus();
			command();
			UpdateCommands();
		}

		private void OnIdle(object sender, EventArgs e)
		{
			if (!Visible || _bFinished)
				return;
			// The innermost control with the focus, where it is inside the viewer.
			Control focused = ActiveControl;
			while (focused is ContainerControl && ((ContainerControl)focused).ActiveControl != null)
				focused = ((ContainerControl)focused).ActiveControl;
			if (focused != null && focused.Focused && _viewer.EmbeddedControl.Contains(focused))
				_focusInViewer = focused;
			UpdateCommands();
		}

		private void UpdateCommands()
		{
			_buttonPrevious.Enabled = _viewer.CanPreviousDiff;
			_buttonNext.Enabled = _viewer.CanNextDiff;
			_buttonAccept.Enabled = _viewer.CanAcceptSingle;
			_labelCounts.Text = string.Format("{0} added, {1} deleted, {2} changed{3}", _viewer.AdditionsCount, _viewer.DeletionsCount, _viewer.ChangesCount, _viewer.IsDirty() ? "; some accepted" : string.Empty);
		}
	}
}
