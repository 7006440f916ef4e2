/*
 * Adds an attribute filter meant to show as a column. It reuses the base filter-adding command,
 * then renames the new filter element and marks where it is displayed as Column. Its override of
 * the existence check looks only for a column filter already based on the same attribute.
 */
using System;
using System.Linq;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Framework.Commands;
using GarmeLin.GarroTix.Resources;
using GarmeLin.GarroTix;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns;
using Artech.Common.Diagnostics;
using Artech.Packages.Patterns.Objects.Conditions;
using Artech.Packages.Patterns.ExpressionEvaluation;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common;
using Artech.Common.Caching;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Artech.Udm.Framework;
using System.ComponentModel;
using Artech.Common.Helpers.Types;

using LanviRa.Resources;

namespace GarmeLin.GarroTix.Editor
{
	class CommandAddColumnFilterForAttribute : CommandAddFilterForAttribute
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public CommandAddColumnFilterForAttribute(PatternInstanceElement onElement)
			: base(onElement)
		{
		}

		public override string Text
		{
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return LanviRa.Resources.Messages.CmdAddColumnFilterForAttribute; }
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void ConfigureFilter(PatternInstanceElement filterAttElement)
		{
			// The base configuration runs first, so the suffix below is appended to whatever name
			// it set. For example, a name of CustomerId becomes CustomerId_Column.
			base.ConfigureFilter(filterAttElement);
			filterAttElement.Attributes["name"] = filterAttElement.Attributes["name"] + "_Column";
			filterAttElement.Attributes.SetPropertyValue("displayIn", FilterDisplayIn_Enum.Column);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override bool FilterExistsForAttribute()
		{
			// This is the key of the attribute the command was invoked on; the match below
			// compares both its entity Id and its Type.
			KBObjectReference keyOfAttribute = this.BaseElement.Attributes["attributeReference"] as KBObjectReference;
			// The Filter section is searched among the children of the grandparent element, the
			// same level that holds the attribute's parent collection.
			var filterElement = this.BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Filter");

			if (filterElement != null)
			{
				// Only filterAttribute elements displayed as Column count, so a filter for the
				// same attribute shown elsewhere does not block adding a column filter.
				return filterElement.SelectElements("//filterAttribute")
					.Where(f => f.Attributes.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.Column)
					.Select(f => f.Attributes["basedOnReference"] as KBObjectReference)
					.Any(k => k.EntityKey.Id == keyOfAttribute.EntityKey.Id && k.EntityKey.Type == keyOfAttribute.EntityKey.Type);
			}
			// Without a Filter section, no column filter exists yet.
			return false;
		}
	}
}
