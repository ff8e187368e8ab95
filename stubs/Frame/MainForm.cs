// Stand-in for the absent host program: the main window of the frame.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Views;
using CM = PELTELOR.ElreVia.Core.ComponentModel.ComponentModel;

namespace PELTELOR.ElreVia.Frame
{
	/// <summary>
	/// The main window: menus, the project tree on the left, the editors in the middle, toolbox and
	/// properties on the right, messages below.
	/// </summary>
	public partial class MainForm : Form, IFrame, IWinFormWrapper
	{
		private const string FILE_FILTER = "SFC projects (*.sfcproj)|*.sfcproj|All files (*.*)|*.*";
		private FrameHost _host;
		private FrameProjects _projects = new FrameProjects();
		private MenuStrip _menu = new MenuStrip();
		private SplitContainer _splitMain = new SplitContainer();
		private SplitContainer _splitCenter = new SplitContainer();
		private SplitContainer _splitRight = new SplitContainer();
		private TabControl _editorTabs = new TabControl();
		private NavigatorView _navigator;
		private FrameEditors _editors;

		/// <summary>
		/// Builds the window for the host and opens the project file, or a new project where it is null.
		/// </summary>
		public MainForm(FrameHost host, string stProjectFile)
		{
			_host = host;
			Size = new Size(1200, 800);
			StartPosition = FormStartPosition.CenterScreen;

			_navigator = new NavigatorView(_projects, _host.ObjectManager, _host.HiddenObjectAdorners, _host.Commands);
			_navigator.Dock = DockStyle.Fill;
			_navigator.OpenObject += delegate(object sender, ObjectEventArgs e) { _editors.Open(e.ProjectHandle, e.ObjectGuid); };
			_editors = new FrameEditors(_host, _editorTabs);
			_splitMain.Dock = DockStyle.Fill;
			_splitMain.Panel1.Controls.Add(_navigator);
			_splitCenter.Dock = DockStyle.Fill;
			_splitCenter.Orientation = Orientation.Horizontal;
			_splitRight.Dock = DockStyle.Fill;
			_editorTabs.Dock = DockStyle.Fill;
			_splitRight.Panel1.Controls.Add(_editorTabs);
			SplitContainer splitPanes = new SplitContainer();
			splitPanes.Dock = DockStyle.Fill;
			splitPanes.Orientation = Orientation.Horizontal;
			splitPanes.Panel1.Controls.Add(CreateToolboxPane());
			splitPanes.Panel2.Controls.Add(CreatePropertiesPane());
			_splitRight.Panel2.Controls.Add(splitPanes);
			_splitCenter.Panel1.Controls.Add(_splitRight);
			_splitMain.Panel2.Controls.Add(_splitCenter);
			_splitCenter.Panel2.Controls.Add(CreateMessagesPane());
			Controls.Add(_splitMain);

			BuildMenus();
			Controls.Add(_menu);
			MainMenuStrip = _menu;

			_host.Engine.Frame = this;
			_host.Engine.Projects = _projects;
			_host.Engine.EditorManager = _editors;
			CM.Singleton.FrameForm = this;
			OpenProject(stProjectFile);
			Load += delegate
			{
				_splitMain.SplitterDistance = 220;
				_splitCenter.SplitterDistance = Math.Max(100, _splitCenter.Height - 160);
				_splitRight.SplitterDistance = Math.Max(100, _splitRight.Width - 260);
			};
		}

		/// <summary>
		/// A pane of the window: a caption above the content, which fills the rest.
		/// </summary>
		private static Control CreatePane(string stCaption, Control content)
		{
			Label caption = new Label();
			caption.Text = stCaption;
			caption.Dock = DockStyle.Top;
			caption.Height = 20;
			caption.TextAlign = ContentAlignment.MiddleLeft;
			caption.BackColor = SystemColors.ActiveCaption;
			caption.ForeColor = SystemColors.ActiveCaptionText;
			content.Dock = DockStyle.Fill;
			Panel pane = new Panel();
			pane.Dock = DockStyle.Fill;
			pane.Controls.Add(content);
			pane.Controls.Add(caption);
			return pane;
		}

