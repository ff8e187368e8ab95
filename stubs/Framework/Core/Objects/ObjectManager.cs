// Stand-in for the absent host framework: the object manager that holds the projects and their objects.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Core.Objects
{
	/// <summary>
	/// Holds the open projects in memory: each a tree of named objects found by guid. Stored
	/// content never leaves the manager: readers and modifiers get clones, and what is set back
	/// or added is cloned before it is stored.
	/// </summary>
	[TypeGuid("{C7C62928-96D7-4190-9304-F4DD22E2E84F}")]
	public class ObjectManager : IObjectManager
	{
		private class StoredObject
		{
			public Guid Guid;
			public Guid ParentGuid;
			public string Name;
			public IObject Object;
			public List<IObjectProperty> Properties = new List<IObjectProperty>();
			public List<Guid> SubObjectGuids = new List<Guid>();
		}

		private class Project
		{
			public int Handle;
			public Guid NamespaceGuid;
			public Dictionary<Guid, StoredObject> Objects = new Dictionary<Guid, StoredObject>();
			public List<Guid> RootGuids = new List<Guid>();
		}

		private Dictionary<int, Project> _projects = new Dictionary<int, Project>();
		private int _nLastHandle;

		/// <summary>
		/// Raised when <see cref="SetObject"/> stores a changed object.
		/// </summary>
		public event ObjectModifiedEventHandler ObjectModified;

		/// <summary>
		/// Raised when an object was added.
		/// </summary>
		public event EventHandler<ObjectEventArgs> ObjectAdded;

		/// <summary>
		/// Raised for each object removed (sub-objects before their parent).
		/// </summary>
		public event EventHandler<ObjectEventArgs> ObjectRemoved;

		/// <summary>
		/// Raised when an object was renamed.
		/// </summary>
		public event EventHandler<ObjectEventArgs> ObjectRenamed;

		/// <summary>
		/// The handles of the open projects, in the order they were opened.
		/// </summary>
		public int[] ProjectHandles
		{
			get { return _projects.Keys.OrderBy(h => h).ToArray(); }
		}

		/// <summary>
		/// Opens a new empty project and returns its handle (the first is 1).
		/// </summary>
		public int CreateProject()
		{
			return NewProject(Guid.NewGuid()).Handle;
		}

		/// <summary>
		/// Closes a project and drops its objects.
		/// </summary>
		public void CloseProject(int nProjectHandle)
		{
			GetProject(nProjectHandle);
			_projects.Remove(nProjectHandle);
		}

		/// <summary>
		/// Stores a whole project in a file through the binary archive: parents before their
		/// sub-objects, each with its guid, parent, name, content and properties.
		/// </summary>
		public void SaveProject(int nProjectHandle, string stPath)
		{
			Project project = GetProject(nProjectHandle);
			ProjectArchive archive = new ProjectArchive(project.NamespaceGuid);
			Stack<Guid> pending = new Stack<Guid>(Enumerable.Reverse(project.RootGuids));
			while (pending.Count > 0)
			{
				StoredObject stored = project.Objects[pending.Pop()];
				archive.Entries.Add(new ProjectArchiveEntry(stored.Guid, stored.ParentGuid, stored.Name, stored.Object, stored.Properties));
				for (int i = stored.SubObjectGuids.Count - 1; i >= 0; i--)
					pending.Push(stored.SubObjectGuids[i]);
			}
			using (FileStream stream = new FileStream(stPath, FileMode.Create, FileAccess.Write))
			{
				new BinaryArchiveWriter().Write(stream, archive);
			}
		}

		/// <summary>
		/// Opens a project stored by <see cref="SaveProject"/> and returns its new handle; raises no object events.
		/// </summary>
		public int LoadProject(string stPath)
		{
			ProjectArchive archive;
			using (FileStream stream = new FileStream(stPath, FileMode.Open, FileAccess.Read))
			{
				archive = new BinaryArchiveReader().Read(stream) as ProjectArchive;
			}
			if (archive == null)
				throw new InvalidDataException(stPath + " holds no project.");
			Project project = NewProject(archive.NamespaceGuid);
			foreach (ProjectArchiveEntry entry in archive.Entries)
			{
				StoredObject stored = new StoredObject();
				stored.Guid = entry.ObjectGuid;
				stored.ParentGuid = entry.ParentGuid;
				stored.Name = entry.Name;
				stored.Object = entry.Object;
				stored.Properties.AddRange(entry.Properties);
				project.Objects.Add(stored.Guid, stored);
				if (stored.ParentGuid == Guid.Empty)
					project.RootGuids.Add(stored.Guid);
				else
					project.Objects[stored.ParentGuid].SubObjectGuids.Add(stored.Guid);
			}
			return project.Handle;
		}

		/// <summary>
		/// Tells that the project has been loaded completely; a project here is loaded whole at
		/// once, so this only checks that the handle is known.
		/// </summary>
		public void FinishLoadProject(int nProjectHandle)
		{
			GetProject(nProjectHandle);
		}

		/// <summary>
		/// The guids of the top-level objects of a project, in their order.
		/// </summary>
		public Guid[] GetRootObjectGuids(int nProjectHandle)
		{
			return GetProject(nProjectHandle).RootGuids.ToArray();
		}

		/// <summary>
		/// True where the project holds the object.
		/// </summary>
		public bool ExistsObject(int nProjectHandle, Guid guidObject)
		{
			return FindObject(nProjectHandle, guidObject) != null;
		}

		/// <summary>
		/// A snapshot of what is known of the object, or null for an unknown object.
		/// </summary>
		public IMetaObjectStub GetMetaObjectStub(int nProjectHandle, Guid guidObject)
		{
			StoredObject stored = FindObject(nProjectHandle, guidObject);
			if (stored == null)
				return null;
			return new MetaObjectStub(nProjectHandle, stored.Guid, stored.Name, stored.ParentGuid, stored.SubObjectGuids.ToArray(), stored.Object,
				_projects[nProjectHandle].NamespaceGuid, CloneProperties(stored.Properties));
		}

		/// <summary>
		/// A copy of the object for reading, or null for an unknown object.
		/// </summary>
		public IMetaObject GetObjectToRead(int nProjectHandle, Guid guidObject)
		{
			return CreateMetaObject(nProjectHandle, guidObject, false);
		}

		/// <summary>
		/// A copy of the object checked out for modifying, or null for an unknown object.
		/// </summary>
		public IMetaObject GetObjectToModify(int nProjectHandle, Guid guidObject)
		{
			return CreateMetaObject(nProjectHandle, guidObject, true);
		}

		/// <summary>
		/// Checks a copy from <see cref="GetObjectToModify"/> back in. Where bModified is true, a
		/// copy of its content and properties replaces the stored ones and
		/// <see cref="ObjectModified"/> is raised. A copy of an object removed meanwhile is dropped.
		/// </summary>
		public void SetObject(IMetaObject metaObject, bool bModified, object originator)
		{
			MetaObject meta = metaObject as MetaObject;
			if (meta == null)
				throw new ArgumentException("The object was not handed out by this object manager.", "metaObject");
			if (!meta.IsToModify)
				throw new InvalidOperationException("The object is not checked out for modifying.");
			meta.IsToModify = false;
			StoredObject stored = FindObject(meta.ProjectHandle, meta.ObjectGuid);
			if (!bModified || stored == null)
				return;
			stored.Object = (IObject)meta.Object.Clone();
			stored.Properties = CloneProperties(meta.PropertyList);
			ObjectModifiedEventHandler handler = ObjectModified;
			if (handler != null)
				handler(this, new ObjectModifiedEventArgs(meta.ProjectHandle, meta.ObjectGuid, originator));
		}

		/// <summary>
		/// Adds a copy of the object under the parent (<see cref="Guid.Empty"/>: top level) at the
		/// index among its siblings (-1 or out of range: last), under the given guid
		/// (<see cref="Guid.Empty"/>: a new one); returns the guid.
		/// </summary>
		public Guid AddObject(int nProjectHandle, Guid guidParent, Guid guidObject, IObject obj, string stName, int nIndex)
		{
			if (obj == null)
				throw new ArgumentNullException("obj");
			Project project = GetProject(nProjectHandle);
			if (guidObject == Guid.Empty)
				guidObject = Guid.NewGuid();
			if (project.Objects.ContainsKey(guidObject))
				throw new ArgumentException("The project already holds an object " + guidObject + ".", "guidObject");
			List<Guid> siblings = GetSiblings(project, guidParent);
			StoredObject stored = new StoredObject();
			stored.Guid = guidObject;
			stored.ParentGuid = guidParent;
			stored.Name = stName;
			stored.Object = (IObject)obj.Clone();
			project.Objects.Add(guidObject, stored);
			if (nIndex < 0 || nIndex > siblings.Count)
				siblings.Add(guidObject);
			else
				siblings.Insert(nIndex, guidObject);
			EventHandler<ObjectEventArgs> handler = ObjectAdded;
			if (handler != null)
				handler(this, new ObjectEventArgs(nProjectHandle, guidObject));
			return guidObject;
		}

		/// <summary>
		/// Removes the object and all its sub-objects.
		/// </summary>
		public void RemoveObject(int nProjectHandle, Guid guidObject)
		{
			Project project = GetProject(nProjectHandle);
			StoredObject stored = GetObject(project, guidObject);
			GetSiblings(project, stored.ParentGuid).Remove(guidObject);
			RemoveTree(project, stored);
		}

		/// <summary>
		/// Gives the object a new name.
		/// </summary>
		public void RenameObject(int nProjectHandle, Guid guidObject, string stName)
		{
			GetObject(GetProject(nProjectHandle), guidObject).Name = stName;
			EventHandler<ObjectEventArgs> handler = ObjectRenamed;
			if (handler != null)
				handler(this, new ObjectEventArgs(nProjectHandle, guidObject));
		}

		/// <summary>
		/// A name that no sub-object of the parent (<see cref="Guid.Empty"/>: no top-level object)
		/// has, compared ignoring case: the base name, else the base name with "_1", "_2", ...
		/// appended. All names of a project share its one namespace. guidNew receives a guid no
		/// object of the project has.
		/// </summary>
		public string GetUniqueName(int nProjectHandle, Guid guidParent, Guid guidNamespace, string stBaseName, out Guid guidNew)
		{
			Project project = GetProject(nProjectHandle);
			HashSet<string> names = new HashSet<string>(GetSiblings(project, guidParent).Select(g => project.Objects[g].Name), StringComparer.OrdinalIgnoreCase);
			string stName = stBaseName ?? string.Empty;
			for (int n = 1; names.Contains(stName); n++)
				stName = stBaseName + "_" + n;
			do
			{
				guidNew = Guid.NewGuid();
			}
			while (project.Objects.ContainsKey(guidNew));
			return stName;
		}

		private Project NewProject(Guid guidNamespace)
		{
			Project project = new Project();
			project.Handle = ++_nLastHandle;
			project.NamespaceGuid = guidNamespace;
			_projects.Add(project.Handle, project);
			return project;
		}

		private Project GetProject(int nProjectHandle)
		{
			Project project;
			if (!_projects.TryGetValue(nProjectHandle, out project))
				throw new ArgumentException("No project has the handle " + nProjectHandle + ".", "nProjectHandle");
			return project;
		}

		private static StoredObject GetObject(Project project, Guid guidObject)
		{
			StoredObject stored;
			if (!project.Objects.TryGetValue(guidObject, out stored))
				throw new ArgumentException("The project holds no object " + guidObject + ".", "guidObject");
			return stored;
		}

		private StoredObject FindObject(int nProjectHandle, Guid guidObject)
		{
			Project project;
			StoredObject stored;
			if (_projects.TryGetValue(nProjectHandle, out project) && project.Objects.TryGetValue(guidObject, out stored))
				return stored;
			return null;
		}

		private static List<Guid> GetSiblings(Project project, Guid guidParent)
		{
			return guidParent == Guid.Empty ? project.RootGuids : GetObject(project, guidParent).SubObjectGuids;
		}

		private MetaObject CreateMetaObject(int nProjectHandle, Guid guidObject, bool bToModify)
		{
			StoredObject stored = FindObject(nProjectHandle, guidObject);
			if (stored == null)
				return null;
			return new MetaObject(nProjectHandle, stored.Guid, stored.Name, stored.ParentGuid, stored.SubObjectGuids.ToArray(), (IObject)stored.Object.Clone(),
				_projects[nProjectHandle].NamespaceGuid, CloneProperties(stored.Properties), bToModify);
		}

		private static List<IObjectProperty> CloneProperties(IEnumerable<IObjectProperty> properties)
		{
			return properties.Select(p => MetaObjectStub.CloneProperty(p)).ToList();
		}

		private void RemoveTree(Project project, StoredObject stored)
		{
			foreach (Guid guidSub in stored.SubObjectGuids)
				RemoveTree(project, project.Objects[guidSub]);
			project.Objects.Remove(stored.Guid);
			EventHandler<ObjectEventArgs> handler = ObjectRemoved;
			if (handler != null)
				handler(this, new ObjectEventArgs(project.Handle, stored.Guid));
		}
	}
}
