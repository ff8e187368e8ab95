using System;
using PELTELOR.ElreVia.PropertyView;
using PELTELOR.ElreVia.InputAssistant;
using PELTELOR.ElreVia.IECTextEditor;
using PELTELOR.ElreVia.Core.LanguageModel;
using System.Windows.Forms;
using System.Drawing;

namespace PELTELOR.ElreVia.SFCEditor
{
	/// <summary>
	///  Class implements the IPropertyViewEditor3 and IInputAssistantTarget interfaces.
	/// </summary>
	public class InputAssistantTextBoxTreeTableViewEditor : PELTELOR.ElreVia.PropertyView.IPropertyViewEditor3, PELTELOR.ElreVia.InputAssistant.IInputAssistantTarget
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the InputAssistantTextBoxTreeTableViewEditor class.
		/// </summary>
		/// <param name="categories">keywords are stored by providing categories of input assistant keywords shown in drop-down in the text boxes</param>
		/// <param name="bReadOnly">sets the editor to readonly</param>
		/// <param name="nProjectHandle">provides the handle of the corresponding project</param>
		/// <param name="objectGuid">provides the guid of the corresponding object</param>
		public InputAssistantTextBoxTreeTableViewEditor(PELTELOR.ElreVia.InputAssistant.IInputAssistantCategory[] categories, bool bReadOnly, int nProjectHandle, System.Guid objectGuid)
		{
			// The handle and GUID are passed on to the IntelliSense builder and the input
			// assistant service as the context in which names are resolved.
			_nProjectHandle = nProjectHandle;
			_gdObject = objectGuid;
			_bReadOnly = bReadOnly;

			// A read-only editor keeps no categories, so no assistant button is shown and the
			// empty-path completion has no categories to list.
			if (!_bReadOnly)
			{
				_categories = categories;
			}
		}

		#endregion

		#region Private Fields

		/// <summary>
		/// Guid.Empty and 0 stay in place only if the constructor is never run; the constructor
		/// always sets both.
		/// </summary>
		private Guid _gdObject = Guid.Empty;
		private int _nProjectHandle = 0;
		private IInputAssistantCategory[] _categories = null;

		private bool _bReadOnly = false;

		/// <summary>
		/// This field is static, so every instance shares the editor from the most recent
		/// BeginEdit. The other members read the editor from the control's Tag, which always points
		/// to the editor created for that control.
		/// </summary>
		private static ISingleLineIECTextEditor s_editor;

		#endregion

		#region IPropertyViewEditor2 Members

