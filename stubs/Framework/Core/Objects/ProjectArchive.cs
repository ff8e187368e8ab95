// Stand-in for the absent host framework: the form in which the object manager stores a project in a file.
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.Core.Objects
{
	/// <summary>
	/// A stored project: its namespace and its objects, each parent before its sub-objects.
	/// </summary>
	[TypeGuid("{D353EF9E-1844-4AA0-9049-7E5F15999DA7}")]
	internal class ProjectArchive : GenericObject2
	{
		[DefaultSerialization("Namespace")]
		private Guid _guidNamespace;
		[DefaultSerialization("Objects")]
		private LList<ProjectArchiveEntry> _entries = new LList<ProjectArchiveEntry>();

		/// <summary>
		/// Creates an empty project archive (for the archive reader).
		/// </summary>
		public ProjectArchive()
		{
		}

		/// <summary>
		/// Creates an empty project archive with the project's namespace.
		/// </summary>
		public ProjectArchive(Guid guidNamespace)
		{
			_guidNamespace = guidNamespace;
		}

		/// <summary>
		/// The project's namespace.
		/// </summary>
		public Guid NamespaceGuid
		{
			get { return _guidNamespace; }
		}

		/// <summary>
		/// The project's objects.
		/// </summary>
		public LList<ProjectArchiveEntry> Entries
		{
			get { return _entries; }
		}
	}

	/// <summary>
	/// One stored object of a project.
	/// </summary>
	[TypeGuid("{0A27BC84-FEA1-499E-9334-C44CA36B35CE}")]
	internal class ProjectArchiveEntry : GenericObject2
	{
		[DefaultSerialization("Guid")]
		private Guid _guidObject;
		[DefaultSerialization("Parent")]
		private Guid _guidParent;
		[DefaultSerialization("Name")]
		private string _stName;
		[DefaultSerialization("Object")]
		private IObject _object;
		[DefaultSerialization("Properties")]
		private LList<IObjectProperty> _properties = new LList<IObjectProperty>();

		/// <summary>
		/// Creates an empty entry (for the archive reader).
		/// </summary>
		public ProjectArchiveEntry()
		{
		}

		/// <summary>
		/// Creates the entry of an object.
		/// </summary>
		public ProjectArchiveEntry(Guid guidObject, Guid guidParent, string stName, IObject obj, IEnumerable<IObjectProperty> properties)
		{
			_guidObject = guidObject;
			_guidParent = guidParent;
			_stName = stName;
			_object = obj;
			_properties.AddRange(properties);
		}

		/// <summary>
		/// The object's guid.
		/// </summary>
		public Guid ObjectGuid
		{
			get { return _guidObject; }
		}

		/// <summary>
		/// The parent's guid, or <see cref="Guid.Empty"/> for a top-level object.
		/// </summary>
		public Guid ParentGuid
		{
			get { return _guidParent; }
		}

		/// <summary>
		/// The object's name.
		/// </summary>
		public string Name
		{
			get { return _stName; }
		}

		/// <summary>
		/// The object's content.
		/// </summary>
		public IObject Object
		{
			get { return _object; }
		}

		/// <summary>
		/// The object's properties.
		/// </summary>
		public LList<IObjectProperty> Properties
		{
			get { return _properties; }
		}
	}
}
