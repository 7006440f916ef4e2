/*
 * Treats two FormVariable objects as equal when their InternalId strings are equal by ordinal,
 * case-sensitive comparison.
 */
using System.Collections.Generic;

namespace Jalnora.SELDAZO.ObjectDesigner.Generator
{
    class VariableEquelComparerByInternalId : IEqualityComparer<FormVariable>
    {
        public bool Equals(FormVariable x, FormVariable y)
        {
            return string.Equals(x.InternalId, y.InternalId);
        }

        public int GetHashCode(FormVariable obj)
        {
            return base.GetHashCode();
        }
    }
}
