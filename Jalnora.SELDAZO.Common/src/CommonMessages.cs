/*
 * Holds error-message text; entries with {0} or {1} need string.Format arguments, the rest are
 * used as is.
 */
using Jalnora.SELDAZO.Common.Helpers;
using System;

namespace Jalnora.SELDAZO.Common
{
	public static class CommonMessages
	{
		public const string KBObjectIsNullError = "{0} Is Null";
		/// <summary>
		/// Two slots: string.Format(KBObjectTypeError, "X", "Procedure") gives "X is not a
		/// Procedure".
		/// </summary>
		public const string KBObjectTypeError = "{0} is not a {1}";
		public const string ParameterConditionNeedsAttributeError = "Parameter '{0}' does not have an associated condition since it corresponds to a variable.";
		public const string TypeError = "Type Error";
		public const string EntityNotHasMainTransaction = "Entity has not Main Transaction";
		public const string NotValidArgument = "Invoque Argument Error";
		public const string ContextVariableInvalidType = "Context variable '{0}' must be based on an attribute, domain, or SDT.";
		public const string ArgumentError = "Argument Error";
	}
}
