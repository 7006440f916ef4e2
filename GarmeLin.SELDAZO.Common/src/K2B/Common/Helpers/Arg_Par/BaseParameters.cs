/*
 * Defines an abstract parameter set: subclasses supply the parameter values, the condition strings
 * and the variable definitions, and this base turns them into generated text. WhereCondition
 * collects conditions through defineParametersConditionForWhere and emits one Where line for each.
 * GenerateParameters and GetObjectParameters both read getParametersList and render each entry
 * with GetValue.
 */
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils;
using System.Linq;

namespace GarmeLin.SELDAZO.Common.Helpers.Arg_Par
{
    public abstract class BaseParameters
    {
        public abstract bool containParamenter(string paramenter);

        public abstract void DefineVariables(IDictionary<string, string> varDefinitions, KBModel model);

        public abstract void defineParametersConditionForWhere(IBaseCollection<string> conditions);

        public abstract void defineParametersCondition(IBaseCollection<string> conditions);

        public abstract void DefineVariables(IList<VariableDefinition> varDefinition, KBModel model);

        public abstract IBaseCollection<IValue> getParametersList(bool onlyVariables, string prefix);

        /// <summary>
        /// Conditions "A = &amp;A" and "B = &amp;B" give "Where A = &amp;A", a CRLF, then "Where B
        /// = &amp;B". No conditions give an empty string rather than a bare "Where".
        /// </summary>
        public virtual string WhereCondition()
        {
            IBaseCollection<string> baseCollection = new Artech.Common.Collections.BaseCollection<string>();
            defineParametersConditionForWhere(baseCollection);
            if (baseCollection.Count > 0)
                return string.Format("Where {0}", string.Join("\r\nWhere ", baseCollection.ToArray()));
            return string.Empty;
        }

        public string GenerateParameters(bool onlyVariables, string prefix)
        {
            IBaseCollection<IValue> baseCollection = getParametersList(onlyVariables, prefix);
            // Values are separated by a comma and a space, so an empty list yields an empty
            // string.
            return string.Join(", ", baseCollection.Select(p => p.GetValue()));
        }

        /// <summary>
        /// The base returns null, so callers must handle null unless a subclass overrides this.
        /// </summary>
        public virtual IBaseCollection<string> Attributes
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Always asks for variables only, with an empty prefix, and yields the rendered values
        /// lazily as the caller enumerates.
        /// </summary>
        public IEnumerable<string> GetObjectParameters()
        {
            IBaseCollection<IValue> baseCollection = getParametersList(true, "");
            foreach (IValue item in baseCollection)
                yield return item.GetValue();
            yield break;
        }
    }
}
