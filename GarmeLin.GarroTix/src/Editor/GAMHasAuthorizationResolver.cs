/*
 * Supplies editor defaults and visibility rules for pattern properties: a security flag, the
 * general layout web panel and a post-transaction messages flag. Every default resolver casts the
 * property bag to PropertyManager, takes its owner as PatternInstanceElementAttributes and follows
 * the element's instance to the model, where it reads settings. The two layout resolvers read
 * different layouts from GarroTixSettings and use opposite visibility tests, so only one of them
 * shows for a given bag.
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
using GarmeLin.GarroTix.Editor;
namespace GarmeLin.GarroTix.Editor 
{ 
	internal class GAMHasAuthorizationResolver : IDefaultResolver, IResolver
	{
		public bool @GetDefaultValue(IPropertyBag properties , out object value )
		{
			// The bag must be a PropertyManager owned by element attributes whose instance is
			// PatternSettings; otherwise a cast gives null and the next member access throws
			// NullReferenceException.
			var elementAttributes = (properties as PropertyManager).Owner as PatternInstanceElementAttributes;
			var settings = elementAttributes.Element.Instance as PatternSettings;
			var model = settings.Model;
			// Both conditions must hold, and the level string is compared exactly; for example,
			// security enabled with any level other than "SecurityHigh" gives false.
			if ( model.GetPropertyValue<bool>("EnableIntegratedSecurity") && model.GetPropertyValue<string>("IntegratedSecurityLevel") == "SecurityHigh" )  
			{
				value = true;
			}
			else
			{
				value = false;
			}
			// Value is always a boxed bool at this point, so this always returns true.
			return value != null;		}
		public string[] @GetDependencies()
		{
			return null;		}
	} 
	internal class GeneralAbstractLayoutResolver : IDefaultResolver, IResolver, IVisibleResolver
	{
		public bool @GetDefaultValue(IPropertyBag properties , out object value )
		{
			value = null;
			var elementAttributes = (properties as PropertyManager).Owner as PatternInstanceElementAttributes;
			var settings = elementAttributes.Element.Instance as PatternInstance;
			var model = settings.Model;
			GarroTixSettings entityServicesSettings = GarroTixSettings.Get(model);
			// When settings hold no responsive general layout, value stays null and the method
			// returns false, so no default is offered.
			WebPanel webFormDefaultResponsive = entityServicesSettings.Layout.ResponsiveGeneralLayout;
			
			if ( webFormDefaultResponsive != null )
			{
				// The default is a reference built from the panel's key, not the panel object
				// itself.
				value = new KBObjectReference(webFormDefaultResponsive.Key);
			}			
			return value != null;		}
		public bool @IsVisible(IPropertyBag properties )
		{
			// GeneralLayoutResolver negates this same test, so exactly one of the two layout
			// properties is visible.
			return GarmeLin.SELDAZO.Common.Helpers.ResolversHelper.IsGeneratingResponsive(properties); 
		}
		public string[] @GetDependencies()
		{
			            
			return new[] {"webFormDefaults"};		}
	} 
	internal class GeneralLayoutResolver : IDefaultResolver, IResolver, IVisibleResolver
	{
		public bool @GetDefaultValue(IPropertyBag properties , out object value )
		{
			value = null;
			var elementAttributes = (properties as PropertyManager).Owner as PatternInstanceElementAttributes;
			PatternInstance settings = elementAttributes.Element.Instance as PatternInstance;
			var model = settings.Model;
			GarroTixSettings entityServicesSettings = GarroTixSettings.Get(model);
			WebPanel webFormDefaultGeneral = entityServicesSettings.Layout.GeneralLayout;
			
			if (webFormDefaultGeneral!=null)
			{
				value = new KBObjectReference(webFormDefaultGeneral.Key);
			}			
			return value != null;		}
		public bool @IsVisible(IPropertyBag properties )
		{
			return !GarmeLin.SELDAZO.Common.Helpers.ResolversHelper.IsGeneratingResponsive(properties); 
		}
		public string[] @GetDependencies()
		{
			            
			return new[] {"webFormDefaults"};		}
	}
	internal class GenerateAfterTrnMessagesResolver : IDefaultResolver, IResolver
	{
		public bool @GetDefaultValue(IPropertyBag properties , out object value )
		{
			var elementAttributes = (properties as PropertyManager).Owner as PatternInstanceElementAttributes;
			var settings = elementAttributes.Element.Instance as PatternSettings;
			var model = settings.Model;
			// Example: a Classic design system family gives false and a Dotnet family gives true.
			value = ValueForDesignSystemFamilyResolverHelper.GetValueForModel<bool>(model,
				new Dictionary<DesignSystemFamily, bool>
				{
					{DesignSystemFamily.Classic, false},
					{DesignSystemFamily.Dotnet, true}
				});
			// GetValueForModel<bool> yields a bool that is boxed here, so value is never null and
			// this always returns true.
			return value != null;		}
		public string[] @GetDependencies()
		{
			return null;
		}
	} 
} 
