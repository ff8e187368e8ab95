// Stand-in for the absent host framework: the component model that finds components by type guid and injects them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PELTELOR.ElreVia.ComponentModel;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Core.ComponentModel
{
	/// <summary>
	/// Knows the component classes (public classes with a <see cref="TypeGuidAttribute"/>) of the
	/// registered assemblies, creates and shares their instances, and fills the [Inject...]
	/// properties of an object with providers.
	/// </summary>
	public class ComponentModel
	{
		private static readonly ComponentModel s_singleton = new ComponentModel();

		private List<Assembly> _assemblies = new List<Assembly>();
		private Dictionary<Type, object> _sharedInstances = new Dictionary<Type, object>();
		private Dictionary<Type, Type[]> _componentTypes = new Dictionary<Type, Type[]>();
		private IWinFormWrapper _frameForm;

		private ComponentModel()
		{
			RegisterAssembly(typeof(ComponentModel).Assembly);
		}

		/// <summary>
		/// The one component model of the process.
		/// </summary>
		public static ComponentModel Singleton
		{
			get { return s_singleton; }
		}

		/// <summary>
		/// Adds the components of an assembly (a plug-in) to those the model knows.
		/// </summary>
		public void RegisterAssembly(Assembly assembly)
		{
			lock (_assemblies)
			{
				if (!_assemblies.Contains(assembly))
					_assemblies.Add(assembly);
				_componentTypes.Clear();
			}
		}

		/// <summary>
		/// The main window of the host, handed to [InjectFrameForm] properties.
		/// </summary>
		public IWinFormWrapper FrameForm
		{
			get { return _frameForm; }
			set { _frameForm = value; }
		}

		/// <summary>
		/// The component classes that can be assigned to the given type, in the order of their
		/// assemblies and names.
		/// </summary>
		private Type[] GetComponentTypes(Type itf)
		{
			List<Type> result = new List<Type>();
			Assembly[] assemblies;
			lock (_assemblies)
			{
				Type[] known;
				if (_componentTypes.TryGetValue(itf, out known))
					return known;
				assemblies = _assemblies.ToArray();
			}
			foreach (Assembly assembly in assemblies)
			{
				Type[] types;
				try
				{
					types = assembly.GetTypes();
				}
				catch (ReflectionTypeLoadException ex)
				{
					types = ex.Types.Where(t => t != null).ToArray();
				}
				foreach (Type type in types.OrderBy(t => t.FullName, StringComparer.Ordinal))
				{
					if (type.IsClass && !type.IsAbstract && itf.IsAssignableFrom(type)
						&& type.GetCustomAttributes(typeof(TypeGuidAttribute), false).Length > 0
						&& type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
						result.Add(type);
				}
			}
			lock (_assemblies)
			{
				_componentTypes[itf] = result.ToArray();
			}
			return result.ToArray();
		}

		/// <summary>
		/// The component class with the given type guid, or null.
		/// </summary>
		public Type GetComponentType(Guid typeGuid)
		{
			return GetComponentTypes(typeof(object)).FirstOrDefault(t => ((TypeGuidAttribute)t.GetCustomAttributes(typeof(TypeGuidAttribute), false)[0]).Guid == typeGuid);
		}

		/// <summary>
		/// The component class that implements the type. Where several do, the one named by the
		/// hint (a class name, or the name of the property that asks for it) is taken.
		/// </summary>
		private Type FindComponentType(Type itf, string stHint)
		{
			Type[] types = GetComponentTypes(itf);
			if (types.Length == 0)
				throw new InvalidOperationException("No component implements " + itf.FullName + ".");
			if (types.Length > 1 && !string.IsNullOrEmpty(stHint))
			{
				string stName = stHint.EndsWith("Provider", StringComparison.Ordinal) ? stHint.Substring(0, stHint.Length - "Provider".Length) : stHint;
				Type named = types.FirstOrDefault(t => t.Name == stName);
				if (named != null)
					return named;
			}
			return types[0];
		}

		/// <summary>
		/// Creates a new instance of a component class.
		/// </summary>
		public object CreateInstance(Type type)
		{
			return Activator.CreateInstance(type, true);
		}

		/// <summary>
		/// Creates a new instance of the component implementing the type.
		/// </summary>
		public T CreateInstance<T>(string stHint)
		{
			return (T)CreateInstance(FindComponentType(typeof(T), stHint));
		}

		/// <summary>
		/// The one instance of the component implementing the type that all its users share.
		/// </summary>
		public T GetSharedInstance<T>(string stHint)
		{
			Type type = FindComponentType(typeof(T), stHint);
			lock (_sharedInstances)
			{
				object instance;
				if (!_sharedInstances.TryGetValue(type, out instance))
				{
					instance = CreateInstance(type);
					_sharedInstances[type] = instance;
				}
				return (T)instance;
			}
		}

		/// <summary>
		/// New instances of every component implementing the type.
		/// </summary>
		public IEnumerable<T> CreateInstances<T>()
		{
			return GetComponentTypes(typeof(T)).Select(t => (T)CreateInstance(t)).ToList();
		}

		/// <summary>
		/// Fills every [InjectSingleInstance], [InjectMultipleInstances] and [InjectFrameForm]
		/// property of the target, then tells an <see cref="IDependencyInjectable"/> that it is
		/// complete. The providers look their components up when they are used.
		/// </summary>
		public void InjectDependencies(object target, Type type)
		{
			if (target == null)
				throw new ArgumentNullException("target");
			foreach (PropertyInfo property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				object provider = null;
				if (property.IsDefined(typeof(InjectSingleInstanceAttribute), true) || property.IsDefined(typeof(InjectMultipleInstancesAttribute), true))
					provider = Activator.CreateInstance(typeof(ComponentProvider<>).MakeGenericType(property.PropertyType.GetGenericArguments()[0]), this, property.Name);
				else if (property.IsDefined(typeof(InjectFrameFormAttribute), true))
					provider = new WinFormWrapperProxy(this);
				if (provider != null)
					property.SetValue(target, provider, null);
			}
			IDependencyInjectable injectable = target as IDependencyInjectable;
			if (injectable != null)
				injectable.InjectionComplete();
		}
	}
}
