/*
 * Links a tag type and a Guid to an SFC element, and satisfies the SFC element interfaces with
 * fixed results: attributes and strings are null, ids are -1, Accept does nothing and event
 * subscriptions are ignored. Only the tag type, Guid, linked element and Index hold state. The
 * parameterless constructor leaves the Guid empty and the element null.
 */
using System;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.SFCObject;
using PELTELOR.ElreVia.Utilities;
using PELTELOR.ElreVia.InputAssistant;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.SFCEditor
{
	/// <summary>
	/// An SFC Tag associates a tag type and an identifier with an SFC element.
	/// </summary>
	[StorageVersion("3.4.3.0")]
	[TypeGuid("{4108C974-2073-48be-9DD3-30E29D3C2B21}")]
	public class SFCTag : GenericObject2, ISFCElement
	{
		// Implementation members

		Guid _guid = Guid.Empty;	// unique identifier
		ISFCElement _sfcElement = null;
		SFCTagType _tagType;
		int _nIndex = 0;

		// Construction & Destruction

		/// <summary>
		/// new object
		/// </summary>
		public SFCTag()
		{
		}

		/// <summary>
		/// Index is not set here and stays 0 until assigned.
		/// </summary>
		public SFCTag( SFCTagType tagType, Guid guid, ISFCElement sfcElement )
		{
			_tagType = tagType;
			_guid = guid;
			_sfcElement = sfcElement;
		}

		public SFCTagType TagType
		{
			get { return _tagType; }
		}

		public Guid Guid
		{
			get { return _guid; }
		}

		public int Index
		{
			get { return _nIndex; }
			set { _nIndex = value; }
		}
		#region ISFCElement Members

		public PELTELOR.ElreVia.SFCObject.ISFCAttribute Name
		{
			get
			{
				return null;
			}
		}

		public PELTELOR.ElreVia.SFCObject.ISFCAttribute Comment
		{
			get
			{
				return null;
			}
		}

		public PELTELOR.ElreVia.SFCObject.ISFCAttribute Exclude
		{
			get
			{
				return null;
			}
		}

		public PELTELOR.ElreVia.SFCObject.ISFCAttribute Symbol
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// No visitor method is called, so an SFCElementSeparator adds nothing for a tag.
		/// </summary>
		public void Accept(ISFCElementVisitor sfcvisitor)
		{
		}

		public string VariableName
		{
			get { return null; }
		}

		public string GetVariableType( string stNamespace )
		{
			return null;
		}

		#endregion

		#region ISFCItem Members

		/// <summary>
		/// All three ids return -1 whatever element is linked.
		/// </summary>
		public long Id
		{
			get { return -1; }
		}

		public long IdParent
		{
			get { return -1; }
		}

		public long IDVOID
		{
			get { return -1; }
		}

		/// <summary>
		/// Besides Index, this is the only state that can change after construction.
		/// </summary>
		public ISFCElement Element
		{
			get
			{
				return _sfcElement;
			}
			set
			{
				_sfcElement = value;
			}
		}

		public string GetContentString(ref short nOffset, ref int nLength, bool bWord)
		{
			return null;
		}

		public PELTELOR.ElreVia.InputAssistant.IInputAssistantCategory[] InputAssistantCategories
		{
			get { return null; }
		}

		/// <summary>
		/// Handlers passed here are discarded and never raised.
		/// </summary>
		public event SFCItemIdChangedEventHandler IdChanged
		{
			add {  }
			remove {  }
		}

		#endregion

		#region ISFCAttributeContainer Members

		/// <summary>
		/// Returns null rather than an empty array, so code that enumerates it needs a null check.
		/// </summary>
		public ISFCAttribute[] Attributes
		{
			get { return null; }
		}

		public ISFCAttribute GetAttribute(Guid attribute)
		{
			return null;
		}

		public event SFCAttributeEventHandler AttributeAdded
		{
			add { }
			remove { }
		}

		#endregion
	}
}
