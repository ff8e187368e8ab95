/*
 * Implements the SFC editor's undoable edits as action objects that apply a change on Redo and
 * reverse it on Undo. Each action returns the ids to select afterwards: an empty list, or null
 * when it has nothing to report. CompoundAction replays child actions inside one
 * BeginUpdate/EndUpdate bracket and lays out cells once at the end. Attribute actions change text
 * in the editor's implementation object. The embedded-object actions also add, remove, rename or
 * retag project objects through APEnvironment.ObjectMgr. Each edit that opens an object for
 * modification hands it back with SetObject from a finally block.
 */
namespace PELTELOR.ElreVia.SFCEditor
{
	using System;
	using System.Collections.Generic;

	using PELTELOR.ElreVia;
	using PELTELOR.ElreVia.Core.Objects;
	using PELTELOR.ElreVia.Utilities;

    using PELTELOR.ElreVia.ActionObject;
    using PELTELOR.ElreVia.SFCObject;
    using PELTELOR.ElreVia.TransitionObject;

	/// <summary>
	/// Base for every SFC edit. It holds the editor, an id, and whether undo/redo should report ids
	/// to select. The lookup helpers go through the editor's implementation object, so they return
	/// null while the editor has none.
	/// </summary>
	internal abstract class AbstractAction : IUndoableAction
	{
		protected SFCEditor _editor;
		protected long _id;
		protected bool _bSelection;
		public AbstractAction(SFCEditor editor, bool bSelection)
		{
			if (editor == null)
			{
				throw new ArgumentNullException("editor");
			}
			_editor = editor;
			// The default id is the implementation object's IDVOID, read without write access.
			// ChangeAttributeAction replaces it with the attribute id.
			_id = _editor.GetImplementationObject(false).IDVOID;
			_bSelection = bSelection;
		}

		public long Id
		{
			get { return _id; }
		}

		public bool UpdateSelection
		{
			get { return _bSelection; }
		}

		/// <summary>
		/// Always false, so no two actions are ever combined and each stays its own undo step.
		/// </summary>
		public bool Merge(IUndoableAction action)
		{
			return false;
		}

		/// <summary>
		/// The parameterless entry points run with bUpdate true, so the outermost action refreshes
		/// or lays out the editor. Nested calls pass false.
		/// </summary>
		public object Undo()
		{
			return Undo(true);
		}

		public object Redo()
		{
			return Redo(true);
		}

		public abstract string Description { get; }

        public abstract LList<long> Undo(bool bUpdate);

		public abstract LList<long> Redo(bool bUpdate);

		/// <summary>
		/// Returns null when the editor has no implementation object or the id is not found there.
		/// </summary>
		public virtual ISFCItem GetItem(long id, bool bWriteAccess)
		{
			ISFCImplementationObject sfcImpl = _editor.GetImplementationObject(bWriteAccess);
			return sfcImpl != null ? sfcImpl.FindItem(id) : null;		
		}

		/// <summary>
		/// Null also when the item exists but is not an attribute.
		/// </summary>
		public virtual ISFCAttribute GetAttribute(long id, bool bWriteAccess)
		{
			return GetItem(id, bWriteAccess) as ISFCAttribute;
		}

		public virtual ISFCElement GetElement(long id, bool bWriteAccess)
		{
			ISFCImplementationObject sfcImpl = _editor.GetImplementationObject(bWriteAccess);
			return sfcImpl != null ? sfcImpl.GetElement(id) : null;
		}
	}

	/// <summary>
	/// Groups child actions into one undo step. Children run with bUpdate false, so layout happens
	/// once for the group instead of once per child.
	/// </summary>
	internal class CompoundAction : AbstractAction
	{
		/// <summary>
		/// Only stored and exposed through SelectOnUndoRedoOnly.
		/// </summary>
		private bool _bSelectOnUndoRedoOnly;
        private LList<AbstractAction> _actions = new LList<AbstractAction>();

