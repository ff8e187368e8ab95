/*
 * Creates the editor for actions whose implementation is an SFC body. A host action editor from
 * the environment wraps an SFC editor that reaches the implementation through the action provider.
 * AcceptsObjectType decides which objects it may open, and the texts and icon come from this
 * assembly's resources.
 */
#region Using directives

using System;
using System.Diagnostics;
using System.Drawing;

using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.ActionObject;
using PELTELOR.ElreVia.ActionEditor;
using PELTELOR.ElreVia.POUEditor;
using PELTELOR.ElreVia.POUObject;
using PELTELOR.ElreVia.SFCObject;
using PELTELOR.ElreVia.ProjectCompare;

#endregion

namespace PELTELOR.ElreVia.SFCEditor
{
	/// <summary>
	/// Implementation of the IModelessEditorViewFactory interface used to create SFC action editors.
	/// </summary>
	[TypeGuid("{AC86D9CC-2585-48b6-B1A8-27D6FCEEDB12}")]
	public class SFCActionEditorFactory : IModelessEditorViewFactory
	{
		/// <summary>
		/// One provider instance is shared by every editor this factory creates.
		/// </summary>
		private static readonly ISFCImplementationObjectProvider SFC_IMPLEMENTATION_OBJECT_PROVIDER = new SFCActionImplementationObjectProvider();

		/// <summary>
		/// Creates a new action editor instance.
		/// </summary>
		/// <returns>A reference to the new action editor instance</returns>
		public IEditorView Create()
		{
			IActionEditor actionEditor = APEnvironment.CreateActionEditor();
			Debug.Assert(actionEditor != null);
			// The SFC editor is initialized with its host and provider before the host is
			// initialized with it.
			PELTELOR.ElreVia.SFCEditor.SFCEditor editor = new PELTELOR.ElreVia.SFCEditor.SFCEditor();
			editor.Initialize(actionEditor, SFC_IMPLEMENTATION_OBJECT_PROVIDER);
			actionEditor.Initialize(editor);
			return actionEditor;
		}

		public bool AcceptsObjectType(System.Type objectType, System.Type[] embeddedObjectTypes)
		{
			// True only for an action object with exactly one embedded type that is an SFC
			// implementation; a null array or two embedded types gives false.
			return
				typeof(IActionObject).IsAssignableFrom(objectType) &&
				embeddedObjectTypes != null &&
				embeddedObjectTypes.Length == 1 &&
				typeof(ISFCImplementationObject).IsAssignableFrom(embeddedObjectTypes[0]);
		}

		/// <summary>
		/// Reuses the small icon.
		/// </summary>
		public Icon LargeIcon { get { return this.SmallIcon; } }

		public string Description
		{
			get { return Strings.GetString("ActionEditor.Factory.Description"); }
		}

		public string Name
		{
			get { return Strings.GetString("ActionEditor.Factory.Name"); }
		}

		public Icon SmallIcon
		{
			get { return Strings.GetIcon("SFCActionSmall.ico"); }
		}
	}
}
