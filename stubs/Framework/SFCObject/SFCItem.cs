// Stand-in for the absent host framework: the chart items (ids) and attributes.
using System;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.InputAssistant;

namespace PELTELOR.ElreVia.SFCObject
{
	/// <summary>
	/// Base of everything in a chart that has an id. A clone keeps the ids.
	/// </summary>
	public abstract class SFCItem : GenericObject2, ISFCItem
	{
		/// <summary>
		/// The id that names no item.
		/// </summary>
		public const long ID_VOID = -1;

		[DefaultSerialization("Id")]
		private long _lId = ID_VOID;

		[DefaultSerialization("IdParent")]
		private long _lIdParent = ID_VOID;

		/// <summary>
		/// The id, unique within the chart.
		/// </summary>
		public long Id
		{
			get { return _lId; }
		}

		/// <summary>
		/// The id of the containing element.
		/// </summary>
		public long IdParent
		{
			get { return _lIdParent; }
		}

		/// <summary>
		/// The id that names no item.
		/// </summary>
		public long IDVOID
		{
			get { return ID_VOID; }
		}

		/// <summary>
		/// The input assistant categories of the item: null, no restriction.
		/// </summary>
		public virtual IInputAssistantCategory[] InputAssistantCategories
		{
			get { return null; }
		}

		/// <summary>
		/// Sets the id.
		/// </summary>
		internal void SetId(long lId)
		{
			_lId = lId;
		}

		/// <summary>
		/// Sets the id of the containing element.
		/// </summary>
		internal void SetIdParent(long lIdParent)
		{
			_lIdParent = lIdParent;
		}

		/// <summary>
		/// The first identifier of the text (leading blanks skipped), or "" where the text does not start with one.
		/// </summary>
		internal static string FirstIdentifier(string st)
		{
			if (st == null)
				return string.Empty;
			int nStart = 0;
			while (nStart < st.Length && char.IsWhiteSpace(st[nStart]))
				nStart++;
			if (nStart >= st.Length || !(char.IsLetter(st[nStart]) || st[nStart] == '_'))
				return string.Empty;
			int nEnd = nStart;
			while (nEnd < st.Length && (char.IsLetterOrDigit(st[nEnd]) || st[nEnd] == '_'))
				nEnd++;
			return st.Substring(nStart, nEnd - nStart);
		}
	}

	/// <summary>
	/// The text value of an attribute.
	/// </summary>
	[TypeGuid("{A288CDC7-723B-4BBD-9DBF-E3A507B138CB}")]
	public class SFCAttributeValue : GenericObject2, ISFCAttributeValue
	{
		[DefaultSerialization("Value")]
		private string _stValue = string.Empty;

		/// <summary>
		/// An empty value.
		/// </summary>
		public SFCAttributeValue()
		{
		}

		/// <summary>
		/// A value holding the text.
		/// </summary>
		public SFCAttributeValue(string stValue)
		{
			Value = stValue;
		}

		/// <summary>
		/// The stored text; null is stored as "".
		/// </summary>
		public string Value
		{
			get { return _stValue ?? string.Empty; }
			set { _stValue = value ?? string.Empty; }
		}

		/// <summary>
		/// The text as shown: the stored text.
		/// </summary>
		public string SymbolicValue
		{
			get { return Value; }
		}

		/// <summary>
		/// The stored text.
		/// </summary>
		public override string ToString()
		{
			return Value;
		}
	}

	/// <summary>
	/// An attribute of an element: its attribute id and text value.
	/// </summary>
	[TypeGuid("{9AE93147-D32C-44A9-8934-F06364EC0ECE}")]
	public class SFCAttribute : SFCItem, ISFCAttribute
	{
		[DefaultSerialization("AttributeId")]
		private Guid _guidAttributeId;

		[DefaultSerialization("Value"), DefaultDuplication(DuplicationMethod.Deep)]
		private SFCAttributeValue _value = new SFCAttributeValue();

		/// <summary>
		/// An attribute without id and value (for the archive).
		/// </summary>
		public SFCAttribute()
		{
		}

		/// <summary>
		/// An attribute with the given attribute id and text.
		/// </summary>
		public SFCAttribute(Guid attributeId, string stValue)
		{
			_guidAttributeId = attributeId;
			_value = new SFCAttributeValue(stValue);
		}

		/// <summary>
		/// Which attribute this is.
		/// </summary>
		public Guid AttributeId
		{
			get { return _guidAttributeId; }
		}

		/// <summary>
		/// The value.
		/// </summary>
		public ISFCAttributeValue Value
		{
			get { return _value; }
		}
	}
}
