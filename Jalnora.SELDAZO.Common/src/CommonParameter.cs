using System;
using System.Globalization;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Helpers;
using Artech.Packages.Patterns;

namespace Jalnora.SELDAZO.Common
{
	/// <summary>
	/// Abstract class that must be inherited by the packages providing parameters to pattern
	/// </summary>
	public abstract class CommonParameter
	{
		/// <summary>
		/// Gets the parameter name.
		/// </summary>
		/// <returns>String representing the parameter name</returns>
		/// <remarks>This property is mandatory</remarks>
		public abstract string GetName();
        /// <summary>
        /// Gets the parameter type.
        /// </summary>
        /// <returns>Object the parameter is based on</returns>
        /// <remarks>This property is mandatory</remarks>
		public abstract KBObject GetBasedOn();
		/// <summary>
		/// Gets whether the parameter is an attribute
		/// </summary>
		public abstract bool GetIsAttribute();
		/// <summary>
		/// Per the summaries of the members above it, packages supply these; the built-in condition
		/// text comes from GetParameterCondition1.
		/// </summary>
		public abstract string GetParameterCondition();
		public abstract string GetParameterVariable();

		/// <summary>
		/// Determines if this parameter is an attribute.
		/// </summary>
		/// <remarks>
		/// This method is only used by the Pattern Instance Part. Packages don't need to override it.
		/// </remarks>
		public bool IsAttribute
		{
			get
			{
				// Any name that is not a variable name counts as an attribute, so this does not
				// use GetIsAttribute.
				return !GetName().IsVariableName();
			}
		}

		/// <summary>
		/// Gets the parameter variable name.
		/// </summary>
		/// <remarks>
		/// This method is only used by the Pattern Instance Part. Packages don't need to override it.
		/// </remarks>
		public string ParameterVariable
		{
			get
			{
				return GetName().VariableName();
			}
		}

		/// <summary>
		/// Build the where condition according to the parameter. AttributeName = &amp;AttributeName
		/// </summary>
		public string GetParameterCondition1()
		{
			if (!IsAttribute)
			{
				// Callers such as WhereCondition must filter out variables first, or this throws.
				throw new PatternApplicationException(String.Format("Parameter '{0}' does not have an associated condition since it corresponds to a variable.", GetName()));
			}
			// For a parameter named CustomerId this gives "CustomerId = &CustomerId".
			return String.Format(CultureInfo.InvariantCulture, "{0} = &{0}", GetName());

		}
	}
}
