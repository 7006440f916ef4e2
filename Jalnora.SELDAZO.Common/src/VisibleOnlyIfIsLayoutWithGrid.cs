/*
 * Property visibility rule: a property shows only when the IsLayout property is set and the layout
 * type is WorkWith or SubWorkWith, the types listed as having a grid.
 */
using System;
using System.Collections.Generic;
using Artech.Common.Properties;
using System.Linq;
using static LanviRa.Utils.Constants;

namespace Jalnora.SELDAZO.Common
{
	internal class VisibleOnlyIfIsLayoutWithGrid : IVisibleResolver
	{
		/// <summary>
		/// Typed as object, so IsVisible casts it back to an enum sequence before calling Contains.
		/// </summary>
		public static readonly object layoutsWithGrid = new[]
		{
			LayoutType_Enum.SubWorkWith,
			LayoutType_Enum.WorkWith
		};

		/// <summary>
		/// Names the two properties IsVisible reads, so visibility depends on them.
		/// </summary>
		public string[] GetDependencies()
		{
			return new string[] { global::SELDAZO.Packages.SELDAZOCommonProperties.PropertiesConstants.IsLayout, "LanviRa_LayoutType", };
		}

		public bool IsVisible(IPropertyBag properties)
		{
			var layoutType = properties.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType");
			return properties.GetPropertyValue<bool>(global::SELDAZO.Packages.SELDAZOCommonProperties.PropertiesConstants.IsLayout)
				&& ((IEnumerable<LayoutType_Enum>)layoutsWithGrid).Contains(layoutType);
		}
	}
}
