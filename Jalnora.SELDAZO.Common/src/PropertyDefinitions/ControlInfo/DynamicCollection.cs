/*
 * Defines the clear-selection and select-all options for dynamic list box and dynamic combo box
 * controls in a collection context. Each action has a boolean enable property and a caption
 * property. The caption resolvers extend the shared base resolver and add the matching enable flag
 * to both the visibility test and the dependency list, so a caption appears only after its action
 * is enabled. Both flags default to false, both captions default to fixed strings, and all four
 * share one category.
 */
using System.Linq;
using LanviRa.Utils;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class EnableClearSelectionActionProperty : LanviRa.Utils.Property<bool>
    {
        public const string PropertyName = "EnableClearSelectionAction";

        /// <summary>
        /// Concrete subclasses pass the proxy that the visibility resolver uses to test for a
        /// collection context.
        /// </summary>
        protected EnableClearSelectionActionProperty(IControlInfoResolverProxy proxy)
            : base(PropertyName)
        {
            Category = "item\\Dynamic combo box LanviRa";
            DefaultValue = false;
            VisibleResolver = new EnableCollectionActionsVisibleResolver(proxy);
        }
    }

    public abstract class EnableSelectAllActionProperty : LanviRa.Utils.Property<bool>
    {
        public const string PropertyName = "EnableSelectAllAction";

        protected EnableSelectAllActionProperty(IControlInfoResolverProxy proxy) : base(PropertyName)
        {
            Category = "item\\Dynamic combo box LanviRa";
            DefaultValue = false;
            VisibleResolver = new EnableCollectionActionsVisibleResolver(proxy);
        }
    }

    class EnableCollectionActionsVisibleResolver : IVisibleResolver
    {
        /// <summary>
        /// Protected so the derived caption resolvers reuse the same proxy passed through the base
        /// constructor.
        /// </summary>
        protected readonly IControlInfoResolverProxy proxy;

        public EnableCollectionActionsVisibleResolver(IControlInfoResolverProxy proxy)
        {
            this.proxy = proxy;
        }

        public virtual string[] GetDependencies()
        {
            return new[] { "ControlType" };
        }

        public virtual bool IsVisible(IPropertyBag properties)
        {
            // The parentheses group the two control types; without them && would bind tighter, and
            // the collection-context check would only apply to the combo box.
            return (properties.GetPropertyValue<Types.LanviRaControlType_Enum>("ControlType") == Types.LanviRaControlType_Enum.DynamicListBoxLanviRa ||
                   properties.GetPropertyValue<Types.LanviRaControlType_Enum>("ControlType") == Types.LanviRaControlType_Enum.DynamicComboBoxLanviRa) &&
                   proxy.IsInCollectionContext(properties);
        }
    }

    public abstract class ClearSelectionActionCaptionProperty : LanviRa.Utils.Property<string>
    {
        public const string PropertyName = "ClearSelectionCaption";

        protected ClearSelectionActionCaptionProperty(IControlInfoResolverProxy proxy) : base(PropertyName)
        {
            Category = "item\\Dynamic combo box LanviRa";
            // The default caption is this fixed string value, not an empty caption.
            DefaultValue = "K2BT_ClearMultipleFilterSelection";
            VisibleResolver = new ClearSelectionCaptionVisibleResolver(proxy);
        }
    }

    class ClearSelectionCaptionVisibleResolver : EnableCollectionActionsVisibleResolver
    {
        public ClearSelectionCaptionVisibleResolver(IControlInfoResolverProxy proxy) : base(proxy)
        {
        }

        public override string[] GetDependencies()
        {
            // Appends the enable flag to the base list, giving ControlType then
            // EnableClearSelectionAction, since IsVisible now reads both.
            return base.GetDependencies().Append(EnableClearSelectionActionProperty.PropertyName).ToArray();
        }

        public override bool IsVisible(IPropertyBag properties)
        {
            // The base check comes first, so the enable flag is only read when the control type
            // and collection context already match.
            return base.IsVisible(properties) &&
                   properties.GetPropertyValue<bool>(EnableClearSelectionActionProperty.PropertyName);
        }
    }

    public abstract class SelectAllCaptionProperty : LanviRa.Utils.Property<string>
    {
        public const string PropertyName = "SelectAllCaption";

        protected SelectAllCaptionProperty(IControlInfoResolverProxy proxy) : base(PropertyName)
        {
            Category = "item\\Dynamic combo box LanviRa";
            DefaultValue = "K2BT_SelectAll";
            VisibleResolver = new SelectAllCaptionVisibleResolver(proxy);
        }
    }

    class SelectAllCaptionVisibleResolver : EnableCollectionActionsVisibleResolver
    {
        public SelectAllCaptionVisibleResolver(IControlInfoResolverProxy proxy) : base(proxy)
        {
        }

        public override string[] GetDependencies()
        {
            // Same pattern for select-all: the dependencies become ControlType then
            // EnableSelectAllAction.
            return base.GetDependencies().Append(EnableSelectAllActionProperty.PropertyName).ToArray();
        }

        public override bool IsVisible(IPropertyBag properties)
        {
            // The caption is shown only while select-all is enabled and the base rule holds.
            return base.IsVisible(properties) &&
                   properties.GetPropertyValue<bool>(EnableSelectAllActionProperty.PropertyName);
        }

    }

}
