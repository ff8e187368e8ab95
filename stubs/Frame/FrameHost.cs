// Stand-in for the absent host program: loads the plug-in and finds its parts by type guid.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Engine;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Options;
using PELTELOR.ElreVia.Core.Views;
using CM = PELTELOR.ElreVia.Core.ComponentModel.ComponentModel;

namespace PELTELOR.ElreVia.Frame
{
	/// <summary>
	/// The host's part of the program: the plug-in loaded into the component model, and the parts
	/// of it that the frame offers to the user.
	/// </summary>
	public class FrameHost
	{
		/// <summary>
		/// The name of the plug-in's assembly, found beside the frame.
		/// </summary>
		public const string PLUGIN_ASSEMBLY = "PELTELOR.ElreVia.SFCEditor";

		private static FrameHost s_host;
		private IList<ICommand> _commands;
		private IList<ICommandCategory> _categories;
		private IList<IHiddenObjectAdorner> _adorners;
		private IList<IModelessEditorViewFactory> _editorFactories;

		private FrameHost()
		{
			CM.Singleton.RegisterAssembly(Assembly.Load(PLUGIN_ASSEMBLY));
			_commands = CM.Singleton.CreateInstances<ICommand>().ToList();
			_categories = CM.Singleton.CreateInstances<ICommandCategory>().ToList();
			_adorners = CM.Singleton.CreateInstances<IHiddenObjectAdorner>().ToList();
			_editorFactories = CM.Singleton.CreateInstances<IModelessEditorViewFactory>().ToList();
		}

		/// <summary>
		/// Loads the plug-in once and gives the host.
		/// </summary>
		public static FrameHost Start()
		{
			if (s_host == null)
				s_host = new FrameHost();
			return s_host;
		}

		/// <summary>
		/// The engine shared with the plug-in.
		/// </summary>
		public HostEngine Engine
		{
			get { return (HostEngine)CM.Singleton.GetSharedInstance<IEngine>(null); }
		}

		/// <summary>
		/// The object manager shared with the plug-in.
		/// </summary>
		public IObjectManager ObjectManager
		{
			get { return CM.Singleton.GetSharedInstance<IObjectManager>(null); }
		}

		/// <summary>
		/// Every command found.
		/// </summary>
		public IList<ICommand> Commands
		{
			get { return _commands; }
		}

		/// <summary>
		/// Every command category found.
		/// </summary>
		public IList<ICommandCategory> CommandCategories
		{
			get { return _categories; }
		}

		/// <summary>
		/// Every hidden-object adorner found.
		/// </summary>
		public IList<IHiddenObjectAdorner> HiddenObjectAdorners
		{
			get { return _adorners; }
		}

		/// <summary>
		/// The type guid of a component.
		/// </summary>
		public Guid GetTypeGuid(object component)
		{
			return ((TypeGuidAttribute)component.GetType().GetCustomAttributes(typeof(TypeGuidAttribute), false)[0]).Guid;
		}

		/// <summary>
		/// The first editor factory that accepts the object's type, or null.
		/// </summary>
		public IModelessEditorViewFactory FindEditorFactory(IMetaObjectStub mos)
		{
			return _editorFactories.FirstOrDefault(f => f.AcceptsObjectType(mos.ObjectType, mos.EmbeddedObjectTypes));
		}

		/// <summary>
		/// A new instance of every option page found.
		/// </summary>
		public IList<IOptionEditor> CreateOptionEditors()
		{
			return CM.Singleton.CreateInstances<IOptionEditor>().ToList();
		}
	}
}
