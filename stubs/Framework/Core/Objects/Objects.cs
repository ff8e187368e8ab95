// Stand-in for the absent host framework: the object manager contracts.
using System;

namespace PELTELOR.ElreVia.Core.Objects
{
	/// <summary>
	/// The content of a project object (a POU, an action, a chart, ...); a clone is an independent copy.
	/// </summary>
	public interface IObject : ICloneable
	{
	}

	/// <summary>
	/// A property attached to a project object, found by the type guid of its class.
	/// </summary>
	public interface IObjectProperty
	{
	}

	/// <summary>
	/// What is known of a project object without its content: its place in the project tree,
	/// its types and its properties.
	/// </summary>
	public interface IMetaObjectStub
	{
		/// <summary>
		/// The handle of the project that holds the object.
		/// </summary>
		int ProjectHandle { get; }

		/// <summary>
		/// The object's guid.
		/// </summary>
		Guid ObjectGuid { get; }

		/// <summary>
		/// The object's name.
		/// </summary>
		string Name { get; }

		/// <summary>
		/// The guid of the parent object, or <see cref="Guid.Empty"/> for a top-level object.
		/// </summary>
		Guid ParentObjectGuid { get; }

		/// <summary>
		/// The guids of the sub-objects, in their order.
		/// </summary>
		Guid[] SubObjectGuids { get; }

		/// <summary>
		/// The class of the object's content.
		/// </summary>
		Type ObjectType { get; }

		/// <summary>
		/// The classes of the objects embedded in the content (a POU: declaration, implementation),
		/// or null where it embeds none.
		/// </summary>
		Type[] EmbeddedObjectTypes { get; }

		/// <summary>
		/// The namespace in which the object's name is resolved (that of its project).
		/// </summary>
		Guid Namespace { get; }

		/// <summary>
		/// The property with the given guid, or null.
		/// </summary>
		IObjectProperty GetProperty(Guid guidProperty);
	}

	/// <summary>
	/// A copy of a project object with its content, handed out for reading or for modifying.
	/// </summary>
	public interface IMetaObject : IMetaObjectStub
	{
		/// <summary>
		/// The object's content (a copy of the stored one).
		/// </summary>
		IObject Object { get; }

		/// <summary>
		/// The object's properties.
		/// </summary>
		IObjectProperty[] Properties { get; }

		/// <summary>
		/// True while the copy is checked out for modifying and not yet set back.
		/// </summary>
		bool IsToModify { get; }

		/// <summary>
		/// Adds a property, replacing one with the same guid.
		/// </summary>
		void AddProperty(IObjectProperty property);
	}

	/// <summary>
	/// Called when a changed object has been stored.
	/// </summary>
	public delegate void ObjectModifiedEventHandler(object sender, ObjectModifiedEventArgs e);

	/// <summary>
	/// Names an object of a project.
	/// </summary>
	public class ObjectEventArgs : EventArgs
	{
		private int _nProjectHandle;
		private Guid _guidObject;

		/// <summary>
		/// Creates the arguments for an object.
		/// </summary>
		public ObjectEventArgs(int nProjectHandle, Guid guidObject)
		{
			_nProjectHandle = nProjectHandle;
			_guidObject = guidObject;
		}

		/// <summary>
		/// The handle of the object's project.
		/// </summary>
		public int ProjectHandle
		{
			get { return _nProjectHandle; }
		}

		/// <summary>
		/// The object's guid.
		/// </summary>
		public Guid ObjectGuid
		{
			get { return _guidObject; }
		}
	}

	/// <summary>
	/// Tells of an object stored after a change, and who changed it.
	/// </summary>
	public class ObjectModifiedEventArgs : ObjectEventArgs
	{
		private object _originator;

		/// <summary>
		/// Creates the arguments for a stored object.
		/// </summary>
		public ObjectModifiedEventArgs(int nProjectHandle, Guid guidObject, object originator) : base(nProjectHandle, guidObject)
		{
			_originator = originator;
		}

		/// <summary>
		/// The third argument given to <see cref="IObjectManager.SetObject"/> (the changing editor or view), or null.
		/// </summary>
		public object Originator
		{
			get { return _originator; }
		}
	}

