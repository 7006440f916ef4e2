/*
 * Holds a call's argument values and turns them into argument text for generated code. Arguments
 * fills its collection from parameter names, from an existing collection or from an element that
 * exposes arguments. getArgumentsList then rewrites each value using three optional property
 * lists. BaseArguments.GenerateArguments joins the results with commas and can prefix '&' to bare
 * names. Because GenerateArguments(bool) passes null properties, an Arguments instance used that
 * way gets its stored values back without rewriting.
 */
using Artech.Architecture.Language.Parser;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using static Artech.Genexus.Common.Objects.Procedure;
using Artech.Udm.Framework;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.Common
{
    public class Arguments : BaseArguments
    {
        /// <summary>
        /// This is the collection every getArgumentsList call on the instance starts from. The
        /// collection constructor stores the caller's collection reference itself instead of
        /// building a new one.
        /// </summary>
        protected IBaseCollection<IValue> _arguments;

        public Arguments()
        {
            _arguments = new BaseCollection<IValue>();
        }

        /// <summary>
        /// Each parameter adds its name as a plain value, in the order GetParameters yields them.
        /// With null parameters the list stays empty.
        /// </summary>
        public Arguments(CommonParameters parameters)
        {
            _arguments = new BaseCollection<IValue>();
            if (parameters == null)
                return;

            foreach (CommonParameter param in parameters.GetParameters())
            {
                ValueDataType value = new ValueDataType();
                value.SetValue(param.GetName());
                _arguments.Add(value);
            }

        }

        public Arguments(IBaseCollection<IValue> arguments)
        {
            _arguments = arguments;
        }

        /// <summary>
        /// Copies the element's inner argument list into a new collection. When the element has no
        /// arguments, the list starts empty.
        /// </summary>
        public Arguments(IGetArguments elementWithArguments)
        {
            if (elementWithArguments.GetArguments() != null)
            {
                _arguments = new BaseCollection<IValue>(elementWithArguments.GetArguments().GetArguments().ConvertEnumerable<IValue>());
            }
            else
            {
                _arguments = new BaseCollection<IValue>();
            }
        }

        /// <summary>
        /// When properties is null, or none of the three lists is set, the method returns
        /// currentArguments itself. Otherwise it builds a new list in the same order, and each
        /// value takes the first rule that matches. EmptyArgument (an array) turns the value into
        /// the literal !"". NullValueArgument wraps it in nullvalue(). VariableArgument prefixes
        /// '&amp;'. For example, 'Id' listed in both NullValueArgument and VariableArgument becomes
        /// nullvalue(&amp;Id).
        /// </summary>
        public static IBaseCollection<IValue> getArgumentsList(IBaseCollection<IValue> currentArguments, IDictionary<string, object> properties)
        {
            if (properties != null)
            {
                if (properties["EmptyArgument"] != null || properties["NullValueArgument"] != null || properties["VariableArgument"] != null)
                {
                    IBaseCollection<string> variablesList = properties.ContainsKey("VariableArgument") ? (IBaseCollection<string>)properties["VariableArgument"] : null;

                    IBaseCollection<IValue> newList = new BaseCollection<IValue>();
                    foreach (IValue arg in currentArguments)
                    {
                        if (properties.ContainsKey("EmptyArgument") && properties["EmptyArgument"] != null && Array.IndexOf((Array)properties["EmptyArgument"], arg.GetValue()) != -1)
                        {
                            ValueDataType newArgument = new ValueDataType();
                            newArgument.SetValue("!\"\"");
                            newList.Add(newArgument);
                        }
                        else if (properties.ContainsKey("NullValueArgument") && properties["NullValueArgument"] != null && ((IBaseCollection<string>)properties["NullValueArgument"]).Contains(arg.GetValue()))
                        {
                            ValueDataType newArgument = new ValueDataType();
                            // Variable names match ignoring case, so 'id' in the list marks 'Id'.
                            // A value that already starts with '&' is wrapped as it is.
                            if (variablesList != null && variablesList.Any(v => string.Equals(v, arg.GetValue(), StringComparison.InvariantCultureIgnoreCase)) && !arg.GetValue().StartsWith("&"))
                            {
                                newArgument.SetValue($"nullvalue(&{arg.GetValue()})");
                            }
                            else
                            {
                                newArgument.SetValue($"nullvalue({arg.GetValue()})");
                            }

                            newList.Add(newArgument);
                        }
                        else if (variablesList != null && variablesList.Any(v => string.Equals(v, arg.GetValue(), StringComparison.InvariantCultureIgnoreCase)))
                        {
                            ValueDataType newArguemnt = new ValueDataType();
                            if (arg.GetValue().StartsWith("&"))
                            {
                                newArguemnt.SetValue(arg.GetValue());
                            }
                            else
                            {
                                newArguemnt.SetValue($"&{arg.GetValue()}");
                            }
                            newList.Add(newArguemnt);
                        }
                        else
                        {
                            // Unmatched values are reused as the same instance, not rebuilt.
                            newList.Add(arg);
                        }
                    }
                    return newList;
                }
            }
            return currentArguments;
        }

        /// <summary>
        /// Applies the static rewrite to the values this instance was built with.
        /// </summary>
        public override IBaseCollection<IValue> getArgumentsList(IDictionary<string, object> properties)
        {
            return getArgumentsList(this._arguments, properties);
        }
    }

    /// <summary>
    /// Subclasses supply the argument list, and the shared helpers below turn it into one
    /// comma-separated string.
    /// </summary>
    public abstract class BaseArguments
    {
        public abstract IBaseCollection<IValue> getArgumentsList(IDictionary<string, object> properties);

        public static string GenerateArguments(bool onlyVariables, IBaseCollection<IValue> argList)
        {
            var args = argList.Select(a => GetArgumentValue(a, onlyVariables));
            return String.Join(", ", args);
        }

        /// <summary>
        /// With onlyVariables set, '&amp;' is prefixed unless the value already starts with '&amp;'
        /// or contains a double quote. For example, the list Name, &amp;Id, "x" yields &amp;Name,
        /// &amp;Id, "x".
        /// </summary>
        static String GetArgumentValue(IValue a, bool onlyVariables)
        {
            String value = a.GetValue();
            if (onlyVariables && !value.StartsWith("&") && !value.Contains("\""))
                return value.Insert(0, "&");
            return value;
        }

        /// <summary>
        /// Calls getArgumentsList with null properties, so for Arguments only the onlyVariables
        /// prefixing changes the stored values.
        /// </summary>
        public string GenerateArguments(bool onlyVariables)
        {
            IBaseCollection<IValue> arguments = getArgumentsList(null);
            return GenerateArguments(onlyVariables, arguments);
        }

        /// <summary>
        /// Has an empty body here, so subclasses that do not override it define nothing.
        /// </summary>
        public virtual void DefineVariables(IDictionary<string, string> varDefinitions)
        {
        }
    }
}
