/*
 * Seven activity kinds; List is 0 and thus the default value.
 */
using System.Collections.Generic;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
    public enum StandardActivityType
    {
        List,
        Display,
        Insert,
        Update,
        Delete,
        None,
        Custom
    }
}
