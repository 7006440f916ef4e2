/*
 * Reads a data provider's parameters from its first signature. It drops the return value,
 * parameters without a bound object and a fixed set of predefined paging, ordering and count
 * names, then builds prefixed filter names from each remaining parameter's object name.
 */
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.Common.Helpers
{
	using Artech.Architecture.Common.Objects;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Objects;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Artech.Architecture.Common.Services;
	using LanviRa.Utils.Helpers;

	public static class Parameters
	{
		public static class DataProviders
		{
			public const string ParameterNamePrefix = "DP_Filter_";

			/// <summary>
			/// Lazy iterator: nothing runs until enumeration. First throws when GetSignatures
			/// yields nothing, and only the first signature is read.
			/// </summary>
			public static IEnumerable<Artech.Genexus.Common.Objects.Parameter> Parameters(DataProvider dataprovider)
			{
				Signature signature = dataprovider.GetSignatures().First();

				if (signature != null)
				{
					// Skips "Returnvalue" via EqualsIgnoreCase and any parameter whose Object is
					// null, so later calls can read parameter.Object.Name.
					foreach (var parameter in signature.Parameters.Where(p => !p.Name.EqualsIgnoreCase("Returnvalue")).Where(parameter => parameter.Object != null))
					{
						yield return parameter;
					}
				}
			}

			private static string[] parametersExcludedList = { "OrderBy", "OrderedBy", "PageNumber", "PageSize", "Returnvalue","Count", "Skip" };

			public static IEnumerable<Artech.Genexus.Common.Objects.Parameter> NotPredefinedParameters(DataProvider dataprovider)
			{
				foreach (Artech.Genexus.Common.Objects.Parameter parameter in Parameters(dataprovider))
				{
					// FirstOrDefault returns null when no excluded name matches, and only then is
					// the parameter yielded.
					if (parametersExcludedList.FirstOrDefault(x => x.EqualsIgnoreCase(parameter.Name)) == null)
					{
						yield return parameter;
					}
				}
			}

			/// <summary>
			/// For an object named "CustomerId" this gives "DP_Filter_CustomerId".
			/// </summary>
			public static string GetInternalId(Artech.Genexus.Common.Objects.Parameter parameter)
			{
				return ParameterNamePrefix + parameter.Object.Name;
			}

			public static string GetParameterNamePattern(Artech.Genexus.Common.Objects.Parameter parameter)
			{
				// Gives "DP_Filter_CustomerId_{InternalName}" for "CustomerId"; the braces stay as
				// literal text.
				return ParameterNamePrefix + parameter.Object.Name + "_" + "{InternalName}";
			}
		}
	}
}