		/// <summary>
		/// Begins editing. The method starts the edit process and returns the appropriate text box as control.
		/// </summary>
		/// <param name="nodeDescription">Contains information about the node to edit.</param>
		/// <param name="nColumnIndex">Contains the current column index, -1 for key column</param>
		/// <param name="cImmediate">the first character that is put into edit mode immediately. The character is passed through the parameter cImmediate as u_unicode character. 0 if not provided.</param>
		/// <param name="bEditComplete">if true, the complete edit has already been done by beginedit</param>
		/// <returns>the appropriate text box as control</returns>
		public System.Windows.Forms.Control BeginEdit(IPropertyViewNodeDescription nodeDescription, int nColumnIndex, char cImmediate, ref bool bEditComplete)
		{
			// The node supplies the panel's bounds, font and colors, so nothing can be built
			// without it.
			if (nodeDescription == null)
			{
				throw new ArgumentNullException("nodeDescription");
			}

			// This is the current value of the property; it is converted to text only when no
			// immediate character starts the edit.
			object currentValue = nodeDescription.Value;
			Panel pan = new Panel();

			pan.Bounds = nodeDescription.Bounds;
			// When the property view focuses the panel, focus is passed on to the embedded text
			// editor.
			pan.GotFocus += new System.EventHandler(this.OnPanelGotFocus);
			// The button is shown only when there is at least one category; a null or empty array
			// hides it.
			bool bHasButton = ((_categories != null) && (_categories.Length > 0));

			int nButtonWidth = 0;
			if (bHasButton)
			{
				nButtonWidth = 24;
			}

			//button dimensions according to width of text in button
			Button btnInputAssist = new Button();
			// A shown button's width set above is overwritten by this measurement; a hidden one
			// keeps no space, so the text editor takes the whole width.
			if (bHasButton)
			using (Graphics btnAssistGraphics = btnInputAssist.CreateGraphics())
			{
				// Ten pixels of margin are added to the width of the ellipsis in the node's font,
				// for example a 14 px glyph gives a 24 px button.
				nButtonWidth = (int)btnAssistGraphics.MeasureString("…", nodeDescription.Font).Width + 10;	//margin left and right
			}

			//inputAssistant button over whole height at right side
			btnInputAssist.FlatStyle = FlatStyle.Standard;
			btnInputAssist.Text = "…";
			btnInputAssist.Size = new Size(nButtonWidth, pan.Bounds.Height);
			// The button is right-aligned and leaves a 2 px gap at the right edge.
			btnInputAssist.Location = new Point(pan.Bounds.Width - btnInputAssist.Bounds.Width - 2, 0);
			btnInputAssist.Font = nodeDescription.Font;
			btnInputAssist.Click += new System.EventHandler(this.OnButtonClick);
			// The text editor is narrower by the button width (none when hidden) plus 2 px.
			btnInputAssist.Visible = bHasButton;				//only if categories were provided

			//input assist enabled text box with text margins so text is never superimposed by button
			s_editor = APEnvironment.CreateSingleLineIECTextEditor();
			s_editor.InputAssistantCategories = _categories;
			s_editor.BackColor = nodeDescription.BackColor;
			// With a 200 px panel and a 24 px button, the editor is 174 px wide, so its text never
			// runs under the button.
			s_editor.Bounds = new Rectangle(0, 0, pan.Bounds.Width - btnInputAssist.Bounds.Width - 2, pan.Bounds.Height);
			s_editor.Font = nodeDescription.Font;
			s_editor.ForeColor = nodeDescription.ForeColor;
			// An immediate character replaces the whole value, so a keystroke that opens the
			// editor starts new text instead of appending to the old value. Without one, a null
			// value becomes an empty string.
			s_editor.Text = (cImmediate == 0) ? currentValue?.ToString() ?? string.Empty : cImmediate.ToString();
			s_editor.SetIntelliSenseItemsCallback(new IntelliSenseItemsCallback(EditorIntelliSenseItemsCallback));

			// The read-only flag and the IntelliSense options are set only where the created
			// editor implements the newer interface versions; older editors ignore them.
			if (s_editor is ISingleLineIECTextEditor2)
			{
				((ISingleLineIECTextEditor2)s_editor).ReadOnly = _bReadOnly;
			}

			if (s_editor is ISingleLineIECTextEditor8)
			{
				((ISingleLineIECTextEditor8)s_editor).ConsiderIntelliSenseOptions = true;
			}

			// without an immediate character the whole text is selected,
			// otherwise the cursor is placed behind the immediate character
			if (cImmediate == 0)
			{
				s_editor.SelectAll();
			}
			else
			{
				// The immediate character is always one character long, so the caret is placed
				// just after it.
				s_editor.Select(1, 0);
			}

			// important: Tag of pseudocontainer and buttons must contain the editor object.
			// Otherwise, the button will not be displayed
			pan.Tag = s_editor;
			btnInputAssist.Tag = s_editor;

			// The editor is added before the button, so it comes first in the panel's child order.
			pan.Controls.Add(s_editor.Control);
			pan.Controls.Add(btnInputAssist);

			return pan;
		}

		/// <summary>
		/// Accepts the editing. Returns the current text as object.
		/// </summary>
		/// <param name="nodeDescription">Contains information about the node to edit.</param>
		/// <param name="control">The edit control, returned by the BeginEdit method.</param>
		/// <returns>the text of the text box as object</returns>
		public object AcceptEdit(IPropertyViewNodeDescription nodeDescription, System.Windows.Forms.Control control)
		{
			// Any control not built by BeginEdit has no editor in its Tag and produces null
			// instead of text.
			if (control.Tag is ISingleLineIECTextEditor editor)
			{
				return editor.Text;
			}

			return null;
		}

		/// <summary>
		/// Returns false.
		/// </summary>
		/// <param name="nodeDescription">Node information. This is not used of this editor.</param>
		/// <param name="nColumnIndex">Column index information. This is not used of this editor.</param>
		/// <returns>false</returns>
		public bool OneClickEdit(IPropertyViewNodeDescription nodeDescription, int nColumnIndex)
		{
			return false;
		}

		/// <summary>
		/// Sets position offset and selection length of text inside the text box
		/// Given position is splittet in the single Unicode values.
		/// </summary>
		/// <param name="lPositionOffset">start and length of selection, stored as DWORD.</param>
		/// <param name="control">The edit control, returned by the BeginEdit method.</param>
		public void SetPositionOffset(long lPositionOffset, System.Windows.Forms.Control control)
		{
			//long ---> 2 x int
			int nSelectionStart = 0;
			int nSelectionLength = 0;

			// The long value holds both selection start and selection length;
			// ControlPositionHelper splits it the same way GetPositionOffset packs it.
			PELTELOR.ElreVia.Controls.Controls.ControlPositionHelper.SplitPosition(lPositionOffset, out nSelectionStart, out nSelectionLength);

			//set it
			if (control.Tag is ISingleLineIECTextEditor editor)
			{
				editor.Select(nSelectionStart, nSelectionLength);
			}
		}

