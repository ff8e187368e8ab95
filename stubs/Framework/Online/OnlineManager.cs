// Stand-in for the absent host framework: the online manager, a table of variable values in place of a controller.
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.OnlineUI;
using CM = PELTELOR.ElreVia.Core.ComponentModel.ComponentModel;

namespace PELTELOR.ElreVia.Online
{
	/// <summary>
	/// Logs in to the application of one project. The application's variables are the rows of a
	/// table, keyed by their path from the POU ("SFC_PRG.Step0._x"); a variable nobody has set
	/// holds the default of its type. Watches read the table and tell of its changes.
	/// </summary>
	[TypeGuid("{6B0E8F42-3C1D-4A7E-9B25-71D4E0A9C3F6}")]
	public class OnlineManager : IOnlineManager
	{
		/// <summary>
		/// The name of the application, the first part of every instance path.
		/// </summary>
		public const string APPLICATION_NAME = "App";

		private Dictionary<string, object> _values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
		private List<WeakReference> _watches = new List<WeakReference>();
		private int _nProjectHandle = -1;
		private Guid _guidApplication = Guid.Empty;

		/// <summary>
		/// Raised after a login or logout.
		/// </summary>
		public event EventHandler LoginChanged;

		/// <summary>
		/// The one online manager of the process, shared with the plug-in.
		/// </summary>
		public static OnlineManager Shared
		{
			get { return (OnlineManager)CM.Singleton.GetSharedInstance<IOnlineManager>(null); }
		}

		/// <summary>
		/// True while logged in.
		/// </summary>
		public bool IsLoggedIn
		{
			get { return _guidApplication != Guid.Empty; }
		}

		/// <summary>
		/// The project whose application is online, or -1.
		/// </summary>
		public int ProjectHandle
		{
			get { return _nProjectHandle; }
		}

		/// <summary>
		/// Logs in to the application of the project: the table starts empty, so every variable
		/// holds its type's default.
		/// </summary>
		public void Login(int nProjectHandle)
		{
			_values.Clear();
			_nProjectHandle = nProjectHandle;
			_guidApplication = Guid.NewGuid();
			NotifyWatches(null);
			if (LoginChanged != null)
				LoginChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Logs out; the watches lose their values.
		/// </summary>
		public void Logout()
		{
			_values.Clear();
			_nProjectHandle = -1;
			_guidApplication = Guid.Empty;
			NotifyWatches(null);
			if (LoginChanged != null)
				LoginChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// The online state of an editor of the object: the instance of its POU in the application
		/// ("App.SFC_PRG"); offline where not logged in to the object's project.
		/// </summary>
		public OnlineState CreateOnlineState(int nProjectHandle, Guid objectGuid)
		{
			IMetaObjectStub pou = IsLoggedIn && nProjectHandle == _nProjectHandle ? LanguageModelManager.Instance.GetPOUStub(nProjectHandle, objectGuid) : null;
			return pou != null ? new OnlineState(_guidApplication, APPLICATION_NAME + "." + pou.Name) : new OnlineState();
		}

		/// <summary>
		/// A watch of the variable.
		/// </summary>
		public IOnlineVarRef CreateWatch(IVarRef varRef)
		{
			if (varRef == null)
				throw new ArgumentNullException("varRef");
			OnlineWatch watch = new OnlineWatch(this, varRef);
			_watches.RemoveAll(w => !w.IsAlive);
			_watches.Add(new WeakReference(watch));
			return watch;
		}

		/// <summary>
		/// The value of the variable: from the table, else its type's default; null where not
		/// logged in or the variable does not resolve.
		/// </summary>
		public object GetValue(IVarRef varRef)
		{
			string stKey = varRef.AddressInfo as string;
			if (!IsLoggedIn || stKey == null)
				return null;
			object value;
			if (_values.TryGetValue(stKey, out value))
				return value;
			return DefaultValue(varRef.Type);
		}

		/// <summary>
		/// Writes the variable's value into the table and tells its watches.
		/// </summary>
		public void SetValue(IVarRef varRef, object value)
		{
			string stKey = varRef.AddressInfo as string;
			if (!IsLoggedIn)
				throw new InvalidOperationException("Not logged in.");
			if (stKey == null)
				throw new ArgumentException("The variable '" + varRef.FullName + "' is not known.", "varRef");
			_values[stKey] = value;
			NotifyWatches(stKey);
		}

		/// <summary>
		/// The value a variable of the type starts with: FALSE, T#0ms, 0 or ''.
		/// </summary>
		public static object DefaultValue(ICompiledType type)
		{
			string stType = type != null ? type.Name : null;
			switch (stType)
			{
				case "BOOL":
					return false;
				case "TIME":
					return TimeSpan.Zero;
				case "REAL":
				case "LREAL":
					return 0.0;
				case "STRING":
				case "WSTRING":
					return string.Empty;
				default:
					return type != null && type.Class == TypeClass.Elementary ? (object)0L : null;
			}
		}

		/// <summary>
		/// Raises Changed of the watches of the variable, or of all watches for null.
		/// </summary>
		private void NotifyWatches(string stKey)
		{
			foreach (WeakReference reference in _watches.ToArray())
			{
				OnlineWatch watch = reference.Target as OnlineWatch;
				if (watch != null && (stKey == null || string.Equals(watch.Key, stKey, StringComparison.OrdinalIgnoreCase)))
					watch.RaiseChanged();
			}
		}
	}

	/// <summary>
	/// A watch of one variable in the table of the <see cref="OnlineManager"/>.
	/// </summary>
	public class OnlineWatch : IOnlineVarRef2
	{
		private OnlineManager _manager;
		private IVarRef _varRef;

		/// <summary>
		/// A watch of the variable.
		/// </summary>
		public OnlineWatch(OnlineManager manager, IVarRef varRef)
		{
			_manager = manager;
			_varRef = varRef;
		}

		/// <summary>
		/// The key of the variable in the table.
		/// </summary>
		internal string Key
		{
			get { return _varRef.AddressInfo as string; }
		}

		/// <summary>
		/// OK while logged in and the variable resolves.
		/// </summary>
		public VarRefState State
		{
			get { return _manager.IsLoggedIn && Key != null ? VarRefState.OK : VarRefState.NotLoggedIn; }
		}

		/// <summary>
		/// The variable as an expression.
		/// </summary>
		public IExpression Expression
		{
			get { return _varRef.Expression; }
		}

		/// <summary>
		/// The value in the table.
		/// </summary>
		public object Value
		{
			get { return _manager.GetValue(_varRef); }
		}

		/// <summary>
		/// The user's tag.
		/// </summary>
		public object Tag { get; set; }

		/// <summary>
		/// Raised when the value or the login changes.
		/// </summary>
		public event OnlineVarRefEventHandler Changed;

		internal void RaiseChanged()
		{
			if (Changed != null)
				Changed(this, EventArgs.Empty);
		}
	}
}
