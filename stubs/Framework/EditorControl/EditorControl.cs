// Stand-in for the absent host framework: the editor controls that the POU and action editor shells embed.
using System;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.ToolBox;
using CM = PELTELOR.ElreVia.Core.ComponentModel.ComponentModel;

namespace PELTELOR.ElreVia.EditorControl
{
	/// <summary>
	/// The editor of an object's implementation (e.g. a chart) that an editor shell shows; it reads
	/// and changes the object through its <see cref="IEditorControlHost"/>.
	/// </summary>
	public interface IEditorControl
	{
		/// <summary>
		/// The control the shell shows.
		/// </summary>
		Control Control { get; }

		/// <summary>
		/// Reads the host's object anew and shows it from its top level; the host calls it when it
		/// has opened the object and when the object was changed from outside.
		/// </summary>
		void LoadObject();

		/// <summary>
		/// Shows the object anew as the editor holds it, drawn with the current options; bReset
		/// makes its parts anew first. What the editor holds, its undo history too, stays.
		/// </summary>
		void RefreshEditorContent(bool bReset);

		/// <summary>
		/// True where the Edit menu command can run now.
		/// </summary>
		bool CanExecuteEditCommand(EditCommand command);

		/// <summary>
		/// Runs an Edit menu command.
		/// </summary>
		void ExecuteEditCommand(EditCommand command);

		/// <summary>
		/// The items the editor offers in the toolbox.
		/// </summary>
		IToolBoxItem[] ToolBoxItems { get; }
	}

	/// <summary>
	/// The editor shell that embeds an <see cref="IEditorControl"/>. It holds the one copy of the
	/// edited object that all its parts read and change, and stores it in the object manager.
	/// </summary>
	public interface IEditorControlHost : IEditor
	{
		/// <summary>
		/// The copy of the object the editor shows, or null before an object is opened.
		/// </summary>
		IMetaObject GetObjectToRead();

		/// <summary>
		/// The same copy, checked out for changing (once checked in by <see cref="IEditor.Save"/>,
		/// a new copy with the same content is checked out), or null before an object is opened.
		/// </summary>
		IMetaObject GetObjectToModify();
	}

	/// <summary>
	/// The part the POU and action editor shells share: the object, its check-out and storing, the
	/// embedded editor control and the Edit menu commands.
	/// </summary>
	public abstract class EditorShell : UserControl, IEditorView, IEditorControlHost
	{
		#region fields

		private IEditorControl _editorControl;
		private int _nProjectHandle = -1;
		private Guid _guidObject = Guid.Empty;
		private IMetaObject _metaObject;
		private IObjectManager _objectManager;

		#endregion

		#region construction

		/// <summary>
		/// Creates an empty shell.
		/// </summary>
		protected EditorShell()
		{
			_objectManager = CM.Singleton.GetSharedInstance<IObjectManager>(null);
			_objectManager.ObjectModified += OnObjectModified;
		}

		/// <summary>
		/// Takes the embedded editor control; the derived shell places its control.
		/// </summary>
		protected void SetEditorControl(IEditorControl editorControl)
		{
			if (editorControl == null)
			{
				throw new ArgumentNullException("editorControl");
			}
			_editorControl = editorControl;
		}

		#endregion

		#region IEditorView

		Control IView.Control
		{
			get { return this; }
		}

		IEditor IEditorView.Editor
		{
			get { return this; }
		}

		/// <summary>
		/// True where the Edit menu command can run now; by default the embedded editor control decides.
		/// </summary>
		public virtual bool CanExecuteEditCommand(EditCommand command)
		{
			return _editorControl != null && _editorControl.CanExecuteEditCommand(command);
		}

		/// <summary>
		/// Runs an Edit menu command; by default in the embedded editor control.
		/// </summary>
		public virtual void ExecuteEditCommand(EditCommand command)
		{
			if (_editorControl != null)
			{
				_editorControl.ExecuteEditCommand(command);
			}
		}

		/// <summary>
		/// The toolbox items of the embedded editor control.
		/// </summary>
		public IToolBoxItem[] ToolBoxItems
		{
			get { return _editorControl != null ? _editorControl.ToolBoxItems : new IToolBoxItem[0]; }
		}

		#endregion

		#region IEditor

		/// <summary>
		/// The project of the edited object, or -1.
		/// </summary>
		public int ProjectHandle
		{
			get { return _nProjectHandle; }
		}

		/// <summary>
		/// The edited object.
		/// </summary>
		public Guid ObjectGuid
		{
			get { return _guidObject; }
		}

		/// <summary>
		/// Opens the object: reads a copy of it and shows it in the shell's parts.
		/// </summary>
		public void SetObject(int nProjectHandle, Guid objectGuid)
		{
			IMetaObject metaObject = _objectManager.GetObjectToRead(nProjectHandle, objectGuid);
			if (metaObject == null)
			{
				throw new ArgumentException("The project holds no object " + objectGuid + ".", "objectGuid");
			}
			_nProjectHandle = nProjectHandle;
			_guidObject = objectGuid;
			_metaObject = metaObject;
			ShowObject();
		}

		/// <summary>
		/// Stores the copy in the object manager where it is checked out (the object manager checks
		/// it in; the next change checks out a new copy).
		/// </summary>
		public void Save(bool bCommit)
		{
			if (_metaObject != null && _metaObject.IsToModify)
			{
				_objectManager.SetObject(_metaObject, true, this);
			}
		}

		#endregion

		#region IEditorControlHost

		/// <summary>
		/// The copy of the object the editor shows, or null before an object is opened.
		/// </summary>
		public IMetaObject GetObjectToRead()
		{
			return _metaObject;
		}

		/// <summary>
		/// The copy of the object checked out for changing, or null before an object is opened.
		/// </summary>
		public IMetaObject GetObjectToModify()
		{
			if (_metaObject != null && !_metaObject.IsToModify)
			{
				IMetaObject metaObject = _objectManager.GetObjectToModify(_nProjectHandle, _guidObject);
				if (metaObject != null)
				{
					_metaObject = metaObject;
				}
			}
			return _metaObject;
		}

		#endregion

		#region object

		/// <summary>
		/// Shows the object in the shell's own parts (e.g. the declaration); called before the
		/// embedded editor control loads it.
		/// </summary>
		protected virtual void OnObjectLoaded()
		{
		}

		private void ShowObject()
		{
			OnObjectLoaded();
			if (_editorControl != null)
			{
				_editorControl.LoadObject();
			}
		}

		/// <summary>
		/// A change of the object stored by someone else replaces the shell's copy.
		/// </summary>
		private void OnObjectModified(object sender, ObjectModifiedEventArgs e)
		{
			if (_metaObject != null && e.ProjectHandle == _nProjectHandle && e.ObjectGuid == _guidObject && e.Originator != this)
			{
				IMetaObject metaObject = _objectManager.GetObjectToRead(_nProjectHandle, _guidObject);
				if (metaObject != null)
				{
					_metaObject = metaObject;
					ShowObject();
				}
			}
		}

		/// <summary>
		/// Stores what is checked out and stops following the object manager.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				Save(true);
				_objectManager.ObjectModified -= OnObjectModified;
			}
			base.Dispose(disposing);
		}

		#endregion
	}
}
