// Stand-in for the absent host program: the open projects as the engine shows them to plug-ins.
using System;
using System.Collections.Generic;
using System.IO;
using PELTELOR.ElreVia.ActionObject;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Options;
using PELTELOR.ElreVia.ImplementationObject;
using PELTELOR.ElreVia.POUObject;
using PELTELOR.ElreVia.SFCObject;
using PELTELOR.ElreVia.TransitionObject;
using PELTELOR.ElreVia.VarDeclObject;
using CM = PELTELOR.ElreVia.Core.ComponentModel.ComponentModel;

namespace PELTELOR.ElreVia.Frame
{
	/// <summary>
	/// The projects open in the frame; the first is the primary project.
	/// </summary>
	public class FrameProjects : IProjectManager
	{
		private List<FrameProject> _projects = new List<FrameProject>();

		/// <summary>
		/// The project the user works on, or null.
		/// </summary>
		public IProject PrimaryProject
		{
			get { return _projects.Count > 0 ? _projects[0] : null; }
		}

		/// <summary>
		/// Every open project.
		/// </summary>
		public IProject[] Projects
		{
			get { return _projects.ToArray(); }
		}

		/// <summary>
		/// Adds an opened project; the first added is primary.
		/// </summary>
		public void Add(FrameProject project)
		{
			_projects.Add(project);
		}

		/// <summary>
		/// Forgets a closed project.
		/// </summary>
		public void Remove(FrameProject project)
		{
			_projects.Remove(project);
		}
	}

	/// <summary>
	/// A project open in the frame: its handle in the object manager, its file and the objects
	/// selected in its tree.
	/// </summary>
	public class FrameProject : IProject2
	{
		private int _nHandle;

		/// <summary>
		/// Wraps the project of the handle, stored in the file (null for a new project).
		/// </summary>
		public FrameProject(int nHandle, string stFilePath)
		{
			_nHandle = nHandle;
			FilePath = stFilePath;
			SelectedSVNodes = new ISVNode[0];
		}

		/// <summary>
		/// The project's handle in the object manager.
		/// </summary>
		public int Handle
		{
			get { return _nHandle; }
		}

		/// <summary>
		/// The file the project was opened from or last saved to, or null.
		/// </summary>
		public string FilePath { get; set; }

		/// <summary>
		/// The name shown: the file's name, or "Untitled".
		/// </summary>
		public string Id
		{
			get { return FilePath == null ? "Untitled" : Path.GetFileNameWithoutExtension(FilePath); }
		}

		/// <summary>
		/// The objects selected in the project tree.
		/// </summary>
		public ISVNode[] SelectedSVNodes { get; set; }

		/// <summary>
		/// The key of the options kept with the project.
		/// </summary>
		public IOptionKey GetProjectOptionsRootKey()
		{
			return CM.Singleton.GetSharedInstance<IOptionStorage>(null).GetRootKey(OptionRoot.Project);
		}

		/// <summary>
		/// Makes the project a new project starts with: an SFC POU with a few variables and the
		/// chart a new SFC implementation holds, and under it an SFC action and a transition.
		/// </summary>
		public static int CreateSample(IObjectManager objectManager)
		{
			int nHandle = objectManager.CreateProject();
			IImplementationObjectFactory sfc = new SFCImplementationObjectFactory();
			DefaultVarDeclObject declaration = new DefaultVarDeclObject("PROGRAM SFC_PRG\nVAR\n\tbStart : BOOL;\n\tbDone : BOOL;\n\tnCount : INT;\nEND_VAR\n");
			Guid guidPou = objectManager.AddObject(nHandle, Guid.Empty, Guid.Empty, new DefaultPOUObject(declaration, sfc.Create()), "SFC_PRG", -1);
			objectManager.AddObject(nHandle, guidPou, Guid.Empty, new DefaultActionObject(sfc.Create()), "ACT_Count", -1);
			STImplementationObject condition = (STImplementationObject)new STImplementationObjectFactory().Create();
			condition.Text = "nCount > 10";
			objectManager.AddObject(nHandle, guidPou, Guid.Empty, new DefaultTransitionObject(condition), "TRANS_Done", -1);
			return nHandle;
		}
	}

	/// <summary>
	/// An object of a project, as the project tree's selection names it.
	/// </summary>
	public class SVNode : ISVNode
	{
		/// <summary>
		/// Names the object of the project.
		/// </summary>
		public SVNode(int nProjectHandle, Guid objectGuid)
		{
			ProjectHandle = nProjectHandle;
			ObjectGuid = objectGuid;
		}

		/// <summary>
		/// The project's handle.
		/// </summary>
		public int ProjectHandle { get; private set; }

		/// <summary>
		/// The object's guid.
		/// </summary>
		public Guid ObjectGuid { get; private set; }
	}
}
