// Stand-in for the absent host framework: the base of the chart elements and of the containers.
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.InputAssistant;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.SFCObject
{
	/// <summary>
	/// Base of the chart elements: id, attributes, and the chart it belongs to (not stored, not cloned).
	/// </summary>
	public abstract class SFCElement : SFCItem, ISFCElement2
	{
		[DefaultSerialization("Attributes"), DefaultDuplication(DuplicationMethod.Deep)]
		private LList<SFCAttribute> _attributes = new LList<SFCAttribute>();

		private SFCImplementationObject _owner;

		/// <summary>
		/// The attributes in their order.
		/// </summary>
		public ISFCAttribute[] Attributes
		{
			get { return _attributes.ToArray(); }
		}

		/// <summary>
		/// The attribute with the given id, or null.
		/// </summary>
		public ISFCAttribute GetAttribute(Guid attributeId)
		{
			return _attributes.Find(a => a.AttributeId == attributeId);
		}

		/// <summary>
		/// The name attribute, or null.
		/// </summary>
		public ISFCAttribute Name
		{
			get { return GetAttribute(SFCAttributeCatalog.NAME); }
		}

		/// <summary>
		/// The name of the element's run-time variable, or null.
		/// </summary>
		public virtual string VariableName
		{
			get { return null; }
		}

		/// <summary>
		/// The type of the element's run-time variable, or null.
		/// </summary>
		public virtual string GetVariableType(string stNamespace)
		{
			return null;
		}

		/// <summary>
		/// Calls the visitor's method for this element.
		/// </summary>
		public abstract void Accept(ISFCElementVisitor visitor);

		/// <summary>
		/// The input assistant categories that fit an attribute of this element (the element itself stands for its
		/// name), or null where none fit.
		/// </summary>
		public IInputAssistantCategory[] GetInputAssistantCategories(ISFCItem item)
		{
			ISFCAttribute attribute = item as ISFCAttribute;
			if (attribute == null && (item == null || item.Id != Id))
				return null;
			return SFCInputAssistantCategories.Get(this, attribute != null ? attribute.AttributeId : SFCAttributeCatalog.NAME);
		}

		/// <summary>
		/// A deep copy with the same ids, outside any chart.
		/// </summary>
		public override object Clone()
		{
			SFCElement clone = (SFCElement)base.Clone();
			clone._owner = null;
			return clone;
		}

		/// <summary>
		/// The elements directly below this one (arms, segment elements, action associations, a macro's body).
		/// </summary>
		internal virtual IEnumerable<SFCElement> Children
		{
			get { return new SFCElement[0]; }
		}

		/// <summary>
		/// The attribute objects.
		/// </summary>
		internal IEnumerable<SFCAttribute> AttributeItems
		{
			get { return _attributes; }
		}

		/// <summary>
		/// The chart the element is in, or null.
		/// </summary>
		internal SFCImplementationObject Owner
		{
			get { return _owner; }
			set { _owner = value; }
		}

		/// <summary>
		/// Adds an attribute.
		/// </summary>
		internal void AddAttribute(SFCAttribute attribute)
		{
			attribute.SetIdParent(Id);
			_attributes.Add(attribute);
		}

		/// <summary>
		/// The text of the attribute, or "" where the element has none.
		/// </summary>
		internal string GetAttributeText(Guid attributeId)
		{
			ISFCAttribute attribute = GetAttribute(attributeId);
			return attribute != null ? attribute.Value.Value : string.Empty;
		}

		/// <summary>
		/// Casts an element given through an interface to the model's element class.
		/// </summary>
		internal static T ToModel<T>(object element) where T : SFCElement
		{
			T model = element as T;
			if (model == null)
				throw new ArgumentException("The element is not a " + typeof(T).Name + " of this chart model.");
			return model;
		}
	}

	/// <summary>
	/// Base of the elements that hold a list of children (segment, branch, step).
	/// </summary>
	public abstract class SFCContainer : SFCElement, ISFCContainer
	{
		[DefaultSerialization("Children"), DefaultDuplication(DuplicationMethod.Deep)]
		private LList<SFCElement> _children = new LList<SFCElement>();

		/// <summary>
		/// The number of children.
		/// </summary>
		public int Count
		{
			get { return _children.Count; }
		}

		/// <summary>
		/// The child at the index.
		/// </summary>
		public ISFCElement Get(int nIndex)
		{
			return _children[nIndex];
		}

		/// <summary>
		/// The index of the child (the same object, else the one with the same id), or -1.
		/// </summary>
		public int Find(ISFCElement element)
		{
			if (element == null)
				return -1;
			int nIndex = _children.IndexOf(element as SFCElement);
			if (nIndex < 0 && element.Id != ID_VOID)
				nIndex = _children.FindIndex(c => c.Id == element.Id);
			return nIndex;
		}

		/// <summary>
		/// Takes the child at the index out of the chart.
		/// </summary>
		public void Remove(int nIndex)
		{
			SFCElement child = _children[nIndex];
			_children.RemoveAt(nIndex);
			SFCImplementationObject.Detach(child);
		}

		/// <summary>
		/// Takes the child out, if it is one.
		/// </summary>
		public void Remove(ISFCElement element)
		{
			int nIndex = Find(element);
			if (nIndex >= 0)
				Remove(nIndex);
		}

		/// <summary>
		/// The children.
		/// </summary>
		internal override IEnumerable<SFCElement> Children
		{
			get { return _children; }
		}

		/// <summary>
		/// The child at the index, as the given class.
		/// </summary>
		protected T GetChild<T>(int nIndex) where T : class
		{
			return _children[nIndex] as T;
		}

		/// <summary>
		/// Puts a child at the index (the end for -1); in a chart the child and everything below get fresh ids where
		/// theirs are void or taken.
		/// </summary>
		protected void InsertChild(int nIndex, SFCElement child)
		{
			if (nIndex < 0)
				nIndex = _children.Count;
			_children.Insert(nIndex, child);
			child.SetIdParent(Id);
			if (Owner != null)
				Owner.Attach(child);
		}
	}
}
