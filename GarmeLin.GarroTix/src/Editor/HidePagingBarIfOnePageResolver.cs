/*
 * Defaults the hide-paging-bar property to the model-wide "HidePagingBarIfOnePage" value from
 * SELDAZOGeneralSettings, and shows the property only when responsive output is being generated.
 */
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
namespace GarmeLin.GarroTix.Editor 
{ 
	internal class HidePagingBarIfOnePageResolver : IDefaultResolver, IResolver, IVisibleResolver
	{
		public bool @GetDefaultValue(IPropertyBag properties , out object value )
		{
			var elementAttributes = (properties as PropertyManager).Owner as PatternInstanceElementAttributes;
			var settings = elementAttributes.Element.Instance as PatternInstance;
			var model = settings.Model;
			var userPreferences = SELDAZOGeneralSettings.Get(model);
			// The global setting is copied as is, and the method reports a default unconditionally
			// by returning true.
			value = userPreferences.GetPropertyValue<bool>("HidePagingBarIfOnePage");
			return true;		}
		public string[] @GetDependencies()
		{
			return null;
		}
		public bool @IsVisible(IPropertyBag properties )
		{
			return GarmeLin.SELDAZO.Common.Helpers.ResolversHelper.IsGeneratingResponsive(properties);
        }
	} 
} 
