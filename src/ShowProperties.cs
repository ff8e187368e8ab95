/*
 * Nodes for the tree that chooses which attribute names and values are shown. Class nodes carry an
 * icon and a class name, category nodes group rows, and attribute nodes expose two checkbox
 * columns. Attribute nodes hold edits in memory and find their class by walking up through their
 * parents. Flush, called on any node, recurses through its children and writes each pending
 * attribute flag through OptionsHelper. Adding a child raises an insertion event on the shared
 * model, and changing a checkbox raises a change event.
 */
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Utilities;
using System;
using System.Drawing;

namespace PELTELOR.ElreVia.SFCEditor
{
   #region class AbstractShowPropertyNode
   //---------------------------------------------------------
   internal abstract class AbstractShowPropertyNode : ITreeTableNode
   {
      #region constructor
      /// <summary>
      /// The model is shared by all nodes and receives their events. The parent is null for the
      /// root.
      /// </summary>
      public AbstractShowPropertyNode(ShowPropertiesTreeModel model, AbstractShowPropertyNode parent, string stDisplayName)
      {
         _model = model;
         _parent = parent;
         _stDisplayName = stDisplayName;
      }
      #endregion
      public abstract bool IsCategory { get; }
      /// <summary>
      /// Returns the class of the nearest ancestor that has one; ClassNode overrides this to return
      /// its own. For an attribute under a category under a class node "C", the category asks the
      /// class node, so the result is "C". With no class node above, the result is null.
      /// </summary>
      public virtual string Class
      {
         get
         {
            AbstractShowPropertyNode parent = _parent;
            string stClass = null;
            // The ancestor's own Class already searches further up, so the loop keeps going only
            // when that search also found nothing.
            while (null != parent && null == stClass)
            {
               stClass = parent.Class;
               parent = parent.Parent as AbstractShowPropertyNode;
            }
            return stClass;
         }
      }
      #region public methods
      //---------------------------------------------------------
      /// <summary>
      /// AbstractShowPropertyNode
      /// </summary>
      public void AddChild(AbstractShowPropertyNode childNode)
      {
         if(childNode == null)
            throw new ArgumentNullException("childNode");
         _childNodes.Add(childNode);
         // The child was appended at the end, so its index is Count - 1.
         int nInsertionIndex = _childNodes.Count - 1;
         // Raised after the list update, so handlers already see the new child.
         _model.RaiseInserted(new TreeTableModelEventArgs(this, nInsertionIndex, childNode));
      }

      #endregion
      #region ITreeTableNode Members
      //---------------------------------------------------------
      /// <summary>
      /// AbstractShowPropertyNode
      /// </summary>
      public bool HasChildren
      {
         get{return _childNodes.Count > 0;}
      }
      //---------------------------------------------------------
      /// <summary>
      /// AbstractShowPropertyNode
      /// </summary>
      public int ChildCount
      {
         get { return _childNodes.Count; }
      }
      //---------------------------------------------------------
      /// <summary>
      /// AbstractShowPropertyNode
      /// </summary>
      public ITreeTableNode GetChild(int nIndex)
      {
         return _childNodes[nIndex];
      }
      //---------------------------------------------------------
      public ITreeTableNode Parent
      {
         get { return _parent; }
      }
      //---------------------------------------------------------
      /// <summary>
      /// AbstractShowPropertyNode
      /// </summary>
      public int GetIndex(ITreeTableNode node)
      {
         // Gives -1 for a node that is not a direct child.
         return _childNodes.IndexOf(node);
      }
      //---------------------------------------------------------
      /// <summary>
      /// AbstractShowPropertyNode
      /// </summary>
      public void SwapChildren(int nIndex1, int nIndex2)
      {
         // Reorders the list without raising any model event.
         ITreeTableNode node = _childNodes[nIndex1];
         _childNodes[nIndex1] = _childNodes[nIndex2];
         _childNodes[nIndex2] = node;
      }
      //---------------------------------------------------------
      public virtual bool IsEditable(int nColumnIndex)
      {
         return false;
      }
      //---------------------------------------------------------
      public virtual object GetValue(int nColumnIndex)
      {
         // Defaults for rows without their own checkboxes. The name column gets a label without an
         // icon. Both checkbox columns get unchecked, hidden data, so only the category shading is
         // drawn. Other columns get an empty string.
         switch (nColumnIndex)
         {
            case ShowPropertiesTreeModel.COLIDX_NAME:
               return new MyIconLabelTreeTableViewCellData(null, this._stDisplayName,this.IsCategory);
            case ShowPropertiesTreeModel.COLIDX_SHOWVALUE:
               return new MyCheckBoxTreeTableViewCellData(false, true, this.IsCategory);
            case ShowPropertiesTreeModel.COLIDX_SHOWNAME:
               return new MyCheckBoxTreeTableViewCellData(false, true, this.IsCategory);
            default:
               return string.Empty;
         }
      }
      public virtual void SetValue(int nColumnIndex, object value)
      {
      }
      #endregion
      /// <summary>
      /// The base class only recurses; AttributeNode is the node that writes options.
      /// </summary>
      public virtual void Flush()
      {
         foreach (ITreeTableNode childNode in _childNodes)
            ((AbstractShowPropertyNode)childNode).Flush();
      }
      protected ShowPropertiesTreeModel                        _model;
      protected AbstractShowPropertyNode                       _parent;
      protected string                                  _stDisplayName;

      /// <summary>
      /// Children in display order; the indices here are the ones reported to the model and used by
      /// GetChild.
      /// </summary>
      private LList<ITreeTableNode>                    _childNodes  = new LList<ITreeTableNode>();
   }
   #endregion

