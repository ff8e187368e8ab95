// Stand-in for the absent host framework: the chart (SFC implementation object) that holds the root segment and hands out ids.
using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.SFCObject
{
	/// <summary>
	/// A chart: the root segment and everything below it. Ids are unique within the chart: an element put into it
	/// keeps its ids unless they are void or already taken, else it gets new ones from the chart's counter.
	/// </summary>
	[TypeGuid("{9EA42106-5584-41AC-AB01-5A56E881972D}")]
	public class SFCImplementationObject : GenericObject2, ISFCImplementationObject2
	{
		[DefaultSerialization("Root"), DefaultDuplication(DuplicationMethod.Deep)]
		private SFCSegment _root;

		[DefaultSerialization("NextId")]
		private long _lNextId;

		[DefaultSerialization("ChartGuid")]
		private Guid _guidChart;

		[DefaultSerialization("CalcActiveTransOnly")]
		private bool _bCalcActiveTransOnly;

		private IObject _ownerObject;

		/// <summary>
		/// A chart with an empty root segment.
		/// </summary>
		public SFCImplementationObject()
		{
			_root = new SFCSegment();
			_root.SetId(0);
			_lNextId = 1;
			_guidChart = Guid.NewGuid();
		}

		/// <summary>
		/// The top-level segment.
		/// </summary>
		public ISFCSegment Root
		{
			get { return LinkedRoot; }
		}

		/// <summary>
		/// The id that names no item.
		/// </summary>
		public long IDVOID
		{
			get { return SFCItem.ID_VOID; }
		}

		/// <summary>
		/// The POU or action whose implementation this is, or null.
		/// </summary>
		public IObject OwnerObject
		{
			get { return _ownerObject; }
			set { _ownerObject = value; }
		}

		/// <summary>
		/// True where online only the transitions after active steps are evaluated.
		/// </summary>
		public bool CalcActiveTransOnly
		{
			get { return _bCalcActiveTransOnly; }
			set { _bCalcActiveTransOnly = value; }
		}

		/// <summary>
		/// The element with the id, or the element that holds the attribute with the id; null where none.
		/// </summary>
		public ISFCElement GetElement(long lId)
		{
			ISFCItem item;
			return Find(lId, out item);
		}

		/// <summary>
		/// The element of the chart with the item's id or holding the item; null where none.
		/// </summary>
		public ISFCElement GetElement(ISFCItem item)
		{
			return item != null ? GetElement(item.Id) : null;
		}

		/// <summary>
		/// The element or attribute with the id, or null.
		/// </summary>
		public ISFCItem FindItem(long lId)
		{
			ISFCItem item;
			Find(lId, out item);
			return item;
		}

		/// <summary>
		/// The description of the attribute, or null.
		/// </summary>
		public ISFCAttributeDescription GetAttributeDescription(Guid attributeId)
		{
			return SFCAttributeCatalog.GetDescription(attributeId);
		}

		/// <summary>
		/// The category, or null (also for <see cref="Guid.Empty"/>).
		/// </summary>
		public ISFCAttributeCategory GetCategory(Guid categoryId)
		{
			return SFCAttributeCatalog.GetCategory(categoryId);
		}

		/// <summary>
		/// The prefix (where not empty) and the names of the macros enclosing the element, outermost first (the
		/// element's own name where it is a macro), joined by the separator.
		/// </summary>
		public string GetElementPath(ISFCElement element, string stPrefix, string stSeparator)
		{
			LList<string> names = new LList<string>();
			ISFCElement current = element != null ? GetElement(element.Id) : null;
			while (current != null)
			{
				if (current is ISFCMacro)
					names.Insert(0, current.Name != null ? current.Name.Value.Value : string.Empty);
				current = GetElement(current.IdParent);
			}
			if (!string.IsNullOrEmpty(stPrefix))
				names.Insert(0, stPrefix);
			return string.Join(stSeparator ?? string.Empty, names);
		}

		/// <summary>
		/// Identifies the chart through copies and clones (a new chart gets a new guid).
		/// </summary>
		internal Guid ChartGuid
		{
			get { return _guidChart; }
		}

		/// <summary>
		/// The root, with every element of the chart knowing the chart (after a clone or a read from an archive the
		/// elements do not yet).
		/// </summary>
		private SFCSegment LinkedRoot
		{
			get
			{
				if (_root.Owner != this)
					Walk(_root, e => { e.Owner = this; return true; });
				return _root;
			}
		}

		/// <summary>
		/// Makes an element just put into a container of this chart part of it: gives it and everything below fresh
		/// ids where theirs are void or taken, and sets the parent ids and the chart.
		/// </summary>
		internal void Attach(SFCElement element)
		{
			HashSet<long> used = new HashSet<long>();
			Walk(LinkedRoot, e =>
			{
				used.Add(e.Id);
				foreach (SFCAttribute attribute in e.AttributeItems)
					used.Add(attribute.Id);
				return true;
			}, element);

			// Ids of the new part that are free are kept (undo puts elements back under their old ids); the rest
			// are renumbered.
			LList<SFCItem> renumber = new LList<SFCItem>();
			Walk(element, e =>
			{
				KeepOrRenumber(e, used, renumber);
				foreach (SFCAttribute attribute in e.AttributeItems)
					KeepOrRenumber(attribute, used, renumber);
				return true;
			});
			foreach (SFCItem item in renumber)
			{
				while (used.Contains(_lNextId) || _lNextId == SFCItem.ID_VOID)
					_lNextId++;
				item.SetId(_lNextId);
				used.Add(_lNextId);
			}
			SetParents(element);
		}

		/// <summary>
		/// Marks an element taken out of its chart as belonging to none.
		/// </summary>
		internal static void Detach(SFCElement element)
		{
			Walk(element, e => { e.Owner = null; return true; });
		}

		/// <summary>
		/// The element with the id or holding the attribute with the id, and in item the element or the attribute;
		/// null where none.
		/// </summary>
		private SFCElement Find(long lId, out ISFCItem item)
		{
			ISFCItem found = null;
			SFCElement holder = null;
			if (lId != SFCItem.ID_VOID)
			{
				Walk(LinkedRoot, e =>
				{
					found = e.Id == lId ? e : (ISFCItem)e.AttributeItems.FirstOrDefault(a => a.Id == lId);
					holder = found != null ? e : null;
					return found == null;
				});
			}
			item = found;
			return holder;
		}

		private void KeepOrRenumber(SFCItem item, HashSet<long> used, LList<SFCItem> renumber)
		{
			if (item.Id == SFCItem.ID_VOID || used.Contains(item.Id))
				renumber.Add(item);
			else
				used.Add(item.Id);
		}

		/// <summary>
		/// Sets the parent ids of the element's attributes and children, and the chart, all the way down.
		/// </summary>
		private void SetParents(SFCElement element)
		{
			element.Owner = this;
			foreach (SFCAttribute attribute in element.AttributeItems)
				attribute.SetIdParent(element.Id);
			foreach (SFCElement child in element.Children)
			{
				child.SetIdParent(element.Id);
				SetParents(child);
			}
		}

		/// <summary>
		/// Calls the function for the element and everything below it, depth first, until it returns false;
		/// a skipped element is not entered. Returns false where the walk was stopped.
		/// </summary>
		private static bool Walk(SFCElement element, Func<SFCElement, bool> visit, SFCElement skip = null)
		{
			if (element == skip)
				return true;
			if (!visit(element))
				return false;
			foreach (SFCElement child in element.Children)
			{
				if (!Walk(child, visit, skip))
					return false;
			}
			return true;
		}
	}
}
