// Stand-in for the absent host framework: the attribute that names a component by its type guid.
using System;

namespace PELTELOR.ElreVia.Core.Components
{
	/// <summary>
	/// Names a component class by a guid; the component model finds components by it.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, AllowMultiple = false, Inherited = false)]
	public class TypeGuidAttribute : Attribute
	{
		private Guid _guid;

		/// <summary>
		/// Creates the attribute from the guid's text.
		/// </summary>
		public TypeGuidAttribute(string stGuid)
		{
			_guid = new Guid(stGuid);
		}

		/// <summary>
		/// The attribute on the class of the object, or null where it has none.
		/// </summary>
		public static TypeGuidAttribute FromObject(object obj)
		{
			object[] attrs = obj.GetType().GetCustomAttributes(typeof(TypeGuidAttribute), false);
			return attrs.Length > 0 ? (TypeGuidAttribute)attrs[0] : null;
		}

		/// <summary>
		/// The type guid.
		/// </summary>
		public Guid Guid
		{
			get { return _guid; }
		}
	}
}
