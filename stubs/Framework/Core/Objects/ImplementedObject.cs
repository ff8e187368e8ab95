// Stand-in for the absent host framework: the bases of the objects that hold one implementation and of their duplication-mode properties.
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Core.Objects
{
	/// <summary>
	/// An object that holds one implementation object (an action, a transition); a clone holds a clone of it.
	/// </summary>
	public abstract class ImplementedObject : GenericObject2, IObjectWithEmbeddedObjects
	{
		[DefaultSerialization("Implementation"), DefaultDuplication(DuplicationMethod.Deep)]
		private IObject _implementation;

		/// <summary>
		/// The implementation object.
		/// </summary>
		public IObject Implementation
		{
			get { return _implementation; }
			set { _implementation = value; }
		}

		IObject[] IObjectWithEmbeddedObjects.EmbeddedObjects
		{
			get { return new IObject[] { _implementation }; }
		}
	}

	/// <summary>
	/// A property telling whether an object embedded in a chart is copied along with it (deep duplication); the
	/// type guid of the derived class is the property's guid.
	/// </summary>
	public abstract class DuplicationModeProperty : GenericObject2
	{
		[DefaultSerialization("Deep"), DefaultDuplication(DuplicationMethod.Shallow)]
		private bool _bDeep;

		/// <summary>
		/// True where the object is duplicated deep.
		/// </summary>
		public bool Deep
		{
			get { return _bDeep; }
			set { _bDeep = value; }
		}
	}
}
