/*
 * Lets the user choose between the link option and the embed option, plus a set-as-default flag,
 * and exposes the three states as booleans through Data and as text keyed by sub-control ID
 * through the ICustomControlProvider members. Reads produce "TRUE" or "FALSE"; writes are parsed
 * with bool.TryParse, so read values round-trip. Any ID other than the three constants throws
 * ArgumentException from both GetValue and SetValue.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.SFCEditor
{
    public partial class AddTransitionChoiceControl : UserControl, ICustomControlProvider
    {
        /// <summary>
        /// Sub-control IDs; the switch statements in GetValue and SetValue compare them exactly and
        /// case-sensitively.
        /// </summary>
        private const string ID_LINK            = "radioButton_Link";
        private const string ID_EMBEDD          = "radioButton_Embedd";
        private const string ID_SET_AS_DEFAULT  = "checkBox_SetAsDefault";

        public AddTransitionChoiceControl()
        {
            // The designer already checks the link button; the explicit assignments fix the full
            // starting state: link selected, embed and set-as-default unchecked.
            InitializeComponent();
            _radioButtonLink.Checked = true;
            _radioButtonEmbedd.Checked = false;
            _checkBoxSetDefault.Checked = false;
        }

        /// <summary>
        /// Gives callers of this concrete type the raw check states without going through string
        /// conversion.
        /// </summary>
        public void Data(out bool bLink, out bool bEmbedd, out bool bSetAsDefault)
        {
            bLink = _radioButtonLink.Checked;
            bEmbedd = _radioButtonEmbedd.Checked;
            bSetAsDefault = _checkBoxSetDefault.Checked;
        }

        #region ICustomControlProvider Members

        public Control ControlPanel
        {
            get { return this; }
        }

        public Control ControlToSelect
        {
            // Returns null, so no child control is named for selection.
            get { return null; }
        }

        public System.Collections.Generic.IList<string> SubControlIDs
        {
            get 
            {
                // Built fresh on each access in the fixed order link, embed, set-as-default;
                // editing the returned list does not affect the control.
                LList<string> retVal = new LList<string>();
                retVal.AddRange(new string[]{ ID_LINK, ID_EMBEDD, ID_SET_AS_DEFAULT }); 
                return retVal;
            }
        }

        public string GetValue(string stSubControlID, out System.Collections.Generic.IList<string> AllowedValues)
        {
            // The two uppercase strings are the allowed values for every ID.
            AllowedValues = new List<string>();
            AllowedValues.Add("TRUE");
            AllowedValues.Add("FALSE");
            switch (stSubControlID)
            {
                case ID_LINK:
                    if (!_radioButtonLink.Checked)
                    {
                        return "FALSE";
                    }
                    else
                    {
                        return "TRUE";
                    }
                case ID_EMBEDD:
                    if (!_radioButtonEmbedd.Checked)
                    {
                        return "FALSE";
                    }
                    else
                    {
                        return "TRUE";
                    }
                case ID_SET_AS_DEFAULT:
                    if (!_checkBoxSetDefault.Checked)
                    {
                        return "FALSE";
                    }
                    else
                    {
                        return "TRUE";
                    }
                default:
                    throw new ArgumentException("Invalid Control ID: " + stSubControlID);
            }
        }

        public void SetValue(string stSubControlID, string stValue)
        {
            bool bValue = false;
            switch (stSubControlID)
            {
                case ID_LINK:
                    // Parsing is case-insensitive and trims white space, so "TRUE" or " false "
                    // are accepted, but "1" throws ArgumentException and leaves the control
                    // unchanged.
                    if (!bool.TryParse(stValue, out bValue))
                    {
                        throw new ArgumentException("Invalid value '" + stValue + "' for Control ID: " + stSubControlID);
                    }
                    _radioButtonLink.Checked = bValue;
                    break;
                case ID_EMBEDD:
                    if (!bool.TryParse(stValue, out bValue))
                    {
                        throw new ArgumentException("Invalid value '" + stValue + "' for Control ID: " + stSubControlID);
                    }
                     // A true value unchecks the link button through WinForms radio grouping; a
                     // false value leaves the link button as it is.
                     _radioButtonEmbedd.Checked = bValue;
                    break;
                case ID_SET_AS_DEFAULT:
                    if (!bool.TryParse(stValue, out bValue))
                    {
                        throw new ArgumentException("Invalid value '" + stValue + "' for Control ID: " + stSubControlID);
                    }
                    _checkBoxSetDefault.Checked = bValue;
                    break;
                default:
                    throw new ArgumentException("Invalid value '" + stValue + "' for Control ID: " + stSubControlID);
            }
        }

        #endregion
    }


}
