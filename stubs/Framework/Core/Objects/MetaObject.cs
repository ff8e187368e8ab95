// Stand-in for the absent host framework: the stubs and copies of project objects that the object manager hands out.
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Core.Objects
{
	/// <summary>
	/// Implemented by objects that embed others (a POU: its declaration and implementation).
	/// </summary>
	internal interface IObjectWithEmbeddedObjects
	{
		/// <summary>
		/// The embedded objects, some of which may be null.
		/// </summary>
		IObject[] EmbeddedObjects { get; }
	}

	/// <summary>
	/// A snapshot of what is known of a project object, taken when it is handed out.
	/// </summary>
	internal class MetaObjectStub : IMetaObjectStub
	{
		private int _nProjectHandle;
		private Guid _guidObject;
		private string _stName;
		private Guid _guidParent;
		private Guid[] _subObjectGuids;
		private Type _objectType;
		private Type[] _embeddedObjectTypes;
		private Guid _guidNamespace;
		protected List<IObjectProperty> _properties;

		/// <summary>
		/// Takes the snapshot; the properties given are kept as they are (the caller copies them).
		/// </summary>
		public MetaObjectStub(int nProjectHandle, Guid guidObject, string stName, Guid guidParent, Guid[] subObjectGuids, IObject obj, Guid guidNamespace, List<IObjectProperty> properties)
		{
			_nProjectHandle = nProjectHandle;
			_guidObject = guidObject;
			_stName = stName;
			_guidParent = guidParent;
			_subObjectGuids = subObjectGuids;
			_objectType = obj.GetType();
			_guidNamespace = guidNamespace;
			_properties = properties;
			IObjectWithEmbeddedObjects container = obj as IObjectWithEmbeddedObjects;
			if (container != null)
			{
				List<Type> types = new List<Type>();
				foreach (IObject embedded in container.EmbeddedObjects)
				{
					if (embedded != null)
						types.Add(embedded.GetType());
				}
				_embeddedObjectTypes = types.ToArray();
			}
		}

		/// <summary>
		/// The handle of the project that holds the object.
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

		/// <summary>
		/// The object's name when the snapshot was taken.
		/// </summary>
		public string Name
		{
			get { return _stName; }
		}

		/// <summary>
		/// The parent's guid, or Guid.Empty for a top-level object.
		/// </summary>
		public Guid ParentObjectGuid
		{
			get { return _guidParent; }
		}

		/// <summary>
		/// A copy of the guids of the sub-objects, in their order.
		/// </summary>
		public Guid[] SubObjectGuids
		{
			get { return (Guid[])_subObjectGuids.Clone(); }
		}

		/// <summary>
		/// The class of the object's content.
		/// </summary>
		public Type ObjectType
		{
			get { return _objectType; }
		}

		/// <summary>
		/// The classes of the embedded objects, or null where the content embeds none.
		/// </summary>
		public Type[] EmbeddedObjectTypes
		{
			get { return _embeddedObjectTypes; }
		}

		/// <summary>
		/// The namespace of the object's project.
		/// </summary>
		public Guid Namespace
		{
			get { return _guidNamespace; }
		}

		/// <summary>
		/// The property with the given guid, or null.
		/// </summary>
		public IObjectProperty GetProperty(Guid guidProperty)
		{
			return _properties.Find(p => GetPropertyGuid(p) == guidProperty);
		}

		/// <summary>
		/// The guid of a property: the type guid of its class (<see cref="Guid.Empty"/> where it has none).
		/// </summary>
		internal static Guid GetPropertyGuid(IObjectProperty property)
		{
			TypeGuidAttribute typeGuid = TypeGuidAttribute.FromObject(property);
			return typeGuid != null ? typeGuid.Guid : Guid.Empty;
		}

		/// <summary>
		/// An independent copy of a property (the property itself where it cannot be cloned).
		/// </summary>
		internal static IObjectProperty CloneProperty(IObjectProperty property)
		{
			ICloneable cloneable = property as ICloneable;
			return cloneable != null ? (IObjectProperty)cloneable.Clone() : property;
		}
	}

	/// <summary>
	/// A copy of a project object with its content and properties.
	/// </summary>
	internal class MetaObject : MetaObjectStub, IMetaObject
	{
		private IObject _object;
		private bool _bToModify;

		/// <summary>
		/// Wraps a copy of the content; bToModify marks a checked-out copy.
		/// </summary>
		public MetaObject(int nProjectHandle, Guid guidObject, string stName, Guid guidParent, Guid[] subObjectGuids, IObject obj, Guid guidNamespace, List<IObjectProperty> properties, bool bToModify)
			: base(nProjectHandle, guidObject, stName, guidParent, subObjectGuids, obj, guidNamespace, properties)
		{
			_object = obj;
			_bToModify = bToModify;
		}

		/// <summary>
		/// The copy of the object's content.
		/// </summary>
		public IObject Object
		{
			get { return _object; }
		}

		/// <summary>
		/// The copy's properties.
		/// </summary>
		public IObjectProperty[] Properties
		{
			get { return _properties.ToArray(); }
		}

		/// <summary>
		/// True while the copy is checked out and not yet set back.
		/// </summary>
		public bool IsToModify
		{
			get { return _bToModify; }
			set { _bToModify = value; }
		}

		/// <summary>
		/// The list of the properties itself, for the object manager.
		/// </summary>
		internal List<IObjectProperty> PropertyList
		{
			get { return _properties; }
		}

		/// <summary>
		/// Adds a property, replacing one with the same guid.
		/// </summary>
		public void AddProperty(IObjectProperty property)
		{
			if (property == null)
				throw new ArgumentNullException("property");
			Guid guid = GetPropertyGuid(property);
			_properties.RemoveAll(p => GetPropertyGuid(p) == guid);
			_properties.Add(property);
		}
	}
}
