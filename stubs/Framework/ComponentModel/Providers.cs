// Stand-in for the absent host framework: the providers the component model injects.
using System.Collections.Generic;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.ComponentModel;
using CM = PELTELOR.ElreVia.Core.ComponentModel.ComponentModel;

namespace PELTELOR.ElreVia.ComponentModel
{
	/// <summary>
	/// Gives the components that implement T: a new instance (chosen by the name of the property that asks for
	/// it where several implement T), the shared one, or one of each.
	/// </summary>
	internal class ComponentProvider<T> : ISingleInstanceProvider<T>, ISharedSingleInstanceProvider<T>, IMultipleInstancesProvider<T>
	{
		private CM _model;
		private string _stName;

		/// <summary>
		/// Creates the provider for the property with the given name.
		/// </summary>
		public ComponentProvider(CM model, string stName)
		{
			_model = model;
			_stName = stName;
		}

		/// <summary>
		/// A new instance.
		/// </summary>
		public T Create()
		{
			return _model.CreateInstance<T>(_stName);
		}

		/// <summary>
		/// The shared instance.
		/// </summary>
		public T Value
		{
			get { return _model.GetSharedInstance<T>(_stName); }
		}

		IEnumerable<T> IMultipleInstancesProvider<T>.Create()
		{
			return _model.CreateInstances<T>();
		}
	}

	/// <summary>
	/// Gives the main window the host has set on the component model.
	/// </summary>
	internal class WinFormWrapperProxy : IWinFormWrapperProxy
	{
		private CM _model;

		/// <summary>
		/// Creates the proxy of the model's main window.
		/// </summary>
		public WinFormWrapperProxy(CM model)
		{
			_model = model;
		}

		/// <summary>
		/// The main window, or null before the host shows it.
		/// </summary>
		public IWinFormWrapper FrameForm
		{
			get { return _model.FrameForm; }
		}
	}
}
