/*
 * Lets the user pick the implementation language for an embedded action from the implementation
 * object factories the environment provides, and remembers the choice in option storage. OnLoad
 * fills a sorted combo box with ImplObjectFactoryEntry wrappers, then SelectLanguage preselects
 * the entry whose type GUID matches the stored Language option. Validate requires a selection and
 * stores its GUID; MaybeUpdateLanguage stores it too, but only outside transition mode.
 * OptionsHelperEmbeddedActions reads the option from one sub-key with a fallback to a second, and
 * writes only to the first.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using PELTELOR.ElreVia.SFCObject;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.ImplementationObject;
using PELTELOR.ElreVia.POUEditor;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.ApplicationService;
using PELTELOR.ElreVia.OptionStorage;
using PELTELOR.ElreVia.Core.Engine;
using PELTELOR.ElreVia.Core.Projects;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.ComponentModel;
using PELTELOR.ElreVia.Core.Options;
using PELTELOR.ElreVia.Utilities;
using System.Linq;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Core.Views;

namespace PELTELOR.ElreVia.SFCEditor
{
    [AssociatedOnlineHelpTopic("elrevia.chm::/_cds_obj_action.htm")]
    [AssociatedOnlineHelpTopicAttribute("core.frame.overview.chm::/Object_Action.htm")]
    public partial class EmbeddedActionWizard : UserControl, IValidateableControl
    {
        /// <summary>
        /// True in transition mode: factories implementing IRequiresState are left out of the list,
        /// and MaybeUpdateLanguage stores nothing.
        /// </summary>
        private bool _bTransition;

        public EmbeddedActionWizard(bool bTransition)
        {
            _bTransition = bTransition;
            InitializeComponent();
        }

        internal IImplementationObjectFactory ImplementationObjectFactory
        {
            get
            {
                // Null while nothing is selected, for example when OnLoad found no factory.
                if (_languageComboBox.SelectedItem != null)
                {
                    // return the implementjation object factory of the selected language
                    return ((ImplObjectFactoryEntry)_languageComboBox.SelectedItem).Factory;
                }
                return null;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        protected override void OnLoad(EventArgs e)
        {
            // The query below drops a factory that implements IRequiresState when bTransition is
            // true, and any IImplementationObjectFactory2 whose IsAvailable is false.
            base.OnLoad(e);
            // fill the list of languages
            ImplObjectFactoryEntry[] allFactories = (from f in APEnvironment.CreateImplementationObjectFactories() where !(f is IRequiresState) || !_bTransition select f).Where(f => !(f is IImplementationObjectFactory2) || (f as IImplementationObjectFactory2).IsAvailable).Select(f => new ImplObjectFactoryEntry(f)).ToArray<ImplObjectFactoryEntry>();

            // The combo box is Sorted, so entries are ordered by display name rather than factory
            // order, which is why the stored language is then located by GUID, not by position.
            _languageComboBox.Items.Clear();
            _languageComboBox.Items.AddRange(allFactories);
            SelectLanguage(OptionsHelperEmbeddedActions.Language);
        }

        #region IValidateableControl interface
        public bool Validate(ref string stMessage, ref System.Windows.Forms.Control failedControl)
        {
            // Fails with the localized NoLanguageSelected text and points at the combo box.
            if (_languageComboBox.SelectedItem == null)
            {
                // the user has not selected a language yet
                stMessage = APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "NoLanguageSelected");
                failedControl = _languageComboBox;
                return false;
            }
            else
            {
                // On success the selected GUID is stored even in transition mode, unlike
                // MaybeUpdateLanguage.
                OptionsHelperEmbeddedActions.Language = _languageComboBox.SelectedItem != null ? ((ImplObjectFactoryEntry)_languageComboBox.SelectedItem).TypeGuidString : string.Empty;
            }
            return true;
        }
        #endregion

        internal void SelectLanguage(string stLanguage)
        {
            // With an empty list nothing is selected, so ImplementationObjectFactory stays null
            // and Validate fails.
            if (_languageComboBox.Items.Count > 0)
            {
                int nIndex = ImplObjectFactoryEntry.FindLanguage(_languageComboBox, stLanguage);
                // An empty stored value or an unmatched GUID lands on index 0, the first name in
                // sorted order.
                if (nIndex < 0)
                {
                    nIndex = 0; // take the first language as sytem default;
                }
                _languageComboBox.SelectedIndex = nIndex;
            }
        }

        internal void MaybeUpdateLanguage()
        {
            if (_bTransition == false)
            {
                if (_languageComboBox.SelectedItem != null)
                {
                    OptionsHelperEmbeddedActions.Language = ((ImplObjectFactoryEntry)_languageComboBox.SelectedItem).TypeGuidString;
                }
            }
        }
    }

    /// <summary>
    /// Combo box item wrapping one factory: displayed by the factory Name, identified by the GUID
    /// from its type's TypeGuidAttribute.
    /// </summary>
    class ImplObjectFactoryEntry
    {
        IImplementationObjectFactory _factory;
        public ImplObjectFactoryEntry(IImplementationObjectFactory factory)
        {
            _factory = factory;
        }

        public IImplementationObjectFactory Factory
        {
            get { return _factory; }
        }
        public override string ToString()
        {
            return _factory.Name;
        }

        public string TypeGuidString
        {
            // Guid.ToString yields the hyphenated lowercase form without braces, and FindLanguage
            // compares strings ordinally, so a stored value must be in exactly that form to match.
            get { return TypeGuid(_factory.GetType()).ToString(); }
            
        }

        public static int FindLanguage(ComboBox combo, string stLanguageGuid)
        {
            // Stays -1 for a null GUID, an empty combo box or no match; the first match wins and
            // non-entry items are skipped.
            int retVal = -1;
            if (stLanguageGuid != null)
            {
                if (combo.Items.Count > 0)
                {
                    for (int i = 0; i < combo.Items.Count; i++)
                    {
                        ImplObjectFactoryEntry entry = combo.Items[i] as ImplObjectFactoryEntry;
                        if (entry != null)
                        {
                            if (entry.TypeGuidString == stLanguageGuid)
                            {
                                retVal = i;
                                break;
                            }
                        }
                    }
                }
            }
            return retVal;
        }

        public static Guid TypeGuid(Type type)
        {
            // inherit is false, so only an attribute declared on the factory's own type counts;
            // without one, Guid.Empty is returned.
            TypeGuidAttribute[] attribs = type.GetCustomAttributes(typeof(TypeGuidAttribute), false) as TypeGuidAttribute[];
            if (attribs != null && attribs.Length > 0)
            {
                return attribs[0].Guid;
            }
            return Guid.Empty;
        }

    }

    abstract class OptionsHelperEmbeddedActions  
    {
        private static readonly string LANGUAGE = "Language";
        /// <summary>
        /// SUB_KEY holds the stored language; SUB_KEY_POU is only read as a fallback.
        /// </summary>
        private static readonly string SUB_KEY = "{48028425-E3F6-4a59-A820-FD01AF5444C2}";
        private static readonly string SUB_KEY_POU = "{91F4EF55-61BF-4caf-982C-521337499789}";

        /// <summary>
        /// Language that shall be used for embedded action or empty if not specified
        /// </summary>
        public static string Language
        {
            get
            {
                // A string under SUB_KEY wins; SUB_KEY_POU is consulted only when SUB_KEY has
                // none, and neither yields an empty string.
                if (OptionKey.HasValue(LANGUAGE, typeof(string)))
                {
                    return (string)OptionKey[LANGUAGE];
                }
                else
                {
                    if (OptionKeyPOU.HasValue(LANGUAGE, typeof(string)))
                    {
                        return (string)OptionKeyPOU[LANGUAGE];
                    }
                }
                return string.Empty;
            }
            set
            {
                // Writes only to SUB_KEY, so once a value is stored the fallback key is no longer
                // read.
                OptionKey[LANGUAGE] = value;
            }
        }


        private static IOptionKey OptionKey
        {
            get
            {
                // The key is requested from the UserProjectDepend root on every access rather than
                // cached.
                return APEnvironment.OptionStorage.GetRootKey(OptionRoot.UserProjectDepend).CreateSubKey(SUB_KEY);
            }
        }

        private static IOptionKey OptionKeyPOU
        {
            get
            {
                return APEnvironment.OptionStorage.GetRootKey(OptionRoot.UserProjectDepend).CreateSubKey(SUB_KEY_POU);
            }
        }

    }
}
