using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Artech.Common.Collections;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Types.Resolver;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Events;
using Artech.Genexus.Common.Services;
using Artech.Genexus.Common.Parts;
using Artech.Common.Collections.Extensions;
using Artech.Architecture.Common.Descriptors;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WorkWithPlus;
using Artech.Architecture.Language.Parsing;
using Artech.Genexus.Common.Objects;
using GX;
using Artech.Genexus.Common.CoreServices.Indexing;
using Artech.Common;
using Jalnora.SELDAZO.Common.CoreServices.Upgrade;
using Artech.Genexus.Common.Packages.Reorganization;
using Jalnora.SELDAZO.Common.Services;
using Artech.Architecture.Common.Utilities;
using Artech.Genexus.Common.Packages.ManageLinks;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Genexus.Common.Interfaces;
using Jalnora.SELDAZO.Common.Objects;
using Jalnora.SELDAZO.Common.TypeHandlers;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Artech.Common.Extensions;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Controls;
using System.ComponentModel.Design;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Xml;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common.TypeHandlers.Properties;
using Artech.Udm.Framework.Expressions;
using Jalnora.SELDAZO.Common.Codegenerator;
using Jalnora.SELDAZO.Common.Objects.Reorganization;
using LanviRa.Utils.PropertiesDefinition.LayoutObject;

namespace GarmeLin.SELDAZO.Common.Resolvers
{
	/// <summary>
	/// The theme class follows content distribution. Horizontal uses "Table", and every other
	/// distribution uses "K2BT_HorizontalFlowContainer".
	/// </summary>
	internal class ColumnsThemeClassResolver : IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			if (PropertyDefinitions.ColumnsContentDistributionProperty.Instance.GetValue(properties) == ColumnsContentDistribution.Horizontal)
			{
				value = "Table";
			}
			else
			{
				value = "K2BT_HorizontalFlowContainer";
			}

			// Both branches assign a string, so this always returns true.
			return value != null;
		}

		#region IResolver Members

		public string[] GetDependencies()
		{
			// Recomputed whenever ContentDistribution changes.
			return new string[] { "ContentDistribution" };
		}

		#endregion
	}

}
