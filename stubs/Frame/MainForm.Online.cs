// Stand-in for the absent host program: the main window's Online and Build menus, Messages pane and print preview.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Compiler;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Printing;
using PELTELOR.ElreVia.Online;
using PELTELOR.ElreVia.OnlineUI;
using PELTELOR.ElreVia.OnlineWin;
using CM = PELTELOR.ElreVia.Core.ComponentModel.ComponentModel;

namespace PELTELOR.ElreVia.Frame
{
	public partial class MainForm
	{
		private ListView _messagesList;

		/// <summary>
		/// The Messages pane.
		/// </summary>
		public ListView MessagesList
		{
			get { return _messagesList; }
		}

		/// <summary>
		/// Adds the Online menu (Login, Logout, Set Value...) and the Build menu (Build), and starts
		/// the pre-check of stored objects.
		/// </summary>
		private void AddOnlineMenus()
		{
			BuildCheck.StartPreCheck();
			OnlineManager manager = OnlineManager.Shared;
			ToolStripMenuItem online = new ToolStripMenuItem("&Online");
			ToolStripMenuItem login = new ToolStripMenuItem("&Login", null, delegate { Login(); }, Keys.Alt | Keys.F8);
			ToolStripMenuItem logout = new ToolStripMenuItem("Log&out", null, delegate { Logout(); }, Keys.Control | Keys.F8);
			ToolStripMenuItem setValue = new ToolStripMenuItem("&Set Value...", null, delegate { SetValue(); }, Keys.Control | Keys.F7);
			online.DropDownItems.AddRange(new ToolStripItem[] { login, logout, new ToolStripSeparator(), setValue });
			online.DropDownOpening += delegate
			{
				login.Enabled = !manager.IsLoggedIn && _projects.PrimaryProject != null;
				logout.Enabled = manager.IsLoggedIn;
				setValue.Enabled = manager.IsLoggedIn;
			};
			_menu.Items.Add(online);

			ToolStripMenuItem build = new ToolStripMenuItem("&Build");
			build.DropDownItems.Add(new ToolStripMenuItem("&Build", null, delegate { Build(); }, Keys.F11));
			_menu.Items.Add(build);

			EventHandler onLoginChanged = delegate
			{
				foreach (TabPage page in _editorTabs.TabPages)
					SwitchOnlineState(page);
			};
			manager.LoginChanged += onLoginChanged;
			Disposed += delegate { manager.LoginChanged -= onLoginChanged; };
		}

		/// <summary>
		/// The Messages pane: the messages of every category, brought up to date on every change.
		/// </summary>
		private Control CreateMessagesPane()
		{
			_messagesList = new ListView();
			_messagesList.Name = "_messagesList";
			_messagesList.Dock = DockStyle.Fill;
			_messagesList.View = View.Details;
			_messagesList.FullRowSelect = true;
			_messagesList.Columns.Add("Category", 90);
			_messagesList.Columns.Add("Severity", 80);
			_messagesList.Columns.Add("Object", 120);
			_messagesList.Columns.Add("Description", 700);
			IMessageStorage2 storage = CM.Singleton.GetSharedInstance<IMessageStorage2>(null);
			MessageEventHandler onAdded = delegate { RefillMessages(); };
			EventHandler<MessagesRemovedEventArgs> onRemoved = delegate { RefillMessages(); };
			MessageCategoryEventHandler onCleared = delegate { RefillMessages(); };
			storage.MessageAdded += onAdded;
			storage.MessagesRemoved += onRemoved;
			storage.MessagesCleared += onCleared;
			_messagesList.Disposed += delegate
			{
				storage.MessageAdded -= onAdded;
				storage.MessagesRemoved -= onRemoved;
				storage.MessagesCleared -= onCleared;
			};
			RefillMessages();
			GroupBox box = new GroupBox { Text = "Messages", Dock = DockStyle.Fill };
			box.Controls.Add(_messagesList);
			return box;
		}

		private void RefillMessages()
		{
			IMessageStorage2 storage = CM.Singleton.GetSharedInstance<IMessageStorage2>(null);
			IObjectManager om = _host.ObjectManager;
			_messagesList.BeginUpdate();
			_messagesList.Items.Clear();
			foreach (IMessageCategory category in storage.Categories)
			{
				foreach (IMessage message in storage.GetMessages(category))
				{
					string stObject = message.ObjectGuid != Guid.Empty && om.ProjectHandles.Contains(message.ProjectHandle) && om.ExistsObject(message.ProjectHandle, message.ObjectGuid)
						? om.GetMetaObjectStub(message.ProjectHandle, message.ObjectGuid).Name : string.Empty;
					ListViewItem item = new ListViewItem(new[] { category.Text, message.Severity.ToString(), stObject, message.Text });
					item.ForeColor = message.Severity == Severity.Warning ? Color.Blue : message.Severity == Severity.Information ? SystemColors.WindowText : Color.Red;
					_messagesList.Items.Add(item);
				}
			}
			_messagesList.EndUpdate();
		}

		/// <summary>
		/// Logs in to the application of the primary project; the open editors go online.
		/// </summary>
		public void Login()
		{
			if (_projects.PrimaryProject != null && !OnlineManager.Shared.IsLoggedIn)
				OnlineManager.Shared.Login(_projects.PrimaryProject.Handle);
		}

		/// <summary>
		/// Logs out; the open editors go offline.
		/// </summary>
		public void Logout()
		{
			if (OnlineManager.Shared.IsLoggedIn)
				OnlineManager.Shared.Logout();
		}

		/// <summary>
		/// Shows the dialog that writes a value into a variable of the application.
		/// </summary>
		private void SetValue()
		{
			using (SetValueDialog dialog = new SetValueDialog(OnlineManager.Shared))
			{
				dialog.ShowDialog(this);
			}
		}

		/// <summary>
		/// Gives each editor inside the control the online state of the application for its object.
		/// </summary>
		public static void SwitchOnlineState(Control control)
		{
			IOnlineStateEditor editor = control as IOnlineStateEditor;
			if (editor != null)
				editor.OnlineState = OnlineManager.Shared.CreateOnlineState(editor.ProjectHandle, editor.ObjectGuid);
			foreach (Control child in control.Controls)
				SwitchOnlineState(child);
		}

		/// <summary>
		/// Saves the open editors and checks the charts of the primary project; the messages go to
		/// the Messages pane and are marked in the editors.
		/// </summary>
		public void Build()
		{
			if (_projects.PrimaryProject == null)
				return;
			_editors.SaveAll();
			BuildCheck.Build(_projects.PrimaryProject.Handle);
		}

		/// <summary>
		/// Shows the pages that the editor in front prints.
		/// </summary>
		public void ShowPrintPreview()
		{
			IPrintableEditor editor = FindInEditorInFront<IPrintableEditor>();
			if (editor == null)
			{
				MessageBox.Show(this, "The editor in front cannot print.", "Print Preview", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			List<Bitmap> pages = BitmapPrintContext.PrintPages(editor.CreatePrintPainter());
			using (PrintPreviewForm preview = new PrintPreviewForm(_editorTabs.SelectedTab.Text, pages))
			{
				preview.ShowDialog(this);
			}
		}
	}
}
