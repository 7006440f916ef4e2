// Stand-in for the host IDE SDK: the default control name of a form field.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Genexus.Common.Resolvers
{
    public static class OBJ_CTRL_NAME_DefaultResolver
    {
        /// <summary>The control name of a field: its name without "&amp;", with dots as underscores.</summary>
        public static string GetControlNameFromField(string fieldSpecifier) => fieldSpecifier?.TrimStart('&').Replace('.', '_');
    }
}
