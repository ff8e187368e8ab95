// Stand-in for the absent host framework: the attribute descriptions and categories of the chart elements.
using System;
using System.Collections.Generic;

namespace PELTELOR.ElreVia.SFCObject
{
	/// <summary>
	/// Describes one attribute.
	/// </summary>
	public class SFCAttributeDescription : ISFCAttributeDescription3
	{
		private string _stTitle;
		private Guid _guidCategory;
		private bool _bHidden;
		private bool _bEditorVisibilityHint;
		private bool _bMultiLineEdit;
		private string[] _astEnumValues;

		/// <summary>
		/// Creates a description.
		/// </summary>
		public SFCAttributeDescription(string stTitle, Guid guidCategory, bool bHidden, bool bEditorVisibilityHint, bool bMultiLineEdit, string[] astEnumValues)
		{
			_stTitle = stTitle;
			_guidCategory = guidCategory;
			_bHidden = bHidden;
			_bEditorVisibilityHint = bEditorVisibilityHint;
			_bMultiLineEdit = bMultiLineEdit;
			_astEnumValues = astEnumValues;
		}

		/// <summary>
		/// The title.
		/// </summary>
		public string Title
		{
			get { return _stTitle; }
		}

		/// <summary>
		/// True where the attribute is never shown.
		/// </summary>
		public bool Hidden
		{
			get { return _bHidden; }
		}

		/// <summary>
		/// The category's id.
		/// </summary>
		public Guid ParentCategory
		{
			get { return _guidCategory; }
		}

		/// <summary>
		/// The allowed values, or null for free text.
		/// </summary>
		public string[] EnumValues
		{
			get { return _astEnumValues; }
		}

		/// <summary>
		/// True where the attribute can be shown beside its element.
		/// </summary>
		public bool EditorVisibilityHint
		{
			get { return _bEditorVisibilityHint; }
		}

		/// <summary>
		/// True where the value may span several lines.
		/// </summary>
		public bool MultiLineEdit
		{
			get { return _bMultiLineEdit; }
		}
	}

	/// <summary>
	/// A category of attributes.
	/// </summary>
	public class SFCAttributeCategory : ISFCAttributeCategory
	{
		private Guid _guidId;
		private string _stTitle;

		/// <summary>
		/// Creates a top-level category.
		/// </summary>
		public SFCAttributeCategory(Guid guidId, string stTitle)
		{
			_guidId = guidId;
			_stTitle = stTitle;
		}

		/// <summary>
		/// The id.
		/// </summary>
		public Guid Id
		{
			get { return _guidId; }
		}

		/// <summary>
		/// The title.
		/// </summary>
		public string Title
		{
			get { return _stTitle; }
		}

		/// <summary>
		/// <see cref="Guid.Empty"/>: every category is a top-level one.
		/// </summary>
		public Guid ParentCategory
		{
			get { return Guid.Empty; }
		}
	}

	/// <summary>
	/// The attribute ids, descriptions, categories and defaults of the element classes. Every attribute that is not
	/// hidden has a category, so the options page never asks for the category <see cref="Guid.Empty"/>.
	/// </summary>
	internal static class SFCAttributeCatalog
	{
		// Attribute ids (those the plug-in names itself are the same guids).
		internal static readonly Guid NAME = new Guid("{38391C6D-6D4A-42f8-8EE7-9F45E5ADAFA8}");
		internal static readonly Guid COMMENT = new Guid("{7D894980-AEEA-405c-A0F6-E2B26429C58F}");
		internal static readonly Guid INITSTEP = new Guid("{6844A48E-46C2-4cc8-A185-A478F3B99CC0}");
		internal static readonly Guid PARALLEL = new Guid("{23BDAA98-72EC-41f7-817B-9DEDE5697086}");
		internal static readonly Guid MINTIME = new Guid("{CACF1A68-236E-47c2-B7B1-1CF9199718CB}");
		internal static readonly Guid MAXTIME = new Guid("{B693554C-1B01-4a8d-AFDE-9E3A46F7465D}");
		internal static readonly Guid MAINACTION = new Guid("{700A583F-B4D4-43e4-8C14-629C7CD3BEC8}");
		internal static readonly Guid ENTRYACTION = new Guid("{A6B08BD8-B696-47e3-9CBF-7408B61C9FF8}");
		internal static readonly Guid EXITACTION = new Guid("{A2621E18-7DE3-4ea6-AE6D-89E9E0B7BEFD}");
		internal static readonly Guid EXCLUDE = new Guid("{AFAC3DC2-B661-46C2-B600-B5B170F2D95F}");
		internal static readonly Guid SYMBOL = new Guid("{F26EACC7-FF44-4089-ADF1-74488BFB72BE}");
		internal static readonly Guid QUALIFIER = new Guid("{8B9F40E0-8B44-4440-BA6B-51F8D1EB6905}");
		internal static readonly Guid TIME = new Guid("{7E784666-6417-435B-B227-A6331787268B}");

		// Category ids.
		private static readonly Guid CAT_GENERAL = new Guid("{B97D5D1D-C8AC-4634-9EFD-78C718483A72}");
		private static readonly Guid CAT_BUILD = new Guid("{5C36458F-99DD-484D-8EE1-8528208F69C5}");
		private static readonly Guid CAT_STEP = new Guid("{F7E6E5D1-C41F-48FB-A390-5034084C900E}");
		private static readonly Guid CAT_ACTIONS = new Guid("{63C0AA04-901D-4328-A0E2-9C58B5054595}");
		private static readonly Guid CAT_ASSOCIATION = new Guid("{FD3A87D4-BCD1-405B-916E-E76DF0001BA2}");
		private static readonly Guid CAT_BRANCH = new Guid("{44AB8DA8-3F8A-47B3-97BE-FA728A881871}");

