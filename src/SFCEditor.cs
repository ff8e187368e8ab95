using System;
using System.Drawing;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.EditorControl;
using PELTELOR.ElreVia.OnlineUI;
using PELTELOR.ElreVia.SFCObject;

namespace PELTELOR.ElreVia.SFCEditor
{
	/// <summary>
	/// The chart editor that the POU and action editor shells show. It reads and changes the
	/// chart of the shell's object, shows one segment of it at a time (the top level or the body
	/// of a macro, with the macro path in a bar above), and lets the user select and move between
	/// the elements with the mouse and the arrow keys. The zoom is kept per object.
	/// </summary>
	public partial class SFCEditor : UserControl, IEditorControl
	{
		#region fields

		private IEditorControlHost _host;
		private ISFCImplementationObjectProvider _provider;
		private GfxEdControl _gfxEdControl;
		private InfoBarControl _headerPanel;
		private SFCGfxAdapter _adapter;
		private MessageIndicationController _messageIndicationController;
		private OnlineState _onlineState = new OnlineState();

		/// <summary>
		/// The id of the segment shown: the root, or the body of a macro.
		/// </summary>
		private long _lCurrentSegment = -1;

		private int _nUpdateLevel;
		private bool _bLayoutPending;
		private bool _bObjectLoaded;

		#endregion

		#region construction

		/// <summary>
		/// Creates the editor; <see cref="Initialize"/> joins it to its shell.
		/// </summary>
		public SFCEditor()
		{
			_gfxEdControl = new GfxEdControl();
			_gfxEdControl.Name = "_gfxEdControl";
			_gfxEdControl.BackColor = SystemColors.Window;
			_gfxEdControl.ZoomButtonVisible = true;
			_gfxEdControl.NeighborCellHandler = new GfxNeighborCellHandler(OnNeighborCell);
			_gfxEdControl.ZoomChanged += new EventHandler(OnZoomChanged);
			_gfxEdControl.KeyDown += new KeyEventHandler(OnControlKeyDown);

			// The bar above the chart shows the macro path while a macro body is shown.
			_headerPanel = new InfoBarControl();
			_headerPanel.HeaderVisible = false;
			_headerPanel.ContentControl = _gfxEdControl;
			_headerPanel.Dock = DockStyle.Fill;
			Controls.Add(_headerPanel);

			_adapter = new SFCGfxAdapter(_gfxEdControl, false);
			_messageIndicationController = new MessageIndicationController(this);
			InitializeEditing();
		}

		/// <summary>
		/// Joins the editor to the shell that holds the object, and to the provider that finds the
		/// chart in that object.
		/// </summary>
		public void Initialize(IEditorControlHost host, ISFCImplementationObjectProvider provider)
		{
			if (host == null)
			{
				throw new ArgumentNullException("host");
			}
			if (provider == null)
			{
				throw new ArgumentNullException("provider");
			}
			_host = host;
			_provider = provider;
		}

