using System;
using PELTELOR.ElreVia.ActionEditor;
using PELTELOR.ElreVia.ActionObject;
using PELTELOR.ElreVia.AutoDeclare;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.Core.Options;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.IECTextEditor;
using PELTELOR.ElreVia.ImplementationObject;
using PELTELOR.ElreVia.InputAssistant;
using PELTELOR.ElreVia.ProjectCompare;
using PELTELOR.ElreVia.LanguageModelUtilities;
using PELTELOR.ElreVia.ObjectCommands;
using PELTELOR.ElreVia.POUEditor;
using PELTELOR.ElreVia.PropertyView;
using PELTELOR.ElreVia.SFCObject;
using PELTELOR.ElreVia.TransitionObject;
using PELTELOR.ElreVia.Utilities;
using System.Collections.Generic;

namespace PELTELOR.ElreVia.SFCEditor
{
	/// <summary>
	/// Exports implementation objects from the environment.
	/// </summary>
	internal static class APEnvironment
	{
		/// <summary>
		/// Export to IOnlineManager.
		/// </summary>
		public static IOnlineManager OnlineMgr
		{
			// Every member reads s_bag, a Lazy<DependencyBag> in its default thread-safe mode. The
			// bag is built once, on the first access to any member. If building it throws, the
			// exception is cached and every later access here rethrows it.
			get { return s_bag.Value.OnlineMgrProvider.Value; }
		}
		/// <summary>
		/// Export to IUndoManager.
		/// </summary>
		public static IUndoManager CreateUndoMgr()
		{
			// The Create members call the provider's Create again on every call and keep nothing
			// here. The properties return the provider's Value instead.
			return s_bag.Value.UndoMgrProvider.Create();
		}
		/// <summary>
		/// Export to IPOUEmbeddedDiffViewer.
		/// </summary>
		public static IPOUEmbeddedDiffViewer CreatePOUEmbeddedDiffViewer()
		{
			return s_bag.Value.POUEmbeddedDiffViewerProvider.Create();
		}
		/// <summary>
		/// Export to IPOUEditor.
		/// </summary>
		public static IPOUEditor CreatePOUEditor()
		{
			return s_bag.Value.POUEditorProvider.Create();
		}
		/// <summary>
		/// Export to IIntelliSenseBuilder.
		/// </summary>
		public static IIntelliSenseBuilder CreateIntelliSenseBuilder()
		{
			return s_bag.Value.IntelliSenseBuilderProvider.Create();
		}
		/// <summary>
		/// Export to IInputAssistantService.
		/// </summary>
		public static IInputAssistantService CreateInputAssistantService()
		{
			return s_bag.Value.InputAssistantServiceProvider.Create();
		}
		/// <summary>
		/// Export to IDiffComparer.
		/// </summary>
		public static IDiffComparer CreateSFCElementsComparer()
		{
			// Elements and attributes each have their own comparer provider, so pick the one that
			// matches what is being compared.
			return s_bag.Value.SFCElementsComparerProvider.Create();
		}
		/// <summary>
		/// Export to IDiffComparer.
		/// </summary>
		public static IDiffComparer CreateSFCAttributesComparer()
		{
			return s_bag.Value.SFCAttributesComparerProvider.Create();
		}
		/// <summary>
		/// Export to ISFCElementFactory2.
		/// </summary>
		public static ISFCElementFactory2 CreateSFCElementFactory()
		{
			return s_bag.Value.SFCElementFactoryProvider.Create();
		}
		/// <summary>
		/// Export to IImplementationObjectFactory.
		/// </summary>
		public static IImplementationObjectFactory CreateSFCImplementationObjectFactory()
		{
			return s_bag.Value.SFCImplementationObjectFactoryProvider.Create();
		}
		/// <summary>
		/// Export to IObjectManager.
		/// </summary>
		public static IObjectManager ObjectMgr
		{
			get { return s_bag.Value.ObjectMgrProvider.Value; }
		}
		/// <summary>
		/// Export to IArchiveWriter.
		/// </summary>
		public static IArchiveWriter CreateBinaryArchiveWriter()
		{
			return s_bag.Value.BinaryArchiveWriterProvider.Create();
		}
		/// <summary>
		/// Export to IArchiveReader.
		/// </summary>
		public static IArchiveReader CreateBinaryArchiveReader()
		{
			return s_bag.Value.BinaryArchiveReaderProvider.Create();
		}
		/// <summary>
		/// Export to IAddObjectService.
		/// </summary>
		public static IAddObjectService CreateAddObjectService()
		{
			return s_bag.Value.AddObjectServiceProvider.Create();
		}
		/// <summary>
		/// Export to IMessageStorage.
		/// </summary>
		public static IMessageStorage2 MessageStorage
		{
			get { return s_bag.Value.MessageStorageProvider.Value; }
		}
		/// <summary>
		/// Export to IMessageServiceWithKeys2.
		/// </summary>
		public static IMessageServiceWithKeys2 MessageService
		{
			get { return s_bag.Value.MessageServiceProvider.Value; }
		}
		/// <summary>
		/// Export to IAutoDeclareService.
		/// </summary>
		public static IAutoDeclareService4 CreateAutoDeclareService()
		{
			return s_bag.Value.AutoDeclareServiceProvider.Create();
		}
		/// <summary>
		/// Export to IOptionStorage.
		/// </summary>
		public static IOptionStorage OptionStorage
		{
			get { return s_bag.Value.OptionStorageProvider.Value; }
		}
		/// <summary>
		/// Export to ISingleLineIECTextEditor.
		/// </summary>
		public static ISingleLineIECTextEditor CreateSingleLineIECTextEditor()
		{
			return s_bag.Value.SingleLineIECTextEditorProvider.Create();
		}
		/// <summary>
		/// Export to IEngine.
		/// </summary>
		public static IEngine Engine
		{
			get { return s_bag.Value.EngineProvider.Value; }
		}
		/// <summary>
		/// Export to IDiffEngine.
		/// </summary>
		public static IDiffEngine CreateDiffEngine()
		{
			return s_bag.Value.DiffEngineProvider.Create();
		}
		/// <summary>
		/// Export to IActionEmbeddedDiffViewer.
		/// </summary>
		public static IActionEmbeddedDiffViewer CreateActionEmbeddedDiffViewer()
		{
			return s_bag.Value.ActionEmbeddedDiffViewerProvider.Create();
		}
		/// <summary>
		/// Export to IActionEditor.
		/// </summary>
		public static IActionEditor CreateActionEditor()
		{
			return s_bag.Value.ActionEditorProvider.Create();
		}
		/// <summary>
		/// Export to ILanguageModelManager9.
		/// </summary>
		public static ILanguageModelManager9 LanguageModelMgr
		{
			get { return s_bag.Value.LanguageModelMgrProvider.Value; }
		}
		/// <summary>
		/// Export to ISFCEmbeddedDiffViewer.
		/// </summary>
		public static ISFCEmbeddedDiffViewer CreateSFCEmbeddedDiffViewer()
		{
			return s_bag.Value.SFCEmbeddedDiffViewerProvider.Create();
		}
		/// <summary>
		/// Export to IPropertyViewNodeItemFactory.
		/// </summary>
		public static IPropertyViewNodeItemFactory CreatePropertyViewNodeItemFactory()
		{
			return s_bag.Value.PropertyViewNodeItemFactoryProvider.Create();
		}
		/// <summary>
		/// Export to IActionObject2.
		/// </summary>
		public static IActionObject2 CreateActionObject()
		{
			return s_bag.Value.ActionObjectProvider.Create();
		}
		/// <summary>
		/// Export to IActionObjectDuplicationModeProperty.
		/// </summary>
		public static IActionObjectDuplicationModeProperty CreateEmbeddedActionProperty()
		{
			return s_bag.Value.EmbeddedActionPropertyProvider.Create();
		}
		/// <summary>
		/// Export to ITransitionObjectDuplicationModeProperty.
		/// </summary>
		public static ITransitionObjectDuplicationModeProperty CreateEmbeddedTransitionProperty()
		{
			return s_bag.Value.EmbeddedTransitionPropertyProvider.Create();
		}
		/// <summary>
		/// Export to IEnumerable<IImplementationObjectFactory>.
		/// </summary>
		public static IEnumerable<IImplementationObjectFactory> CreateImplementationObjectFactories()
		{
			// The provider's enumerable is returned as it is, with no copy made here.
			return s_bag.Value.ImplementationObjectFactoriesProvider.Create();
		}
		/// <summary>
		/// Export to IWinFormWrapper.
		/// </summary>
		public static IWinFormWrapper FrameForm
		{
			// Unlike the other members, the frame form is read through a proxy, not through a
			// provider's Value or Create.
			get { return s_bag.Value.FrameFormProxy.FrameForm; }
		}
		/// <summary>
		/// Export to ILanguageModelUtilities2.
		/// </summary>
		public static ILanguageModelUtilities2 LanguageModelUtilities
		{
			get { return s_bag.Value.LanguageModelUtilitiesProvider.Value; }
		}
		/// <summary>
		/// Export to ICommonHelper.
		/// </summary>
		public static ICommonHelper CreateCommonHelper()
		{
			return s_bag.Value.CommonHelperProvider.Create();
		}
		/// <summary>
		/// Export to IEmbeddedObjectsReferenceCollector.
		/// </summary>
		public static IEmbeddedObjectsReferenceCollector CreateSFCEmbeddedObjectsReferenceCollector()
		{
			return s_bag.Value.SFCEmbeddedObjectsReferenceCollectorProvider.Create();
		}
		/// <summary>
		/// Lazy initialized DependencyBag value.
		/// </summary>
		private static Lazy<DependencyBag> s_bag = new Lazy<DependencyBag>(() => new DependencyBag());
	}
}
