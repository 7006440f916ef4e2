/*
 * Writes rule statements into the inherited source. Rule appends one line ending in ';'. Parm
 * builds a single parm(...); line from parameter definitions, each prefixed by its usage.
 * ParameterDefinition pairs a name with an IN, OUT or INOUT usage, and takes the name from a
 * VariableDefinition when built from one. ParameterUsageToString returns the same prefixes that
 * Parm writes, for callers that need them elsewhere.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanviRa.Utils.ObjectParts
{
    public class Rules : SourceBase
    {
        /// <summary>
        /// Name is fixed at construction. Variable stays null when the definition is built from a
        /// bare name. Usage can be changed only inside the class.
        /// </summary>
        public class ParameterDefinition
        {
            public readonly string Name;
            public VariableDefinition Variable { get; private set; }
            private ParameterUsage m_Usage;
            public ParameterUsage Usage
            {
                get { return m_Usage; }
                private set { m_Usage = value; }
            }

            public ParameterDefinition(string name, ParameterUsage usage)
            {
                this.Name = name;
                this.m_Usage = usage;
            }

            /// <summary>
            /// Reads var.Name immediately, so a null var throws NullReferenceException here.
            /// </summary>
            public ParameterDefinition(VariableDefinition var, ParameterUsage usage)
            {
                this.Variable = var;
                this.Name = this.Variable.Name;
                this.m_Usage = usage;
            }
        }

        public enum ParameterUsage
        {
            IN,
            OUT,
            INOUT
        }

        public Rules() : base() { }

        /// <summary>
        /// Any value outside the three members, such as a cast integer, throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static string ParameterUsageToString(ParameterUsage usage)
        {
            switch (usage)
            {
                case ParameterUsage.IN:
                    return "in:";
                case ParameterUsage.OUT:
                    return "out:";
                case ParameterUsage.INOUT:
                    return "inout:";
                default:
                    throw new ArgumentOutOfRangeException("usage", "ParameterUsageToString");
            }
        }

        public void Rule(string rule)
        {
            Tabs();
            Source.Append(rule);
            Source.Append(@";");
            this.NewLine();
        }

        /// <summary>
        /// Calls ToArray on the list, so a null list throws, whereas the array overload returns
        /// quietly on null.
        /// </summary>
        public void Parm(List<ParameterDefinition> parameters)
        {
            this.Parm(parameters.ToArray());
        }

        public void Parm(ParameterDefinition[] parameters)
        {
            // A null array writes nothing at all, but an empty array still writes parm();.
            if (parameters == null) return;
            this.Tabs();
            this.Source.Append("parm(");
            if (parameters.Length > 0)
            {
                ParameterDefinition First = parameters[0];
                foreach (ParameterDefinition Parameter in parameters)
                {
                    // The first parameter is found by reference, and every other parameter gets a
                    // leading comma. For example, IN a followed by OUT b gives parm( in:a,
                    // out:b);.
                    if (!object.ReferenceEquals(First, Parameter))
                        this.Source.Append(",");
                    this.Source.Append(" ");
                    // A usage outside the three members writes no prefix here, unlike
                    // ParameterUsageToString, which throws.
                    switch (Parameter.Usage)
                    {
                        case ParameterUsage.IN:
                            this.Source.Append("in:");
                            break;
                        case ParameterUsage.OUT:
                            this.Source.Append("out:");
                            break;
                        case ParameterUsage.INOUT:
                            this.Source.Append("inout:");
                            break;
                    }
                    this.Source.Append(Parameter.Name);
                }
            }
            this.Source.Append(");");
            this.NewLine();
        }
    }
}