		/// <summary>
		/// The project tree.
		/// </summary>
		public NavigatorView Navigator
		{
			get { return _navigator; }
		}

		/// <summary>
		/// The open editors.
		/// </summary>
		public FrameEditors Editors
		{
			get { return _editors; }
		}

		/// <summary>
		/// The open projects.
		/// </summary>
		public FrameProjects Projects
		{
			get { return _projects; }
		}

		private void BuildMenus()
		{
			ToolStripMenuItem file = new ToolStripMenuItem("&File");
			file.DropDownItems.Add(new ToolStripMenuItem("&Open...", null, delegate { OpenProjectFile(); }, Keys.Control | Keys.O));
			file.DropDownItems.Add(new ToolStripMenuItem("&Save", null, delegate { SaveProject(false); }, Keys.Control | Keys.S));
			file.DropDownItems.Add(new ToolStripMenuItem("Save &As...", null, delegate { SaveProject(true); }));
			file.DropDownItems.Add(new ToolStripMenuItem("Print Pre&view...", null, delegate { ShowPrintPreview(); }));
			file.DropDownItems.Add(new ToolStripSeparator());
			file.DropDownItems.Add(new ToolStripMenuItem("E&xit", null, delegate { Close(); }));
			_menu.Items.Add(file);
			AddEditMenu();
			AddInputAssistantMenuItem();

			foreach (ICommandCategory category in _host.CommandCategories)
			{
				Guid guidCategory = _host.GetTypeGuid(category);
				ToolStripMenuItem menu = new ToolStripMenuItem(category.Text);
				ICommand[] commands = _host.Commands.Where(c => c.Category == guidCategory).ToArray();
				foreach (ICommand command in commands)
				{
					ICommand run = command;
					ToolStripMenuItem item = new ToolStripMenuItem(command.Name, null, delegate { RunCommand(run); });
					item.Tag = command;
					menu.DropDownItems.Add(item);
				}
				menu.DropDownOpening += delegate { UpdateCommandItems(menu); };
				_menu.Items.Add(menu);
			}

			_menu.Items.Add(BuildProjectMenu());
			AddOnlineMenus();
			ToolStripMenuItem tools = new ToolStripMenuItem("&Tools");
			tools.DropDownItems.Add(new ToolStripMenuItem("&Options...", null, delegate { ShowOptions(); }));
			_menu.Items.Add(tools);
		}

		/// <summary>
		/// Brings the items of a command menu up to date: text, enabled, checked and visible as
		/// each command says.
		/// </summary>
		public static void UpdateCommandItems(ToolStripMenuItem menu)
		{
			foreach (ToolStripItem item in menu.DropDownItems)
			{
				ICommand command = item.Tag as ICommand;
				ToolStripMenuItem menuItem = item as ToolStripMenuItem;
				if (command == null || menuItem == null)
					continue;
				menuItem.Text = command.Name;
				menuItem.Visible = command.IsVisible(false);
				menuItem.Enabled = command.Enabled;
				IToggleCommand toggle = command as IToggleCommand;
				menuItem.Checked = toggle != null && toggle.Checked;
			}
		}

