/*
 * Adds no members of its own, so all parameter behaviour comes unchanged from the shared base
 * Parameters class.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Parts;
using GarmeLin.K2B.Common.CommonElements;
using GarmeLin.K2B.Common.Helpers.Arg_Par;

namespace GarmeLin.GarroTix.Helpers.Parameters_Arguments.Parameters
{
	public class SubWorkWithParameters : GarmeLin.K2B.Common.Helpers.Arg_Par.Parameters
	{
	}
}
