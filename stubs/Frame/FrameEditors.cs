// Stand-in for the absent host program: the editors open in the frame's tabs.
using System;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Views;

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
			ContextMenuStrip menu = new ContextMenuStrip();
			menu.Items.Add("Close", null, delegate
			{
				if (_tabs.SelectedTab != null)
					Close(_tabs.SelectedTab);
			});
			_tabs.ContextMenuStrip = menu;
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
		/// Closes the tab of an editor; the editor stores its object first.
		/// </summary>
		public void Close(TabPage page)
		{
			_tabs.TabPages.Remove(page);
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
		/// Stores and opens anew the object of every open editor.
		/// </summary>
		public void Reload()
		{
			foreach (IEditorView view in Views)
			{
				view.Editor.Save(true);
				view.Editor.SetObject(view.Editor.ProjectHandle, view.Editor.ObjectGuid);
			}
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
