/*
 * Static helpers shared by the SFC editor code. Readonly GUID and string fields identify edit
 * commands, view and object factories, step, action and transition attributes, and clipboard
 * formats. The rest of the class finds the focused editor or viewer, pulls identifiers and
 * expression text out of source strings, picks icons for identifiers, and builds valid
 * identifiers. Signature and variable lookups can retry once after ForceLoad finishes loading the
 * primary project and its queued libraries. The Unicode identifier option is read from the primary
 * project's options once, cached until ResetUnicodeIdentifiers clears it, and used by
 * MakeValidIdentifier. The remaining object lookups all forward to one lazily created helper.
 */
using System;
using System.Drawing;
using System.Linq;

using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.InputAssistant;
using PELTELOR.ElreVia.LanguageModelUtilities;
using PELTELOR.ElreVia.Online;
using PELTELOR.ElreVia.SFCObject;
using PELTELOR.ElreVia.TransitionObject;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.SFCEditor
{
	//***********************************************************************
	/// <summary>
	/// Eine Basisklasse für einige statische Methoden, die von anderen
	/// DUEs genutzt werden - oder zumindest potentiell genutzt werden können
	/// </summary>
	internal abstract class Common
	{
		/// <summary>
		/// Each GUID is created once, when the class is first used, and then acts as a fixed
		/// identity, so its text must stay the same wherever a value is matched against it.
		/// </summary>
		public static readonly Guid GUID_EDITUNDO               = new Guid( "{9ECCAF22-3293-4165-943E-88C2C40B4A58}" );
		public static readonly Guid GUID_EDITREDO               = new Guid( "{871B29A1-9E9F-47f9-A5CE-D56C40976743}" );
		public static readonly Guid GUID_EDITCUT                = new Guid( "{586FB001-60CA-4dd1-A2F9-F9319EE13C95}" );
		public static readonly Guid GUID_EDITCOPY               = new Guid( "{E76B8E0B-9247-41e7-93D5-80FE36AF9449}" );
		public static readonly Guid GUID_EDITPASTE              = new Guid( "{73A7678B-2707-44f6-963B-8A4B3C05A331}" );
		public static readonly Guid GUID_EDITDELETE             = new Guid( "{C5AAECF0-F55A-4864-871E-4584D1CCC9AF}" );
		public static readonly Guid GUID_EDITSELECTALL          = new Guid( "{1C36CA5E-E26D-4edc-9AB7-C7D87690C328}" );
		public static readonly Guid GUID_PROPERTYVIEWFACTORY    = new Guid( "{458169A4-3ABD-4340-AB70-8B75496D76AA}" );
		public static readonly Guid GUID_TOOLBOXVIEWFACTORY     = new Guid( "{1C243B97-28C7-494b-BF6C-4B158342FA86}" );
		public static readonly Guid GUID_ATTRIBUTE_NAME         = new Guid( "{38391C6D-6D4A-42f8-8EE7-9F45E5ADAFA8}" );
		public static readonly Guid GUID_ATTRIBUTE_COMMENT      = new Guid( "{7D894980-AEEA-405c-A0F6-E2B26429C58F}" );

		/// <summary>
		/// These identify the object factories and duplication mode properties for actions and
		/// transitions, as distinct from the step attributes below.
		/// </summary>
		public static readonly Guid GUID_ACTION_OBJECTFACTORY = new Guid( "{00393DE5-D8B3-4ff3-845F-37AAB59A22C5}" );
		public static readonly Guid GUID_TRANSITION_OBJECTFACTORY = new Guid( "{49F5A79E-8F4C-4bb7-9D1E-B78C0AA7A4F8}" );

		public static readonly Guid GUID_ACTION_DUPLICATION_MODE_PROPERTY = new Guid("{6A58C9AE-B0E2-4127-8D9C-CBFC36A09580}");
		public static readonly Guid GUID_TRANSITION_DUPLICATION_MODE_PROPERTY = new Guid("{B692D244-1E38-4327-8158-14155DCD4996}");

		// Step/Transition attributes
		public static readonly Guid GUID_ATTRIBUTE_INITSTEP     = new Guid( "{6844A48E-46C2-4cc8-A185-A478F3B99CC0}" );
		public static readonly Guid GUID_ATTRIBUTE_PARALLEL     = new Guid( "{23BDAA98-72EC-41f7-817B-9DEDE5697086}" );
		public static readonly Guid GUID_ATTRIBUTE_MINTIME      = new Guid( "{CACF1A68-236E-47c2-B7B1-1CF9199718CB}" );
		public static readonly Guid GUID_ATTRIBUTE_MAXTIME      = new Guid( "{B693554C-1B01-4a8d-AFDE-9E3A46F7465D}" );
		public static readonly Guid GUID_ATTRIBUTE_MAINACTION   = new Guid( "{700A583F-B4D4-43e4-8C14-629C7CD3BEC8}" );
		public static readonly Guid GUID_ATTRIBUTE_ENTRYACTION  = new Guid( "{A6B08BD8-B696-47e3-9CBF-7408B61C9FF8}" );
		public static readonly Guid GUID_ATTRIBUTE_EXITACTION   = new Guid( "{A2621E18-7DE3-4ea6-AE6D-89E9E0B7BEFD}" );

		// Action attributes
		public static readonly Guid GUID_ATTRIBUTE_DUPLICATION = new Guid("{62E1754B-7629-4E63-9CEC-10AE0C536F1F}");

		// Transition attributes
		public static readonly Guid GUID_ATTRIBUTE_MONITORING = new Guid("{8294DF19-5962-4DEE-A874-1051DABB0E3E}");

		// EXPORT/IMPORT
		public static readonly string CLIPBOARDDATA_SFCSEGMENT = "SFC-Segment";
		public static readonly string CLIPBOARDDATA_SFCACTIONLIST = "SFC-Actionlist";

		/// <summary>
		/// Text suffixes that sit beside the main, entry and exit action attributes declared above.
		/// </summary>
		public static readonly string STEP_MAIN_ACTION_SUFFIX = "active";
		public static readonly string STEP_ENTRY_ACTION_SUFFIX = "entry";
		public static readonly string STEP_EXIT_ACTION_SUFFIX = "exit";

        // SFC Subobjects
        public static readonly string EMB_A = "_a";
        public static readonly string EMB_T = "_t";

        // CommonHelper implementation
        private static readonly Lazy<ICommonHelper> s_commonHelper = new Lazy<ICommonHelper>(() => APEnvironment.CreateCommonHelper());
        /// <summary>
        /// Lazy&lt;T&gt; built from a factory uses its thread-safe default mode, so
        /// APEnvironment.CreateCommonHelper runs at most once; if it throws, the same exception is
        /// raised again on each later access. Every lookup method at the end of the class goes
        /// through this property.
        /// </summary>
        private static ICommonHelper CommonHelper { get { return s_commonHelper.Value; } }

        //*******************************************************************
		/// <summary>
		/// Returns the SFCEditor object that has currently the input focus.
		/// (If the SFC Editor is embedded in another DUE, this is considered to be the
		/// focus-holder, even if the SFC Editor doesn't really have the focus.)
		/// 
		/// Returns null if no SFC Editor has the input focus.
		/// </summary>
		/// <returns>Object</returns>
		public static SFCEditor FocusedSFCEditor
		{
			// UIHelper returns the first focused element of the requested type; the doc comment
			// above describes the embedded case.
			get { return UIHelper.GetFirstFocusedUiElement<SFCEditor>(); }
		}

		//*******************************************************************
		/// <summary>
		/// Returns the SFCViewer object that has currently the input focus.
		/// 
		/// Returns null if no SFCViewer has the input focus.
		/// </summary>
		/// <returns>Object</returns>
		public static SFCViewer FocusedSFCViewer
		{
			get { return UIHelper.GetFirstFocusedUiElement<SFCViewer>(); }
		}

		//***********************************************************************
		public static bool IsEditingSFCObject
		{
			// The result is true only when three things hold: an editor view is in front, its
			// object still exists in that view's project, and one of the object's embedded object
			// types implements ISFCImplementationObject.
			get
			{
                PELTELOR.ElreVia.Core.Views.IEditorView view = APEnvironment.Engine.Frame.EditorViewInFront;
				// ExistsObject is checked first so that no meta object stub is requested for an
				// object that is gone.
				if (view != null && APEnvironment.ObjectMgr.ExistsObject(view.Editor.ProjectHandle, view.Editor.ObjectGuid))
				{
					var om = APEnvironment.ObjectMgr.GetMetaObjectStub(view.Editor.ProjectHandle, view.Editor.ObjectGuid);
					System.Diagnostics.Debug.Assert(om != null);
					// A null EmbeddedObjectTypes list, or a list with no matching type, falls
					// through to false.
					var eot = om.EmbeddedObjectTypes;
					if (eot != null)
					{
						foreach (Type t in eot)
						{
							// IsAssignableFrom also accepts types that derive from or implement
							// ISFCImplementationObject, not only the interface itself.
							if (typeof(ISFCImplementationObject).IsAssignableFrom(t))
								return true;
						}
					}
				}
				return false;
			}
		}

		//***********************************************************************
		public static string GetIdentifier( ISFCAttribute attribute )
		{
			// Both the attribute and its Value must be non-null, since both are dereferenced here;
			// the inner string then goes through the string overload.
			return GetIdentifier(attribute.Value.Value);
		}

		//***********************************************************************
		public static string GetIdentifier(string st)
		{
			// Only the first token is scanned. If it is an identifier, the scanner's identifier
			// text for it is returned, so for "Step1 + x" only the Step1 token counts. A null
			// string, or a first token of any other type, gives string.Empty and never null.
			if (st != null)
			{
                IToken token = null;
                IScanner scanner = APEnvironment.LanguageModelMgr.CreateScanner(st, false, false, false, false);
				scanner.GetNext(out token);
				if (token.Type == TokenType.Ident)
				{
					return scanner.GetIdentifier(token);
				}
			}
			return string.Empty;
		}

		//***********************************************************************
		public static string GetExpressionText(string stExpression)
		{
			// Null or empty input skips parsing and returns string.Empty.
			string stText = string.Empty;
			if (!string.IsNullOrEmpty(stExpression))
			{
                IScanner scanner = APEnvironment.LanguageModelMgr.CreateScanner(stExpression, false, false, false, false);
                // ParseExpression belongs to IParser2, so the created parser is cast to it; the
                // assert checks that in debug builds only.
                IParser2 parser = APEnvironment.LanguageModelMgr.CreateParser(scanner) as IParser2;
				System.Diagnostics.Debug.Assert(parser != null);

                IExpression expression = parser.ParseExpression();
				// The text is rebuilt from the parsed expression's ToString rather than copied
				// from the input. A null expression from the parser leaves the empty string.
				if (expression != null)
					stText = expression.ToString();
			}
			return stText;
		} 
 
		//***********************************************************************
        public static IInputAssistantCategory[] GetInputAssistentCategories(ISFCImplementationObject impl, ISFCItem item)
		{
			// Categories are looked up in a fixed order. Categories set on the item itself win.
			// Otherwise the element that owns the item in impl is asked, through the item-aware
			// ISFCElement2 method when the element supports it, else through its general list. If
			// impl has no element for the item, the result is null.
			if (item.InputAssistantCategories != null)
				return item.InputAssistantCategories;
			ISFCElement element = impl.GetElement(item);
			if (element != null)
			{
				if (element is ISFCElement2)
					return ((ISFCElement2)element).GetInputAssistantCategories(item);
				else
					return element.InputAssistantCategories;
			}
			return null;
		}

		//***********************************************************************
        public static System.Drawing.Icon GetIcon(PELTELOR.ElreVia.Core.LanguageModel.IIdentifierInfo iii)
		{
			// A null argument is rejected at once, unlike the two private overloads, which return
			// null.
			if (iii == null)
			{
				throw new ArgumentNullException("iii");
			}
            // The Var flag is tested before the Signature flag, so an identifier carrying both
            // gets the variable icon; an identifier with neither gets null.
            if ((iii.Flags & PELTELOR.ElreVia.Core.LanguageModel.IdentifierInfoFlags.Var) != 0)
            {
                return Common.GetIcon(iii.Variable);
            }
            else if ((iii.Flags & PELTELOR.ElreVia.Core.LanguageModel.IdentifierInfoFlags.Signature) != 0)
            {
                return Common.GetIcon(iii.Signature);
            }
            return null;
		}

		//***********************************************************************
        private static System.Drawing.Icon GetIcon(PELTELOR.ElreVia.Core.LanguageModel.ISignature signature)
		{
			// A null signature, or a signature that has no precompile context, gives null.
			// Otherwise the context's library path is mapped to a project handle, and the frame is
			// asked for the icon of the signature's object in that project.
			if (signature == null)
			{
				return null;
			}

			// Get the PrecompileContext
            PELTELOR.ElreVia.Core.LanguageModel.IPreCompileContext context;
			APEnvironment.LanguageModelMgr.FindSignature(signature.ObjectGuid, out context);

			if (context == null)
			{
				return null;
			}

			// The handle stays -1 when the library path matches no open project's Id; the stub
			// lookup then uses -1, and if it throws, the catch below returns null.
			int nProjHandle = -1;
			var library = context.LibraryPath;
			// A null or empty LibraryPath means the signature comes from the primary project.
			// Otherwise the first project whose Id equals the path, ignoring case, supplies the
			// handle.
			if (library == null || library.Length == 0)
			{
				// not a library so it should be the primery project
				nProjHandle = APEnvironment.Engine.Projects.PrimaryProject.Handle;
			}
			else
			{
                var projects = APEnvironment.Engine.Projects.Projects;
				System.Diagnostics.Debug.Assert(projects != null);
				foreach (var project in projects)
				{
					if (string.Compare(project.Id, library, StringComparison.OrdinalIgnoreCase) == 0)
					{
						nProjHandle = project.Handle;
						break;
					}
				}
			}

			try
			{
                var mos = APEnvironment.ObjectMgr.GetMetaObjectStub(nProjHandle, signature.ObjectGuid);
				System.Diagnostics.Debug.Assert(mos != null);
                // GetIconForObject is called with false first, and with true only if that call
                // returns no icon; the icon is null only if both calls return null.
                System.Drawing.Icon icon = APEnvironment.Engine.Frame.GetIconForObject(mos, false);

				if (icon == null)
				{
					icon = APEnvironment.Engine.Frame.GetIconForObject(mos, true);
				}

				// Any exception from the stub or icon lookups is taken to mean the object was not
				// found, and null is returned.
				return icon;
			}
			catch (Exception)
			{
				// Object not found
				return null;
			}
		}

		//***********************************************************************
        private static System.Drawing.Icon GetIcon(PELTELOR.ElreVia.Core.LanguageModel.IVariable variable)
		{
			// Flags are tested in a fixed order, Input, Output, InOut, Static, Temp, Enum, and the
			// first flag present decides. A variable flagged both Input and Static therefore gets
			// the input icon. Icons are loaded through the resource manager by resource name,
			// together with typeof(Common).
			if (variable == null)
			{
				return null;
			}

            if (variable.GetFlag(PELTELOR.ElreVia.Core.LanguageModel.VarFlag.Input))
            {
                return APEnvironment.Engine.ResourceManager.GetIcon(typeof(Common), "PELTELOR.ElreVia.SFCEditor.Resources.VarInputSmall.ico");
            }
            else if (variable.GetFlag(PELTELOR.ElreVia.Core.LanguageModel.VarFlag.Output))
            {
                return APEnvironment.Engine.ResourceManager.GetIcon(typeof(Common), "PELTELOR.ElreVia.SFCEditor.Resources.VarOutputSmall.ico");
            }
            else if (variable.GetFlag(PELTELOR.ElreVia.Core.LanguageModel.VarFlag.InOut))
            {
                return APEnvironment.Engine.ResourceManager.GetIcon(typeof(Common), "PELTELOR.ElreVia.SFCEditor.Resources.VarInOutSmall.ico");
            }
            else if (variable.GetFlag(PELTELOR.ElreVia.Core.LanguageModel.VarFlag.Static))
            {
                return APEnvironment.Engine.ResourceManager.GetIcon(typeof(Common), "PELTELOR.ElreVia.SFCEditor.Resources.VarStatSmall.ico");
            }
            else if (variable.GetFlag(PELTELOR.ElreVia.Core.LanguageModel.VarFlag.Temp))
            {
                return APEnvironment.Engine.ResourceManager.GetIcon(typeof(Common), "PELTELOR.ElreVia.SFCEditor.Resources.VarTempSmall.ico");
            }
            else if (variable.GetFlag(PELTELOR.ElreVia.Core.LanguageModel.VarFlag.Enum))
            {
                return APEnvironment.Engine.ResourceManager.GetIcon(typeof(Common), "PELTELOR.ElreVia.SFCEditor.Resources.EnumSmall.ico");
            }
            else if (variable.HasAttribute(PELTELOR.ElreVia.Core.LanguageModel.CompileAttributes.ATTRIBUTE_PROPERTY))
            {
                if (variable.HasAttribute(PELTELOR.ElreVia.Core.LanguageModel.CompileAttributes.ATTRIBUTE_TRANSITION))
                {
                    return APEnvironment.Engine.ResourceManager.GetIcon(typeof(Common), "PELTELOR.ElreVia.SFCEditor.Resources.TransitionSmall.ico");
                }
                else
                {
                    return APEnvironment.Engine.ResourceManager.GetIcon(typeof(Common), "PELTELOR.ElreVia.SFCEditor.Resources.PropertySmall.ico");
                }
            }
            else
            {
                return APEnvironment.Engine.ResourceManager.GetIcon(typeof(Common), "PELTELOR.ElreVia.SFCEditor.Resources.VarSmall.ico");
            }
		}

		//***********************************************************************
        internal static PELTELOR.ElreVia.Core.LanguageModel.ISignature[] FindSignaturesByName(int nProjectHandle, Guid callingObjectGuid, string stName, bool bForceLoadLibraries)
		{
			// Try to find the signatures using the language model manager
			var sign = APEnvironment.LanguageModelMgr.FindSignaturesByName(nProjectHandle, callingObjectGuid, stName);
			// A null result and an empty array both count as not found. Only then, and only if
			// bForceLoadLibraries is true, does ForceLoad run before the same query repeats once.
			// The second result is returned as it is, so it may still be null or empty.
			if ((sign == null || sign.Length == 0) && bForceLoadLibraries)
			{
				// try again, but force the libraries to load
				ForceLoad();
				sign = APEnvironment.LanguageModelMgr.FindSignaturesByName(nProjectHandle, callingObjectGuid, stName);
			}
			return sign;
		}

        //***********************************************************************
        internal static PELTELOR.ElreVia.Core.LanguageModel.ISignature FindSignature(Guid guidObject, out PELTELOR.ElreVia.Core.LanguageModel.IPreCompileContext precom, bool bForceLoadLibraries)
        {
            // Try to find the PreCompileContext using the language model manager
            var sign = APEnvironment.LanguageModelMgr.FindSignature(guidObject, out precom);
            // Here only null counts as not found. On a retry the second call assigns precom again,
            // so the caller sees the context from the final attempt.
            if (sign == null && bForceLoadLibraries)
            {
                // try again, but force the libraries to load
                ForceLoad();
                sign = APEnvironment.LanguageModelMgr.FindSignature(guidObject, out precom);
            }
            return sign;
        }

		//***********************************************************************
        internal static PELTELOR.ElreVia.Core.LanguageModel.IVariable2[] LMM4_GetAllVariables(PELTELOR.ElreVia.Core.LanguageModel.ISignature2 sign, bool bForceLoadLibraries)
		{
            // Try to find the variables using the language model manager
            var vars = APEnvironment.LanguageModelMgr.GetAllVariables(sign);
            // Same retry rule as FindSignaturesByName: a null or empty array triggers at most one
            // ForceLoad and one repeated query.
            if ((vars == null || vars.Length == 0) && bForceLoadLibraries)
            {
                // try again, but force the libraries to load
                ForceLoad();
                vars = APEnvironment.LanguageModelMgr.GetAllVariables(sign);
            }
            return vars;
		}

		//***********************************************************************
		private static void ForceLoad()
		{
            // ForceLoad always acts on the primary project, whatever project handle the caller
            // passed. It finishes loading that project first and then processes the queued library
            // precompile contexts, in that order.
            APEnvironment.ObjectMgr.FinishLoadProject(APEnvironment.Engine.Projects.PrimaryProject.Handle);
            APEnvironment.LanguageModelMgr.ProcessQueuedLibraryPreCompileContexts(true);
		}

		//***********************************************************************
		internal static PELTELOR.ElreVia.Core.Objects.IMetaObjectStub GetTransitionSubObjectByName(int nProjectHandle, Guid objectGuid, string stName, bool bForceLoadLibraries)
		{
			// Steps: find the signature of objectGuid, possibly force-loading; look up stName in
			// its context and use only the first identifier info. If that identifier is a variable
			// with a "transition" or "property" attribute, the object of its signature must exist
			// in nProjectHandle and be a POU. Its subobjects are then searched for the first whose
			// name equals the variable's name, ignoring case. Any failed step returns null.
			Guid guidTransition = Guid.Empty;
            PELTELOR.ElreVia.Core.LanguageModel.IPreCompileContext context = null;
            PELTELOR.ElreVia.Core.LanguageModel.ISignature sign = Common.FindSignature(objectGuid, out context, bForceLoadLibraries);
            PELTELOR.ElreVia.Core.LanguageModel.IIdentifierInfo[] info = null;
            if ( sign != null )
            {
                // The context is used only when a signature was found, because FindSignature sets
                // precom in the same call that returns the signature.
                info = context.GetIdentifierInfo(sign.ObjectGuid, stName);
            }

			if (info != null && info.Length > 0 && info[0] != null)
			{
                PELTELOR.ElreVia.Core.LanguageModel.IVariable variable = info[0].Variable;
                PELTELOR.ElreVia.Core.LanguageModel.ISignature signature = info[0].Signature;
				if (variable != null && signature != null)
				{
					if (variable.HasAttribute("transition") || variable.HasAttribute("property"))
					{
						guidTransition = signature.ObjectGuid;
						if (APEnvironment.ObjectMgr.ExistsObject(nProjectHandle, guidTransition))
						{
                            PELTELOR.ElreVia.Core.Objects.IMetaObjectStub mostrans = APEnvironment.ObjectMgr.GetMetaObjectStub(nProjectHandle, guidTransition);
							// Only POU objects are searched; an existing object of any other type
							// gives null.
							if (typeof(POUObject.IPOUObject).IsAssignableFrom(mostrans.ObjectType))
							{
								foreach (Guid guid in mostrans.SubObjectGuids)
								{
									var mosVar = APEnvironment.ObjectMgr.GetMetaObjectStub(nProjectHandle, guid);
									if (String.Compare(mosVar.Name, variable.Name, StringComparison.OrdinalIgnoreCase) == 0)
                                        return mosVar;
								}
							}
						}
					}
                }
			}
			return null;
        }

        //**********************************************************************
        internal static bool CheckInvalidChars(string stIdentifier)
        {
            // The result is false only when the identifier contains a tab character (U+0009); an
            // empty string passes, and a null string throws.
            if (stIdentifier.Contains("\x0009"))
            {
                return false;
            }

            return true;
        }


        //**********************************************************************
        internal static bool? s_bUnicodeIdentifiers = null;

        /// <summary>
        /// These name the compile options subkey under the project's options root and the boolean
        /// value that UnicodeIdentifiers reads from it.
        /// </summary>
        internal static readonly string UNICODE_IDENTIFIERS = "UnicodeIdentifiers";
        internal static readonly string SUB_KEY_COMPILE = "{E709B08B-B6E4-4966-8EED-D793A13114C6}";

		public static void ResetUnicodeIdentifiers()
        {
            // After this call the next read of UnicodeIdentifiers goes back to the project
            // options; the getter never refreshes a cached value on its own.
            s_bUnicodeIdentifiers = null;
        }

		public static bool UnicodeIdentifiers
		{
			get
			{
				if (s_bUnicodeIdentifiers.HasValue)
				{
					return (bool)s_bUnicodeIdentifiers;
				}

				// false is cached before the options are read. So with no IProject2 primary
				// project, no compile subkey, or no boolean value stored, the result is false, and
				// it stays false until the next reset.
				s_bUnicodeIdentifiers = false;

                PELTELOR.ElreVia.Core.IProject2 project2 = APEnvironment.Engine.Projects.PrimaryProject as PELTELOR.ElreVia.Core.IProject2;
				if (project2 != null)
				{
                    PELTELOR.ElreVia.Core.Options.IOptionKey keyCompile = project2.GetProjectOptionsRootKey().OpenSubKey(Common.SUB_KEY_COMPILE);
					if (keyCompile != null && keyCompile.HasValue(Common.UNICODE_IDENTIFIERS, typeof(bool)))
					{
						s_bUnicodeIdentifiers = (bool)keyCompile[Common.UNICODE_IDENTIFIERS];
					}
				}
				return (bool)s_bUnicodeIdentifiers;
			}
		}

		//**********************************************************************
		public static string MakeValidIdentifier( string st)
		{
			// When the precompile utilities implement IPreCompileUtilities9, they build the
			// identifier and receive the cached Unicode setting. The loop below runs only when
			// they do not, and it ignores that setting.
			var plmu9 = APEnvironment.LanguageModelUtilities.PreCompileUtils as IPreCompileUtilities9;
			if(plmu9!=null)
				return plmu9.MakeValidIdentifier(st, UnicodeIdentifiers);
            // In the loop path a null input gives null, not an empty string.
            if (st == null) return null;
            LStringBuilder lstrBuilder = new LStringBuilder();
            foreach (char c in st)
            {
                // Each character that is not a letter or digit is replaced by one underscore, so
                // the length is kept. For example, "my step-1" becomes "my_step_1".
                // char.IsLetterOrDigit also accepts non-ASCII letters such as "ä".
                if (char.IsLetterOrDigit(c))
                {
                    lstrBuilder.Append(c);
                }
                else
                {
                    lstrBuilder.Append('_');
                }
            }

            // An underscore is put in front so the result does not begin with a digit. For
            // example, "1st step" becomes "1st_step" and then "_1st_step". An empty input stays
            // empty.
            if (lstrBuilder.Length > 0 && char.IsDigit(lstrBuilder[0]))
            {
                lstrBuilder.Insert(0, "_");
            }

            return lstrBuilder.ToString();
		}


		//**********************************************************************
		/// <summary>
		/// Searches the sfc subobjects of a given POU and returns the specific action
		/// object.
		/// </summary>
		/// <param name="nProjectHandle"></param>
		/// <param name="objGuid"></param>
		/// <param name="sfcActionAttribute"></param>
		/// <returns></returns>
        public static PELTELOR.ElreVia.Core.Objects.IMetaObjectStub GetActionSubObject(int nProjectHandle, Guid objGuid, PELTELOR.ElreVia.SFCObject.ISFCAttribute sfcActionAttribute)
		{
			// This and the following lookups pass their arguments straight to the lazily created
			// helper, so their search rules and null results are set there.
			return CommonHelper.GetActionSubObject(nProjectHandle, objGuid, sfcActionAttribute);
		}

       	//**********************************************************************
		/// <summary>
		/// Searches the sfc subobjects of a given POU and returns the specific transition
		/// object.
		/// </summary>
		/// <param name="nProjectHandle"></param>
		/// <param name="objGuid"></param>
		/// <param name="sfcTransitionNameAttribute"></param>
		/// <returns></returns>
		public static PELTELOR.ElreVia.Core.Objects.IMetaObjectStub GetTransitionSubObject(int nProjectHandle, Guid objGuid, ISFCAttribute sfcTransitionNameAttribute)
		{
			return CommonHelper.GetTransitionSubObject(nProjectHandle, objGuid, sfcTransitionNameAttribute);
		}


		//**********************************************************************
        public static bool IsActionObjectEmbedded(PELTELOR.ElreVia.Core.Objects.IMetaObjectStub mosAction)
		{
			return CommonHelper.IsActionObjectEmbedded(mosAction);
        }

        //**********************************************************************
        public static bool IsTransitionObjectEmbedded(PELTELOR.ElreVia.Core.Objects.IMetaObjectStub mosTransition)
        {
            return CommonHelper.IsTransitionObjectEmbedded(mosTransition);
        }

		//**********************************************************************
        public static TransitionMonitoringType MonitoringType(PELTELOR.ElreVia.Core.Objects.IMetaObjectStub mosTransition)
        {
            // The public name MonitoringType maps to the helper's TransitionMonitoringType.
            return CommonHelper.TransitionMonitoringType(mosTransition);
		}

        //**********************************************************************
        public static PELTELOR.ElreVia.Core.Objects.IMetaObjectStub GetPOUObject(ISFCImplementationObject impl)
        {
            return CommonHelper.GetPOUObject(impl);
        }

		//**********************************************************************
		/// <summary>
		/// Returns the parent POU (ObjectType = IPOUObject) of a given Guid of an
		/// action or transition object
		/// </summary>
		/// <param name="nProjectHandle"></param>
		/// <param name="objGuid"></param>
		/// <returns></returns>
        public static PELTELOR.ElreVia.Core.Objects.IMetaObjectStub GetPOUObject(int nProjectHandle, Guid objGuid)
		{
			return CommonHelper.GetPOUObject(nProjectHandle, objGuid);
		}


		//**********************************************************************
		/// <summary>
		/// Returns the subobject of a given POU
		/// </summary>
		/// <param name="mosPOU"></param>
		/// <param name="stChild"></param>
		/// <returns></returns>
        public static PELTELOR.ElreVia.Core.Objects.IMetaObjectStub GetSubObjectOfPOU(PELTELOR.ElreVia.Core.Objects.IMetaObjectStub mosPOU, string stChild)
		{
			return CommonHelper.GetSubObjectOfPOU(mosPOU, stChild);
		}

        //**********************************************************************
		public static ISFCObjectReference[] FindActionAndTransitionReferences(int nProjectHandle,
														   Guid objGuid,
														   ObjectsCollectorModes collectorMode)
		{
			// ToArray enumerates the helper's result at once and copies it into a new array; a
			// null result would make ToArray throw ArgumentNullException.
			return CommonHelper.FindActionAndTransitionReferences(nProjectHandle, objGuid, collectorMode).ToArray();
		}
    }
}
