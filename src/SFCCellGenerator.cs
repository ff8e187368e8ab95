using System;
using System.Drawing;
using PELTELOR.ElreVia.Utilities;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.SFCObject;
using PELTELOR.ElreVia.CommonUtility.GenericValue;

namespace PELTELOR.ElreVia.SFCEditor
{
	#region SFCCellGenerator class

	/// <summary>
	/// Creates sfc cells.
	/// </summary>
	internal class SFCCellGenerator : ISFCElementVisitor
	{
		SFCGfxAdapter _adapter;
		EventHandler<GfxCellTextChangedEventArgs> _ehTextChanged;
		EventHandler _ehDblClick;
        /// <summary>
        /// The factory supplies the element class keys used to look up which properties to show.
        /// </summary>
        private ISFCElementFactory2 _factory;

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the SFCCellGenerator class.
		/// </summary>
		/// <param name="adapter">GfxCell control.</param>
		/// <param name="ehTextChanged">Textchanged eventhandler.</param>
		/// <param name="ehDblClick">Double-click eventhandler.</param>
		public SFCCellGenerator(SFCGfxAdapter adapter, EventHandler<GfxCellTextChangedEventArgs> ehTextChanged, EventHandler ehDblClick)
		{
			_adapter = adapter;
			_ehTextChanged = ehTextChanged;
			_ehDblClick = ehDblClick;
            _factory = APEnvironment.CreateSFCElementFactory();
		}
		#endregion

		/// <summary>
		/// Adds the Gfxcells specified with the sfcitem's extended properties.
		/// </summary>
		/// <param name="cell"></param>
		/// <param name="element"></param>
		protected void AddElementPropertyCells(SFCCell cell, ISFCElement element)
		{
            // A property gets a cell only if the options enable it for this element class and this
            // attribute.
            foreach (ISFCAttribute curAttr in element.Attributes)
			{
                if (OptionsHelper.GetShowPropertyValue(this._factory.GetElementClassKey(element), curAttr.AttributeId))
				{
					SFCPropertyTextCell attrcell = new SFCPropertyTextCell(_adapter);

                    // Display enums by their display identifier.
                    if (curAttr.Value is IEnumValue)
                    {
                        IEnumValue enumValue = curAttr.Value as IEnumValue;
                        attrcell.Text = enumValue.GetDisplayIdentifier(enumValue.LongValue);
                    }
                    else
                    {
                        attrcell.Text = curAttr.Value.SymbolicValue;
                    }

					// IDVOID ties the cell to no model element, so edits in it do not map back to
					// an attribute.
					attrcell.Tag = _adapter.Implementation.IDVOID;
					attrcell.AttributeGuid = curAttr.AttributeId;
					attrcell.Attributes = _adapter.PropertyTextAttrs;
					attrcell.Alignment = StringAlignment.Near;

					//special for multiline attributes
                    ISFCAttributeDescription3 describPropertyWithMultiLine = _adapter.Implementation.GetAttributeDescription(curAttr.AttributeId) as ISFCAttributeDescription3;
                    // Multiline property text is aligned to the top instead of using the default
                    // line alignment.
                    if (describPropertyWithMultiLine != null && describPropertyWithMultiLine.MultiLineEdit)
					{
						attrcell.LineAlignment = StringAlignment.Near;
					}
					attrcell.LocalEnabled = false;				//never editable; not tabstop neither

					cell.Cells.Add(attrcell);

					//check for adding a display name 
                    if (OptionsHelper.GetShowPropertyName(this._factory.GetElementClassKey(element), curAttr.AttributeId))
                    {
						ISFCAttributeDescription descrip = _adapter.Implementation.GetAttributeDescription(curAttr.AttributeId);
						attrcell.PropertyName = descrip.Title;
					}
				}
			}
		}


