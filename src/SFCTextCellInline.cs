using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Text;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.InputAssistant;
using PELTELOR.ElreVia.IECTextEditor;
using PELTELOR.ElreVia.SFCObject;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.SFCEditor
{
	/// <summary>
	/// Abstract Cell containing a string Text that can (but hasn't to) be edited inline.
	/// </summary>
	public abstract class SFCTextCell : SFCCell
	{
		#region construction

		public SFCTextCell(SFCGfxAdapter adapter) : base(adapter)
		{
		}

		#endregion

		#region properties

		bool _bEditable = true;
		/// <summary>
		/// Can/Cannot be edited inline. Default is edit.
		/// </summary>
		public bool Editable
		{
			get { return _bEditable; }
			set { _bEditable = value; }
		}

        bool _bReadOnly = false;
        /// <summary>
        /// Can/Cannot be changed. Default is able to change.
        /// </summary>
        public bool ReadOnly
        {
            get { return _bReadOnly; }
            set { _bReadOnly = value; }
        }

        bool _bFixedSize = true;
        /// <summary>
        /// Is/Is not of a fixed size. Default is fixed size.
        /// </summary>
        public bool FixedSize
        {
            get { return _bFixedSize; }
            set { _bFixedSize = value; }
        }

        protected StringFormat _format;

        protected StringAlignment _alignment = StringAlignment.Center;
        /// <summary>
        /// Alignment of the text. Default is Center.
        /// </summary>
        public StringAlignment Alignment
        {
            get { return _alignment; }
            set
            {
                _alignment = value;
                _format = null;
                InitFormat();
            }
        }

        protected StringAlignment _lineAlignment = StringAlignment.Center;
        /// <summary>
        /// Line alignment of the text. Default is Center.
        /// </summary>
        public StringAlignment LineAlignment
        {
            get { return _lineAlignment; }
            set
            {
                _lineAlignment = value;
                _format = null;
                InitFormat();
            }
        }

        protected void InitFormat()
        {
            // The format is built lazily, once. The alignment setters clear it so that it is
            // rebuilt with the new values.
            if (_format == null)
	        {
                _format = new StringFormat(StringFormat.GenericDefault);
                _format.Alignment = _alignment;
                // No hotkey prefix, so "&" in a name is shown and not turned into an underline.
                _format.HotkeyPrefix = HotkeyPrefix.None;
                _format.LineAlignment = _lineAlignment;
                // Text is kept on a single line and cut with an ellipsis when it does not fit.
                _format.Trimming = StringTrimming.EllipsisCharacter;
                _format.FormatFlags |= StringFormatFlags.NoWrap;
	        }	 
        }

		/// <summary>
		/// Display rectangle of the cell, ie the space the user can draw into.
        /// Display rectangle is 0 based.
		/// </summary>
		public override Rectangle DisplayRectangle
		{
            get { return new Rectangle(Point.Empty, this.Size); }
        }

        /// <summary>
        /// Size that is preferred for display of that cell.
        /// May be smaller than the current size.
        /// </summary>
        public override Size PreferredSize
		{
			get
			{
                if (Control != null)
				{ // get the preferred size using graphics we have
                    InitFormat();
                    using (Graphics g = Control.CreateGraphics())
                        {	// The graphics of a control depends on the current zoom factor.
                            // For font sizes smaller than 9pt the zoom has to be set to 100%,
                            // otherwise the font is not rendered properly (example Trenn-, Verbinding und Anhäufungsstellen)
                            if (Adapter.PrintMode)
                            {
                                g.PageUnit = GraphicsUnit.Millimeter;
                                g.PageScale = 0.1f;
                            }
                            SizeF sizef = g.MeasureString(FullText, Font, -1);
						    Size size = sizef.ToSize();
						    // Compensate for possible floating point rounding errors in MeasureString (see VS040-187)
						    // by using more space (seems to be a good value for all fonts)
						    size.Width += 5;
						    return size;
						}
				}
				
                // Without a control there are no graphics to measure with, so the current size is
                // kept.
                return base.Size;
            }
		}

        /// <summary>
        /// Gets the preferred height (see <see cref="PreferredHeight"/>) for the specified width.
        /// </summary>
        /// <param name="nWidth">The width.</param>
        /// <returns>preferred height</returns>
        public int GetPreferredHeight(int nWidth)
        {
            if (Control != null)
            { // get the preferred height using graphics we have
                InitFormat();
                using (Graphics g = Control.CreateGraphics())
                {
                    // The graphics of a control depends on the current zoom factor.
                    // For font sizes smaller than 9pt the zoom has to be set to 100%,
                    // otherwise the font is not rendered properly (example Trenn-, Verbinding und Anhäufungsstellen)
                    if (Adapter.PrintMode)
                    {
                        g.PageUnit = GraphicsUnit.Millimeter;
                        g.PageScale = 0.1f;
                    }
                    SizeF sizef = g.MeasureString(FullText, Font, nWidth, _format);
                    Size size = sizef.ToSize();
                    return size.Height;
                }
            }

            // Without a control one grid unit is the fallback height.
            return Adapter.GridSize;
        }
		#endregion

		#region user interactions

		public override bool UserCanMove
		{
			get
			{
				return false;
			}
		}

		public override bool UserCanResize
		{
			get
			{
				return false;
			}
		}

		public override bool UserCanSelect
		{
			get
			{
				return true;
			}
		}

		public abstract override GfxCell GetNeighborCell(GfxDirection direction, bool bAlternative);

		public override SFCTextCell GetInputAssistantTargetCell()
		{
			// if this is the textcell of a cell that can hold insert assistent, denote that cell - otherwise we would not even get focus, but the toolboxed cell (normally parent)
			return null;
		}

		/// <summary>
		/// Event for begin editing
		/// </summary>
		public event CancelEventHandler BeforeEdit;

		/// <summary>
		/// Event for end editing
		/// </summary>
		public event AfterEditCancelEventHandler AfterEdit;

		/// <summary>
		/// Paints the content of the cell.
		/// </summary>
		/// <param name="e">event data</param>
		protected override void OnPaintCellLayer(PaintEventArgs e)
		{
			base.OnPaintCellLayer (e);

            InitFormat();

			string stText = FullText;
			Brush brushSelection = null;
			if (this.Selected)
			{
				using (brushSelection = new SolidBrush(this.SelectionFaceColor))
					e.Graphics.FillRectangle(brushSelection, AbsoluteBounds);
			}
			// Text colour: the selected colour when selected, the online face colour while online,
			// otherwise ForeColor.
			using (Brush brush = new SolidBrush(this.Selected ? this.SelectedDarkBackColor : OnlineActive ? SFCGfxAdapter.FaceColor : this.ForeColor))
				e.Graphics.DrawString(stText, Font, brush, AbsoluteBounds, _format);
			DrawMessageIndication(e.Graphics);
		}

		/// <summary>
		/// Paints the content of the cell.
		/// </summary>
		/// <param name="e">event data</param>
		protected override void OnPaintAboveCellLayer(PaintEventArgs e)
		{
			base.OnPaintAboveCellLayer (e);

            if (Focused)
            {
                // Shrunk by one pixel so the right and bottom edges of the focus frame fall inside
                // the cell.
                Rectangle rectCell = this.AbsoluteBounds;
                rectCell.Width--;
                rectCell.Height--;
                ControlPaint.DrawFocusRectangle(e.Graphics, rectCell);
            }

        }

		protected override void OnClick(EventArgs e)
		{
			base.OnClick (e);
			// A click on a cell that is already selected starts inline editing.
			if (this.Selected)
				BeginEdit();
		}

		protected virtual void OnBeforeEdit(CancelEventArgs e)
		{
			if (this.BeforeEdit != null)
				BeforeEdit(this, e);
		}

		protected virtual void OnAfterEdit(AfterEditCancelEventArgs e)
		{
			if (this.AfterEdit != null)
				AfterEdit(this, e);
		}

		/// <summary>
		/// Tries to initiate inline editing.
		/// </summary>
		/// <returns><c>true</c> if control is in edit mode, <c>false</c> otherwise.</returns>
		public bool BeginEdit()
		{
			// An open editor is accepted and closed first. If its AfterEdit is cancelled, no new
			// editor is opened.
			if (!EndEdit(false))
				return false; // cannot abort editing in another inline editor

            if (Editable)
            {
                ISFCItem item = Item;
                if (item == null)
                    return false;	// SFCText not bound to any object
                CancelEventArgs e = new CancelEventArgs();
                OnBeforeEdit(e);
                if (e.Cancel)
                    return false;
                if (Control != null)
                {
                    // For a jump element the front editor is saved with this call before the
                    // inline editor opens.
                    if (Adapter.Implementation.GetElement(item) is ISFCJump)
                    {
                        APEnvironment.Engine.Frame.EditorViewInFront.Editor.Save(true);
                    }
                    IInputAssistantCategory[] catFilter = null;
                    // Read-only cells get no input assistant categories, so their "…" button stays
                    // hidden.
                    if (ReadOnly == false)
                    {
                        catFilter = InputAssistantCategories;
                    }
                    bool bHasInputAssistants = (catFilter != null && catFilter.Length > 0);
                    int nButtonWidth = 0;
                    // The 24 only widens the panel when assistants exist. The button's own width
                    // is computed again below from the measured "…".
                    if (bHasInputAssistants)
                    {
                        nButtonWidth = 24;
                    }
                    Rectangle rcControl = Control.RectangleToControl(AbsoluteBounds);
                    _panel = new Panel();
                    // The extra height of one pixel keeps the editor's bottom edge visible inside
                    // the panel.
                    _panel.Bounds = new Rectangle(rcControl.X, rcControl.Y, rcControl.Width + nButtonWidth, rcControl.Height + 1);
                    _panel.GotFocus += OnPanelGotFocus;
                    Font font = Font;
                    // At a zoom other than 1 a scaled copy of the font is used, so the editor text
                    // matches the zoomed drawing.
                    if (Control.ZoomFactor != 1)
                    {
                        font = new Font(Font.FontFamily, Font.Size * Control.ZoomFactor, Font.Style);
                    }
                    using (Graphics g = Control.CreateGraphics())
                    {
                        int nWidthFromContents = (int)g.MeasureString("…", font).Width;
                        // Width of the "…" button: the text width plus 10 pixels, with that margin
                        // scaled down when zoomed out. At zoom 0.5 the margin is 5.
                        nButtonWidth = nWidthFromContents + ((Control.ZoomFactor < 1) ? (int)(10 * Control.ZoomFactor) : 10);
                    }
                    Button button = new Button();
                    button.FlatStyle = FlatStyle.Standard;
                    button.Text = "…";
                    button.Size = new Size(nButtonWidth, _panel.Bounds.Height);
                    button.Location = new Point(_panel.Bounds.Width - button.Size.Width, 0);
                    button.Font = font;
                    button.Click += OnButtonClick;
                    // The button is always created, so the editor width is always reduced by its
                    // width, even when the button is hidden.
                    button.Visible = bHasInputAssistants;
                    ISingleLineIECTextEditor inline = APEnvironment.CreateSingleLineIECTextEditor();
                    Debug.Assert(inline != null);
                    inline.InputAssistantCategories = catFilter;
                    // The editor cannot show a transparent background, so white is used instead.
                    inline.BackColor = BackColor == Color.Transparent ? Color.White : BackColor;
                    inline.Bounds = new Rectangle(0, 0, _panel.Bounds.Width - button.Bounds.Width, _panel.Bounds.Height);
                    inline.Font = font;
                    inline.ForeColor = ForeColor;
                    inline.Text = Text;
                    inline.SetIntelliSenseItemsCallback(this.EditorIntelliSenseItemsCallback);
                    inline.SetUserInputCallback(EditorUserInputCallback);
                    inline.SelectAll();
                    if (inline is ISingleLineIECTextEditor2)
                    {
                        ((ISingleLineIECTextEditor2)inline).ReadOnly = this.ReadOnly;
                    }
                    if (inline is ISingleLineIECTextEditor8)
                    {
                        ((ISingleLineIECTextEditor8)inline).ConsiderIntelliSenseOptions = true;
                    }
                    // The panel's Tag holds the editor. InlineEditor reads it back from there, and
                    // EndEdit disposes it.
                    _panel.Tag = inline;
                    button.Tag = inline;
                    _panel.Controls.Add(inline.Control);
                    _panel.Controls.Add(button);
                    Control.Controls.Add(_panel);
                    inline.Control.Focus();
                    // Editing ends when the whole control loses focus, through
                    // OnControlSelectionChanged.
                    Control.FocusChanged += OnControlSelectionChanged;
                    return true;
                }
            }
			return false;
		}

		/// <summary>
		/// Tries to initiate inline editing.
		/// </summary>
		/// <param name="cInitial">initial key pressed (replaces the complete content)</param>
		/// <returns><c>true</c> if control is in edit mode, <c>false</c> otherwise.</returns>
		public bool BeginEdit(char cInitial)
		{
			try
			{
				if (BeginEdit())
				{
					Debug.Assert(InlineEditor != null);
					// The typed character replaces the whole content, and the caret is placed
					// after it.
					InlineEditor.Text = new string(cInitial, 1);
					InlineEditor.Select(1, 0);
					return true;
				}
				return false;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Tries to initiate inline editing.
		/// </summary>
		/// <param name="nSelectionStart">selection start</param>
		/// <param name="nSelectionLength">selection length</param>
		/// <returns><c>true</c> if control is in edit mode, <c>false</c> otherwise.</returns>
		public bool BeginEdit(int nSelectionStart, int nSelectionLength)
		{
			try
			{
				if (BeginEdit())
				{
					Debug.Assert(InlineEditor != null);
					InlineEditor.Select(nSelectionStart, nSelectionLength);
					return true;
				}
				return false;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Terminates the edit mode.
		/// </summary>
		/// <param name="bCancel">Cancel (<c>true</c>) or accept (<c>false</c>) the changes done during edit.</param>
		/// <returns><c>true</c> if editing is terminated, <c>false</c> otherwise. User must call property later.</returns>
		public bool EndEdit(bool bCancel)
		{
            // Stays null when no editor was open, so Text is then left untouched.
            string stNewText = null;

			if (_panel != null && Control != null)
			{
				GfxEdControl control = Control;
				Debug.Assert(control != null);

                // The focus handler is detached before the panel is removed. Otherwise the focus
                // change below would call EndEdit again during this call.
                control.FocusChanged -= OnControlSelectionChanged;
				control.Controls.Remove(_panel);
				control.Focus(); // remove focus from the _panel

				Font fontEdit = null;
				if (InlineEditor != null)
				{
                    stNewText = InlineEditor.Text;
					fontEdit = InlineEditor.Font;
				}
				if (_panel.Tag is IDisposable)
				{
					((IDisposable)_panel.Tag).Dispose();
				}
				// The panel takes its button along; a font scaled for the zoom is the edit's own.
				_panel.Dispose();
				if (fontEdit != null && fontEdit != Font)
					fontEdit.Dispose();
				// _panel is cleared before AfterEdit is raised, so that the BeginEdit call below
				// can open a fresh editor.
				_panel = null;
				if (!bCancel)
				{
					AfterEditCancelEventArgs e = new AfterEditCancelEventArgs(stNewText);
					OnAfterEdit(e);
					// A handler that rejects the text reopens the editor and returns false. Text
					// is not changed in that case.
					if (e.Cancel)
					{
						BeginEdit();
						return false; // cannot editing, return to "in place editing" 
					}
				}
			}
			if (stNewText != null && !bCancel)
            {
                Text = stNewText;
			}
			return true; // (inplace) editing has been terminated
		}

		/// <summary>
		/// Sets a text through the full edit cycle, so BeforeEdit and AfterEdit still run. Does
		/// nothing when editing cannot begin.
		/// </summary>
		public void DoEdit(string stNewText)
		{
			if (!BeginEdit())
				return;
			Debug.Assert(InlineEditor != null);
			InlineEditor.Text = stNewText;
			EndEdit(false);
		}

        public int SelectionStart
        {
            get
            {
                if (InlineEditor != null)
                {
                    // A negative selection start from the editor is read as the caret being at the
                    // end of the text.
                    if (InlineEditor.SelectionStart >= 0)
                        return InlineEditor.SelectionStart;
                    else
                        return InlineEditor.Text.Length;
                }
                else
                    return 0;
            }
        }
        public int SelectionLength
        {
            get
            {
                // When no editor is open, the whole Text counts as selected.
                if (InlineEditor != null)
                    return InlineEditor.SelectionLength;
                else
                    return this.Text.Length;
            }
        }


		#endregion

		#region inline editor

		Panel _panel;

		/// <summary>
		/// (internal) Inline editor used for editing.
		/// </summary>
		ISingleLineIECTextEditor InlineEditor
		{
			get
			{
				if (_panel == null)
				{
					return null;
				}
				else
				{
					return _panel.Tag as ISingleLineIECTextEditor;
				}
			}
		}

		/// <summary>
		/// Automatically ends editing when focus of entire control leaves.
		/// </summary>
		/// <param name="sender"><see cref="EventHandler"/></param>
		/// <param name="e"><see cref="EventArgs"/></param>
		void OnControlSelectionChanged(object sender, EventArgs e)
		{
			if (!Focused)
			{
				EndEdit(false);
			}
		}

		/// <summary>
		/// Key-down event of the embedded inline text box.
		/// </summary>
		/// <param name="sender"><see cref="EventHandler"/></param>
		/// <param name="e"><see cref="KeyEventArgs"/></param>
		void OnInlineTextBoxKeyDown(object sender, KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
				case Keys.Return:
					EndEdit(false);
					break;
				case Keys.Escape:
					EndEdit(true);
					break;
			}
		}

		void OnPanelGotFocus(object sender, EventArgs e)
		{
			// The panel forwards any focus it receives to the editor inside it.
			if (InlineEditor != null)
			{
				InlineEditor.Control.Focus();
			}
		}

		void OnButtonClick(object sender, EventArgs e)
		{
			ISingleLineIECTextEditor ctrl = (sender as Control).Tag as ISingleLineIECTextEditor;
			if (ctrl == null)
			{
				return;
			}
			IInputAssistantService service = APEnvironment.CreateInputAssistantService();
			Debug.Assert(service != null);
			IInputAssistantCategory[] cats = this.InputAssistantCategories;
			// A null category list is replaced by an empty array before calling the service.
			if (cats == null)
			{
				cats = new IInputAssistantCategory[] {};
			}
			string stSelected = service.Invoke(cats, null, null, null, null, null, Adapter.ProjectHandle, Adapter.ObjectGuid, sender as IWin32Window);
			// Cancelling the assistant returns null, and the text is kept.
			if (stSelected != null)
			{
				ctrl.Text = stSelected;
			}
			// Focus goes back to the editor so that typing can go on after the dialog.
			ctrl.Control.Focus();
		}

		/// <summary>
		/// Delegate for providing IntelliSense items.
		/// </summary>
		/// <param name="stAccessPath">Access path. Never <c>null</c>, but can be empty to get all elements at global level.</param>
		/// <param name="icons">Icons for IntelliSense items</param>
		/// <param name="texts">Items for IntelliSense. <c>null</c> if <paramref name="stAccessPath"/> isn't a path currently available.</param>
		/// <param name="descriptions">Descriptions for IntelliSense items</param>
		/// <param name="bIncludeKeywordsIfAppropriate">Inform editor that key words are to be included if user is allowed to key in an expression.</param>
		void EditorIntelliSenseItemsCallback(string stAccessPath, out Icon[] icons, out string[] texts, out string[] descriptions, out bool bIncludeKeywordsIfAppropriate)
		{
			icons = null;
			texts = null;
			descriptions = null;
			bIncludeKeywordsIfAppropriate = false;
			// Null, blank or "." paths are the top level. They are answered from the input
			// assistant, not the precompiler.
			if (stAccessPath == null || stAccessPath.Trim().Length == 0 || stAccessPath == ".")
			{ // Top level: Call input assistant to get all data declared in editor
				LDictionary<string, IInputAssistantItem> dictInputAssistantItems = new LDictionary<string, IInputAssistantItem>();
				IInputAssistantCategory[] cats = this.InputAssistantCategories;
				// Without categories all three arrays stay null, so no completion is offered.
				if (cats != null)
				{	// will go through input assistant only if categories are defined
					IIntelliSenseBuilder builder = APEnvironment.CreateIntelliSenseBuilder();
					builder.Categories = cats;
					IInputAssistantItem[] items = builder.GetItems("", Adapter.ProjectHandle, Adapter.ObjectGuid);
					foreach (IInputAssistantItem item in items)
					{
						if (item.Selectable)
						{
							string stName = item.Name;
							// Keyed by name, so duplicate names show up once, and the last such
							// item wins. Items that are not selectable are left out.
							dictInputAssistantItems[stName] = item;
						}
					}
					int nHits = dictInputAssistantItems.Count;
					int nHit = 0;
					icons = new Icon[nHits];
					texts = new string[nHits];
					descriptions = new string[nHits];
					// Now copy to arrays (necessary since IInputAssistantItem isn't derived from Control)
					foreach (KeyValuePair<string, IInputAssistantItem> v in dictInputAssistantItems)
					{
						icons[nHit] = v.Value.Icon;
						texts[nHit] = v.Key;
						descriptions[nHit] = string.Empty;
						nHit++;
					}
				}
			}
			else
			{ // Member access: Call precompiler - implementation is part of a Declaration
                bool bTryAgain;
				// A path the precompiler cannot resolve gives null, and the out arrays stay null.
				IIdentifierInfo[] itemInfos = (APEnvironment.LanguageModelMgr.GetPrecompileContext(System.Guid.Empty)).FindSubelements(Adapter.ObjectGuid, stAccessPath, FindSubelementsFlags.NoFlags, out bTryAgain);
				if (itemInfos != null)
				{
					icons = new Icon[itemInfos.Length];
					texts = new string[itemInfos.Length];
					descriptions = new string[itemInfos.Length];
					for (int i = 0; i < itemInfos.Length; i++)
					{
						icons[i] = Common.GetIcon(itemInfos[i]);
						texts[i] = itemInfos[i].Name;
						descriptions[i] = string.Empty;
					}
				}
			}
		}

		/// <summary>
		/// Callback when pressing special keys while typing into input control
		/// </summary>
		/// <param name="c">character pressed</param>
		/// <returns><c>true</c> if to be understood as handled, <c>false</c> for forwarding to the standard handler</returns>
		bool EditorUserInputCallback(char c)
		{
			// The character codes are line feed (10), which accepts the edit, and escape (27),
			// which discards it.
			switch ((int)c)
			{
				case 10:
					EndEdit(false);
					return true;
				case 27:
					EndEdit(true);
					return true;
				default:
					return false;
			}
		}

        /// <summary>
        /// Gets the text between Left Bracket mark and Right Bracket mark
        /// in the UI displayment
        /// </summary>
        public virtual string FullText
        {
            get { return this.Text; }
        }

        #endregion


        #region message indication

        private void DrawMessageIndication(Graphics g)
        {
            SFCEditor editor = null;
            // The editor may be the direct parent of the control or its grandparent. If it is
            // neither, no messages are drawn.
            if (Adapter.Control.Parent is SFCEditor)
                editor = (SFCEditor)Adapter.Control.Parent;
            if (editor == null && (Adapter.Control.Parent != null && Adapter.Control.Parent.Parent is SFCEditor))
                editor = (SFCEditor)Adapter.Control.Parent.Parent;
            if(editor != null)
            {
                // Messages are matched by ItemId. When none belong to this cell, the parent cell's
                // messages are used, as for a transition.
                IEnumerable<MessageIndication> items = editor.MessageIndicationController.GetMessageIndications(p => p.ItemId == this.ItemId);
                if (!items.Any() && Parent is SFCCell)
                {   
                    // In case of the element is a transition, the indication will be in its parent
                    items = editor.MessageIndicationController.GetMessageIndications(p => p.ItemId == (Parent as SFCCell).ItemId);
                }
                
                if (items.Any())
                {
                    MessageIndication procError = items.FirstOrDefault(p => p.Precompile == true && (p.Severity == Severity.Error || p.Severity == Severity.FatalError));
                    MessageIndication codeCheckError = items.FirstOrDefault(p => p.Precompile == false && (p.Severity == Severity.Error || p.Severity == Severity.FatalError));
                    MessageIndication procInfo = items.FirstOrDefault(p => p.Precompile == true && p.Severity == Severity.Warning);
                    MessageIndication codeCheckInfo = items.FirstOrDefault(p => p.Precompile == false && p.Severity == Severity.Warning);

                    Rectangle measuredStringRect = GetMeasuredDisplayStringRect(g);
                    if (procError != null)
                    {
                        DrawWavyMessageIndication(g, Pens.Red, measuredStringRect);
                    }
                    else if (codeCheckError != null)
                    {
                        DrawLineMessageIndication(g, Pens.Red, measuredStringRect);
                    }
                    else if (procInfo != null)
                    {
                        DrawWavyMessageIndication(g, Pens.Blue, measuredStringRect);
                    }
                    else if (codeCheckInfo != null)
                    {
                        DrawLineMessageIndication(g, Pens.Blue, measuredStringRect);
                    }
                }
            }
        }

        private void DrawLineMessageIndication(Graphics g, Pen pen, Rectangle rect)
        {
            // Code check marks are two straight lines 2 pixels apart, set apart from the wavy
            // precompile marks.
            g.DrawLine(pen, rect.Left, rect.Bottom - 2, rect.Right, rect.Bottom - 2); //Upper line
            g.DrawLine(pen, rect.Left, rect.Bottom, rect.Right, rect.Bottom); //Bottom line
        }

        private void DrawWavyMessageIndication(Graphics g, Pen pen, Rectangle rect)
        {
            int msgIndicationPosY = rect.Bottom - 2;
            for (var i = rect.Left; i < rect.Right; i = i + 4)
            {
                g.DrawLine(pen, i, msgIndicationPosY, i + 1, msgIndicationPosY - 1);
                g.DrawLine(pen, i + 1, msgIndicationPosY - 1, i + 3, msgIndicationPosY + 1);
            }
        }

        /// <summary>
        /// Returns the rectangle covered by the characters of Text, so that message marks underline
        /// the text rather than the whole cell. Empty Text measures nothing and gives
        /// AbsoluteBounds.
        /// </summary>
        internal Rectangle GetMeasuredDisplayStringRect(Graphics g)
        {
            Rectangle measuredRect = Rectangle.Empty;
            StringFormat measureFormat = _format.Clone() as StringFormat;            

            // GDI+ accepts at most 32 measurable character ranges per call, so the text is
            // measured in chunks of up to 32 characters. A 70 character text gives chunks of 32,
            // 32 and 6.
            IEnumerable<string> chunks = ChunkUpTo(this.Text, 32);
            int chunkCount = 0;
            int lastCharWidth = 0;
            foreach (string chunk in chunks)
            {
                List<CharacterRange> charRanges = new List<CharacterRange>();

                for (int i = 0; i < chunk.Length; i++)
                {
                    charRanges.Add(new CharacterRange(i, 1));
                }

                measureFormat.SetMeasurableCharacterRanges(charRanges.ToArray());
                // Each chunk is laid out from the start of AbsoluteBounds, so only the widths are
                // added up. The position comes from the first character measured.
                foreach (Region charRange in g.MeasureCharacterRanges(chunk, Font, AbsoluteBounds, measureFormat))
                {
                    Rectangle rect = Rectangle.Round(charRange.GetBounds(g));
                    // The first character supplies X, Y and height. Every later character only
                    // adds its width.
                    if (measuredRect.IsEmpty)
                        measuredRect = rect;
                    else
                    {
                        measuredRect.Width += rect.Width;
                        lastCharWidth = rect.Width;
                    }
                }
                chunkCount++;
            }
            // With more than three chunks (over 96 characters), three more widths of the last
            // measured character are added. A 100 character text gives 4 chunks and so gets this
            // extra width.
            if (chunkCount > 3)
            {
                measuredRect.Width += 3 *lastCharWidth;
            }

            if (measuredRect.IsEmpty)
                return AbsoluteBounds;
            else
                return measuredRect;
        }

        /// <summary>
        /// Lazily yields consecutive pieces of at most maxChunkSize characters. The last piece may
        /// be shorter, and an empty string yields nothing.
        /// </summary>
        private IEnumerable<string> ChunkUpTo(string str, int maxChunkSize)
        {
            for (int i = 0; i < str.Length; i += maxChunkSize)
                yield return str.Substring(i, Math.Min(maxChunkSize, str.Length - i));
        }

        #endregion
    }



	/// <summary>
	/// SFCPropertyTextCell represents a property in a SFCProperty
	/// </summary>
	public class SFCPropertyTextCell : SFCTextCell
	{
		public SFCPropertyTextCell(SFCGfxAdapter adapter) : base(adapter)
		{
		}

		string _stName;
		/// <summary>
		/// Gets or sets PropertyName
		/// </summary>
		public string PropertyName
		{
			get
			{
				return _stName;
			}
			set
			{
				_stName = value;
			}
		}

		Guid _attributeGuid;
		/// <summary>
		/// Gets or sets the AttributeGuid
		/// </summary>
		public Guid AttributeGuid
		{
			get
			{
				return _attributeGuid;
			}
			set
			{
				_attributeGuid = value;
			}
		}

		/// <summary>
		/// <see cref="SFCCell">See SFCCell</see>
		/// </summary>
		public override bool UserCanSelect
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// <see cref="SFCCell">See SFCCell</see>
		/// </summary>
		public override GfxCell GetNeighborCell(GfxDirection direction, bool bAlternative)
		{
			return null;
		}

		/// <summary>
		/// Shown as "Name: Text", or as "Name:" when Text is null. Without a name only Text is
		/// shown.
		/// </summary>
		public override string FullText
		{
			get 
			{
				string stReturn;
				if (PropertyName != null)
				{
					if (Text != null)
					{
						stReturn = string.Format("{0}: {1}", PropertyName, Text);
					}
					else
					{
						stReturn = string.Format("{0}:", PropertyName);
					}
				}
				else
				{
					stReturn = Text;
				}
				return stReturn;
			}
		}

		protected override bool CanHoover
		{
			get { return false; }
		}
	}

   /// <summary>
	/// SFCMonitoringTextCell represents a textcell, that shows the value of a certain variable.
	/// </summary>
	public class SFCMonitoringTextCell : SFCMonitoringCell
	{
		public SFCMonitoringTextCell(SFCGfxAdapter adapter) : base(adapter)
		{
		}

		protected StringFormat _format;

		protected StringAlignment _alignment = StringAlignment.Center;
		/// <summary>
		/// Alignment of the text. Default is Center.
		/// </summary>
		public StringAlignment Alignment
		{
			get
			{
				return _alignment;
			}
			set
			{
				_alignment = value;
				_format = null;
                InitFormat();
			}
		}

        protected void InitFormat()
        {
            if (_format == null)
	        {
                _format = new StringFormat(StringFormat.GenericDefault);
                _format.Alignment = _alignment;
                _format.HotkeyPrefix = HotkeyPrefix.None;
                _format.LineAlignment = StringAlignment.Center;
                _format.Trimming = StringTrimming.EllipsisCharacter;
                _format.FormatFlags |= StringFormatFlags.NoWrap;
	        }	 
        }
		/// <summary>
		/// Display rectangle of the cell, ie the space the user can draw into.
        /// Display rectangle is 0 based.
		/// </summary>
		public override Rectangle DisplayRectangle
		{
            get { return new Rectangle(Point.Empty, this.Size); }
        }

        /// <summary>
        /// Size that is preferred for display of that cell.
        /// May be smaller than the current size.
        /// </summary>
        public override Size PreferredSize
		{
			get
			{
                if (Control != null)
				{ // get the preferred size using graphics we have
                    InitFormat();
                    using (Graphics g = Control.CreateGraphics())
                        {	// The graphics of a control depends on the current zoom factor.
                            // For font sizes smaller than 9pt the zoom has to be set to 100%,
                            // otherwise the font is not rendered properly (example Trenn-, Verbinding und Anhäufungsstellen)
                            if (Adapter.PrintMode)
                            {
                                g.PageUnit = GraphicsUnit.Millimeter;
                                g.PageScale = 0.1f;
                            }
                            SizeF sizef = g.MeasureString(FullText, Font, -1);
						    Size size = sizef.ToSize();
						    // Compensate for possible floating point rounding errors in MeasureString (see VS040-187)
						    // by using more space (seems to be a good value for all fonts)
						    size.Width += 5;
						    return size;
						}
				}
				
                return base.Size;
            }
		}

		
		#region user inputs
		/// <summary>
		/// Gets a value indicating whether the cell can be moved by the user.
		/// </summary>
		public override bool UserCanMove
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the cell can be resized by the user.
		/// </summary>
		public override bool UserCanResize
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the cell can be selected by the user.
		/// </summary>
		public override bool UserCanSelect
		{
			get
			{
				return false;
			}
		}

		public override SFCTextCell GetInputAssistantTargetCell()
		{
			// if this is the textcell of a cell that can hold insert assistent, denote that cell - otherwise we would not even get focus, but the toolboxed cell (normally parent)
			return null;
		}

        /// <summary>
        /// Gets the neighbor cell.
        /// </summary>
        /// <param name="direction">Neighbor direction.</param>
        /// <param name="bAlternative">if set to <c>true</c> [alignment alternative].</param>
        /// <returns><see cref="SFCCell">See SFCCell</see></returns>
        public override GfxCell GetNeighborCell(GfxDirection direction, bool bAlternative)
        {
            return null;
        }

		#endregion
		protected override bool CanHoover
		{
			get { return false; }
		}
		/// <summary>
		/// Paints the content of the cell.
		/// </summary>
		/// <param name="e">event data</param>
		protected override void OnPaintCellLayer(PaintEventArgs e)
		{
			base.OnPaintCellLayer (e);

            InitFormat();

			string stText = FullText;
			Brush brushSelection = null;
			if (this.Selected)
			{
				using (brushSelection = new SolidBrush(this.SelectionFaceColor))
					e.Graphics.FillRectangle(brushSelection, AbsoluteBounds);
			}
			using (Brush brush = new SolidBrush(this.Selected ? this.SelectedDarkBackColor : OnlineActive ? SFCGfxAdapter.FaceColor : this.ForeColor))
				e.Graphics.DrawString(stText, Font, brush, AbsoluteBounds, _format);
		}
		/// <summary>
		/// Shows the live value as an IEC literal. "???" is shown while there is no reference or
		/// its state is not Ok.
		/// </summary>
		protected string FullText
		{
			get
			{
				IOnlineVarRef online = OnlineVarRef;
				if (online != null && online.State == VarRefState.Ok)
				{
					return SFCGfxAdapter.ConverterToIec.GetLiteralText(online.Value, online.Expression.Type.Class);
				}
				return "???";
			}
		}
	}

    public abstract class SFCParentMonitoringTextCell : SFCTextCell
    {
        public SFCParentMonitoringTextCell(SFCGfxAdapter adapter)
            : base(adapter)
        {
        }

        /// <summary>
        /// Online highlighting follows the parent cell. It is false when the parent is not an
        /// SFCCell.
        /// </summary>
        public override bool OnlineActive
        {
            get
            {
                SFCCell parentCell = Parent as SFCCell;
                return parentCell != null && parentCell.OnlineActive;
            }
        }
    }

    public class SFCActionTextCell : SFCParentMonitoringTextCell
    {
        public SFCActionTextCell(SFCGfxAdapter adapter)
            : base(adapter)
        {
        }

        /// <summary>
		/// Gets the neighbor cell.
		/// </summary>
		/// <param name="direction">direction of <see cref="SFCCell">neighbor</see>.</param>
		/// <param name="bAlternative">Alternative object? E.g. in an action association this is the action diagram or the action, on normal direction it is the step.</param>
		/// <returns><see cref="SFCCell">See SFCCell</see></returns>
		public override GfxCell GetNeighborCell(GfxDirection direction, bool bAlternative)
		{
			switch (direction)
			{
				case GfxDirection.Left:
					// Left goes to the association's name cell, or to its parent with
					// bAlternative.
					ISFCActionAssociation association = Adapter.Implementation.GetElement(ItemId) as ISFCActionAssociation;
					if (bAlternative)
						return Adapter.GetCell(association.IdParent);
					else
                        return Adapter.GetCell(association.Name.Id);
				case GfxDirection.Top:
					// Top goes to the qualifier cell, or to the parent with bAlternative.
					ISFCActionAssociation associationTop = Adapter.Implementation.GetElement(ItemId) as ISFCActionAssociation;
					if (bAlternative)
						return Adapter.GetCell(associationTop.IdParent);
					else
						return Adapter.GetCell(associationTop.Qualifier.Id);
				case GfxDirection.Bottom:
					bool bSibling;
					ISFCElement successor = FindSuccessor(Item, out bSibling);
					if (successor != null)
					{
						// When the flag is set, the successor is another action association. Its
						// name cell is used, or its own cell with bAlternative. Otherwise the
						// successor cell is linked to directly.
						if (bSibling)
						{
							ISFCActionAssociation sfcActionAssociation = successor as ISFCActionAssociation;
							if (sfcActionAssociation != null)
							{
								if (bAlternative)
									return Adapter.GetCell(sfcActionAssociation.Id);
								else
									return Adapter.GetCell(sfcActionAssociation.Name.Id);
							}
						}
						else
						{
							// we have a link here between items
							return Adapter.GetCell(successor.Id);
						}
					}
					break;
			}
			return null;
		}
    }
}
