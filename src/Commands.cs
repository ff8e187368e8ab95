using System;
using System.Drawing;
using System.Diagnostics;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.ActionObject;
using PELTELOR.ElreVia.TransitionObject;
using PELTELOR.ElreVia.SFCObject;
using PELTELOR.ElreVia.NavigatorControl;
using PELTELOR.ElreVia.POUObject;
using System.ComponentModel.Design;
using PELTELOR.ElreVia.Core.UtilitiesContrib;

namespace PELTELOR.ElreVia.SFCEditor
{
	#region SetInitStepCommand

	/// <summary>
	/// Command to set the first SFC object to be the initial step.
	/// </summary>
	[TypeGuid("{ACEF1039-3CAA-49e0-B712-7194FD005368}")]
	[AssociatedOnlineHelpTopic("elrevia.chm::/_cds_cmd_sfc_init_step.htm")]
	[AssociatedOnlineHelpTopic("core.SFCEditor.SFC.chm::/Init_step.htm")]
	public class SetInitStepCommand : BaseSFCCommand, PELTELOR.ElreVia.Core.Commands.IToggleCommand, PELTELOR.ElreVia.Core.Commands.ICommand
	{
		private static readonly string[] BATCH_COMMAND = new string[] { "sfc", "setinitstep" };

		#region ICommand Members

		/// <summary>
		/// the description
		/// </summary>
		public string Description
		{
			get
			{
				return Strings.GetString("Command.SetInitStep.Description");
			}
		}

		/// <summary>
		/// the name
		/// </summary>
		public override string Name
		{
			get
			{
				return Strings.GetString("Command.SetInitStep.Name");
			}
		}

		/// <summary>
		/// radio check command
		/// </summary>
		public bool RadioCheck
		{
			get { return false; }
		}

		/// <summary>
		/// command is checked
		/// </summary>
		public bool Checked
		{
			get 
			{
				SFCEditor editor = Common.FocusedSFCEditor;
				// Shown as checked only when an SFC editor has focus and reports the selected step
				// as initial.
				return editor != null && editor.InitStepChecked();
			}
		}

		/// <summary>
		/// if command is applicable at the moment
		/// </summary>
		/// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
		public override bool Enabled
		{
			get
			{
				if (base.Enabled) 
				{
					SFCEditor editor = Common.FocusedSFCEditor;
					if (editor != null)
						return editor.SetInitStepEnabled();
				}
				return false;
			}
		}
        #endregion

        #region IBatchCommand Members

        /// <summary>
        /// Execute the command from within batch file
        /// </summary>
        /// <param name="arguments">arguments</param>
        public void ExecuteBatch(string[] arguments)
        {
            // The command acts on the focused editor, so a batch run without a frame is rejected
            // as interactive-only.
            if (APEnvironment.Engine.Frame == null)
                throw new BatchInteractiveException(BatchCommand);

            if (arguments == null)
                throw new ArgumentNullException("arguments");

            // The command takes no arguments; any extra argument raises an error rather than being
            // ignored.
            if (arguments.Length > 0)
                throw new BatchTooManyArgumentsException(BatchCommand, arguments.Length, 0);

            SFCEditor editor = Common.FocusedSFCEditor;
            // Without a focused SFC editor the batch call silently does nothing.
            if (editor != null)
                editor.SetInitStep();
        }
        #endregion

		/// <summary>
		/// the icon identifier
		/// </summary>
		/// <value>SetInitStep.ico</value>
		public override Icon SmallIcon
		{
			get { return Strings.GetIcon("SetInitStep.ico"); }
		}

		#region IBatchCommand Members

		/// <summary>
		/// command word
		/// </summary>
		public string[] BatchCommand
		{
			get { return BATCH_COMMAND; }
		}

		#endregion
	}

	#endregion

	#region AddEntryActionCommand

