// Stand-in for the absent host framework: the engine, whose frame, projects and editors the host sets.
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Resources;

namespace PELTELOR.ElreVia.Core.Engine
{
	/// <summary>
	/// The engine shared by the host and its plug-ins.
	/// </summary>
	[TypeGuid("{0F6D3A2E-95B1-4C7D-8E40-2B9A7C1D5E33}")]
	public class HostEngine : IEngine
	{
		private IResourceManager _resourceManager = new ResourceManager();
		private IMessageService _messageService;

		/// <summary>
		/// Reads the strings and icons embedded in the plug-ins.
		/// </summary>
		public IResourceManager ResourceManager
		{
			get { return _resourceManager; }
		}

		/// <summary>
		/// The main window; set by the host once it shows one.
		/// </summary>
		public IFrame Frame { get; set; }

		/// <summary>
		/// The open projects; set by the host.
		/// </summary>
		public IProjectManager Projects { get; set; }

		/// <summary>
		/// The open editors; set by the host.
		/// </summary>
		public IEditorManager EditorManager { get; set; }

		/// <summary>
		/// The shared message service.
		/// </summary>
		public IMessageService MessageService
		{
			get
			{
				if (_messageService == null)
					_messageService = ComponentModel.ComponentModel.Singleton.GetSharedInstance<IMessageServiceWithKeys2>(null);
				return _messageService;
			}
		}
	}
}