		/// <summary>
		/// Returns combined position offset and selection length of text inside the text box
		/// </summary>
		/// <param name="control">The edit control, returned by the BeginEdit method.</param>
		/// <returns>stacked Position offset and selection length</returns>
		public long GetPositionOffset(System.Windows.Forms.Control control)
		{
			//get selection start from text box
			int nSelectionStart = 0;
			int nSelectionLength = 0;

			if (control.Tag is ISingleLineIECTextEditor editor)
			{
				nSelectionStart = editor.SelectionStart;
				nSelectionLength = editor.SelectionLength;
			}

			//concatenate
			return PELTELOR.ElreVia.Controls.Controls.ControlPositionHelper.CombinePosition(nSelectionStart, nSelectionLength);
		}

		/// <summary>
		/// The sender is the panel, and its Tag holds the editor set in BeginEdit.
		/// </summary>
		void OnPanelGotFocus(object sender, System.EventArgs e)
		{
			if ((sender as Control)?.Tag is ISingleLineIECTextEditor editor)
			{
				editor.Control.Focus();
			}
		}

		void OnButtonClick(object sender, System.EventArgs e)
		{
			// The button is passed both as owner and as control. Its Tag holds the same editor as
			// the panel's Tag.
			this.PerformButtonClick(sender as System.Windows.Forms.Control, sender as System.Windows.Forms.Control);
		}

		private void EditorIntelliSenseItemsCallback(string stAccessPath, out System.Drawing.Icon[] icons, out string[] texts, out string[] descriptions, out bool bIncludeKeywordsIfAppropriate) 
		{
			icons = null;
			texts = null;
			descriptions = null;
			bIncludeKeywordsIfAppropriate = false;
			
			// If the AccessPath is empty or invalid return the items of the input assistant categories.
			if (stAccessPath == null || stAccessPath.Trim().Length == 0 || stAccessPath == ".")
			{
				// In a read-only editor _categories is null, so the builder gets no categories.
				IInputAssistantCategory[] categories = _categories;
				IIntelliSenseBuilder builder = APEnvironment.CreateIntelliSenseBuilder();
				builder.Categories = categories;
				IInputAssistantItem[] aItems = builder.GetItems("", this._nProjectHandle, this._gdObject);

				int nCount = aItems.Length;
				icons = new System.Drawing.Icon[nCount];
				texts = new string[nCount];
				descriptions = new string[nCount];

				for (int nIndex = 0; nIndex < nCount; nIndex++)
				{
					// Each item is cast to IInputAssistantItem2 so its icon and comment can be
					// read. An item not of that type becomes null, and the next line then throws.
					IInputAssistantItem2 item = aItems[nIndex] as IInputAssistantItem2;
					icons[nIndex] = item.Icon;
					texts[nIndex] = item.Name;

					// A missing comment becomes an empty description, so the description array
					// never has null entries.
					if (item.Comment != null)
					{
						descriptions[nIndex] = item.Comment;
					}
					else
					{
						descriptions[nIndex] = string.Empty;
					}
				}

				// With the top-level list filled, the member lookup below is skipped.
				return;
			}
			
			bool bWasCompletelyResolved = false;

			const FindSubelementsFlags findSubelementsFlags = FindSubelementsFlags.InFiles;

			//build precompile context of IEC object containing edit line
			var precontext = APEnvironment.LanguageModelMgr.GetPrecompileContext(Guid.Empty);

			//ask the precompile context for subelements of the  access path
			var identifiers = precontext.FindSubelements(_gdObject, stAccessPath, findSubelementsFlags, out bWasCompletelyResolved);

			//fill values for the intellisense of the borrowed single line text editor
			if (identifiers != null)
			{
				icons = new System.Drawing.Icon[identifiers.Length];
				texts = new string[identifiers.Length];
				descriptions = new string[identifiers.Length];
				for (int i = 0; i < identifiers.Length; i++)
				{
					icons[i] = Common.GetIcon(identifiers[i]);
					texts[i] = identifiers[i].Name;
					if (identifiers[i].Comment != null)
					{
						descriptions[i] = identifiers[i].Comment;
					}
					else
					{
						descriptions[i] = string.Empty;
					}
				}
			}
		}
		#endregion

		#region IInputAssistantTextBoxEditor implementation

		/// <summary>
		/// Returns the argument formatter to use for Function Block (i.e. instance) calls in input assistant.
		/// </summary>
		public PELTELOR.ElreVia.InputAssistant.IInputAssistantArgumentsFormatter FunctionBlockArgumentsFormatter
		{
			get 
			{
				return null;
			}
		}