	/// <summary>
	/// Command to add an new entry action
	/// </summary>
	[TypeGuid("{376046E4-F3B0-4824-AA09-0359E558C665}")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("AP.Patterns", "Pat002", Justification="No F1 help available")]
    public class AddEntryActionCommand : BaseSFCCommand, IStandardCommand, ICommand
	{
		private static readonly string[] BATCH_COMMAND = new string[] { "sfc", "addentryaction" };
		#region non-IBatchCommand Members
		/// <summary>
		/// The description
		/// </summary>
		public string Description
		{
			get
			{
				return Strings.GetString("Command.AddEntryAction.Description");
			}
		}

		/// <summary>
		/// Name of the Command
		/// </summary>
		public override string Name
		{
			get
			{
				return Strings.GetString("Command.AddEntryAction.Name");
			}
		}

		/// <summary>
		/// Returns whether the command is enabled or not.
		/// </summary>
		/// <value>The command is enabled if the currently focused element in ElreVia is an SFC Editor.</value>
		public override bool Enabled
		{
			get
			{
				if (base.Enabled) 
				{
					SFCEditor editor = Common.FocusedSFCEditor;
					if (editor != null) 
						return editor.AddEntryExitActionEnabled(false);
				}
				return false;
			}
		}

		#endregion
        #region IBatchCommand
        /// <summary>
        /// Execute the command from within batch file
        /// </summary>
        /// <param name="arguments">arguments</param>
        public void ExecuteBatch(string[] arguments)
        {
            if (APEnvironment.Engine.Frame == null)
                throw new BatchInteractiveException(BatchCommand);

            if (arguments == null)
                throw new ArgumentNullException("arguments");

            if (arguments.Length > 0)
                throw new BatchTooManyArgumentsException(BatchCommand, arguments.Length, 0);

            SFCEditor editor = Common.FocusedSFCEditor;
            if (editor != null)
                editor.AddEntryExitAction(false);
        }

		/// <summary>
		/// the icon identifier
		/// </summary>
		/// <value>AddEntryAction.ico</value>
		public override Icon SmallIcon
		{
			get { return Strings.GetIcon("AddEntryAction.ico"); }
		}

		#endregion

		#region IBatchCommand Members

		/// <summary>
		/// command word
		/// </summary>
		public string[] BatchCommand
		{
			get { return BATCH_COMMAND; }
		}
		#endregion
	}

	#endregion

	#region AddExitActionCommand

	/// <summary>
	/// Command to add a new exit action
	/// </summary>
	[TypeGuid("{F8889734-074A-4c26-B8DD-7E32F6578C1B}")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("AP.Patterns", "Pat002", Justification="No F1 help available")]
    public class AddExitActionCommand : BaseSFCCommand, IStandardCommand, ICommand
	{
        private static readonly string[] BATCH_COMMAND = new string[] { "sfc", "addexitaction" };
		#region non-IBatchCommand Members
		/// <summary>
		/// returns the description
		/// </summary>
		public string Description
		{
			get
			{ 
				return Strings.GetString("Command.AddExitAction.Description");
			}
		}

		/// <summary>
		/// returns the name of the command
		/// </summary>
		public override string Name
		{
			get
			{
				return Strings.GetString("Command.AddExitAction.Name");
			}
		}

		/// <summary>
		/// returns whether the command is enabled or not
		/// </summary>
		public override bool Enabled
		{
			get
			{
				if (base.Enabled) 
				{
					SFCEditor editor = Common.FocusedSFCEditor;
					if (editor != null) 
						return editor.AddEntryExitActionEnabled(true);
				}
				return false;
			}
		}
		#endregion
        #region IBatchCommand
        /// <summary>
        /// Execute the command from within batch file
        /// </summary>
        /// <param name="arguments">arguments</param>
        public void ExecuteBatch(string[] arguments)
        {
            if (APEnvironment.Engine.Frame == null)
                throw new BatchInteractiveException(BatchCommand);

            if (arguments == null)
                throw new ArgumentNullException("arguments");

            if (arguments.Length > 0)
                throw new BatchTooManyArgumentsException(BatchCommand, arguments.Length, 0);

            SFCEditor editor = Common.FocusedSFCEditor;
            if (editor != null)
                editor.AddEntryExitAction(true);
        }

