// Stand-in for the absent host framework: the generic object base and its storage attributes.
using System;
using System.Collections;
using System.Reflection;

namespace PELTELOR.ElreVia.Core.Components
{
	/// <summary>
	/// How a field is copied when its object is cloned.
	/// </summary>
	public enum DuplicationMethod
	{
		/// <summary>
		/// The clone shares the value.
		/// </summary>
		Shallow,
		/// <summary>
		/// The clone gets a clone of the value (and of each item of a list).
		/// </summary>
		Deep
	}

	/// <summary>
	/// Marks a field that the archive stores, under the given name.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class DefaultSerializationAttribute : Attribute
	{
		private string _stName;

		/// <summary>
		/// Creates the attribute with the field's name in the archive.
		/// </summary>
		public DefaultSerializationAttribute(string stName)
		{
			_stName = stName;
		}

		/// <summary>
		/// The field's name in the archive.
		/// </summary>
		public string Name
		{
			get { return _stName; }
		}
	}

	/// <summary>
	/// Says how a field is copied when its object is cloned.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class DefaultDuplicationAttribute : Attribute
	{
		private DuplicationMethod _method;

		/// <summary>
		/// Creates the attribute with the copy method.
		/// </summary>
		public DefaultDuplicationAttribute(DuplicationMethod method)
		{
			_method = method;
		}

		/// <summary>
		/// The copy method.
		/// </summary>
		public DuplicationMethod Method
		{
			get { return _method; }
		}
	}

	/// <summary>
	/// The storage version of a class or field; the archive here has one version and ignores it.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Field)]
	public class StorageVersionAttribute : Attribute
	{
		/// <summary>
		/// Creates the attribute with the version text.
		/// </summary>
		public StorageVersionAttribute(string stVersion)
		{
		}
	}

	/// <summary>
	/// Marks a collection field that archives of the given versions hold as a plain collection; the archive here
	/// has one version and ignores it.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class StorageSaveAsNonGenericCollectionAttribute : Attribute
	{
		/// <summary>
		/// Creates the attribute with the version range.
		/// </summary>
		public StorageSaveAsNonGenericCollectionAttribute(string stVersions)
		{
		}
	}

	/// <summary>
	/// Base of the objects the archive stores and the framework clones: a clone copies every
	/// field, and clones the values of the fields marked <see cref="DuplicationMethod.Deep"/>.
	/// </summary>
	public abstract class GenericObject2 : ICloneable
	{
		/// <summary>
		/// A copy of this object.
		/// </summary>
		public virtual object Clone()
		{
			GenericObject2 clone = (GenericObject2)MemberwiseClone();
			for (Type type = GetType(); type != null && type != typeof(object); type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					DefaultDuplicationAttribute[] attrs = (DefaultDuplicationAttribute[])field.GetCustomAttributes(typeof(DefaultDuplicationAttribute), false);
					if (attrs.Length > 0 && attrs[0].Method == DuplicationMethod.Deep)
						field.SetValue(clone, DeepCopy(field.GetValue(this)));
				}
			}
			return clone;
		}

		/// <summary>
		/// A clone of a value; a list gets a new list of clones of its items.
		/// </summary>
		private static object DeepCopy(object value)
		{
			IList list = value as IList;
			if (list != null && !(value is Array))
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list)
					copy.Add(DeepCopy(item));
				return copy;
			}
			ICloneable cloneable = value as ICloneable;
			if (cloneable != null && !(value is string))
				return cloneable.Clone();
			return value;
		}
	}
}