		/// <summary>
		/// Adds special info such as step time to step shape
		/// </summary>
		/// <param name="cell"></param>
		/// <param name="sfcstep"></param>
        protected void AddMonitoringValueCells(SFCCell cell, ISFCStep sfcstep)
        {
            //check if option ShowOnlineStepTime is selected
            if (OptionsHelper.ShowOnlineStepTime)
            {
                //create new cell
                SFCMonitoringTextCell attrcell = new SFCMonitoringTextCell(_adapter);
                attrcell.Tag = _adapter.Implementation.IDVOID;
                attrcell.Attributes = _adapter.OperandTextAttrs;
                attrcell.Alignment = StringAlignment.Near;
                attrcell.LocalEnabled = false;                //never editable; not tabstop neither
                //fill cell with lm identifier [stepName].t
                attrcell.Expression = _adapter.GetNeutralString(sfcstep, sfcstep.VariableName) + ".t";
                //add to step cell
                cell.Cells.Add(attrcell);
            }
        }


        /// <summary>
        /// Gets the macro title info cells, so that they can be expanded when printing macros.
        /// </summary>
        public LDictionary<long, SFCTextInfoCell> MacroTitles => this._macroTitles;

        #region ISFCElementVisitor
        /// <summary>
		/// Visits all elements of the segment.
		/// </summary>
		public void VisitSegment(ISFCSegment sfcsegment)
		{
			// Elements are visited in segment order, so cells are added in the order they are
			// drawn.
			for (int i = 0; i < sfcsegment.ElementCount; i++)
			{
				sfcsegment.GetElement(i).Accept(this);
			}
		}

		/// <summary>
		/// Visits <see cref="ISFCBranch">ISFCBranch</see> element and adds the corresponding Gfxcells.
		/// </summary>
		/// <param name="sfcbranch">The <see cref="ISFCBranch">ISFCBranch</see> instance to be visited.</param>
		public void VisitBranch(ISFCBranch sfcbranch)
		{
			SFCBranchCell branchcell = new SFCBranchCell(_adapter);
			branchcell.Tag = sfcbranch.Id;
			branchcell.Attributes = _adapter.ConnectionAttrs;
			if (_ehDblClick != null)
			{
				branchcell.DoubleClick += _ehDblClick;
			}
			// The branch cell must be added before its name cell, which is then attached to it as
			// a child.
			_adapter.AddCell(branchcell);

			SFCTextCell namecell = new SFCBranchTextCell(_adapter);
			namecell.Text = sfcbranch.Name.Value.Value;
			namecell.Tag = sfcbranch.Name.Id;
			namecell.Attributes = _adapter.OperandTextAttrs;
			namecell.Alignment = StringAlignment.Near;
			if (_ehTextChanged != null)
			{
				namecell.TextChanged += _ehTextChanged;
			}
			_adapter.AddCell(branchcell, namecell);

			//add element property Cells
			AddElementPropertyCells(branchcell, sfcbranch);

			// Segment contents are added between the branch cell and its post cell, so the post
			// cell closes the branch after all of its segments.
			for (int i = 0; i < sfcbranch.SegmentCount; i++)
			{
				sfcbranch.GetSegment(i).Accept(this);
			}

			// The post cell takes the branch's Id and branch cell, which links it to the start of
			// the branch.
			SFCBranchPostCell postCell = new SFCBranchPostCell(_adapter, sfcbranch.Id, branchcell);
			postCell.Tag = sfcbranch.Id;
			postCell.Attributes = _adapter.ConnectionAttrs;
			_adapter.AddCell(postCell);
		}

		/// <summary>
		/// Visits <see cref="ISFCTransition">ISFCTransition</see> element and adds the corresponding Gfxcells.
		/// </summary>
		/// <param name="sfctrans">The <see cref="ISFCTransition">ISFCTransition</see> instance to be visited.</param>
		public void VisitTransition(ISFCTransition sfctrans)
		{
			SFCTransitionCell transcell = new SFCTransitionCell(_adapter);
			transcell.Tag = sfctrans.Id;
			transcell.Attributes = _adapter.ConnectionAttrs;
			if (_ehDblClick != null)
			{
				transcell.DoubleClick += _ehDblClick;
			}
			_adapter.AddCell(transcell);

			// The transition name grows with its text.
			SFCTextCell namecell = new SFCLeftFatherTextCell(_adapter);
			namecell.Text = sfctrans.Name.Value.Value;
			namecell.Tag = sfctrans.Name.Id;
			namecell.FixedSize = false;
			namecell.Attributes = _adapter.OperandTextAttrs;
			namecell.Alignment = StringAlignment.Near;
			if (_ehTextChanged != null)
			{
				namecell.TextChanged += _ehTextChanged;
			}

			_adapter.AddCell(transcell, namecell);

			//add element property Cells
			AddElementPropertyCells(transcell, sfctrans);
		}