		/// <summary>
		/// the icon identifier
		/// </summary>
		/// <value>AddExitAction.ico</value>
		public override Icon SmallIcon
		{
			get { return Strings.GetIcon("AddExitAction.ico"); }
		}

		#endregion

		#region IBatchCommand Members

		/// <summary>
		/// command word
		/// </summary>
		public string[] BatchCommand
		{
			get { return BATCH_COMMAND; }
		}

		#endregion
	}

	#endregion

	#region PasteAfterCommand
	/// <summary>
	/// The Command for the SFC Editor to paste the objekts of the clipboacd after the focused element
	/// </summary>
	[TypeGuid("{88C0076A-6560-476C-9CBA-078604D44473}")]
	[AssociatedOnlineHelpTopic("elrevia.chm::/_cds_cmd_sfc_paste_after.htm")]
	[AssociatedOnlineHelpTopic("core.SFCEditor.SFC.chm::/Paste_after.htm")]
	public class PasteAfterCommand : BaseSFCCommand, IStandardCommand, ICommand
	{
		#region non-IBatchCommand members
		/// <summary>
		/// Command Name
		/// </summary>
		public override string Name
		{
			get
			{
				return Strings.GetString("Command.PasteAfter.Name");
			}
		}
		/// <summary>
		/// Command Description 
		/// </summary>
		public string Description
		{
			get
			{
				return Strings.GetString("Command.PasteAfter.Description");
			}
		}
		/// <summary>
		/// If Command is Enable it returns "true"
		/// </summary>
		public override bool Enabled
		{
			get
			{
				SFCEditor editor = Common.FocusedSFCEditor;
				// Unlike the other commands, this does not consult base.Enabled; it depends only
				// on the focused editor's clipboard state.
				return (editor != null) ? editor.CanPasteAfter : false;
			}
		}

		/// <summary>
		/// the icon identifier
		/// </summary>
		/// <value>EditPasteAfter.ico</value>
		public override Icon SmallIcon
		{
			get { return Strings.GetIcon("EditPasteAfter.ico"); }
		}

		#endregion

		#region IBatchCommand Members

		private static readonly string[] BATCH_COMMAND = new string[] { "sfc", "pasteafter" };

		/// <summary>
		/// command word
		/// </summary>
		public string[] BatchCommand
		{
			get { return BATCH_COMMAND; }
		}

		/// <summary>
		/// Execute the command from within batch file
		/// </summary>
		/// <param name="arguments">arguments</param>
		public void ExecuteBatch(string[] arguments)
		{
			if (APEnvironment.Engine.Frame == null)
				throw new BatchInteractiveException(BatchCommand);

			if (arguments == null)
				throw new ArgumentNullException("arguments");

			if (arguments.Length > 0)
				throw new BatchTooManyArgumentsException(BatchCommand, arguments.Length, 0);

			SFCEditor editor = Common.FocusedSFCEditor;
			if (editor != null)
				editor.Paste(true);
		}

		#endregion
	}
	#endregion

	#region DuplicationSetCommand
	[TypeGuid("{1E3E7143-9A10-4082-88FC-3BFD4FF4491A}")]
	public class DuplicationSetCommand : BaseSFCCommand, IStandardCommand, ICommand
	{
		#region IBatchCommand Members
        private static readonly string[] BATCH_COMMAND = new string[] { "sfc", "setduplicate" };

		/// <summary>
		/// command word
		/// </summary>
		public string[] BatchCommand
		{
			get { return BATCH_COMMAND; }
		}

		#endregion

		#region non-IBatchCommand members
		/// <summary>
		/// Command Name
		/// </summary>
		public override string Name
		{
			get
			{
				return Strings.GetString("Command.DuplicationSet.Name");
			}
		}
		/// <summary>
		/// Command Description 
		/// </summary>
		public string Description
		{
			get
			{
				return Strings.GetString("Command.DuplicationSet.Description");
			}
		}

		#endregion

		#region IBatchCommand Members

