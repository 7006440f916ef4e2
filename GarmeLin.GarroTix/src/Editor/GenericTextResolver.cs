/*
 * Two resolvers give the default theme class for left-side and right-side text, each passing a map
 * from design system family to class name to ValueForDesignSystemFamilyResolverHelper and
 * reporting a default only when the helper returns a non-null value.
 */
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework;
using Jalnora.SELDAZO.Common;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Entities;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Helpers;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.IO;
using Artech.Architecture.Common.Packages;
using Jalnora.SELDAZO.Common.Resolvers;
using LanviRa.Utils.PropertiesDefinition;
namespace GarmeLin.GarroTix.Editor 
{ 
	/// <summary>
	/// Theme class for left-side texts, chosen by design system family; Dotnet uses the same
	/// "SideLabel" class for both sides.
	/// </summary>
	internal class GenericLeftTextResolver : IDefaultResolver, IResolver
	{
		public bool @GetDefaultValue(IPropertyBag properties , out object value )
		{
			// The bag must be a PropertyManager whose owner is PatternInstanceElementAttributes;
			// otherwise an as-cast yields null and the next line throws.
			var elementAttributes = (properties as PropertyManager).Owner as PatternInstanceElementAttributes;
			// The model is read straight from the element's instance, without the PatternSettings
			// or PatternInstance cast used by the other resolvers.
			var model = elementAttributes.Element.Instance.Model;
			
			// For a Classic model this yields "TextBlock_LeftText"; the map is rebuilt on every
			// call.
			value = ValueForDesignSystemFamilyResolverHelper.GetValueForModel<string>(model,
				new Dictionary<DesignSystemFamily, string>
				{
					{DesignSystemFamily.Classic, "TextBlock_LeftText"},
					{DesignSystemFamily.Dotnet, "SideLabel"}
				});
			// A null from the helper means no default is reported.
			return value != null;		}
		public string[] @GetDependencies()
		{
			return null;
		}
	} 
	/// <summary>
	/// Right-side counterpart of GenericLeftTextResolver; only the Classic class differs.
	/// </summary>
	internal class GenericRightTextResolver : IDefaultResolver, IResolver
	{
		public bool @GetDefaultValue(IPropertyBag properties , out object value )
		{
			var elementAttributes = (properties as PropertyManager).Owner as PatternInstanceElementAttributes;
			var model = elementAttributes.Element.Instance.Model;
			
			value = ValueForDesignSystemFamilyResolverHelper.GetValueForModel<string>(model,
				new Dictionary<DesignSystemFamily, string>
				{
					{DesignSystemFamily.Classic, "TextBlock_RightText"},
					{DesignSystemFamily.Dotnet, "SideLabel"}
				});

			// As on the left side, a null result leaves the property without a default.
			return value != null;		}
		public string[] @GetDependencies()
		{
			return null;
		}
	} 
} 
