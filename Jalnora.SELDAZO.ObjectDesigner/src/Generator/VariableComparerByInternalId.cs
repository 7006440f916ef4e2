/*
 * Orders FormVariable objects by InternalId using an invariant-culture string comparison, in which
 * a null id sorts before any other. GetInstance creates one shared comparer on its first call and
 * returns that same comparer afterwards.
 */
using System;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.ObjectDesigner.Generator
{
    class VariableComparerByInternalId : IComparer<FormVariable>
    {
        public int Compare(FormVariable x, FormVariable y)
        {
            return (string.Compare(x.InternalId, y.InternalId, StringComparison.InvariantCulture));
        }

        static VariableComparerByInternalId _Instance;
        internal static VariableComparerByInternalId GetInstance()
        {
            if (_Instance == null)
            {
                _Instance = new VariableComparerByInternalId();
            }
            return _Instance;
        }
    }
}