		/// <summary>
		/// Execute the command from within batch file
		/// </summary>
		/// <param name="arguments">arguments</param>
		public void ExecuteBatch(string[] arguments)
		{
			SFCEditor editor = Common.FocusedSFCEditor;
            // Runs only when the editor is not bound to an online instance path and the user
            // answers Yes. The prompt defaults to No, so dismissing it changes nothing. The key
            // "SetDuplication" identifies this prompt to the keyed message service. Unlike the
            // other batch commands, this one checks neither the frame nor the arguments.
            if (editor != null && editor.OnlineState.InstancePath == null && APEnvironment.MessageService.Prompt(Strings.GetString("Message.AskSetDuplication"), PromptChoice.YES_NO, PromptResult.No, "SetDuplication") == PromptResult.Yes)
				editor.ChangeObjectDuplicationMode(true);
		}

		#endregion

		/// <summary>
		/// Visible if the command is enabled and not shown in a context menu
		/// </summary>
		public override bool IsVisible(bool bContextMenu)
		{
            // Offered in the main menu only, never in a context menu.
            return Enabled && !bContextMenu;
		}
		/// <summary>
		/// If Command is Enable it returns "true"
		/// </summary>
		public override bool Enabled
		{
			get
            {
                SFCEditor editor = Common.FocusedSFCEditor;
                // Disabled while the editor shows an online instance, that is, while InstancePath
                // is set, because duplication mode is changed only in the offline object.
                if (editor != null && editor.OnlineState.InstancePath == null)
                    return true;
                return false;
			}
		}
	}
	#endregion

	#region DuplicationRemoveCommand
	[TypeGuid("{2A53EE11-E83B-4E1F-A402-A87F5AE7ACAB}")]
	public class DuplicationRemoveCommand : BaseSFCCommand, IStandardCommand, ICommand
	{

		#region IBatchCommand Members
		private static readonly string[] BATCH_COMMAND = new string[] { "sfc", "duplicationremove" };

		/// <summary>
		/// command word
		/// </summary>
		public string[] BatchCommand
		{
			get { return BATCH_COMMAND; }
		}

		#endregion

		#region non-IBatchCommand members
		/// <summary>
		/// Command Name
		/// </summary>
		public override string Name
		{
			get
			{
				return Strings.GetString("Command.DuplicationRemove.Name");
			}
		}
		/// <summary>
		/// Command Description 
		/// </summary>
		public string Description
		{
			get
			{
				return Strings.GetString("Command.DuplicationRemove.Description");
			}
		}

		#endregion

		#region IBatchCommand Members

		/// <summary>
		/// Execute the command from within batch file
		/// </summary>
		/// <param name="arguments">arguments</param>
		public void ExecuteBatch(string[] arguments)
		{
			SFCEditor editor = Common.FocusedSFCEditor;
            // Same conditions as setting duplication: offline editor only and an explicit Yes,
            // with No as the default answer. The key "RemoveDuplication" identifies this prompt.
            if (editor != null && editor.OnlineState.InstancePath == null && APEnvironment.MessageService.Prompt(Strings.GetString("Message.AskRemoveDuplication"), PromptChoice.YES_NO, PromptResult.No, "RemoveDuplication") == PromptResult.Yes)
				editor.ChangeObjectDuplicationMode(false);
		}

		#endregion

		/// <summary>
		/// Visible if the command is enabled and not shown in a context menu
		/// </summary>
		public override bool IsVisible(bool bContextMenu)
		{
            // Offered in the main menu only, never in a context menu.
            return Enabled && !bContextMenu;
        }
		/// <summary>
		/// If Command is Enable it returns "true"
		/// </summary>
		public override bool Enabled
		{
			get
            {
                SFCEditor editor = Common.FocusedSFCEditor;
                // Disabled while the editor shows an online instance, that is, while InstancePath
                // is set, because duplication mode is changed only in the offline object.
                if (editor != null && editor.OnlineState.InstancePath == null)
                    return true;
                return false;
			}
		}
	}
	#endregion

