/*
 * Gives the SFC editor code access to the services it uses from the component model. Creating a
 * DependencyBag asks the component model singleton to inject into this object. Each property
 * tagged with an inject attribute holds a provider handle rather than the service itself, so
 * callers go through the provider to reach the service. Shared single-instance entries use the
 * shared provider type and the others use the plain one. One factory interface is requested both
 * as a single instance and as an optional set of multiple instances.
 */
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.Options;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.SFCObject;
using PELTELOR.ElreVia.InputAssistant;
using PELTELOR.ElreVia.AutoDeclare;
using PELTELOR.ElreVia.PropertyView;
using PELTELOR.ElreVia.ImplementationObject;
using PELTELOR.ElreVia.ActionObject;
using PELTELOR.ElreVia.ProjectCompare;
using PELTELOR.ElreVia.ObjectCommands;
using PELTELOR.ElreVia.TransitionObject;
using PELTELOR.ElreVia.ActionEditor;
using PELTELOR.ElreVia.LanguageModelUtilities;
using PELTELOR.ElreVia.IECTextEditor;



namespace PELTELOR.ElreVia.SFCEditor
{
	internal class DependencyBag : IDependencyInjectable
	{
		/// <summary>
		/// Injection runs here, so a bag is ready to use once it is constructed. The class body
		/// never assigns any provider property, and every setter is private, so the
		/// InjectDependencies call below is the only code here that can fill them.
		/// </summary>
		public DependencyBag()
		{
			// Passes this object's runtime type, so the properties injected are those declared on
			// DependencyBag.
			Core.ComponentModel.ComponentModel.Singleton.InjectDependencies(this, this.GetType());
		}
		
		/// <summary>
		/// Part of IDependencyInjectable. The body is empty, so this class does no setup or
		/// checking after injection.
		/// </summary>
		public void InjectionComplete()
		{
		}

		#region IDependencyInjectable Members


		/// <summary>
		/// In this class, Shared = true always goes with ISharedSingleInstanceProvider, and plain
		/// InjectSingleInstance always goes with ISingleInstanceProvider. Keep the flag and the
		/// provider type matched when adding or changing an entry.
		/// </summary>
		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<IOnlineManager> OnlineMgrProvider { get; private set; }


		[InjectSingleInstance]
		public ISingleInstanceProvider<IUndoManager> UndoMgrProvider { get; private set; }


		[InjectSingleInstance]
		public ISingleInstanceProvider<PELTELOR.ElreVia.POUEditor.IPOUEmbeddedDiffViewer> POUEmbeddedDiffViewerProvider { get; private set; }


		[InjectSingleInstance]
		public ISingleInstanceProvider<PELTELOR.ElreVia.POUEditor.IPOUEditor> POUEditorProvider { get; private set; }
		#endregion




		#region IDependencyInjectable Members


		[InjectSingleInstance]
		public ISingleInstanceProvider<IIntelliSenseBuilder> IntelliSenseBuilderProvider { get; private set; }
		#endregion

		#region IDependencyInjectable Members


		[InjectSingleInstance]
		public ISingleInstanceProvider<IInputAssistantService> InputAssistantServiceProvider { get; private set; }
		#endregion

		#region IDependencyInjectable Members


		[InjectSingleInstance]
		public ISingleInstanceProvider<PELTELOR.ElreVia.ProjectCompare.IDiffComparer> SFCElementsComparerProvider { get; private set; }
		#endregion

		#region IDependencyInjectable Members


		[InjectSingleInstance]
		public ISingleInstanceProvider<IDiffComparer> SFCAttributesComparerProvider { get; private set; }
		#endregion

		#region IDependencyInjectable Members


		[InjectSingleInstance]
		public ISingleInstanceProvider<ISFCElementFactory2> SFCElementFactoryProvider { get; private set; }
		#endregion

		#region IDependencyInjectable Members


		/// <summary>
		/// Single-instance request for IImplementationObjectFactory. The same interface is
		/// requested again further down as an optional multiple-instance provider.
		/// </summary>
		[InjectSingleInstance]
		public ISingleInstanceProvider<IImplementationObjectFactory> SFCImplementationObjectFactoryProvider { get; private set; }
		#endregion
		
		#region IDependencyInjectable Members


		/// <summary>
		/// Shared provider for the object manager. The other files here reach the object manager
		/// through APEnvironment.ObjectMgr instead.
		/// </summary>
		[InjectSingleInstance(Shared=true)]
		public ISharedSingleInstanceProvider<PELTELOR.ElreVia.Core.Objects.IObjectManager> ObjectMgrProvider
		{ get; private set; }
		#endregion

		#region IDependencyInjectable Members


		[InjectSingleInstance]
		public ISingleInstanceProvider<IArchiveWriter> BinaryArchiveWriterProvider { get; private set; }
		#endregion

		#region IDependencyInjectable Members


