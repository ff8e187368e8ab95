// Stand-in for the absent host framework: the injection attributes and provider contracts.
using System;
using System.Collections.Generic;

namespace PELTELOR.ElreVia.Core.ComponentModel
{
	/// <summary>
	/// Told by the component model when all of an object's properties are injected.
	/// </summary>
	public interface IDependencyInjectable
	{
		/// <summary>
		/// Called once all properties are set.
		/// </summary>
		void InjectionComplete();
	}

	/// <summary>
	/// Marks a property that receives a provider of one instance of a component.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class InjectSingleInstanceAttribute : Attribute
	{
		/// <summary>
		/// True where all users share one instance.
		/// </summary>
		public bool Shared { get; set; }
	}

	/// <summary>
	/// Marks a property that receives a provider of all instances of a component type.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class InjectMultipleInstancesAttribute : Attribute
	{
		/// <summary>
		/// True where injection succeeds with no component at all.
		/// </summary>
		public bool Optional { get; set; }
	}

	/// <summary>
	/// Marks a property that receives the proxy of the host's main window.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class InjectFrameFormAttribute : Attribute
	{
	}

	/// <summary>
	/// Creates a new instance of a component on each call.
	/// </summary>
	public interface ISingleInstanceProvider<T>
	{
		/// <summary>
		/// A new instance.
		/// </summary>
		T Create();
	}

	/// <summary>
	/// Gives the one instance of a component that all its users share.
	/// </summary>
	public interface ISharedSingleInstanceProvider<T>
	{
		/// <summary>
		/// The shared instance.
		/// </summary>
		T Value { get; }
	}

	/// <summary>
	/// Creates an instance of every component of a type.
	/// </summary>
	public interface IMultipleInstancesProvider<T>
	{
		/// <summary>
		/// New instances, one per component; empty where there is none.
		/// </summary>
		IEnumerable<T> Create();
	}

	/// <summary>
	/// Gives the host's main window.
	/// </summary>
	public interface IWinFormWrapperProxy
	{
		/// <summary>
		/// The main window, or null before the host shows it.
		/// </summary>
		IWinFormWrapper FrameForm { get; }
	}
}