		private static readonly string[] BOOLEAN_VALUES = { "TRUE", "FALSE" };
		private static readonly string[] QUALIFIERS = { "N", "R", "S", "L", "D", "P", "SD", "DS", "SL", "P0", "P1" };
		private static readonly string[] SYMBOL_ACCESS = { "None", "Read", "Write", "ReadWrite" };

		private static readonly Dictionary<Guid, ISFCAttributeCategory> s_categories = new Dictionary<Guid, ISFCAttributeCategory>();
		private static readonly Dictionary<Guid, ISFCAttributeDescription> s_descriptions = new Dictionary<Guid, ISFCAttributeDescription>();
		private static readonly Dictionary<Guid, string> s_defaults = new Dictionary<Guid, string>();

		static SFCAttributeCatalog()
		{
			AddCategory(CAT_GENERAL, "General");
			AddCategory(CAT_BUILD, "Build");
			AddCategory(CAT_STEP, "Step");
			AddCategory(CAT_ACTIONS, "Step actions");
			AddCategory(CAT_ASSOCIATION, "Action association");
			AddCategory(CAT_BRANCH, "Branch");

			// id, title, category, hidden, shown beside the element, multi-line, allowed values, default
			Add(NAME, "Name", CAT_GENERAL, false, false, false, null, string.Empty);
			Add(COMMENT, "Comment", CAT_GENERAL, false, true, true, null, string.Empty);
			Add(EXCLUDE, "Exclude from build", CAT_BUILD, false, true, false, BOOLEAN_VALUES, "FALSE");
			Add(SYMBOL, "Symbol access", CAT_BUILD, false, true, false, SYMBOL_ACCESS, "None");
			Add(INITSTEP, "Initial step", CAT_STEP, false, false, false, BOOLEAN_VALUES, "FALSE");
			Add(MINTIME, "Minimal time", CAT_STEP, false, true, false, null, "T#0s");
			Add(MAXTIME, "Maximal time", CAT_STEP, false, true, false, null, "T#0s");
			Add(MAINACTION, "Main action", CAT_ACTIONS, false, true, false, null, string.Empty);
			Add(ENTRYACTION, "Entry action", CAT_ACTIONS, false, true, false, null, string.Empty);
			Add(EXITACTION, "Exit action", CAT_ACTIONS, false, true, false, null, string.Empty);
			Add(QUALIFIER, "Qualifier", CAT_ASSOCIATION, false, false, false, QUALIFIERS, "N");
			Add(TIME, "Time", CAT_ASSOCIATION, false, true, false, null, string.Empty);
			Add(PARALLEL, "Parallel", CAT_BRANCH, true, false, false, BOOLEAN_VALUES, "FALSE");
		}

		/// <summary>
		/// The attributes of a step, in their order.
		/// </summary>
		internal static readonly Guid[] STEP_ATTRIBUTES = { NAME, COMMENT, INITSTEP, MINTIME, MAXTIME, MAINACTION, ENTRYACTION, EXITACTION, EXCLUDE, SYMBOL };

		/// <summary>
		/// The attributes of an action association.
		/// </summary>
		internal static readonly Guid[] ASSOCIATION_ATTRIBUTES = { QUALIFIER, NAME, TIME, COMMENT };

		/// <summary>
		/// The attributes of a transition, a jump and a macro.
		/// </summary>
		internal static readonly Guid[] NAMED_ATTRIBUTES = { NAME, COMMENT };

		/// <summary>
		/// The attributes of a branch.
		/// </summary>
		internal static readonly Guid[] BRANCH_ATTRIBUTES = { NAME, COMMENT, PARALLEL };

		/// <summary>
		/// The description of the attribute, or null.
		/// </summary>
		internal static ISFCAttributeDescription GetDescription(Guid attributeId)
		{
			ISFCAttributeDescription description;
			s_descriptions.TryGetValue(attributeId, out description);
			return description;
		}

		/// <summary>
		/// The category, or null.
		/// </summary>
		internal static ISFCAttributeCategory GetCategory(Guid categoryId)
		{
			ISFCAttributeCategory category;
			s_categories.TryGetValue(categoryId, out category);
			return category;
		}

		/// <summary>
		/// The default text of the attribute.
		/// </summary>
		internal static string GetDefault(Guid attributeId)
		{
			string stDefault;
			return s_defaults.TryGetValue(attributeId, out stDefault) ? stDefault : string.Empty;
		}

		/// <summary>
		/// True for the text "TRUE" (any case, blanks around ignored).
		/// </summary>
		internal static bool IsTrue(string stValue)
		{
			return string.Equals((stValue ?? string.Empty).Trim(), "TRUE", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// The type name qualified by the namespace, where one is given.
		/// </summary>
		internal static string QualifyType(string stNamespace, string stType)
		{
			return string.IsNullOrEmpty(stNamespace) ? stType : stNamespace + "." + stType;
		}

		private static void AddCategory(Guid guid, string stTitle)
		{
			s_categories[guid] = new SFCAttributeCategory(guid, stTitle);
		}

		private static void Add(Guid guid, string stTitle, Guid guidCategory, bool bHidden, bool bVisibilityHint, bool bMultiLine, string[] astValues, string stDefault)
		{
			s_descriptions[guid] = new SFCAttributeDescription(stTitle, guidCategory, bHidden, bVisibilityHint, bMultiLine, astValues);
			s_defaults[guid] = stDefault;
		}
	}
}
