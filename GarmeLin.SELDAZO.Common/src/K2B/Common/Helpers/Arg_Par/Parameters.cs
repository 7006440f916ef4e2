/*
 * Wraps the parameter collection read from an element and derives the text pieces and variable
 * definitions a generator needs from it. The collection is filled once in the constructor, and
 * every member reads it. getParametersList renders each parameter as a variable reference.
 * Attributes and the condition methods select attribute parameters, and GridStateKey builds a
 * concatenation expression. Both DefineVariables overloads turn parameters into variable
 * definitions. ParametersToCondition is virtual, so a subclass can narrow the set used for
 * conditions without changing the other members.
 */
using System;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils;
using Variables = Artech.Genexus.Common.Helpers.Variables;

namespace GarmeLin.SELDAZO.Common.Helpers.Arg_Par
{
    public class Parameters : BaseParameters
    {
        protected IBaseCollection<CommonParameter> _parametersElement;

        /// <summary>
        /// elementWithParameters itself must not be null. Only a null IParameters falls back to an
        /// empty collection, so later members never see a null list.
        /// </summary>
        public Parameters(IGetParameters elementWithParameters)
        {
            if (elementWithParameters.IParameters != null)
                this._parametersElement = elementWithParameters.IParameters.GetParameters();
            else
                this._parametersElement = new BaseCollection<CommonParameter>();
        }

        public override bool containParamenter(string paramenter)
        {
            // The comparison ignores case, but "&" is not stripped from either side, so
            // "CustomerId" does not match a parameter named "&CustomerId".
            return this._parametersElement.Find(parameterElement => parameterElement.GetName().ToLowerInvariant() == paramenter.ToLowerInvariant()) != null;
        }

        /// <summary>
        /// onlyVariables is ignored here, and every parameter becomes one value in the original
        /// order.
        /// </summary>
        public override IBaseCollection<IValue> getParametersList(bool onlyVariables, string prefix)
        {
            IBaseCollection<IValue> baseCollection = new BaseCollection<IValue>();
            foreach (CommonParameter parameters in (IEnumerable<CommonParameter>)this._parametersElement)
            {
                string str = parameters.GetName();
                // When the name differs from the based-on object's name only in case, the based-on
                // spelling is used: "customerid" based on "CustomerId" renders as "CustomerId".
                if (parameters.GetBasedOn() != null && parameters.GetName() != parameters.GetBasedOn().Name && parameters.GetName().ToLowerInvariant() == parameters.GetBasedOn().Name.ToLowerInvariant())
                    str = parameters.GetBasedOn().Name;
                ValueDataType valueDataType = new ValueDataType();
                // "&" is added only when it is missing. With prefix "P.", "CustomerId" becomes
                // "P.&CustomerId" and "&Mode" becomes "P.&Mode".
                valueDataType.SetValue(string.Format("{0}{1}{2}", prefix, str.StartsWith("&") ? string.Empty : "&", str));
                baseCollection.Add(valueDataType);
            }
            return baseCollection;
        }

        /// <summary>
        /// Keeps parameters that are based on nothing or on an Attribute, and skips any whose name
        /// Variables.IsVariableName accepts. Domain-based parameters are therefore excluded.
        /// </summary>
        public override IBaseCollection<string> Attributes
        {
            get
            {
                IBaseCollection<string> baseCollection = new Artech.Common.Collections.BaseCollection<string>();
                using (IEnumerator<CommonParameter> enumerator = this._parametersElement.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        CommonParameter current = enumerator.Current;
                        if (current.GetBasedOn() == null || current.GetBasedOn() is Artech.Genexus.Common.Objects.Attribute)
                        {
                            if (!Variables.IsVariableName(current.GetName()))
                                baseCollection.Add(current.GetName());
                        }
                    }
                }
                return baseCollection;
            }
        }

