// Stand-in for the absent host framework: the comparers of chart elements and of their attributes.
using System;
using System.Linq;
using System.Text;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.SFCObject;

namespace PELTELOR.ElreVia.ProjectCompare
{
	/// <summary>
	/// Compares chart elements: elements of one class are comparable; they are equal where their
	/// own attributes are (the elements inside them are rows of their own).
	/// </summary>
	[TypeGuid("{A3F1C9D2-6B4E-4E0A-9C57-1D2B8E6F4A13}")]
	public class SFCElementsComparer : IDiffComparer
	{
		/// <summary>
		/// True where both are elements of one class.
		/// </summary>
		public bool AreComparable(object left, object right)
		{
			return left is ISFCElement && right is ISFCElement && left.GetType() == right.GetType();
		}

		/// <summary>
		/// True where both are elements of one class with equal attributes.
		/// </summary>
		public bool AreEqual(object left, object right, bool bIgnoreWhitespace, bool bIgnoreComments, bool bIgnoreAllWhitespace)
		{
			if (!AreComparable(left, right))
				return false;
			ISFCAttribute[] leftAttributes = Relevant(((ISFCElement)left).Attributes, bIgnoreComments);
			ISFCAttribute[] rightAttributes = Relevant(((ISFCElement)right).Attributes, bIgnoreComments);
			return leftAttributes.Length == rightAttributes.Length
				&& leftAttributes.All(a => rightAttributes.Any(b => SFCAttributesComparer.AreEqualAttributes(a, b, bIgnoreWhitespace, bIgnoreAllWhitespace)));
		}

		private static ISFCAttribute[] Relevant(ISFCAttribute[] attributes, bool bIgnoreComments)
		{
			return (attributes ?? new ISFCAttribute[0]).Where(a => !bIgnoreComments || a.AttributeId != SFCAttributeCatalog.COMMENT).ToArray();
		}
	}

	/// <summary>
	/// Compares attributes: attributes with one id are comparable; they are equal where their
	/// values are.
	/// </summary>
	[TypeGuid("{7C2E5B18-0F3D-4A96-8E41-B5D93A0C6E27}")]
	public class SFCAttributesComparer : IDiffComparer
	{
		/// <summary>
		/// True where both are attributes with one id.
		/// </summary>
		public bool AreComparable(object left, object right)
		{
			ISFCAttribute leftAttribute = left as ISFCAttribute;
			ISFCAttribute rightAttribute = right as ISFCAttribute;
			return leftAttribute != null && rightAttribute != null && leftAttribute.AttributeId == rightAttribute.AttributeId;
		}

		/// <summary>
		/// True where both are attributes with one id and equal values (comments always, where ignored).
		/// </summary>
		public bool AreEqual(object left, object right, bool bIgnoreWhitespace, bool bIgnoreComments, bool bIgnoreAllWhitespace)
		{
			if (!AreComparable(left, right))
				return false;
			if (bIgnoreComments && ((ISFCAttribute)left).AttributeId == SFCAttributeCatalog.COMMENT)
				return true;
			return AreEqualAttributes((ISFCAttribute)left, (ISFCAttribute)right, bIgnoreWhitespace, bIgnoreAllWhitespace);
		}

		/// <summary>
		/// True where the attributes have one id and equal values: with bIgnoreAllWhitespace
		/// compared without any white space, with bIgnoreWhitespace with runs of it as one blank
		/// and none at the ends.
		/// </summary>
		internal static bool AreEqualAttributes(ISFCAttribute left, ISFCAttribute right, bool bIgnoreWhitespace, bool bIgnoreAllWhitespace)
		{
			if (left.AttributeId != right.AttributeId)
				return false;
			return string.Equals(Normalize(left.Value.Value, bIgnoreWhitespace, bIgnoreAllWhitespace), Normalize(right.Value.Value, bIgnoreWhitespace, bIgnoreAllWhitespace), StringComparison.Ordinal);
		}

		private static string Normalize(string stValue, bool bIgnoreWhitespace, bool bIgnoreAllWhitespace)
		{
			if (!bIgnoreWhitespace && !bIgnoreAllWhitespace)
				return stValue ?? string.Empty;
			StringBuilder sb = new StringBuilder();
			bool bBlank = false;
			foreach (char ch in (stValue ?? string.Empty).Trim())
			{
				if (char.IsWhiteSpace(ch))
					bBlank = true;
				else
				{
					if (bBlank && !bIgnoreAllWhitespace)
						sb.Append(' ');
					bBlank = false;
					sb.Append(ch);
				}
			}
			return sb.ToString();
		}
	}
}
