/*
 * Declares the data provider and parameters properties of the LanviRa image region selector
 * control. Both are shown only when ControlType is ImageRegionSelectorLanviRa. The data provider
 * property shares its visibility resolver with its default resolver. While the property is
 * visible, that default resolver proposes the data provider named
 * K2BT_ImageRegionSelectorTheaterSample if the model contains it. IsValidPropertyValue is a
 * separate static check that the chosen data provider outputs the K2BT_ImageRegionsDefinition SDT;
 * otherwise it adds an error.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Resources;
using LanviRa.Utils;

using Artech.Common.Location;
using Artech.Common.Diagnostics;
using Messages = LanviRa.Resources.Messages;
using OutputError = Artech.Common.Diagnostics.OutputError;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class ImageRegionsDefinitionDataproviderProperty : Property<KBObjectReference>
    {
        public static readonly string PropertyName = "ImageRegionsDefinitionDataprovider";

        protected ImageRegionsDefinitionDataproviderProperty() : base(PropertyName, PropertyName)
        {
            // Restricts the reference to data provider objects.
            ObjectTypes = new[] { ObjClass.DataProvider };
            Category = "item\\Image Region Selector LanviRa";
            VisibleResolver = new ImageRegionSelectorPropertiesVisibleResolver();
            // Passes the instance assigned on the line above, so the default and the visibility
            // use the same resolver; the as cast returns it unchanged because it was created as
            // that type.
            DefaultResolver = new ImageRegionsDefinitionDataProviderDefaultResolver(VisibleResolver as ImageRegionSelectorPropertiesVisibleResolver);
        }
		public static bool IsValidPropertyValue(KBModel model, KBObjectReference objRef, OutputMessages messages, IPosition position)
		{
			bool isValid = true;
			// Each ?. step turns a null reference, a non-DataProvider object, an unset OutputSDT
			// or an unresolved SDT into a null name. A null name fails the comparison below, so
			// every one of those cases reports the error.
			string outputSDTName = (objRef?.GetKBObject(model) as DataProvider)?.GetPropertyValue<KBObjectReference>("OutputSDT")?.GetKBObject(model)?.Name;
			if (outputSDTName != "K2BT_ImageRegionsDefinition")
			{
				// messages must be non-null whenever this check fails, since the error is added to
				// it.
				messages.Add(new OutputError(Messages.ImageRegionsDefinitionDataProviderReturnTypeError, MessageLevel.Error, position));
				isValid = false;
			}

			return isValid;
		}
	}

	class ImageRegionsDefinitionDataProviderDefaultResolver : IDefaultResolver
	{
		private readonly ImageRegionSelectorPropertiesVisibleResolver resolver;
		public ImageRegionsDefinitionDataProviderDefaultResolver(ImageRegionSelectorPropertiesVisibleResolver resolver)
		{
			this.resolver = resolver;
		}

		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			value = null;
			// Outside the image region selector no default is proposed and value stays null.
			if (this.resolver.IsVisible(properties))
			{
				var testDataProvider = KBObject.Get(ResolverHelper.GetModel(properties), ObjClass.DataProvider, new QualifiedName("K2BT_ImageRegionSelectorTheaterSample"));
				// If the sample is not in the model the default stays null; either way the method
				// returns true.
				if (testDataProvider != null)
				value = new KBObjectReference(testDataProvider);
			}

			return true;
		}
        public string[] GetDependencies()
        {
            // Returns an empty array, so this resolver names no property whose change it reacts
            // to.
            return new string[0];
        }
    }

    public class ImageRegionsDefinitionDataproviderParametersProperty : Property<ObjectParametersType>
    {
        public static readonly string PropertyName = "ImageRegionsDefinitionDataproviderParameters";

        protected ImageRegionsDefinitionDataproviderParametersProperty() : base(PropertyName, PropertyName)
        {
            Category = "item\\Image Region Selector LanviRa";
            VisibleResolver = new ImageRegionSelectorPropertiesVisibleResolver();
        }
    }

    public class ImageRegionSelectorPropertiesVisibleResolver : IVisibleResolver
    {
        protected virtual LanviRaControlType_Enum GetControlType(IPropertyBag properties)
        {
            return properties.GetPropertyValue<LanviRaControlType_Enum>("ControlType");
        }

        public virtual string[] GetDependencies()
        {
            return new[] { "ControlType" };
        }

        public bool IsVisible(IPropertyBag properties)
        {
            return GetControlType(properties) == LanviRaControlType_Enum.ImageRegionSelectorLanviRa;
        }
    }
}
