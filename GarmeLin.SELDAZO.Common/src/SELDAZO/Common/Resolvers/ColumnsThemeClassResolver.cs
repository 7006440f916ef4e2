/*
 * Chooses a theme class for a columns container from its content distribution: "Table" for
 * horizontal distribution and "K2BT_HorizontalFlowContainer" for every other value. It lists
 * "ContentDistribution" as its one dependency, the property whose value drives the choice.
 */
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Artech.Common.Collections;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Entities;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Events;
using Artech.Genexus.Common.Services;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Descriptors;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Objects;
using Artech.Common;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Artech.Genexus.Common;
using System.ComponentModel.Design;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;

namespace GarmeLin.SELDAZO.Common.Resolvers
{
	internal class ColumnsThemeClassResolver : IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			// The distribution is read through the shared property definition instance, not by a
			// name string on the bag.
			if (PropertyDefinitions.ColumnsContentDistributionProperty.Instance.GetValue(properties) == ColumnsContentDistribution.Horizontal)
			{
				value = "Table";
			}
			else
			{
				value = "K2BT_HorizontalFlowContainer";
			}

			// Both branches assign a non-null string, so this always reports success.
			return value != null;
		}

		#region IResolver Members

		public string[] GetDependencies()
		{
			return new string[] { "ContentDistribution" };
		}

		#endregion
	}

}