		public CompoundAction(SFCEditor editor, bool bSelection, bool bSelectOnUndoRedoOnly)
			: base(editor, bSelection)
		{
            _bSelectOnUndoRedoOnly = bSelectOnUndoRedoOnly;
		}

		public CompoundAction(SFCEditor editor, bool bSelection) : this(editor, bSelection, false)
		{ }

		public bool SelectOnUndoRedoOnly
		{
            get { return _bSelectOnUndoRedoOnly; }
		}

		public int Count
		{
			get { return _actions.Count; }
		}

		public override string Description
		{
			get { return String.Empty; }
		}

		/// <summary>
		/// Undoes children last-to-first, yet inserts each child's ids at the front so the result
		/// keeps forward order. For children A, B and C returning [a], [b] and [c], the list grows
		/// as [c], then [b,c], then [a,b,c]. Null entries and null results are skipped. Ids are
		/// only collected when this compound reports a selection.
		/// </summary>
		public override LList<long> Undo(bool bUpdate)
		{
            LList<long> llReverse = new LList<long>();
            try
            {
                _editor.BeginUpdate();
                for (int i = _actions.Count - 1; i >= 0; --i)
                {
                    AbstractAction aa = _actions[i];
                    if (aa != null)
                    {
                        LList<long> ll = aa.Undo(false);
                        if (_bSelection && ll != null)
                        {
                            llReverse.InsertRange(0, ll);
                        }
                    }
                }
                if (bUpdate)
                {
                    _editor.LayoutCells();
                }
            }
            finally
            {
                // EndUpdate runs in finally, so the editor leaves update mode even when a child
                // throws.
                _editor.EndUpdate();
            }
            return llReverse;
		}

		/// <summary>
		/// Redoes children in insertion order and appends their ids. This gives the same order that
		/// Undo returns.
		/// </summary>
		public override LList<long> Redo(bool bUpdate)
		{
			LList<long> ll = new LList<long>();
            try
            {
                _editor.BeginUpdate();
                foreach (AbstractAction aa in _actions)
                {
                    LList<long> llTemp = aa.Redo(false);
                    if (_bSelection && llTemp != null)
                    {
                        ll.AddRange(llTemp);
                    }
                }
                if (bUpdate)
                {
                    _editor.LayoutCells();
                }
            }
            finally
            {
                _editor.EndUpdate();
            }
            return ll;
		}

		/// <summary>
		/// Children are replayed in the order they are added here.
		/// </summary>
		public void AddAction(AbstractAction aa)
		{
			_actions.Add(aa);
		}
	}

    /// <summary>
    /// Sets an attribute's text. The previous text is read once in the constructor, so the action
    /// must be created before the attribute is changed.
    /// </summary>
    internal class ChangeAttributeAction : AbstractAction
	{
		private long _idAttribute;
        protected string _stText;
        protected string _stOldText;
        /// <summary>
        /// When set, every Redo turns _bSelection on. An action built with bSelection false reports
        /// nothing on its first Redo, and the id on every Undo or Redo after that.
        /// </summary>
        private bool _bSuppressFirstOnly;

        public ChangeAttributeAction(SFCEditor editor, long idAttribute, string stText, bool bSelection) : this(editor, idAttribute, stText, bSelection, false) { }
		public ChangeAttributeAction(SFCEditor editor, long idAttribute, string stText, bool bSelection, bool bSuppressFirstSelectionOnly)
			: base(editor, bSelection)
		{
            _bSuppressFirstOnly = bSuppressFirstSelectionOnly;
			_idAttribute = idAttribute;
			_stText = stText;
			// If the attribute cannot be found, _stOldText stays null and Undo would write null.
			ISFCAttribute sfcAttre = GetAttribute(idAttribute, false);
			if (sfcAttre != null)
			{
				_stOldText = sfcAttre.Value.Value;
			}
			// Overrides the base id so Id names the attribute being changed.
			_id = _idAttribute;
		}

        protected void SetValue(ISFCAttribute attribute, string stText)
        {
            if (attribute != null)
            {
                attribute.Value.Value = stText;
            }
        }

		public override string Description
		{
			get { return String.Empty; }
		}

