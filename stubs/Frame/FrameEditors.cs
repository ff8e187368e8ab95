// Stand-in for the absent host program: the editors open in the frame's tabs.
using System;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.EditorControl;

namespace PELTELOR.ElreVia.Frame
{
	/// <summary>
	/// Opens objects in editor views, one tab each, and knows the editors open on an object.
	/// </summary>
	public class FrameEditors : IEditorManager
	{
		private FrameHost _host;
		private TabControl _tabs;

		/// <summary>
		/// Manages the editors shown in the tabs.
		/// </summary>
		public FrameEditors(FrameHost host, TabControl tabs)
		{
			_host = host;
			_tabs = tabs;
			// The tab strip alone has the menu; it closes the tab right-clicked.
			TabPage clicked = null;
			ContextMenuStrip menu = new ContextMenuStrip();
			menu.Items.Add("Close", null, delegate { Close(clicked); });
			_tabs.MouseUp += delegate(object sender, MouseEventArgs e)
			{
				for (int i = 0; i < _tabs.TabCount; i++)
				{
					if (e.Button == MouseButtons.Right && _tabs.GetTabRect(i).Contains(e.Location))
					{
						clicked = _tabs.TabPages[i];
						menu.Show(_tabs, e.Location);
					}
				}
			};
		}

		/// <summary>
		/// The views of the open editors.
		/// </summary>
		public IEditorView[] Views
		{
			get { return _tabs.TabPages.Cast<TabPage>().Select(p => p.Tag as IEditorView).Where(v => v != null).ToArray(); }
		}

		/// <summary>
		/// Shows the object in its editor, opening one through the first factory that accepts the
		/// object's type; null where none does.
		/// </summary>
		public IEditorView Open(int nProjectHandle, Guid objectGuid)
		{
			IEditorView open = Views.FirstOrDefault(v => v.Editor.ProjectHandle == nProjectHandle && v.Editor.ObjectGuid == objectGuid);
			if (open != null)
			{
				_tabs.SelectedTab = (TabPage)open.Control.Parent;
				return open;
			}
			IMetaObjectStub mos = _host.ObjectManager.GetMetaObjectStub(nProjectHandle, objectGuid);
			IModelessEditorViewFactory factory = mos == null ? null : _host.FindEditorFactory(mos);
			if (factory == null)
				return null;
			IEditorView view = factory.Create();
			TabPage page = new TabPage(mos.Name);
			page.Tag = view;
			view.Control.Dock = DockStyle.Fill;
			page.Controls.Add(view.Control);
			_tabs.TabPages.Add(page);
			view.Editor.SetObject(nProjectHandle, objectGuid);
			MainForm.SwitchOnlineState(view.Control);
			_tabs.SelectedTab = page;
			view.Control.Focus();
			return view;
		}

		/// <summary>
		/// Closes the tab of an editor; the editor stores its object first. The tab in front stays
		/// in front; where it is the one closed, the next one (else the one before) comes to front.
		/// </summary>
		public void Close(TabPage page)
		{
			int nIndex = _tabs.TabPages.IndexOf(page);
			TabPage front = _tabs.SelectedTab;
			if (front == page)
				front = _tabs.TabCount > 1 ? _tabs.TabPages[nIndex < _tabs.TabCount - 1 ? nIndex + 1 : nIndex - 1] : null;
			// Under Mono the selected index is stale while a tab is removed and the page brought to
			// front may stay hidden: no tab is selected during the removal, the one in front after it.
			_tabs.SelectedIndex = -1;
			_tabs.TabPages.Remove(page);
			_tabs.SelectedTab = front;
			Control control = ((IEditorView)page.Tag).Control;
			page.Controls.Remove(control);
			control.Dispose();
			page.Dispose();
		}

		/// <summary>
		/// Closes every editor of a project.
		/// </summary>
		public void CloseAll(int nProjectHandle)
		{
			foreach (IEditorView view in Views.Where(v => v.Editor.ProjectHandle == nProjectHandle))
				Close((TabPage)view.Control.Parent);
		}

		/// <summary>
		/// Stores what every open editor holds in its object.
		/// </summary>
		public void SaveAll()
		{
			foreach (IEditorView view in Views)
				view.Editor.Save(true);
		}

		/// <summary>
		/// Shows what every open editor holds anew, drawn with the current options; the editors keep
		/// their undo history.
		/// </summary>
		public void Refresh()
		{
			foreach (IEditorView view in Views)
				MainForm.Find<IEditorControl>(view.Control).RefreshEditorContent(true);
		}

		/// <summary>
		/// The editors open on an object.
		/// </summary>
		public IEditor[] GetEditors(int nProjectHandle, Guid objectGuid)
		{
			return Views.Select(v => v.Editor).Where(e => e.ProjectHandle == nProjectHandle && e.ObjectGuid == objectGuid).ToArray();
		}

		/// <summary>
		/// Stores what an editor holds in its object.
		/// </summary>
		public void SaveEditor(IEditor editor, bool bCommit)
		{
			editor.Save(bCommit);
		}
	}
}