	#region ToggleShowEmbeddedObject
	/// <summary>
	/// Command to toggle 'show embedded object' switch of metaobject pous with bodies
	/// only used for the context menu of an pou or action in IxProject
	/// </summary>
	[TypeGuid("{DCD1EE27-6F0F-482F-B8A3-CF4D7D051887}")]
	public class ToggleShowEmbeddedObject : BaseSFCCommand, IStandardCommand
	{
        private static readonly string[] BATCH_COMMAND = new string[] { "sfc", "toggleshowembeddedobjects" };
		#region ICommand Members
		/// <summary>
		/// the description
		/// </summary>
		public string Description
		{
			get
			{
				return Strings.GetString("Command.ToggleShowHideEmbeddedObject.Description");
			}
		}
		/// <summary>
		/// the name
		/// </summary>
		public override string Name
		{
			get
			{
                // The menu text names the action the next click performs: "hide" while embedded
                // objects are shown, "show" while they are hidden.
                if (OptionsHelper.ShowEmbeddedObjects)
					return Strings.GetString("Command.ToggleHideEmbeddedObject.Name");
				else
					return Strings.GetString("Command.ToggleShowEmbeddedObject.Name");
			}
		}

		/// <summary>
		/// if command is applicable at the moment
		/// </summary>
		/// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
		public override bool Enabled
		{
			get
			{
		        // Always enabled; whether the entry appears at all is decided by IsVisible
		        // instead.
		        return true;
			}
		}

        /// <summary>
        /// the command is only available by context menu of pou or action
        /// </summary>
        /// <param name="bContextMenu"></param>
        /// <returns></returns>
		public override bool IsVisible(bool bContextMenu)
		{
            // Outside a context menu the command is never visible, so it appears only in the
            // project tree's context menu.
            if (bContextMenu)
            {
                IProject project = APEnvironment.Engine.Projects.PrimaryProject;
                if (project != null)
                {
                    // Only a single selection in the project tree is considered; with none or
                    // several selected nodes the entry stays hidden.
                    if (project.SelectedSVNodes != null && project.SelectedSVNodes.Length == 1)
                    {
                        ISVNode node = project.SelectedSVNodes[0];
                        IMetaObjectStub stub = APEnvironment.ObjectMgr.GetMetaObjectStub(node.ProjectHandle, node.ObjectGuid);
                        // The assert fires only in debug builds; in release a missing stub fails
                        // on the next line with a null reference.
                        Debug.Assert(stub != null);
                        if (typeof(IPOUObject).IsAssignableFrom(stub.ObjectType))
                        {
                            // A POU qualifies only when it has exactly two embedded object types
                            // and the second is an SFC implementation; the first is not checked
                            // here.
                            if (stub.EmbeddedObjectTypes != null && stub.EmbeddedObjectTypes.Length == 2 && typeof(ISFCImplementationObject).IsAssignableFrom(stub.EmbeddedObjectTypes[1]))
                                return true;
                        }
                        else if (typeof(IActionObject).IsAssignableFrom(stub.ObjectType) && stub.EmbeddedObjectTypes != null && stub.EmbeddedObjectTypes.Length == 1 && typeof(ISFCImplementationObject).IsAssignableFrom(stub.EmbeddedObjectTypes[0]))
                            return true;
                    }
                }
            }
            return false;
        }
		#endregion

		#region IBatchCommand members
		/// <summary>
		/// command word
		/// </summary>
		public string[] BatchCommand
		{
			get { return BATCH_COMMAND; }
		}			

		/// <summary>
		/// Execute the command from within batch file
		/// </summary>
		/// <param name="arguments">arguments</param>
		public void ExecuteBatch(string[] arguments)
		{
            // The option is flipped before any view is touched, so the navigator trees refill from
            // the new value. Without a frame the option still changes, but no tree is refilled.
            OptionsHelper.ShowEmbeddedObjects = !OptionsHelper.ShowEmbeddedObjects;
            if (APEnvironment.Engine.Frame != null)
			{
				IView[] views = APEnvironment.Engine.Frame.GetViews();
				if (views != null)
				{
					foreach (IView view in views)
					{
						// Only navigator views show embedded bodies in the tree; other views are
						// skipped.
						if (view is INavigatorControl)
							(view as INavigatorControl).Refill();
					}
				}
			}
		}
		#endregion
	}

