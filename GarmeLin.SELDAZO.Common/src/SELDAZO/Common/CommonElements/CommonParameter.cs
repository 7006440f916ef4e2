/*
 * Models a pattern parameter that is either an attribute or a variable, decided by whether its
 * name parses as a variable name. ParameterVariable gives the matching variable name.
 * ParameterCondition builds a filter that equates the attribute to a same-named variable; for
 * example, "CustomerId" gives "CustomerId = &CustomerId".
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Helpers;
using Artech.Packages.Patterns;

namespace GarmeLin.SELDAZO.Common.CommonElements
{
	public abstract class CommonParameter
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected CommonParameter()
		{
		}

		public bool IsAttribute
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return !Variables.IsVariableName(GetName()); }
		}

		public String ParameterVariable
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Variables.VariableName(GetName()); }
		}

		public String ParameterCondition
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Variables have no such filter, so asking a variable parameter for one throws a
				// PatternApplicationException.
				if (IsAttribute == false)
				{
					throw new PatternApplicationException(
						String.Format("Parameter '{0}' does not have an associated condition since it corresponds to a variable.", GetName()));
				}

				// Invariant culture keeps the text independent of the machine's locale settings.
				return String.Format(CultureInfo.InvariantCulture, "{0} = &{0}", GetName());
			}
		}

		public abstract string GetName();
		public abstract KBObject GetBasedOn();
		public abstract bool GetIsAttribute();

		public abstract string GetParameterCondition();
		public abstract string GetParameterVariable();
	}
}
