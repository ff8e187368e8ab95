// Stand-in for the absent host framework: the providers the component model injects.
using System.Collections.Generic;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.ComponentModel;
using CM = PELTELOR.ElreVia.Core.ComponentModel.ComponentModel;

namespace PELTELOR.ElreVia.ComponentModel
{
	/// <summary>
	/// Creates a new instance of the component that implements T, chosen by the property's name
	/// where several do.
	/// </summary>
	internal class SingleInstanceProvider<T> : ISingleInstanceProvider<T>
	{
		private CM _model;
		private string _stName;

		public SingleInstanceProvider(CM model, string stName)
		{
			_model = model;
			_stName = stName;
		}

		public T Create()
		{
			return _model.CreateInstance<T>(_stName);
		}
	}

	/// <summary>
	/// Gives the shared instance of the component that implements T.
	/// </summary>
	internal class SharedSingleInstanceProvider<T> : ISharedSingleInstanceProvider<T>
	{
		private CM _model;
		private string _stName;

		public SharedSingleInstanceProvider(CM model, string stName)
		{
			_model = model;
			_stName = stName;
		}

		public T Value
		{
			get { return _model.GetSharedInstance<T>(_stName); }
		}
	}

	/// <summary>
	/// Creates an instance of every component that implements T.
	/// </summary>
	internal class MultipleInstancesProvider<T> : IMultipleInstancesProvider<T>
	{
		private CM _model;

		public MultipleInstancesProvider(CM model, string stName)
		{
			_model = model;
		}

		public IEnumerable<T> Create()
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

		public WinFormWrapperProxy(CM model)
		{
			_model = model;
		}

		public IWinFormWrapper FrameForm
		{
			get { return _model.FrameForm; }
		}
	}
}