	#endregion

	#region ToggleStepActiveCommand
    /// <summary>
    /// The Command for toggle step active
    /// </summary>
    [TypeGuid("{252D50A1-391F-406C-848B-6D8E85641A99}")]
	[AssociatedOnlineHelpTopic("elrevia.chm::/_cds_cmd_sfc_toggle_step_active.htm")]
	public class ToggleStepActiveCommand : BaseSFCCommand, IStandardCommand
    {
        private static readonly string[] BATCH_COMMAND = new string[] { "sfc", "toggle_step_active" };

		#region ICommand Members
		/// <summary>
		/// the description
		/// </summary>
		public string Description
		{
			get
			{
				// The resource key repeats "Command." and must match the string table entry
				// exactly.
				return Strings.GetString("Command.Command.ToggleStepActive.Description");
			}
		}

		/// <summary>
		/// the name
		/// </summary>
		public override string Name
		{
			get
			{
				return Strings.GetString("Command.ToggleStepActive.Name");
			}
		}

		/// <summary>
		/// if command is applicable at the moment
		/// </summary>
		/// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
		public override bool Enabled
		{
			get
			{
				// FocusedSFCEditor is read twice, here and in the next two lines; the null check
				// guards the later reads only while focus stays the same between them.
				return base.Enabled
					&& Common.FocusedSFCEditor != null
					&& Common.FocusedSFCEditor.CanToggleSelectedStepActive();
			}
		}

        #endregion

        #region IBatchCommand members
        /// <summary>
        /// Execute the command from within batch file
        /// </summary>
        /// <param name="arguments">arguments</param>
        public void ExecuteBatch(string[] arguments)
        {
            if (APEnvironment.Engine.Frame == null)
                throw new BatchInteractiveException(BatchCommand);

            if (arguments == null)
                throw new ArgumentNullException("arguments");

            if (arguments.Length > 0)
                throw new BatchTooManyArgumentsException(BatchCommand, arguments.Length, 0);

            // FocusedSFCEditor is read again inside the block, so the null check holds only while
            // focus does not change in between.
            if (Common.FocusedSFCEditor != null)
            {
                Common.FocusedSFCEditor.ToggleSelectedStepActive();
            }
        }
        #endregion

		/// <summary>
		/// the icon identifier
		/// </summary>
		/// <value>ToggleStepActive.ico</value>
		public override Icon SmallIcon
		{
			get { return Strings.GetIcon("ToggleStepActive.ico"); }
		}

		#region IBatchCommand Members

		/// <summary>
		/// command word
		/// </summary>
		public string[] BatchCommand
		{
			get { return BATCH_COMMAND; }
		}
		#endregion
	}

	#endregion

	/// <summary>
	/// Represents the Category for the SFClasses and 
	/// to other Functions
	/// </summary>
	[TypeGuid("{9E811437-F3BD-4e49-B879-480F1DFBDF81}")]
	public class SFCCommandCategory : PELTELOR.ElreVia.Core.Commands.ICommandCategory
	{
		#region ICommandCategory Members
		/// <summary>
		/// Definition of Description 
		/// </summary>
		public string Description
		{
			get
			{
				return Strings.GetString("SFCCommandCategory.Description");
			}
		}

		/// <summary>
		/// Definition of Name
		/// </summary>
		public string Text
		{
			get
			{
				return Strings.GetString("SFCCommandCategory.Name");
			}
		}

		/// <summary>
		/// Returns the GUID of the SFCCommandCategory
		/// </summary>
		/// <value>The GUID of the TypeGUIDAttribute</value>
		public static Guid TypeGuid
		{
			get
			{
				// Reads the TypeGuid attribute on this class; indexing [0] relies on the attribute
				// being present and throws if it is removed.
				return ((TypeGuidAttribute)(typeof(SFCCommandCategory).GetCustomAttributes(typeof(TypeGuidAttribute), false)[0])).Guid;
			}
		}
		#endregion
	}
}
