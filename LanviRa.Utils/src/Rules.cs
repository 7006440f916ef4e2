/*
 * Builds rule text into the inherited Source buffer, one statement per call. Rule writes an
 * arbitrary rule followed by a semicolon. Parm writes a parm statement from ParameterDefinition
 * objects, each pairing a variable with an IN, OUT or INOUT usage. Both call the inherited Tabs
 * before appending and NewLine afterwards. ParameterUsageToString gives the same prefixes as a
 * standalone string.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace LanviRa.Utils
{
    public class Rules : SourceBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ParameterUsageToString(ParameterUsage usage)
        {
            // Throws ArgumentOutOfRangeException for a value outside the three members, e.g. a
            // cast integer such as (ParameterUsage)7.
            switch (usage)
            {
                case ParameterUsage.IN:
                    return "in:";
                case ParameterUsage.OUT:
                    return "out:";
                case ParameterUsage.INOUT:
                    return "inout:";
                default:
                    throw (new ArgumentOutOfRangeException("usage", "ParameterUsageToString"));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Rule(string rule)
        {
            Tabs();
            Source.Append(rule);
            Source.Append(";");
            NewLine();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Parm(List<ParameterDefinition> parameters)
        {
            Parm(parameters.ToArray());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Parm(ParameterDefinition[] parameters)
        {
            // A null array writes nothing, not even an empty statement, while an empty array
            // writes "parm();".
            if (parameters == null)
            {
                return;
            }
            Tabs();
            Source.Append("parm(");
            if (parameters.Length == 0)
            {
                Source.Append(");");
            }
            else
            {
                // The first element gets a leading space and every later one a comma separator;
                // the check is reference equality against the first element. Example: a IN, b OUT
                // gives "parm( in:a, out:b);".
                ParameterDefinition lastParam = parameters[0];
                foreach (ParameterDefinition param in parameters)
                {
                    if (lastParam == param)
                    {
                        Source.Append(" ");
                    }
                    else
                    {
                        Source.Append(", ");
                    }
                    // A usage outside the enum's three members adds no prefix here, unlike
                    // ParameterUsageToString, which throws.
                    switch (param.Usage)
                    {
                        case ParameterUsage.IN:
                            Source.Append("in:");
                            break;
                        case ParameterUsage.OUT:
                            Source.Append("out:");
                            break;
                        case ParameterUsage.INOUT:
                            Source.Append("inout:");
                            break;
                    }
                    Source.Append(param.Name);
                }
                Source.Append(");");
            }
            NewLine();
        }

        /// <summary>
        /// Pairs a variable with how it is passed; both are fixed by the constructor because the
        /// setters are private.
        /// </summary>
        public class ParameterDefinition
        {
            public VariableDefinition Variable
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get;
                [MethodImpl(MethodImplOptions.NoInlining)]
                private set;
            }

            public string Name
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    // Reads through to the variable, so a null Variable makes this throw.
                    return Variable.Name;
                }
            }

            private ParameterUsage m_Usage;
            public ParameterUsage Usage
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    return m_Usage;
                }
                [MethodImpl(MethodImplOptions.NoInlining)]
                private set
                {
                    m_Usage = value;
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public ParameterDefinition(VariableDefinition var, ParameterUsage usage)
            {
                this.Variable = var;
                m_Usage = usage;
            }
        }

        public enum ParameterUsage
        {
            IN,
            OUT,
            INOUT
        }
    }
}