        /// <summary>
        /// Parameter variables "&amp;A" and "&amp;B" give "&amp;A.ToString() + &amp;B.ToString()".
        /// With no parameters the joined text is empty, and the fixed text !"" is returned instead.
        /// </summary>
        public string GridStateKey()
        {
            BaseCollection<string> parametersName = new BaseCollection<string>();
            this._parametersElement.ForEach(parameter => parametersName.Add(parameter.ParameterVariable));
            string str = string.Join(".ToString() + ", (IEnumerable<string>)parametersName.ToArray());
            if (string.IsNullOrEmpty(str))
                return "!\"\"";
            return str + ".ToString()";
        }

        public virtual IBaseCollection<CommonParameter> ParametersToCondition()
        {
            return this._parametersElement;
        }

        public override void defineParametersCondition(IBaseCollection<string> conditions)
        {
            // Each condition ends with a semicolon.
            this.defineParametersConditions(conditions, true);
        }

        /// <summary>
        /// Only parameters with IsAttribute contribute, in the order ParametersToCondition returns
        /// them. Each adds its GetParameterCondition1 text, with a trailing ";" when addSemicolom
        /// is true.
        /// </summary>
        public void defineParametersConditions(IBaseCollection<string> conditions, bool addSemicolom)
        {
            foreach (CommonParameter parameters in (IEnumerable<CommonParameter>)this.ParametersToCondition())
            {
                if (parameters.IsAttribute)
                {
                    if (addSemicolom)
                        conditions.Add(string.Format("{0};", parameters.GetParameterCondition1()));
                    else
                        conditions.Add(string.Format("{0}", parameters.GetParameterCondition1()));
                }
            }
        }

        public override void defineParametersConditionForWhere(IBaseCollection<string> conditions)
        {
            // No semicolon is added, because WhereCondition prefixes each entry with "Where" and
            // joins the entries by line breaks.
            this.defineParametersConditions(conditions, false);
        }

        /// <summary>
        /// Every "&amp;" is removed from the name before it is used. Based-on parameters take their
        /// type from the based-on object, and "as" passes null when that object is not an
        /// ITypedObject. Parameters with no based-on object get a definition only if their name
        /// lacks a leading "&amp;".
        /// </summary>
        public override void DefineVariables(IDictionary<string, string> varDefinitions, KBModel model)
        {
            foreach (CommonParameter parameters in (IEnumerable<CommonParameter>)this._parametersElement)
            {
                bool flag = parameters.GetName().StartsWith("&");
                string name = parameters.GetName().Replace("&", string.Empty);
                if (parameters.GetBasedOn() != null)
                    GarmeLin.SELDAZO.Common.Helper.AddVariable(varDefinitions, name, GarmeLin.SELDAZO.Common.Helper.ItemHelper.DefineVariable(name, GarmeLin.SELDAZO.Common.Helper.TypeInfo(name, parameters.GetBasedOn() as ITypedObject, model)));
                else if (!flag)
                    GarmeLin.SELDAZO.Common.Helper.AddVariable(varDefinitions, name, GarmeLin.SELDAZO.Common.Helper.ItemHelper.DefineVariable(name, GarmeLin.SELDAZO.Common.Helper.TypeInfo(name, null, model)));
            }
        }

        /// <summary>
        /// Follows the same rules as the dictionary overload, but appends VariableDefinition
        /// objects to the list instead of adding text definitions.
        /// </summary>
        public override void DefineVariables(IList<VariableDefinition> varDefinition, KBModel model)
        {
            foreach (CommonParameter parameters in (IEnumerable<CommonParameter>)this._parametersElement)
            {
                bool flag = parameters.GetName().StartsWith("&");
                string name = parameters.GetName().Replace("&", string.Empty);
                if (parameters.GetBasedOn() != null)
                    varDefinition.Add(new VariableDefinition(name, GarmeLin.SELDAZO.Common.Helper.TypeInfo(name, parameters.GetBasedOn() as ITypedObject, model)));
                else if (!flag)
                    varDefinition.Add(new VariableDefinition(name, GarmeLin.SELDAZO.Common.Helper.TypeInfo(name, null, model)));
            }
        }
    }
}