		/// <summary>
		/// Restores the old text and refreshes the editor only when the attribute exists and
		/// bUpdate is set. The id is still reported for selection even if the attribute is missing.
		/// </summary>
		public override LList<long> Undo(bool bUpdate)
		{
			ISFCAttribute sfcAttr = GetAttribute(_idAttribute, true);
			if (sfcAttr != null)
			{
				SetValue(sfcAttr, _stOldText);
				if (bUpdate)
				{
					_editor.RefreshEditorContent(false);
				}
			}
			LList<long> ll = new LList<long>();
			if (_bSelection)
			{
				ll.Add(_idAttribute);
			}
			return ll;
		}

		/// <summary>
		/// Writes the new text. The selection list is built before _bSuppressFirstOnly switches
		/// selection on, so that switch only affects later calls.
		/// </summary>
		public override LList<long> Redo(bool bUpdate)
		{
			ISFCAttribute sfcAttr = GetAttribute(_idAttribute, true);
			if (sfcAttr != null)
			{
				SetValue(sfcAttr, _stText);
				if (bUpdate)
				{
                    _editor.RefreshEditorContent(false);
				}
			}
			LList<long> ll = new LList<long>();
            if (_bSelection)
            {
                ll.Add(_idAttribute);
            }
            if (_bSuppressFirstOnly)
            {
                _bSelection = true;
            }
            return ll;
		}
	}

    /// <summary>
    /// Changes an attribute that lives in another project object, reached through the object
    /// manager instead of the editor. It always returns an empty list and ignores bUpdate.
    /// </summary>
    internal class ChangeExternalAttributeAction : ChangeAttributeAction
    {
        private IMetaObjectStub _mosOwnerObject;
        /// <summary>
        /// Shadows the base class's private attribute id, so the base's Undo and Redo never see
        /// this value.
        /// </summary>
        private long _idAttribute = -1;

        public ChangeExternalAttributeAction(SFCEditor editor, long idAttribute, IMetaObjectStub mosOwnerObject, string stText, bool bSelection)
            : base(editor, idAttribute, stText, bSelection, false)
        {
            _mosOwnerObject = mosOwnerObject;
            _idAttribute = idAttribute;
            _stText = stText;
            IMetaObject meta = APEnvironment.ObjectMgr.GetObjectToRead(mosOwnerObject.ProjectHandle, mosOwnerObject.ObjectGuid);
            System.Diagnostics.Debug.Assert(meta != null);
            // Replaces the old text that the base constructor looked up through the editor with
            // the value from the owner object.
            ISFCAttribute sfcAttr = GetAttribute(meta, _idAttribute);
            if (sfcAttr != null)
            {
                _stOldText = sfcAttr.Value.Value;
            }
        }

        /// <summary>
        /// Builds a fresh implementation object for the given meta object's content and searches it
        /// for the attribute id.
        /// </summary>
        private ISFCAttribute GetAttribute(IMetaObject meta, long id)
        {
            ISFCImplementationObject sfcImpl = new SFCActionImplementationObjectProvider().GetSFCImplementationObject(meta.Object);
            return (sfcImpl != null) ? sfcImpl.FindItem(id) as ISFCAttribute : null;
        }

        /// <summary>
        /// Opens the owner object for modification and writes the old text back. The finally block
        /// hands the object back with SetObject even if the lookup or write throws.
        /// </summary>
        public override LList<long> Undo(bool bUpdate)
        {
            IMetaObject meta = null;
            try
            {
                meta = APEnvironment.ObjectMgr.GetObjectToModify(_mosOwnerObject.ProjectHandle, _mosOwnerObject.ObjectGuid);
                System.Diagnostics.Debug.Assert(meta != null);
                ISFCAttribute sfcAttr = GetAttribute(meta, _idAttribute);
                if (sfcAttr != null)
                {
                    SetValue(sfcAttr, _stOldText);
                }
            }
            finally
            {
                if (meta != null)
                {
                    APEnvironment.ObjectMgr.SetObject(meta, true, null);
                }
            }
            return new LList<long>(); ;
        }

