using System;
using System.Collections;
using PELTELOR.ElreVia.PropertyView;

namespace PELTELOR.ElreVia.SFCEditor
{
    /// <summary>
    /// ImplementationObjectwrapper for a property object of type ENUM
    /// </summary>
    public class EnumPropertyWrapper : IPropertyViewObjectWrapper
    {
        #region field and constructor
        /// <summary>
        /// List with ENUM contents
        /// </summary>
        private ArrayList _objectList;

        /// <summary>
        /// Selected element from ENUM list - initialized with the first element
        /// </summary>
        private int _nSelection;

        /// <summary>
        /// Constructor; sets _objectList to an array list
        /// </summary>
        public EnumPropertyWrapper(string[] stlEnumValues)
        {
            _objectList = new ArrayList();
            for (int i = 0; i < stlEnumValues.Length; i++)
            {
                _objectList.Add(stlEnumValues[i]);
            }
            _nSelection = 0;
        }
        #endregion

        #region methods from interface IPropertyViewObjectWrapper
        /// <summary>
        /// Converts the array list to an object of ENUM type
        /// </summary>
        /// <param name="arrayObject">contains the selected element of the list</param>
        /// <returns>the converted object; The element always has to be of type 'string'</returns>
        public object ConvertToStandardObject(ArrayList arrayObject)
        {
            // Only the first entry of the list is read; an empty list throws.
            object selectedElement = arrayObject[0];
            if (selectedElement.GetType() == typeof(string))
            {
                for (int i = 0; i < _objectList.Count; i++)
                {
                    if (_objectList[i].ToString().Equals(selectedElement.ToString()))
                    {
                        return i;
                    }
                }
            }
            else
            {
                throw new InvalidOperationException("Enum contents has to be of type 'string'");
            }

            // A string not found in the list maps to index 0, the first entry.
            return 0;
        }

        /// <summary>
        /// Converts an object of ENUM type to an array list
        /// </summary>
        /// <param name="standardObject">the object to convert</param>
        /// <returns>the array list</returns>
        public ArrayList ConvertToArrayObject(object standardObject)
        {
            // The argument is ignored and the list itself is handed out, not a copy, so changes to
            // the result change this wrapper.
            return _objectList;
        }
        #endregion

        #region properties to get and set the member variables
        /// <summary>
        /// Property to get and set the ENUM content list
        /// </summary>
        public ArrayList ArrayListObject
        {
            get
            {
                return _objectList;
            }
            set
            {
                _objectList = value;
            }
        }

        /// <summary>
        /// Property to get and set the selection of the list
        /// </summary>
        public object StandardObject
        {
            get
            {
                return _nSelection;
            }
            set
            {
                // A string is matched by its text; if it appears more than once the last match
                // wins, and if absent the selection stays unchanged.
                if (value.GetType() == typeof(string))
                {
                    for (int i = 0; i < _objectList.Count; i++)
                    {
                        if (_objectList[i].ToString().Equals(value.ToString()))
                        {
                            _nSelection = i;
                        }
                    }
                }
                else if (_nSelection.GetType().IsAssignableFrom(value.GetType()))
                {
                    _nSelection = (int)value;
                }
                else
                {
                    // A null value throws a NullReferenceException before reaching this check.
                    throw new InvalidOperationException("Enum contents has to be of type 'string' or 'int'");
                }
            }
        }
        #endregion
    }
}