	/// <summary>
	/// Holds the projects, each a tree of named objects found by guid. Content is handed out as
	/// copies: a copy checked out with <see cref="GetObjectToModify"/> changes what others read
	/// only once it is given back with <see cref="SetObject"/>.
	/// </summary>
	public interface IObjectManager
	{
		/// <summary>
		/// Raised when <see cref="SetObject"/> stores a changed object.
		/// </summary>
		event ObjectModifiedEventHandler ObjectModified;

		/// <summary>
		/// Raised when an object was added.
		/// </summary>
		event EventHandler<ObjectEventArgs> ObjectAdded;

		/// <summary>
		/// Raised for each object removed (sub-objects before their parent).
		/// </summary>
		event EventHandler<ObjectEventArgs> ObjectRemoved;

		/// <summary>
		/// Raised when an object was renamed.
		/// </summary>
		event EventHandler<ObjectEventArgs> ObjectRenamed;

		/// <summary>
		/// The handles of the open projects.
		/// </summary>
		int[] ProjectHandles { get; }

		/// <summary>
		/// Opens a new empty project and returns its handle.
		/// </summary>
		int CreateProject();

		/// <summary>
		/// Closes a project and drops its objects.
		/// </summary>
		void CloseProject(int nProjectHandle);

		/// <summary>
		/// Stores a whole project (objects, names, guids, tree, properties) in a file.
		/// </summary>
		void SaveProject(int nProjectHandle, string stPath);

		/// <summary>
		/// Opens a project stored by <see cref="SaveProject"/> and returns its new handle; raises no object events.
		/// </summary>
		int LoadProject(string stPath);

		/// <summary>
		/// Tells that the project has been loaded completely; a project here is always complete,
		/// so this only checks the handle.
		/// </summary>
		void FinishLoadProject(int nProjectHandle);

		/// <summary>
		/// The guids of the top-level objects of a project, in their order.
		/// </summary>
		Guid[] GetRootObjectGuids(int nProjectHandle);

		/// <summary>
		/// True where the project holds the object.
		/// </summary>
		bool ExistsObject(int nProjectHandle, Guid guidObject);

		/// <summary>
		/// What is known of an object without its content, or null for an unknown object.
		/// </summary>
		IMetaObjectStub GetMetaObjectStub(int nProjectHandle, Guid guidObject);

		/// <summary>
		/// A copy of the object for reading, or null for an unknown object.
		/// </summary>
		IMetaObject GetObjectToRead(int nProjectHandle, Guid guidObject);

		/// <summary>
		/// A copy of the object checked out for modifying, or null for an unknown object.
		/// </summary>
		IMetaObject GetObjectToModify(int nProjectHandle, Guid guidObject);

		/// <summary>
		/// Checks a copy from <see cref="GetObjectToModify"/> back in: where bModified is true, its
		/// content and properties are stored and <see cref="ObjectModified"/> is raised with the originator.
		/// </summary>
		void SetObject(IMetaObject metaObject, bool bModified, object originator);

		/// <summary>
		/// Adds a copy of the object under the parent (<see cref="Guid.Empty"/>: top level) at the
		/// index among its siblings (-1: last), under the given guid (<see cref="Guid.Empty"/>: a new
		/// one); returns the guid.
		/// </summary>
		Guid AddObject(int nProjectHandle, Guid guidParent, Guid guidObject, IObject obj, string stName, int nIndex);

		/// <summary>
		/// Removes the object and all its sub-objects.
		/// </summary>
		void RemoveObject(int nProjectHandle, Guid guidObject);

		/// <summary>
		/// Gives the object a new name.
		/// </summary>
		void RenameObject(int nProjectHandle, Guid guidObject, string stName);

		/// <summary>
		/// A name, made from the base name, that no sub-object of the parent has (compared
		/// ignoring case): the base name itself, else the base name with "_1", "_2", ... appended;
		/// guidNew receives a guid no object of the project has.
		/// </summary>
		string GetUniqueName(int nProjectHandle, Guid guidParent, Guid guidNamespace, string stBaseName, out Guid guidNew);
	}
}