		[InjectSingleInstance]
		public ISingleInstanceProvider<IArchiveReader> BinaryArchiveReaderProvider { get; private set; }
		#endregion

		#region IDependencyInjectable Members


		[InjectSingleInstance]
		public ISingleInstanceProvider<IAddObjectService> AddObjectServiceProvider { get; private set; }
		#endregion

		#region IDependencyInjectable Members


		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<IMessageStorage2> MessageStorageProvider { get; private set; }
		#endregion

		#region IDependencyInjectable Members


		[InjectSingleInstance]
		public ISingleInstanceProvider<IAutoDeclareService4> AutoDeclareServiceProvider { get; private set; }
		#endregion

		#region IDependencyInjectable Members


		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<IOptionStorage> OptionStorageProvider { get; private set; }
		#endregion

		#region IDependencyInjectable Members

		[InjectSingleInstance]
		public ISingleInstanceProvider<ISingleLineIECTextEditor> SingleLineIECTextEditorProvider { get; private set; }
		#endregion

		#region IDependencyInjectable Members


		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<IEngine> EngineProvider
		{ get; private set; }
		#endregion

		#region IDependencyInjectable Members


		[InjectSingleInstance]
		public ISingleInstanceProvider<IDiffEngine> DiffEngineProvider { get; private set; }
		#endregion
		#region IDependencyInjectable Members


		[InjectSingleInstance]
		public ISingleInstanceProvider<PELTELOR.ElreVia.ActionEditor.IActionEmbeddedDiffViewer> ActionEmbeddedDiffViewerProvider { get; private set; }
		#endregion

		#region IDependencyInjectable Members


		[InjectSingleInstance]
		public ISingleInstanceProvider<PELTELOR.ElreVia.ActionEditor.IActionEditor> ActionEditorProvider { get; private set; }
		#endregion

		#region IDependencyInjectable Members


		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<ILanguageModelManager9> LanguageModelMgrProvider { get; private set; }
		#endregion

		#region IDependencyInjectable Members


		[InjectSingleInstance]
		public ISingleInstanceProvider<ISFCEmbeddedDiffViewer> SFCEmbeddedDiffViewerProvider { get; private set; }
		#endregion
		#region IDependencyInjectable Members


		[InjectSingleInstance]
		public ISingleInstanceProvider<IPropertyViewNodeItemFactory> PropertyViewNodeItemFactoryProvider { get; private set; }
		#endregion


		#region IDependencyInjectable Members


		/// <summary>
		/// These three entries request an action object and the duplication-mode property types for
		/// actions and transitions. The hidden-object adorner reads the Deep flag from those same
		/// property interfaces.
		/// </summary>
		[InjectSingleInstance]
		public ISingleInstanceProvider<IActionObject2> ActionObjectProvider { get; private set; }
		#endregion

		#region IDependencyInjectable Members

		[InjectSingleInstance]
		public ISingleInstanceProvider<IActionObjectDuplicationModeProperty> EmbeddedActionPropertyProvider { get; private set; }
		#endregion

		#region IDependencyInjectable Members


		[InjectSingleInstance]
		public ISingleInstanceProvider<ITransitionObjectDuplicationModeProperty> EmbeddedTransitionPropertyProvider { get; private set; }
		#endregion

		#region IDependencyInjectable Members

		/// <summary>
		/// This is the only entry that is marked Optional and the only one that requests multiple
		/// instances instead of one.
		/// </summary>
		[InjectMultipleInstances(Optional=true)]
		public IMultipleInstancesProvider<IImplementationObjectFactory> ImplementationObjectFactoriesProvider { get; private set; }
		#endregion

		#region IDependencyInjectable Members


		/// <summary>
		/// The only entry with a different attribute: it injects a frame-form proxy directly rather
		/// than through a provider wrapper.
		/// </summary>
		[InjectFrameForm]
		public IWinFormWrapperProxy FrameFormProxy { get; private set; }
		#endregion

		#region IDependencyInjectable Members


		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<IMessageServiceWithKeys2> MessageServiceProvider
		{ get; private set; }
		#endregion

		#region IDependencyInjectable Members


		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<ILanguageModelUtilities2> LanguageModelUtilitiesProvider
		{ get; private set; }
		#endregion
		#region IDependencyInjectable Members


		[InjectSingleInstance]
		public ISingleInstanceProvider<ICommonHelper> CommonHelperProvider { get; private set; }
		#endregion

		#region IDependencyInjectable Members


		/// <summary>
		/// Every entry has the same shape: an inject attribute, a provider-typed property and a
		/// private setter. New dependencies should keep that shape.
		/// </summary>
		[InjectSingleInstance]
		public ISingleInstanceProvider<IEmbeddedObjectsReferenceCollector> SFCEmbeddedObjectsReferenceCollectorProvider { get; private set; }
		#endregion
		
	}
}
