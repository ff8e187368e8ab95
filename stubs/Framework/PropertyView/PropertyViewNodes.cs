// Stand-in for the absent host framework: the nodes of the property view and their factory.
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.PropertyView
{
	/// <summary>
	/// A category or property node.
	/// </summary>
	internal class PropertyViewNodeItem : IPropertyViewNodeItem
	{
		private Guid _guidId;
		private string _stName;
		private object _value;
		private bool _bCategory;
		private List<IPropertyViewNodeItem> _children = new List<IPropertyViewNodeItem>();

		/// <summary>
		/// Creates a category (bCategory) or a property node.
		/// </summary>
		public PropertyViewNodeItem(Guid guidId, string stName, object value, bool bCategory)
		{
			_guidId = guidId;
			_stName = stName ?? string.Empty;
			_value = value;
			_bCategory = bCategory;
		}

		/// <summary>
		/// The property's id; Guid.Empty for a category.
		/// </summary>
		public Guid Id
		{
			get { return _guidId; }
		}

		/// <summary>
		/// The text of the name column.
		/// </summary>
		public string Name
		{
			get { return _stName; }
		}

		/// <summary>
		/// The value; null for a category.
		/// </summary>
		public object Value
		{
			get { return _value; }
		}

		/// <summary>
		/// True for a category.
		/// </summary>
		public bool IsCategory
		{
			get { return _bCategory; }
		}

		/// <summary>
		/// Makes the value's editor, or null.
		/// </summary>
		public IPropertyViewEditorFactory EditorFactory { get; set; }

		/// <summary>
		/// Makes the value's renderer, or null.
		/// </summary>
		public IPropertyViewRendererFactory RendererFactory { get; set; }

		/// <summary>
		/// The choices of the value, or null.
		/// </summary>
		public IPropertyViewObjectWrapper ObjectWrapper { get; set; }

		/// <summary>
		/// What the content keeps with the node.
		/// </summary>
		public object Tag { get; set; }

		/// <summary>
		/// The nodes below.
		/// </summary>
		public IPropertyViewNodeItem[] Children
		{
			get { return _children.ToArray(); }
		}

		/// <summary>
		/// Appends a node below this one.
		/// </summary>
		public void AddChild(IPropertyViewNodeItem child)
		{
			_children.Add(child);
		}
	}

	/// <summary>
	/// Makes the nodes of the property view.
	/// </summary>
	[TypeGuid("{3F1B7C52-9A84-4E06-B2D1-6C8E5A0F4B97}")]
	internal class PropertyViewNodeItemFactory : IPropertyViewNodeItemFactory
	{
		/// <summary>
		/// A category node.
		/// </summary>
		public IPropertyViewNodeItem CreateCategoryNode(string stTitle)
		{
			return new PropertyViewNodeItem(Guid.Empty, stTitle, null, true);
		}

		/// <summary>
		/// A property node.
		/// </summary>
		public IPropertyViewNodeItem CreatePropertyNode(Guid id, string stName, object value)
		{
			return new PropertyViewNodeItem(id, stName, value, false);
		}
	}
}