        /// <summary>
        /// Same sequence as Undo, but with the new text.
        /// </summary>
        public override LList<long> Redo(bool bUpdate)
        {
            IMetaObject meta = null;
            try
            {
                meta = APEnvironment.ObjectMgr.GetObjectToModify(_mosOwnerObject.ProjectHandle, _mosOwnerObject.ObjectGuid);
                System.Diagnostics.Debug.Assert(meta != null);
                ISFCAttribute sfcAttr = GetAttribute(meta, _idAttribute);
                if (sfcAttr != null)
                {
                    SetValue(sfcAttr, _stText);
                }
            }
            finally
            {
                if (meta != null)
                {
                    APEnvironment.ObjectMgr.SetObject(meta, true, null);
                }
            }
            return new LList<long>(); ;
        }
    }

    /// <summary>
    /// Renames a step: sets the step's name attribute and renames the referenced action object to
    /// the same proposed name.
    /// </summary>
    internal class ChangeStepNameAction : ChangeAttributeAction
    {
        private int _nProjectHandle;
        private Guid _guidReferencedActionObject;
        private string _stActionNameOriginal;
        private string _stActionNameProposed;

        public ChangeStepNameAction(SFCEditor editor, long idAttribute, IMetaObjectStub mosReferencedActionObject, string stProposedBaseName, bool bSelection)
            : base(editor, idAttribute, stProposedBaseName, bSelection, false)
        {
            _nProjectHandle = mosReferencedActionObject.ProjectHandle;
            _guidReferencedActionObject = mosReferencedActionObject.ObjectGuid;
            _stActionNameOriginal = mosReferencedActionObject.Name;
            _stActionNameProposed = stProposedBaseName;
        }

        public override string Description
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Returns null, so a containing CompoundAction adds no ids for this action even when
        /// selection is on.
        /// </summary>
        public override LList<long> Redo(bool bUpdate)
        {
            base.Redo(bUpdate);
            APEnvironment.ObjectMgr.RenameObject(_nProjectHandle, _guidReferencedActionObject, _stActionNameProposed);
            return null;
        }

        /// <summary>
        /// The attribute is restored first, then the object gets back the name it had when the
        /// action was created.
        /// </summary>
        public override LList<long> Undo(bool bUpdate)
        {
            base.Undo(bUpdate);
            APEnvironment.ObjectMgr.RenameObject(_nProjectHandle, _guidReferencedActionObject, _stActionNameOriginal);
            return null;
        }
    }

    /// <summary>
    /// Removes an embedded object and clears the attribute to the empty string. On undo, both the
    /// object and the old attribute text come back.
    /// </summary>
    internal class RemoveEmbeddedObjectAction : ChangeAttributeAction
    {
        private IObject _obj;
        private IObjectProperty[] _objProperties;
        private int _nProjectHandle;
        private Guid _objGuid;
        private Guid _guidParent;
        private string _stName;

        public RemoveEmbeddedObjectAction(SFCEditor editor, long idAttribute, IMetaObjectStub mosObject, bool bSelection)
            : base(editor, idAttribute, "", bSelection, false)
        {
            _nProjectHandle = mosObject.ProjectHandle;
            _objGuid = mosObject.ObjectGuid;
            _guidParent = mosObject.ParentObjectGuid;
            _stName = mosObject.Name;
            // Snapshots the object's content and properties at construction, so Undo can recreate
            // it under the same GUID, parent and name.
            IMetaObject meta = APEnvironment.ObjectMgr.GetObjectToRead(mosObject.ProjectHandle, mosObject.ObjectGuid);
            _obj = meta.Object;
            _objProperties = meta.Properties;
        }