		/// <summary>
		/// Runs a command as from a menu; an error is shown to the user.
		/// </summary>
		public static void RunCommand(ICommand command)
		{
			try
			{
				command.ExecuteBatch(command.CreateBatchArguments());
			}
			catch (Exception ex)
			{
				MessageBox.Show(Form.ActiveForm, ex.Message, command.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Fills a context menu with the commands visible in context menus, enabled and checked as
		/// each command says.
		/// </summary>
		public static void FillContextMenu(ToolStripItemCollection items, IEnumerable<ICommand> commands)
		{
			items.Clear();
			foreach (ICommand command in commands.Where(c => c.IsVisible(true)))
			{
				ICommand run = command;
				ToolStripMenuItem item = new ToolStripMenuItem(command.Name, null, delegate { RunCommand(run); });
				item.Enabled = command.Enabled;
				IToggleCommand toggle = command as IToggleCommand;
				item.Checked = toggle != null && toggle.Checked;
				items.Add(item);
			}
		}

		#region Projects

		/// <summary>
		/// Opens the project file as the primary project, or a new project where the path is null;
		/// the project open before is closed.
		/// </summary>
		public void OpenProject(string stPath)
		{
			IObjectManager om = _host.ObjectManager;
			int nHandle = stPath == null ? FrameProject.CreateSample(om) : om.LoadProject(stPath);
			if (stPath != null)
				om.FinishLoadProject(nHandle);
			foreach (IProject old in _projects.Projects)
			{
				_editors.CloseAll(old.Handle);
				_projects.Remove((FrameProject)old);
				om.CloseProject(old.Handle);
			}
			_projects.Add(new FrameProject(nHandle, stPath));
			_navigator.Refill();
			UpdateTitle();
		}

		private void OpenProjectFile()
		{
			using (OpenFileDialog dialog = new OpenFileDialog())
			{
				dialog.Filter = FILE_FILTER;
				if (dialog.ShowDialog(this) == DialogResult.OK)
					OpenProject(dialog.FileName);
			}
		}

		/// <summary>
		/// Stores the primary project in its file, asking for one where it has none or where asked.
		/// </summary>
		public void SaveProject(bool bAskPath)
		{
			FrameProject project = _projects.PrimaryProject as FrameProject;
			if (project == null)
				return;
			string stPath = project.FilePath;
			if (bAskPath || stPath == null)
			{
				using (SaveFileDialog dialog = new SaveFileDialog())
				{
					dialog.Filter = FILE_FILTER;
					dialog.FileName = project.Id;
					if (dialog.ShowDialog(this) != DialogResult.OK)
						return;
					stPath = dialog.FileName;
				}
			}
			_editors.SaveAll();
			_host.ObjectManager.SaveProject(project.Handle, stPath);
			project.FilePath = stPath;
			_navigator.Refill();
			UpdateTitle();
		}

		private void UpdateTitle()
		{
			FrameProject project = _projects.PrimaryProject as FrameProject;
			Text = (project == null ? string.Empty : project.Id + " - ") + "SFC Editor";
		}

		#endregion

		/// <summary>
		/// Shows the options dialog with every option page found; after OK the open editors show
		/// what they hold anew, drawn with the new options.
		/// </summary>
		public void ShowOptions()
		{
			using (OptionsDialog dialog = new OptionsDialog(_host.CreateOptionEditors()))
			{
				if (dialog.ShowDialog(this) == DialogResult.OK)
					_editors.Refresh();
			}
		}

		#region IFrame

		/// <summary>
		/// The views the window shows: the project tree and the editors.
		/// </summary>
		public IView[] GetViews()
		{
			List<IView> views = new List<IView>();
			views.Add(_navigator);
			views.AddRange(_editors.Views);
			return views.ToArray();
		}

		/// <summary>
		/// The editor view of the selected tab, or null.
		/// </summary>
		public IEditorView EditorViewInFront
		{
			get { return _editorTabs.SelectedTab == null ? null : _editorTabs.SelectedTab.Tag as IEditorView; }
		}

		/// <summary>
		/// The icon of an object: that of the first editor factory that accepts its type.
		/// </summary>
		public Icon GetIconForObject(IMetaObjectStub mos, bool bLarge)
		{
			IModelessEditorViewFactory factory = _host.FindEditorFactory(mos);
			if (factory == null)
				return null;
			return bLarge ? factory.LargeIcon : factory.SmallIcon;
		}

		/// <summary>
		/// Shows the commands visible in context menus at a point of a control.
		/// </summary>
		public void DisplayContextMenu(Guid guidMenu, object context, object arguments, Control control, Point point)
		{
			ContextMenuStrip menu = new ContextMenuStrip();
			FillContextMenu(menu.Items, _host.Commands);
			if (menu.Items.Count > 0)
				menu.Show(control, point);
		}

		#endregion
	}
}