		/// <summary>
		/// Returns the categories to use. 
		/// </summary>
		/// <returns>An array of categories</returns>
		public PELTELOR.ElreVia.InputAssistant.IInputAssistantCategory[] GetInputAssistantCategories()
		{
			return _categories;
		}

		/// <summary>
		/// Called when inserting text from input assistant is completed. 
		/// </summary>
		/// <param name="stText">text to insert</param>
		public void InputAssistantCompleted(string stText)
		{
		}

		#endregion

		#region IInputAssistantTarget Members
		/// <summary>
		/// Returns the argument formatter for actions.
		/// </summary>
		public PELTELOR.ElreVia.InputAssistant.IInputAssistantArgumentsFormatter ActionArgumentsFormatter
		{
			get 
			{
				return null;
			}
		}

		/// <summary>
		/// Returns the argument formatter for programs.
		/// </summary>
		public PELTELOR.ElreVia.InputAssistant.IInputAssistantArgumentsFormatter ProgramArgumentsFormatter
		{
			get 
			{
				return null;
			}
		}

		/// <summary>
		/// Returns field that says whether input assistant service should be enabled.
		/// </summary>
		public bool IsEnabled
		{
			get 
			{
				return true;
			}
		}

		/// <summary>
		/// Returns the argument formatter for Method (i.e. instance method) calls.
		/// </summary>
		public PELTELOR.ElreVia.InputAssistant.IInputAssistantArgumentsFormatter MethodArgumentsFormatter
		{
			get 
			{
				return null;
			}
		}

		/// <summary>
		/// Returns the argument formatter for function calls.
		/// </summary>
		public PELTELOR.ElreVia.InputAssistant.IInputAssistantArgumentsFormatter FunctionArgumentsFormatter
		{
			get 
			{
				return null;
			}
		}

		#endregion

		#region IPropertyViewEditor inherited implementation

		/// <summary>
		/// Performs the button click for plugins implementing input assistant integration by opening the appropriate form.
		/// </summary>
		/// <param name="owner">The window owner that will have dialogs displayed centralized.</param>
		/// <param name="control">The associated control that holds the text editor in its tag.</param>		
		/// <returns>null</returns>
		public System.Windows.Forms.Control PerformButtonClick(System.Windows.Forms.IWin32Window owner, System.Windows.Forms.Control control)
		{
			//sanity checks: do we have contents and text box
            if (control == null)
            {
                // Each failed check returns null without opening the dialog: no control, no editor
                // in its Tag, or no primary project.
                return null;
            }

            if (!(control.Tag is ISingleLineIECTextEditor tb))
            {
                return null;
            }

            if (APEnvironment.Engine.Projects.PrimaryProject == null)
            {
                return null;
            }

            //open input assistant
            IInputAssistantService input_service = APEnvironment.CreateInputAssistantService();
            System.Diagnostics.Debug.Assert(input_service != null);

            // Each call formatter is passed as null, which matches the null formatter properties
            // on this class.
            string stNewText = input_service.Invoke(_categories,    //keywords to be used 
                                                    null,           //function block call formatter 
                                                    null,           //function formatter
                                                    null,           //action formatter
                                                    null,           //program formatter
                                                    null,           //method formatter
                                                    _nProjectHandle, _gdObject, owner); //active pou context

            //set result text
            if (stNewText != null)
            {
                tb.Text = stNewText;
            }

            tb.Control.Focus();

            return null;
        }

		/// <summary>
		/// Determines, if the text is editable with a text editor.
		/// </summary>
		/// <param name="control">The edit control, returned by the BeginEdit method.</param>
		/// <returns>true, if the text is editable.</returns>
		public bool IsTextEditable(System.Windows.Forms.Control control)
		{
			return true;
		}

		/// <summary>
		/// Returns the text as string.
		/// </summary>
		/// <param name="control">The edit control, returned by the BeginEdit method.</param>
		/// <returns>The text as string.</returns>
		public string ConvertToString(System.Windows.Forms.Control control)
		{
            // A null control, or one without an editor in its Tag, gives an empty string instead
            // of null.
            return !(control?.Tag is ISingleLineIECTextEditor editor) ? string.Empty : editor.Text;
        }

        /// <summary>
        /// Takes the text.
        /// </summary>
        /// <param name="control">The edit control, returned by the BeginEdit method.</param>
        /// <param name="stText">The text.</param>
        public void ConvertFromString(string stText, System.Windows.Forms.Control control)
        {
            if (control?.Tag is ISingleLineIECTextEditor editor)
            {
                editor.Text = stText;
            }
        }

        #endregion
    }

}
