// Stand-in for the absent host framework: the engine and its services.
using System;
using System.Drawing;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Options;
using PELTELOR.ElreVia.Core.Resources;
using PELTELOR.ElreVia.Core.Views;

namespace PELTELOR.ElreVia.Core
{
	/// <summary>
	/// The host's engine: the entry to its resource manager, frame, projects, editors and messages.
	/// </summary>
	public interface IEngine
	{
		/// <summary>
		/// Reads the strings and icons embedded in the plug-ins.
		/// </summary>
		IResourceManager ResourceManager { get; }

		/// <summary>
		/// The main window, or null where the host runs without one.
		/// </summary>
		IFrame Frame { get; }

		/// <summary>
		/// The projects that are open.
		/// </summary>
		IProjectManager Projects { get; }

		/// <summary>
		/// The editors that are open.
		/// </summary>
		IEditorManager EditorManager { get; }

		/// <summary>
		/// Shows messages to the user.
		/// </summary>
		IMessageService MessageService { get; }
	}

	/// <summary>
	/// The host's main window as plug-ins see it.
	/// </summary>
	public interface IFrame
	{
		/// <summary>
		/// The views the main window shows (navigators, editors, panes).
		/// </summary>
		IView[] GetViews();

		/// <summary>
		/// The editor view in front, or null.
		/// </summary>
		IEditorView EditorViewInFront { get; }

		/// <summary>
		/// The icon the main window shows for an object, small or large.
		/// </summary>
		Icon GetIconForObject(IMetaObjectStub mos, bool bLarge);

		/// <summary>
		/// Shows the context menu of the commands at a point of a control.
		/// </summary>
		void DisplayContextMenu(Guid guidMenu, object context, object arguments, Control control, Point point);
	}

	/// <summary>
	/// The open projects.
	/// </summary>
	public interface IProjectManager
	{
		/// <summary>
		/// The project the user works on, or null.
		/// </summary>
		IProject PrimaryProject { get; }

		/// <summary>
		/// Every open project.
		/// </summary>
		IProject[] Projects { get; }
	}

	/// <summary>
	/// An open project.
	/// </summary>
	public interface IProject
	{
		/// <summary>
		/// The project's handle in the object manager.
		/// </summary>
		int Handle { get; }

		/// <summary>
		/// The project's name.
		/// </summary>
		string Id { get; }

		/// <summary>
		/// The objects selected in the project tree.
		/// </summary>
		ISVNode[] SelectedSVNodes { get; }
	}

	/// <summary>
	/// A project that keeps options of its own.
	/// </summary>
	public interface IProject2 : IProject
	{
		/// <summary>
		/// The key of the project's options.
		/// </summary>
		IOptionKey GetProjectOptionsRootKey();
	}

	/// <summary>
	/// A node of the project tree: an object of a project.
	/// </summary>
	public interface ISVNode
	{
		/// <summary>
		/// The project's handle.
		/// </summary>
		int ProjectHandle { get; }

		/// <summary>
		/// The object's guid.
		/// </summary>
		Guid ObjectGuid { get; }
	}

	/// <summary>
	/// The open editors.
	/// </summary>
	public interface IEditorManager
	{
		/// <summary>
		/// The editors open on an object.
		/// </summary>
		IEditor[] GetEditors(int nProjectHandle, Guid objectGuid);

		/// <summary>
		/// Stores what an editor holds in its object.
		/// </summary>
		void SaveEditor(IEditor editor, bool bCommit);
	}

	/// <summary>
	/// Shows messages to the user.
	/// </summary>
	public interface IMessageService
	{
		/// <summary>
		/// Shows an error.
		/// </summary>
		void Error(string stMessage);
	}

	/// <summary>
	/// A message service whose prompts carry a key.
	/// </summary>
	public interface IMessageServiceWithKeys : IMessageService
	{
		/// <summary>
		/// Asks the user and gives the answer; the key names the question.
		/// </summary>
		PromptResult Prompt(string stMessage, PromptChoice choice, PromptResult defaultResult, string stKey);
	}

	/// <summary>
	/// The message service the plug-in is given.
	/// </summary>
	public interface IMessageServiceWithKeys2 : IMessageServiceWithKeys
	{
		/// <summary>
		/// Asks the user with the caller's control shown below the message, whose parts the caller
		/// reads afterwards, and gives the answer; the key names the question.
		/// </summary>
		PromptResult Prompt(string stMessage, PromptChoice choice, PromptResult defaultResult, string stKey, ICustomControlProvider customControl);
	}

	/// <summary>
	/// The answers a prompt offers.
	/// </summary>
	public enum PromptChoice
	{
		/// <summary>
		/// OK only.
		/// </summary>
		OK,
		/// <summary>
		/// OK and Cancel.
		/// </summary>
		OKCancel,
		/// <summary>
		/// Yes and No.
		/// </summary>
		YES_NO,
		/// <summary>
		/// Yes, No and Cancel.
		/// </summary>
		YES_NO_CANCEL
	}

	/// <summary>
	/// The answer to a prompt.
	/// </summary>
	public enum PromptResult
	{
		/// <summary>
		/// OK.
		/// </summary>
		OK,
		/// <summary>
		/// Cancel.
		/// </summary>
		Cancel,
		/// <summary>
		/// Yes.
		/// </summary>
		Yes,
		/// <summary>
		/// No.
		/// </summary>
		No
	}

	/// <summary>
	/// The host's main window as a form.
	/// </summary>
	public interface IWinFormWrapper
	{
	}

	/// <summary>
	/// A control that a prompt shows, whose parts are read and set by id.
	/// </summary>
	public interface ICustomControlProvider
	{
		/// <summary>
		/// The control to show.
		/// </summary>
		Control ControlPanel { get; }

		/// <summary>
		/// The control that gets the focus, or null.
		/// </summary>
		Control ControlToSelect { get; }

		/// <summary>
		/// Sets the value of a part.
		/// </summary>
		void SetValue(string stSubControlID, string stValue);
	}

	/// <summary>
	/// A control that checks its input before its dialog closes.
	/// </summary>
	public interface IValidateableControl
	{
	}
}
