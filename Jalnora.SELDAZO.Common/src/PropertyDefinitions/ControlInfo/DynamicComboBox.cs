/*
 * Defines two dynamic combo box options for collection contexts: whether the selection is shown as
 * tags, and how many items the header shows otherwise. HeaderMaxVisibleItemsVisibleResolver
 * extends the tags resolver, so the item count is visible only for a DynamicComboBoxLanviRa in a
 * collection context with ShowSelectionAsTags turned off.
 */
using System.Linq;
using LanviRa.Utils;
using Artech.Common.Properties;
namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class ShowSelectionAsTagsProperty : LanviRa.Utils.Property<bool>
    {
        public const string PropertyName = "ShowSelectionAsTags";

        protected ShowSelectionAsTagsProperty(IControlInfoResolverProxy proxy)
            : base(PropertyName)
        {
            Category = "item\\Dynamic combo box LanviRa";
            VisibleResolver = new ShowSelectionAsTagsVisibleResolver(proxy);
        }
    }

    public abstract class HeaderMaxVisibleItemsProperty : LanviRa.Utils.Property<int>
    {
        public const string PropertyName = "HeaderMaxVisibleItems";

        protected HeaderMaxVisibleItemsProperty(IControlInfoResolverProxy proxy) : base(PropertyName)
        {
            // The header shows three items by default.
            DefaultValue = 3;
            Category = "item\\Dynamic combo box LanviRa";
            VisibleResolver = new HeaderMaxVisibleItemsVisibleResolver(proxy);
        }
    }

    public class ShowSelectionAsTagsVisibleResolver : IVisibleResolver
    {
        private readonly IControlInfoResolverProxy proxy;

        public ShowSelectionAsTagsVisibleResolver(IControlInfoResolverProxy proxy)
        {
            this.proxy = proxy;
        }

        /// <summary>
        /// Single source of the ControlType name, used both to read the value and to declare the
        /// dependency.
        /// </summary>
        protected string GetControlTypePropertyName()
        {
            return "ControlType";
        }

        protected Types.LanviRaControlType_Enum GetControlType(IPropertyBag properties)
        {
            return properties.GetPropertyValue<Types.LanviRaControlType_Enum>(GetControlTypePropertyName());
        }

        public virtual string[] GetDependencies()
        {
            return new[] {GetControlTypePropertyName()};
        }

        public virtual bool IsVisible(IPropertyBag properties)
        {
            // ControlType is checked before the proxy, so the proxy is only asked about the
            // collection context for combo boxes.
            return GetControlType(properties) == Types.LanviRaControlType_Enum.DynamicComboBoxLanviRa &&
                   proxy.IsInCollectionContext(properties);
        }
    }

    public class HeaderMaxVisibleItemsVisibleResolver : ShowSelectionAsTagsVisibleResolver
    {
        public HeaderMaxVisibleItemsVisibleResolver(IControlInfoResolverProxy proxy) : base(proxy)
        {
        }

        public override string[] GetDependencies()
        {
            // Yields ControlType followed by ShowSelectionAsTags.
            return base.GetDependencies().Append(ShowSelectionAsTagsProperty.PropertyName).ToArray();
        }

        public override bool IsVisible(IPropertyBag properties)
        {
            // The flag is inverted: once tags are on, the header item limit is hidden.
            return base.IsVisible(properties) &&
                   !properties.GetPropertyValue<bool>(ShowSelectionAsTagsProperty.PropertyName);
        }
    }
}