		/// <summary>
		/// Visits <see cref="ISFCJump">ISFCJump</see> element and adds the corresponding Gfxcells.
		/// </summary>
		/// <param name="sfcjump">The <see cref="ISFCJump">ISFCJump</see> instance to be visited.</param>
		public void VisitJump(ISFCJump sfcjump)
		{
			SFCJumpCell jumpcell = new SFCJumpCell(_adapter);
			jumpcell.Tag = sfcjump.Id;
			jumpcell.Attributes = _adapter.ConnectionAttrs;
			if (_ehDblClick != null)
			{
				jumpcell.DoubleClick += _ehDblClick;
			}

            _adapter.AddCell(jumpcell);

            // The jump target name also grows with its text.
            SFCTextCell namecell = new SFCLeftFatherTextCell(_adapter);
			namecell.Text = sfcjump.Name.Value.Value;
			namecell.Tag = sfcjump.Name.Id;
			namecell.FixedSize = false;
			namecell.Attributes = _adapter.OperandTextAttrs;
			namecell.Alignment = StringAlignment.Near;
			if (_ehTextChanged != null)
			{
				namecell.TextChanged += _ehTextChanged;
			}

			_adapter.AddCell(jumpcell, namecell);

			//add element property Cells
			AddElementPropertyCells(jumpcell, sfcjump);
		}


		/// <summary>
		/// Visits <see cref="ISFCStep">ISFCStep</see> element and adds the corresponding Gfxcells.
		/// </summary>
		/// <param name="sfcstep">The <see cref="ISFCStep">ISFCStep</see> instance to be visited.</param>
		public void VisitStep(ISFCStep sfcstep)
		{
			SFCStepCell stepcell = new SFCStepCell(_adapter);
			stepcell.Tag = sfcstep.Id;
			stepcell.Attributes = _adapter.StepBoxAttrs;
			if (_ehDblClick != null)
			{
				stepcell.DoubleClick += _ehDblClick;
			}
			_adapter.AddCell(stepcell);

			// Step name
			SFCStepTextCell namecell = new SFCStepTextCell(_adapter);
			namecell.Text = sfcstep.Name.Value.Value;
			namecell.Tag = sfcstep.Name.Id;
			namecell.Attributes = _adapter.StepTextAttrs;
			namecell.Alignment = StringAlignment.Center;
			if (_ehTextChanged != null)
			{
				namecell.TextChanged += _ehTextChanged;
			}

			_adapter.AddCell(stepcell, namecell);

			// Entry action
			SFCInternalActionCell actioncell = new SFCInternalActionCell(_adapter, true);
			actioncell.Tag = sfcstep.EntryAction.Id;
			actioncell.Attributes = _adapter.StepTextAttrs;
			if (_ehDblClick != null)
			{
				actioncell.DoubleClick += _ehDblClick;
			}
			_adapter.AddCell(stepcell, actioncell);

			// Exit action
			actioncell = new SFCInternalActionCell(_adapter, false);
			actioncell.Tag = sfcstep.ExitAction.Id;
			actioncell.Attributes = _adapter.StepTextAttrs;
			if (_ehDblClick != null)
			{
				actioncell.DoubleClick += _ehDblClick;
			}
			_adapter.AddCell(stepcell, actioncell);

            // Add cells for monitoring values
            AddMonitoringValueCells(stepcell, sfcstep);

            // Add cell for extendes attributes
            AddElementPropertyCells(stepcell, sfcstep);


            // Action associations are visited after the step's own cells, so they are added as
            // separate top-level cells that follow the step.
            for (int i = 0; i < sfcstep.ActionCount; i++)
            {
                sfcstep.GetActionAssociation(i).Accept(this);
            }
        }

