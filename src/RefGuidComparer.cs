/*
 * Treats two SFC object references as equal when their ObjectGuid values match, regardless of
 * name. Hashing uses the same GUID, so hash sets and dictionaries stay consistent with Equals.
 */
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.SFCObject;

namespace PELTELOR.ElreVia.SFCEditor
{
    internal class RefGuidComparer : IEqualityComparer<ISFCObjectReference>
    {
        #region IEqualityComparer<ISFCObjectReference> Members

        public bool Equals(ISFCObjectReference x, ISFCObjectReference y)
        {
            return x.ObjectGuid.Equals(y.ObjectGuid);
        }

        public int GetHashCode(ISFCObjectReference obj)
        {
            return obj.ObjectGuid.GetHashCode();
        }

        #endregion
    }
}
