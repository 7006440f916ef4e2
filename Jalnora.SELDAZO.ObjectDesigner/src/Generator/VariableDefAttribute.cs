/*
 * Class attribute declaring a variable by internal id, pattern name, visibility and optional flag.
 * The two shorter constructors fill in defaults and delegate to the four-argument one, which alone
 * stores the values.
 */
using System;

namespace Jalnora.SELDAZO.ObjectDesigner.Generator
{
    /// <summary>
    /// A class can declare several variables, and subclasses inherit the declarations.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class VariableDefAttribute : Attribute
    {
        private readonly string _internalId;
        private readonly string _patternName;
        private readonly VariableVisibilityType_Enum _variableVisibilityType;
        private readonly bool _optional;

        /// <summary>
        /// Example: [VariableDef("Total")] yields InternalId and PatternName both "Total",
        /// visibility Native and Optional true, which differs from the three-argument form.
        /// </summary>
        public VariableDefAttribute(string internalId) : this(internalId, VariableVisibilityType_Enum.Native, internalId, true)
        {
        }

        /// <summary>
        /// A variable declared without the optional flag is not optional.
        /// </summary>
        public VariableDefAttribute(string internalId, VariableVisibilityType_Enum variableVisibilityType, string patternName) : this(internalId, variableVisibilityType, patternName, false)
        {
        }

        public VariableDefAttribute(string internalId, VariableVisibilityType_Enum variableVisibilityType, string patternName, bool optional)
        {
            _internalId = internalId;
            _patternName = patternName;
            _variableVisibilityType = variableVisibilityType;
            _optional = optional;
        }

        public string InternalId => _internalId;

        public string PatternName => _patternName;

        public VariableVisibilityType_Enum VariableVisibilityType => _variableVisibilityType;
        public bool Optional => _optional;
    }
}
