// Stand-in for the absent host framework: the contracts of components that hide objects from the project tree.
using System;

namespace PELTELOR.ElreVia.Core.Objects
{
	/// <summary>
	/// A component (found by its type guid) that tells the project tree which objects not to show.
	/// </summary>
	public interface IHiddenObjectAdorner
	{
		/// <summary>
		/// True where an object with this content is to be hidden.
		/// </summary>
		bool ShouldBeHidden(IObject obj);

		/// <summary>
		/// True where the object is to be hidden.
		/// </summary>
		bool ShouldBeHidden(IMetaObjectStub mos);

		/// <summary>
		/// True where the object of the project is to be hidden.
		/// </summary>
		bool ShouldBeHidden(int nProjectHandle, Guid guidObject);
	}

	/// <summary>
	/// An adorner that also decides from a <see cref="HiddenObjectAdornerParameters"/> which tells where the object is shown.
	/// </summary>
	public interface IHiddenObjectAdorner2 : IHiddenObjectAdorner
	{
		/// <summary>
		/// True where the object named by the parameters is to be hidden in their context.
		/// </summary>
		bool ShouldBeHiddenWithContext(object contextParameter);
	}

	/// <summary>
	/// What <see cref="IHiddenObjectAdorner2.ShouldBeHiddenWithContext"/> is told: the object (by
	/// content, stub or handle and guid) and the view it is shown in.
	/// </summary>
	public class HiddenObjectAdornerParameters
	{
		/// <summary>
		/// The views an object can be shown in.
		/// </summary>
		public enum ObjectHiderContext
		{
			/// <summary>
			/// The project tree.
			/// </summary>
			None = 0,
			/// <summary>
			/// The object tree of a project compare.
			/// </summary>
			ProjectCompare = 1
		}

		private ObjectHiderContext _context;
		private IObject _object;
		private IMetaObjectStub _mos;
		private int _nProjectHandle;
		private Guid _guidObject;

		/// <summary>
		/// Creates the parameters for an object given by any of its forms (the others may be null, -1 or empty).
		/// </summary>
		public HiddenObjectAdornerParameters(ObjectHiderContext context, IObject obj, IMetaObjectStub mos, int nProjectHandle, Guid guidObject)
		{
			_context = context;
			_object = obj;
			_mos = mos;
			_nProjectHandle = nProjectHandle;
			_guidObject = guidObject;
		}

		/// <summary>
		/// The view the object is shown in.
		/// </summary>
		public ObjectHiderContext Context
		{
			get { return _context; }
		}

		/// <summary>
		/// The object's content, or null.
		/// </summary>
		public IObject Object
		{
			get { return _object; }
		}

		/// <summary>
		/// The object's stub, or null.
		/// </summary>
		public IMetaObjectStub MetaObjectStub
		{
			get { return _mos; }
		}

		/// <summary>
		/// The object's project handle, or -1.
		/// </summary>
		public int ProjectHandle
		{
			get { return _nProjectHandle; }
		}

		/// <summary>
		/// The object's guid, or <see cref="Guid.Empty"/>.
		/// </summary>
		public Guid ObjectGuid
		{
			get { return _guidObject; }
		}
	}
}