        /// <summary>
        /// The object is re-added only when it no longer exists, so repeated undo creates no
        /// duplicate. Properties are copied onto it, and SetObject runs only if the object is still
        /// open for modification.
        /// </summary>
        public override LList<long> Undo(bool bUpdate)
        {
            if (!APEnvironment.ObjectMgr.ExistsObject(_nProjectHandle, _objGuid))
            {
                APEnvironment.ObjectMgr.AddObject(_nProjectHandle, _guidParent, _objGuid, _obj, _stName, -1);
                IMetaObject meta = APEnvironment.ObjectMgr.GetObjectToModify(_nProjectHandle, _objGuid);
                try
                {
                    foreach (IObjectProperty prop in _objProperties)
                    {
                        meta.AddProperty(prop);
                    }
                }
                finally
                {
                    if (meta != null && meta.IsToModify)
                    {
                        APEnvironment.ObjectMgr.SetObject(meta, true, null);
                    }
                }
            }
            return base.Undo(bUpdate);
        }

        /// <summary>
        /// Removes the object if present, then clears the attribute text through the base.
        /// </summary>
        public override LList<long> Redo(bool bUpdate)
        {
            if (APEnvironment.ObjectMgr.ExistsObject(_nProjectHandle, _objGuid))
            {
                APEnvironment.ObjectMgr.RemoveObject(_nProjectHandle, _objGuid);
            }
            return base.Redo(bUpdate);
        }
    }

    /// <summary>
    /// Adds a new embedded object under a parent, using a fixed attribute id of -1.
    /// </summary>
    internal class CreateEmbeddedObjectAction : ChangeAttributeAction
    {
        private IObject _obj;
        private IList<IObjectProperty> _objProperties;
        private int _nProjectHandle;
        private Guid _guidParent;
        private string _stName;
        private Guid _guidNewEmbeddedObject;

        public CreateEmbeddedObjectAction(SFCEditor editor, int nProjectHandle, Guid guidParent, IObject obj, IList<IObjectProperty> objProps, string stName, bool bSelection)
            : base(editor, -1, "", bSelection, false)
        {
            _nProjectHandle = nProjectHandle;
            _guidParent = guidParent;
            _stName = stName;
            _obj = obj;
            _objProperties = objProps;
            // The GUID is chosen once here and reused on every Redo.
            _guidNewEmbeddedObject = Guid.NewGuid();
        }

        /// <summary>
        /// Removes the created object if it still exists, then returns the base action's result.
        /// </summary>
        public override LList<long> Undo(bool bUpdate)
        {
            if (APEnvironment.ObjectMgr.ExistsObject(_nProjectHandle, _guidNewEmbeddedObject))
            {
                APEnvironment.ObjectMgr.RemoveObject(_nProjectHandle, _guidNewEmbeddedObject);
            }
            return base.Redo(bUpdate);
        }

        public override LList<long> Redo(bool bUpdate)
        {
            // The object keeps the GUID of its first creation on every redo, so the later actions
            // that refer to it (a step's rename) find it again.
            _guidNewEmbeddedObject = APEnvironment.ObjectMgr.AddObject(_nProjectHandle, _guidParent, _guidNewEmbeddedObject, _obj, _stName, -1);
            // Properties are optional. With null, the object is added without opening it for
            // modification.
            if (_objProperties != null)
            {
                IMetaObject meta = APEnvironment.ObjectMgr.GetObjectToModify(_nProjectHandle, _guidNewEmbeddedObject);
                try
                {
                    foreach (IObjectProperty prop in _objProperties)
                    {
                        meta.AddProperty(prop);
                    }
                }
                finally
                {
                    if (meta != null && meta.IsToModify)
                    {
                        APEnvironment.ObjectMgr.SetObject(meta, true, null);
                    }
                }
            }
            return base.Undo(bUpdate);
        }
    }

    /// <summary>
    /// Changes an embedded action or transition object in one of two ways. With duplication, it
    /// adds a copy under the proposed name and sets its duplication mode. Without it, it renames
    /// the original in place and changes the original's mode. It returns null from both Undo and
    /// Redo, so it reports no selection.
    /// </summary>
    internal class ChangeEmbeddedObjectAction : AbstractAction
    {
        private int _nProjectHandle;
        private Guid _guidObjOriginal;
        private Guid _guidObjNew;
        private string _stNameOriginal;
        private string _stProposedBaseName;
        private bool _bDuplicate;
        private Guid _guidParent;
        private EmbeddedChangeMode _mode;

