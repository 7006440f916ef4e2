/*
 * Base for argument lists. Subclasses supply the values through getArgumentsList, and
 * GenerateArguments joins them with ", ". When onlyVariables is true, each value is forced into
 * variable form with a leading &. The instance GenerateArguments asks for the list with null
 * properties. DefineVariables does nothing here unless a subclass overrides it.
 */
using Artech.Common.Collections;
using System.Collections.Generic;
using System.Linq;
using GarmeLin.K2B.Common.CommonElements;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.K2B.Common.Helpers.Arg_Par
{
    public abstract class BaseArguments
    {
        public abstract IBaseCollection<IValue> getArgumentsList(IDictionary<string, object> properties);

        public static string GenerateArguments(bool onlyVariables, IBaseCollection<IValue> argList)
        {
            return string.Join(", ", argList.Select(a => ((string)BaseArguments.GetArgumentValue(a, onlyVariables))));
        }

        /// <summary>
        /// With onlyVariables set, "Count" becomes "&amp;Count". "&amp;Count" is unchanged because
        /// it already starts with &amp;, and a value containing a double quote is also left as it
        /// is.
        /// </summary>
        private static string GetArgumentValue(object a, bool onlyVariables)
        {
            string argValue = ((string)((IValue)a).GetValue());
            if (!onlyVariables || argValue.StartsWith("&") || argValue.Contains("\""))
            {
                return argValue;
            }

            return argValue.Insert(0, "&");
        }

        public string GenerateArguments(bool onlyVariables)
        {
            IBaseCollection<IValue> argList = getArgumentsList(null);
            return BaseArguments.GenerateArguments(onlyVariables, argList);
        }
        public virtual void DefineVariables(IDictionary<string, string> varDefinitions)
        {
        }
    }
}