        /// <summary>
        /// Visits <see cref="ISFCActionAssociation">ISFCActionAssociation</see> element and adds the corresponding Gfxcells.
        /// </summary>
        /// <param name="sfcaa">The <see cref="ISFCActionAssociation">ISFCActionAssociation</see> instance to be visited.</param>
        public void VisitActionAssociation(ISFCActionAssociation sfcaa)
		{
			SFCActionCell actionCell = new SFCActionCell(_adapter);
			actionCell.Tag = sfcaa.Id;
			actionCell.Attributes = _adapter.StepBoxAttrs;
			if (_ehDblClick != null)
			{
				actionCell.DoubleClick += _ehDblClick;
			}
			_adapter.AddCell(actionCell);

			// qualifier
			SFCTextCell textCell = new SFCQualifierTextCell(_adapter);
			textCell.Text = sfcaa.Qualifier.Value.Value;
			textCell.Tag = sfcaa.Qualifier.Id;
			textCell.Attributes = _adapter.OperandTextAttrs;
			textCell.Alignment = StringAlignment.Near;
			if (_ehTextChanged != null)
			{
				textCell.TextChanged += _ehTextChanged;
			}

			_adapter.AddCell(actionCell, textCell);

			// name
			textCell = new SFCActionTextCell(_adapter);
			textCell.Text = sfcaa.Name.Value.Value;
			textCell.Tag = sfcaa.Name.Id;
			textCell.Attributes = _adapter.OperandTextAttrs;
			textCell.Alignment = StringAlignment.Near;
			if (_ehTextChanged != null)
			{
				textCell.TextChanged += _ehTextChanged;
			}

			_adapter.AddCell(actionCell, textCell);

            // Add cell for extendes attributes
            AddElementPropertyCells(actionCell, sfcaa);

        }

		/// <summary>
		/// This dictionary is created lazily and stays null unless a macro is visited in print
		/// mode.
		/// </summary>
		LDictionary<long, SFCTextInfoCell> _macroTitles;

		/// <summary>
		/// Visits <see cref="ISFCMacro">ISFCMacro</see> element and adds the corresponding Gfxcells.
		/// </summary>
		/// <param name="sfcmacro">The <see cref="ISFCMacro">ISFCMacro</see> instance to be visited.</param>
		public void VisitMacro(ISFCMacro sfcmacro)
		{
            SFCMacroCell macroCell = new SFCMacroCell(_adapter);
			macroCell.Tag = sfcmacro.Id;
			macroCell.Attributes = _adapter.StepBoxAttrs;
			if (_ehDblClick != null)
			{
				macroCell.DoubleClick += _ehDblClick;
			}
			_adapter.AddCell(macroCell);

			SFCTextCell titleCell = new SFCMacroTextCell(_adapter);
			titleCell.Text = sfcmacro.Name.Value.Value;
			titleCell.Tag = sfcmacro.Name.Id;
			titleCell.Attributes = _adapter.StepTextAttrs;
			titleCell.Alignment = StringAlignment.Center;
			if (_ehTextChanged != null)
			{
				titleCell.TextChanged += _ehTextChanged;
			}

			_adapter.AddCell(macroCell, titleCell);

			// Add cell for extendes attributes
			AddElementPropertyCells(macroCell, sfcmacro);

            // Only in print mode is the macro body laid out inline, after a title cell that shows
            // the macro's path with " > " separators.
            if (this._adapter.PrintMode)
            {
                SFCTextInfoCell macroTitleCell = new SFCTextInfoCell(this._adapter);
                macroTitleCell.Text = this._adapter.Implementation.GetElementPath(sfcmacro.GetSegment(), "", "  >  ");
                macroTitleCell.Tag = sfcmacro.Name.Id;
                macroTitleCell.Alignment = StringAlignment.Near;
                this._adapter.Control.Cells.Add(macroTitleCell);
                if (this._macroTitles == null)
                {
                    this._macroTitles = new LDictionary<long, SFCTextInfoCell>();
                }

                // Dictionary.Add rejects a duplicate key, so printing the same macro Id twice with
                // this generator would throw.
                this._macroTitles.Add(sfcmacro.Id, macroTitleCell);
                // The macro's inner segment is visited recursively, so nested macros get their own
                // titles as well.
                sfcmacro.GetSegment().Accept(this);
            }
        }
        #endregion
	}
	#endregion
}