   /// <summary>
   /// The only node type that supplies its own Class and an icon; that icon makes the renderer draw
   /// its name bold.
   /// </summary>
   internal class ClassNode : AbstractShowPropertyNode
   {
      public ClassNode(ShowPropertiesTreeModel model,
         AbstractShowPropertyNode parent, string stDisplayName, string stClass, Image image)
         : base(model, parent, stDisplayName)
      {
         _stClass = stClass;
         _image = image;
      }
      public override bool IsCategory
      {
         get { return false; }
      }
      public override object GetValue(int nColumnIndex)
      {
         if (nColumnIndex == ShowPropertiesTreeModel.COLIDX_NAME)
            return new MyIconLabelTreeTableViewCellData(this._image, this._stDisplayName, this.IsCategory);
         else
            return base.GetValue(nColumnIndex);
      }
      public override string Class
      {
         get{return _stClass;}
      }
      protected string _stClass;
      protected Image      _image;
   }

   /// <summary>
   /// IsCategory makes every cell of this row shaded and its checkboxes hidden.
   /// </summary>
   internal class CategoryNode : AbstractShowPropertyNode
   {
      public CategoryNode(ShowPropertiesTreeModel model, AbstractShowPropertyNode parent, string stDisplayName)
         : base(model, parent, stDisplayName)
      {
      }

      public override bool IsCategory
      {
         get { return true; }
      }
   }


   internal class AttributeNode : AbstractShowPropertyNode
   {
      public AttributeNode(ShowPropertiesTreeModel model,
         AbstractShowPropertyNode parent, string stDisplayName, Guid attributeGuid)
         : base(model, parent, stDisplayName)
      {
         _attributeGuid = attributeGuid;
      }

      /// <summary>
      /// Only the two checkbox columns accept edits; the name column is read-only.
      /// </summary>
      public override bool IsEditable(int nColumnIndex)
         {
         switch (nColumnIndex)
            {
            case ShowPropertiesTreeModel.COLIDX_SHOWVALUE:
            case ShowPropertiesTreeModel.COLIDX_SHOWNAME:
               return true;
            default:
               return false;
         }
      }

      #region overrides
      //---------------------------------------------------------
      public override bool IsCategory
      {
         get
         {
            return false;
         }
      }
      //---------------------------------------------------------
      public override void Flush()
      {
         // Writes only flags changed since the last flush, then clears the marks so later reads
         // return the stored options again.
         if (_bShowNameModified)
            OptionsHelper.SetShowPropertyName(this.Class, _attributeGuid, _bShowName);
         _bShowNameModified = false;

         if (_bShowValueModified)
            OptionsHelper.SetShowPropertyValue(this.Class, _attributeGuid, _bShowValue);
         _bShowValueModified = false;
         
      }
      //---------------------------------------------------------
      public override object GetValue(int nColumnIndex)
      {
         switch(nColumnIndex)
         {
         // Hidden is false so the checkbox is drawn, and the state shows pending edits before
         // stored values.
         case ShowPropertiesTreeModel.COLIDX_SHOWVALUE: return new MyCheckBoxTreeTableViewCellData(this.ShowValue, false, this.IsCategory);
         case ShowPropertiesTreeModel.COLIDX_SHOWNAME: return new MyCheckBoxTreeTableViewCellData(this.ShowName, false, this.IsCategory);
         default: return base.GetValue(nColumnIndex);
         }
      }
      //---------------------------------------------------------
      public override void SetValue(int nColumnIndex, object value)
      {
         bool bChanged = false;
         switch (nColumnIndex)
         {
            // The value must be checkbox data, such as the editor's AcceptEdit returns, because
            // Checked is read from it directly.
            case ShowPropertiesTreeModel.COLIDX_SHOWVALUE: this.ShowValue = (value as MyCheckBoxTreeTableViewCellData).Checked;
               bChanged = true;
               break;
            case ShowPropertiesTreeModel.COLIDX_SHOWNAME: this.ShowName = (value as MyCheckBoxTreeTableViewCellData).Checked;
               bChanged = true;
               break;
            default:
               base.SetValue(nColumnIndex, value);
               break;
         }

         // The change event lets the view redraw the row, which matters because the show-name
         // box's enabled look depends on the show-value box.
         if (bChanged)
            _model.RaiseChanged(this);
      }
      //---------------------------------------------------------
      #endregion


      private bool ShowName
      {
         get
         {
            // A pending edit wins; otherwise the stored option for this class and attribute is
            // read.
            if (_bShowNameModified)
               return _bShowName;
            else
               return OptionsHelper.GetShowPropertyName(this.Class, _attributeGuid);
         }
         set
         {
            // Only marks the change; nothing is persisted until Flush.
            _bShowName = value;
            _bShowNameModified = true;
         }
      }
      private bool ShowValue
      {
         get
         {
            if (_bShowValueModified)
               return _bShowValue;
            else
               return OptionsHelper.GetShowPropertyValue(this.Class, _attributeGuid);
         }
         set
         {
            // Only marks the change; nothing is persisted until Flush.
            _bShowValue = value;
            _bShowValueModified = true;
         }
      }

      protected Guid                         _attributeGuid;
      /// <summary>
      /// Each flag has a matching modified mark. While a mark is false, the value field is ignored
      /// and the option is read instead.
      /// </summary>
      protected bool                         _bShowName = false,
                                             _bShowNameModified = false,
                                             _bShowValue = false,
                                             _bShowValueModified = false;
   }
}