		/// <summary>
		/// Ends an open edit and stops following the messages.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && _bObjectLoaded)
			{
				_bObjectLoaded = false;
				_adapter.EndEdit(true);
				_messageIndicationController.Uninitialize();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region IEditorControl

		Control IEditorControl.Control
		{
			get { return this; }
		}

		/// <summary>
		/// Shows the chart of the shell's object from its top level; the first time also restores
		/// the zoom kept for the object.
		/// </summary>
		public void LoadObject()
		{
			_adapter.EndEdit(true);
			ClearUndo();
			ISFCImplementationObject implementation = GetImplementationObject(false);
			if (!_bObjectLoaded)
			{
				_gfxEdControl.ZoomFactor = OptionsEditorView.GetZoomFactor(ObjectGuid);
				_bObjectLoaded = true;
				_messageIndicationController.Initialize();
			}
			DisplaySegment(implementation != null ? implementation.Root.Id : -1);
		}

		#endregion

		#region object

		/// <summary>
		/// The project of the edited object.
		/// </summary>
		public int ProjectHandle
		{
			get { return _host != null ? _host.ProjectHandle : -1; }
		}

		/// <summary>
		/// The edited object (POU or action).
		/// </summary>
		public Guid ObjectGuid
		{
			get { return _host != null ? _host.ObjectGuid : Guid.Empty; }
		}

		/// <summary>
		/// The chart of the edited object: with bWriteAccess checked out for changing. Both give the
		/// shell's one copy, so what one changes the other shows; null before an object is opened.
		/// </summary>
		public ISFCImplementationObject GetImplementationObject(bool bWriteAccess)
		{
			if (_host == null)
			{
				return null;
			}
			IMetaObject metaObject = bWriteAccess ? _host.GetObjectToModify() : _host.GetObjectToRead();
			if (metaObject == null)
			{
				return null;
			}
			ISFCImplementationObject implementation = _provider.GetSFCImplementationObject(metaObject.Object);
			// A new check-out is a new copy with the same ids; the cells follow it.
			if (implementation != _adapter.Implementation)
			{
				_adapter.SetObject(ProjectHandle, ObjectGuid, implementation);
			}
			return implementation;
		}

		/// <summary>
		/// The online state of the view; offline its instance path is null.
		/// </summary>
		public OnlineState OnlineState
		{
			get { return _onlineState; }
		}

		/// <summary>
		/// True while the view shows the values of an instance on the controller.
		/// </summary>
		public bool IsOnline()
		{
			return _onlineState.InstancePath != null;
		}

		/// <summary>
		/// The marks of the messages that point at elements of the chart.
		/// </summary>
		public MessageIndicationController MessageIndicationController
		{
			get { return _messageIndicationController; }
		}

		/// <summary>
		/// The control that shows the cells.
		/// </summary>
		public GfxEdControl GfxEdControl
		{
			get { return _gfxEdControl; }
		}

		#endregion

		#region cells

		/// <summary>
		/// Starts a change of several steps: layouts asked for meanwhile wait until the outermost
		/// <see cref="EndUpdate"/>.
		/// </summary>
		public void BeginUpdate()
		{
			_nUpdateLevel++;
		}

		/// <summary>
		/// Ends a change begun by <see cref="BeginUpdate"/>; the outermost end lays the cells out if
		/// a layout was asked for.
		/// </summary>
		public void EndUpdate()
		{
			if (_nUpdateLevel > 0)
			{
				_nUpdateLevel--;
				if (_nUpdateLevel == 0 && _bLayoutPending)
				{
					LayoutCells();
				}
			}
		}

		/// <summary>
		/// Places the cells of the segment shown after the model.
		/// </summary>
		public void LayoutCells()
		{
			if (_nUpdateLevel > 0)
			{
				_bLayoutPending = true;
				return;
			}
			_bLayoutPending = false;
			ISFCImplementationObject implementation = GetImplementationObject(false);
			ISFCSegment segment = CurrentSegment;
			if (implementation == null || segment == null)
			{
				return;
			}
			ISFCImplementationObject2 implementation2 = implementation as ISFCImplementationObject2;
			SFCCellLayouter layouter = new SFCCellLayouter(ProjectHandle, ObjectGuid, _adapter, _onlineState,
				segment.Id == implementation.Root.Id, implementation2 != null && implementation2.CalcActiveTransOnly, false);
			segment.Accept(layouter);
			_gfxEdControl.Invalidate();
			UpdatePropertyView();
		}

		/// <summary>
		/// Removes (bRemove) or makes the cells of the element and what it holds; bReset removes
		/// all cells first. Cells are made only for elements of the segment shown.
		/// </summary>
		public void UpdateCells(ISFCElement element, bool bRemove, bool bReset)
		{
			if (bRemove)
			{
				element.Accept(new SFCCellRemover(_adapter));
				return;
			}
			if (bReset)
			{
				_adapter.ClearCells();
			}
			else if (!IsInCurrentSegment(element))
			{
				return;
			}
			element.Accept(new SFCCellGenerator(_adapter, new EventHandler<GfxCellTextChangedEventArgs>(OnCellTextChanged), new EventHandler(OnCellDoubleClick)));
		}

		/// <summary>
		/// Lays the cells out again after the model; bReset makes them anew first.
		/// </summary>
		public void RefreshEditorContent(bool bReset)
		{
			ISFCImplementationObject implementation = GetImplementationObject(false);
			if (implementation != null && CurrentSegment == null)
			{
				// The macro shown is gone: back to the top level.
				_lCurrentSegment = implementation.Root.Id;
				UpdateHeader();
				bReset = true;
			}
			if (bReset)
			{
				ISFCSegment segment = CurrentSegment;
				if (segment != null)
				{
					UpdateCells(segment, false, true);
				}
				else
				{
					_adapter.ClearCells();
				}
			}
			LayoutCells();
		}

		private bool IsInCurrentSegment(ISFCElement element)
		{
			ISFCImplementationObject implementation = GetImplementationObject(false);
			ISFCSegment current = CurrentSegment;
			if (implementation == null || current == null)
			{
				return false;
			}
			return GetParentEditorSegment(implementation, element).Id == current.Id;
		}

		private void OnCellDoubleClick(object sender, EventArgs e)
		{
			SFCMacroCell macroCell = sender as SFCMacroCell;
			if (macroCell != null)
			{
				ZoomIntoMacro(macroCell.ItemId);
			}
		}

		private GfxCell OnNeighborCell(GfxCell cell, GfxDirection direction, bool bAlternative)
		{
			SFCCell sfcCell = cell as SFCCell;
			return sfcCell != null ? sfcCell.GetNeighborCell(direction, bAlternative) : null;
		}

		private void OnZoomChanged(object sender, EventArgs e)
		{
			if (_bObjectLoaded)
			{
				OptionsEditorView.SetZoomFactor(ObjectGuid, _gfxEdControl.ZoomFactor);
			}
		}

		#endregion

		#region macros

		/// <summary>
		/// The segment shown: the root or a macro body; null before an object is opened.
		/// </summary>
		internal ISFCSegment CurrentSegment
		{
			get
			{
				ISFCImplementationObject implementation = GetImplementationObject(false);
				return implementation != null ? implementation.GetElement(_lCurrentSegment) as ISFCSegment : null;
			}
		}

		/// <summary>
		/// Shows the segment (the root or a macro body) with new cells, scrolled to its start.
		/// </summary>
		internal void DisplaySegment(long idSegment)
		{
			_lCurrentSegment = idSegment;
			RefreshEditorContent(true);
			UpdateHeader();
			_gfxEdControl.AutoScrollPosition = Point.Empty;
		}

		private void UpdateHeader()
		{
			ISFCImplementationObject implementation = GetImplementationObject(false);
			ISFCSegment current = CurrentSegment;
			if (implementation != null && current != null && current.Id != implementation.Root.Id)
			{
				_headerPanel.HeaderText = implementation.GetElementPath(current, "", " -> ");
				_headerPanel.HeaderVisible = true;
			}
			else
			{
				_headerPanel.HeaderVisible = false;
			}
		}

		/// <summary>
		/// The segment in which the element is drawn: the body of the nearest macro above it, or
		/// the root.
		/// </summary>
		private static ISFCSegment GetParentEditorSegment(ISFCImplementationObject implementation, ISFCElement element)
		{
			for (ISFCElement parent = implementation.GetElement(element.IdParent); parent != null; parent = implementation.GetElement(parent.IdParent))
			{
				ISFCMacro macro = parent as ISFCMacro;
				if (macro != null)
				{
					return macro.GetSegment();
				}
			}
			return implementation.Root;
		}

		private void ZoomIntoMacro(long idMacro)
		{
			ISFCImplementationObject implementation = GetImplementationObject(false);
			ISFCMacro macro = implementation != null ? implementation.GetElement(idMacro) as ISFCMacro : null;
			if (macro == null)
			{
				return;
			}
			_adapter.EndEdit(true);
			DisplaySegment(macro.GetSegment().Id);
		}

		/// <summary>
		/// Shows the segment that holds the macro whose body is shown, with the macro selected;
		/// false at the top level.
		/// </summary>
		private bool ZoomOutOfMacro()
		{
			ISFCImplementationObject implementation = GetImplementationObject(false);
			ISFCSegment current = CurrentSegment;
			if (implementation == null || current == null || current.Id == implementation.Root.Id)
			{
				return false;
			}
			_adapter.EndEdit(true);
			ISFCMacro macro = implementation.GetElement(current.IdParent) as ISFCMacro;
			ISFCSegment parent = macro != null ? GetParentEditorSegment(implementation, macro) : implementation.Root;
			DisplaySegment(parent.Id);
			GfxCell macroCell = macro != null ? _adapter.GetCell(macro.Id, 0) : null;
			if (macroCell != null)
			{
				_gfxEdControl.DeselectAll();
				macroCell.Selected = true;
				_gfxEdControl.FocusedCell = macroCell;
				_gfxEdControl.EnsureVisible(macroCell);
			}
			return true;
		}

		/// <summary>
		/// Backspace steps out of the macro shown.
		/// </summary>
		private void OnControlKeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyData == Keys.Back && ZoomOutOfMacro())
			{
				e.Handled = true;
			}
		}

		#endregion
	}
}
