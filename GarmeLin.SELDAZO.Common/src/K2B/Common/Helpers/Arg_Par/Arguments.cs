/*
 * Rewrites a list of argument values according to a properties dictionary. Values listed under
 * "EmptyArgument" become the literal !"". Values listed under "NullValueArgument" are wrapped in
 * nullvalue(...). Values named in "VariableArgument" get a leading & if they lack one. The
 * instance override applies this static rewrite to the collection the object holds. If properties
 * is null, or none of the three keys has a non-null value, the same input collection is returned.
 * Otherwise a new collection is built and the input collection is not modified.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Collections;
using GarmeLin.K2B.Common.CommonElements;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.K2B.Common.Helpers.Arg_Par
{
    public class Arguments : BaseArguments
    {
        protected IBaseCollection<IValue> _arguments;

        public Arguments()
        {
            this._arguments = new BaseCollection<IValue>();
        }

        /// <summary>
        /// The given collection is stored by reference, so later changes the caller makes to it are
        /// seen here.
        /// </summary>
        public Arguments(IBaseCollection<IValue> arguments)
        {
            this._arguments = arguments;
        }

        public static IBaseCollection<IValue> getArgumentsList(IBaseCollection<IValue> currentArguments, IDictionary<string, object> properties)
        {
            if (properties != null)
            {
                if ((properties.ContainsKey("EmptyArgument") && properties["EmptyArgument"] != null) || (properties.ContainsKey("NullValueArgument") && properties["NullValueArgument"] != null) || (properties.ContainsKey("VariableArgument") && properties["VariableArgument"] != null))
                {
                    // VariableArgument must hold an IBaseCollection<string>, and it is compared
                    // case-insensitively against each value.
                    IBaseCollection<string> variableArgs = (properties.ContainsKey("VariableArgument")) ? (IBaseCollection<string>)properties["VariableArgument"] : null;
                    IBaseCollection<IValue> arguments = new BaseCollection<IValue>();

                    foreach (IValue arg in currentArguments)
                    {
                        // EmptyArgument is searched with Array.IndexOf, so it must hold an array.
                        // This check runs first, so a value listed here ignores the null and
                        // variable rules.
                        if (properties.ContainsKey("EmptyArgument") && (System.Array.IndexOf((System.Array)properties["EmptyArgument"], arg.GetValue()) != -1))
                        {
                            ValueDataType valDT = new ValueDataType();
                            valDT.SetValue("!\"\"");
                            arguments.Add(valDT);
                        }
                        else if (properties.ContainsKey("NullValueArgument") && ((IBaseCollection<string>)properties["NullValueArgument"]).Contains((string)arg.GetValue()))
                        {
                            ValueDataType valDT = new ValueDataType();
                            // A value that is also a variable gets an & inside the wrapper. For
                            // example, "Count" listed in both NullValueArgument and
                            // VariableArgument gives "nullvalue(&Count)", while "Count" listed
                            // only in NullValueArgument gives "nullvalue(Count)".
                            if (variableArgs != null && variableArgs.Any(v => (string.Equals(v, (string)arg.GetValue(), StringComparison.InvariantCultureIgnoreCase))) && !((string)arg.GetValue()).StartsWith("&"))
                            {
                                valDT.SetValue(string.Format("nullvalue(&{0})", (string)arg.GetValue()));
                            }
                            else
                            {
                                valDT.SetValue(string.Format("nullvalue({0})", (string)arg.GetValue()));
                            }
                            arguments.Add(valDT);
                        }
                        else if ((variableArgs != null) && variableArgs.Any(v => (string.Equals(v, (string)arg.GetValue(), StringComparison.InvariantCultureIgnoreCase))))
                        {
                            ValueDataType valDT = new ValueDataType();
                            // For example, "Name" becomes "&Name", and "&Name" is kept as it is.
                            if (((string)arg.GetValue()).StartsWith("&"))
                            {
                                valDT.SetValue((string)arg.GetValue());
                            }
                            else
                            {
                                valDT.SetValue(string.Format("&{0}", (string)arg.GetValue()));
                            }
                            arguments.Add(valDT);
                        }
                        else
                        {
                            // Arguments that match no rule are added as the same objects, not as
                            // copies.
                            arguments.Add(arg);
                        }
                    }

                    return arguments;
                }
            }

            return currentArguments;
        }

        /// <summary>
        /// Delegates to the static rewrite, using this object's own argument collection.
        /// </summary>
        public override IBaseCollection<IValue> getArgumentsList(IDictionary<string, object> properties)
        {
            return Arguments.getArgumentsList(this._arguments, properties);
        }
    }
}
