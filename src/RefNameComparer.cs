/*
 * Treats two SFC object references as equal when their Name values are equal, regardless of GUID.
 * Hashing uses the same Name, so it stays consistent with Equals.
 */
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.SFCObject;

namespace PELTELOR.ElreVia.SFCEditor
{
    internal class RefNameComparer : IEqualityComparer<ISFCObjectReference>
    {
        #region IEqualityComparer<ISFCObjectReference> Members

        public bool Equals(ISFCObjectReference x, ISFCObjectReference y)
        {
            return x.Name.Equals(y.Name);
        }

        public int GetHashCode(ISFCObjectReference obj)
        {
            return obj.Name.GetHashCode();
        }

        #endregion
    }
}