        public ChangeEmbeddedObjectAction(SFCEditor editor, IMetaObjectStub mosObject, Guid guidParent, string stProposedBaseName, bool bDuplicate, EmbeddedChangeMode mode, bool bSelection)
            : base(editor, bSelection)
        {
            _nProjectHandle = mosObject.ProjectHandle;
            _guidObjOriginal = mosObject.ObjectGuid;
            _stNameOriginal = mosObject.Name;
            // No copy is made without duplication, so the new GUID stays empty.
            _guidObjNew = bDuplicate ? Guid.NewGuid() : Guid.Empty;
            _stProposedBaseName = stProposedBaseName;
            _guidParent = guidParent;
            _bDuplicate = bDuplicate;
            _mode = mode;
        }

        public override string Description
        {
            get { return String.Empty; }
        }

        /// <summary>
        /// Opens the object for modification and sets Deep on its duplication-mode property,
        /// creating the property first if it is missing. Only action and transition objects are
        /// changed. Any other object is handed back with modified false. A missing object is a
        /// silent no-op.
        /// </summary>
        private void SetEmbeddedPropertry(Guid guidObj, bool bSet)
        {
            IMetaObject metaObj = null;
            bool bModified = false;
            try
            {
                metaObj = APEnvironment.ObjectMgr.GetObjectToModify(_nProjectHandle, guidObj);
                if (metaObj == null)
                {
                    return;
                }
                if (metaObj.Object is IActionObject)
                {
                    IActionObjectDuplicationModeProperty prop = metaObj.GetProperty(Common.GUID_ACTION_DUPLICATION_MODE_PROPERTY) as IActionObjectDuplicationModeProperty;
                    if (prop == null)
                    {
                        prop = APEnvironment.CreateEmbeddedActionProperty();
                        metaObj.AddProperty(prop);
                    }
                    prop.Deep = bSet;
                    bModified = true;
                }
                else if (metaObj.Object is ITransitionObject)
                {
                    ITransitionObjectDuplicationModeProperty prop = metaObj.GetProperty(Common.GUID_TRANSITION_DUPLICATION_MODE_PROPERTY) as ITransitionObjectDuplicationModeProperty;
                    if (prop == null)
                    {
                        prop = APEnvironment.CreateEmbeddedTransitionProperty();
                        metaObj.AddProperty(prop);
                    }
                    prop.Deep = bSet;
                    bModified = true;
                }
            }
            finally
            {
                if (metaObj != null)
                {
                    APEnvironment.ObjectMgr.SetObject(metaObj, bModified, null);
                }
            }
        }

        /// <summary>
        /// Same lookup as SetEmbeddedPropertry, but flips Deep instead of setting it. Because a
        /// second toggle reverses the first, Undo can reuse this in Toggle mode.
        /// </summary>
        private void ToggleEmbedded(Guid guidObj)
        {
            IMetaObject metaObj = null;
            bool bModified = false;
            try
            {
                 metaObj = APEnvironment.ObjectMgr.GetObjectToModify(_nProjectHandle, guidObj);
                if (metaObj == null)
                {
                    return;
                }
                if (metaObj.Object is IActionObject)
                {
                    IActionObjectDuplicationModeProperty prop = metaObj.GetProperty(Common.GUID_ACTION_DUPLICATION_MODE_PROPERTY) as IActionObjectDuplicationModeProperty;
                    if (prop == null)
                    {
                        prop = APEnvironment.CreateEmbeddedActionProperty();
                        metaObj.AddProperty(prop);
                    }
                    prop.Deep = !prop.Deep;
                    bModified = true;
                }
                else if (metaObj.Object is ITransitionObject)
                {
                    ITransitionObjectDuplicationModeProperty prop = metaObj.GetProperty(Common.GUID_TRANSITION_DUPLICATION_MODE_PROPERTY) as ITransitionObjectDuplicationModeProperty;
                    if (prop == null)
                    {
                        prop = APEnvironment.CreateEmbeddedTransitionProperty();
                        metaObj.AddProperty(prop);
                    }
                    prop.Deep = !prop.Deep;
                    bModified = true;
                }
            }
            finally
            {
                if (metaObj != null)
                {
                    APEnvironment.ObjectMgr.SetObject(metaObj, bModified, null);
                }
            }
        }

