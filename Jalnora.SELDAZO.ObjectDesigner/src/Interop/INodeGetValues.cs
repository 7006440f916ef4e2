/*
 * Returns a sequence of ValuesItem entries for one named property.
 */
using System.Collections.Generic;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
    public interface INodeGetValues
    {
        IEnumerable<ValuesItem> GetValues(string propertyName);
    }
}