        /// <summary>
        /// With duplication, undo only removes the copy, since the original was never changed.
        /// Otherwise it restores the original name and applies the opposite mode: Set writes false,
        /// Remove writes true, and Toggle flips again.
        /// </summary>
        public override LList<long> Undo(bool bUpdate)
        {
            if (_bDuplicate)
            {
                if (APEnvironment.ObjectMgr.ExistsObject(_nProjectHandle, _guidObjNew))
                {
                    APEnvironment.ObjectMgr.RemoveObject(_nProjectHandle, _guidObjNew);
                }
            }
            else
            {
                APEnvironment.ObjectMgr.RenameObject(_nProjectHandle, _guidObjOriginal, _stNameOriginal);
                switch (_mode)
                {
                    case EmbeddedChangeMode.Set:
                        SetEmbeddedPropertry(_guidObjOriginal, false);
                        break;
                    case EmbeddedChangeMode.Remove:
                        SetEmbeddedPropertry(_guidObjOriginal, true);
                        break;
                    case EmbeddedChangeMode.Toggle:
                        ToggleEmbedded(_guidObjOriginal);
                        break;
                }
            }
            return null;
        }

        /// <summary>
        /// The mode is applied in the finally block, so the copy's duplication mode is set even if
        /// copying its properties throws.
        /// </summary>
        public override LList<long> Redo(bool bUpdate)
        {
            if (_bDuplicate)
            {
                IMetaObject metaObject = APEnvironment.ObjectMgr.GetObjectToRead(_nProjectHandle, _guidObjOriginal);
                IObjectProperty[] properties = metaObject.Properties;
                IObject obj = metaObject.Object;
                // The copy reuses the original's object and properties under the proposed name and
                // a GUID of its own, the same on every redo, so later actions that refer to the copy
                // find it again.
                _guidObjNew = APEnvironment.ObjectMgr.AddObject(_nProjectHandle, _guidParent, _guidObjNew, obj, _stProposedBaseName, -1);
                IMetaObject copiedMeta = APEnvironment.ObjectMgr.GetObjectToModify(_nProjectHandle, _guidObjNew);
                try
                {
                    foreach (IObjectProperty prop in properties)
                    {
                        copiedMeta.AddProperty(prop);
                    }
                }
                finally
                {
                    if (copiedMeta != null && copiedMeta.IsToModify)
                    {
                        APEnvironment.ObjectMgr.SetObject(copiedMeta, true, null);
                    }
                    switch (_mode)
                    {
                        case EmbeddedChangeMode.Set:
                            SetEmbeddedPropertry(_guidObjNew, true);
                            break;
                        case EmbeddedChangeMode.Remove:
                            SetEmbeddedPropertry(_guidObjNew, false);
                            break;
                        case EmbeddedChangeMode.Toggle:
                            ToggleEmbedded(_guidObjNew);
                            break;
                    }
                }
            }
            else
            {
                // In-place change: rename the original and apply the mode to it. The new GUID is
                // cleared because no copy exists.
                APEnvironment.ObjectMgr.RenameObject(_nProjectHandle, _guidObjOriginal, _stProposedBaseName);
                _guidObjNew = Guid.Empty;
                switch (_mode)
                {
                    case EmbeddedChangeMode.Set:
                        SetEmbeddedPropertry(_guidObjOriginal, true);
                        break;
                    case EmbeddedChangeMode.Remove:
                        SetEmbeddedPropertry(_guidObjOriginal, false);
                        break;
                    case EmbeddedChangeMode.Toggle:
                        ToggleEmbedded(_guidObjOriginal);
                        break;
                }
            }
            return null;
        }
    }
}
