/*
 * Defines a designer node for a sort order on a single attribute. The user picks an attribute and
 * a Direction, and the node supplies a caption for each direction it offers. Default captions come
 * from the panel designer settings, chosen by the attribute's data type, with the attribute's
 * description filled in. Whether the caption and default-direction properties are shown depends on
 * Direction. The order options the node yields follow Direction and DefaultDirection. All values
 * are stored through GetPropertyValue/SetPropertyValue under string keys, and the default and
 * visibility resolvers match against those same keys.
 */
using Artech.Architecture.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Resources;
using Jalnora.SELDAZO.ObjectDesigner;
using System;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Artech.Common.Services;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using LanviRa.Resources;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes {
    [NodeDefinition("SimpleOrder", false, "LanviRa.Resources.Icons, Order", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Attribute:Direction")]
    public class SimpleOrderNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IOrderOptionProvider
    {
        public override string InternalCaption
        {
            get
            {                
                // Shows the attribute's name and the direction once an attribute is set. Before
                // that, it shows only the bare "Simple Order" label.
                return Attribute != null ? string.Format("Simple Order (Att:{0}, Direction:{1})", Attribute.GetName(FormDesignerPart.Model), Direction) : "Simple Order";
            }
        }

        /// <summary>
        /// The "Attribute" key must match the name given to the default resolvers on the caption
        /// properties. Those resolvers read this reference to choose and fill the caption.
        /// </summary>
        [NodePropertyDefinition(NotNull = true), KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
        public KBObjectReference Attribute
        {
            get { return GetPropertyValue<KBObjectReference>("Attribute"); }
            set { SetPropertyValue("Attribute", value); }
        }

        [NodePropertyDefinition(NotNull = true), System.ComponentModel.DefaultValue(OrderDirection_Enum.Both)]
        public OrderDirection_Enum Direction
        {
            get { return GetPropertyValue<OrderDirection_Enum>("Direction"); }
            set { SetPropertyValue("Direction", value); }
        }

        /// <summary>
        /// The default value comes from GetDefaultValue, using the selected Attribute. Whether it
        /// is shown comes from IsVisibleProperty, using Direction.
        /// </summary>
        [NodePropertyDefinition(NotNull = true), BaseDesignerNodeDefaultValueResolver("Attribute"), BaseDesignerNodeVisibleResolver("Direction")]
        public string AscendingCaption
        {
            get { return GetPropertyValue<string>("AscendingCaption"); }
            set { SetPropertyValue("AscendingCaption", value); }
        }

        [NodePropertyDefinition(NotNull = true), BaseDesignerNodeDefaultValueResolver("Attribute"), BaseDesignerNodeVisibleResolver("Direction")]
        public string DescendingCaption
        {
            get { return GetPropertyValue<string>("DescendingCaption"); }
            set { SetPropertyValue("DescendingCaption", value); }
        }

        [NodePropertyDefinition(NotNull = true), System.ComponentModel.DefaultValue(OrderDefaultDirection_Enum.Ascending), BaseDesignerNodeVisibleResolver("Direction")]
        public OrderDefaultDirection_Enum DefaultDirection
        {
            get { return GetPropertyValue<OrderDefaultDirection_Enum>("DefaultDirection"); }
            set { SetPropertyValue("DefaultDirection", value); }
        }

        /// <summary>
        /// Dispatches by property name; only the two caption properties have a default. The
        /// settings are fetched again on each call, so the defaults reflect the current designer
        /// settings. Any other name throws an SDPanelDesignerException that reports the property
        /// name and this node's Path.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            SDPanelDesignerSettings settings;

            settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();

            if (propertyName == "AscendingCaption")
            {
                return GetDefaultValueForAscendingCaption(out value, settings);
            }
            else if (propertyName == "DescendingCaption")
            {
                return GetDefaultValueForDescendingCaption(out value, settings);
            }
            
            throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
            
        }

        /// <summary>
        /// Mirrors the ascending resolver but reads the Descending set of caption templates.
        /// </summary>
        private bool GetDefaultValueForDescendingCaption(out object value, SDPanelDesignerSettings settings)
        {
            string captionFormat = null;
            eDBType type;

            #region CAPTION RESOLVER

            // The attribute's database type selects which settings template to use.
            type = (Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;

            switch (type)
            {
                case eDBType.NUMERIC:
                    captionFormat = settings.NumericDescendingOrderCaption;
                    break;
                // CHARACTER, VARCHAR and BITVAL share the character template. DATE and DATETIME
                // both use the date template. Any other type gets the "other type" template.
                case eDBType.CHARACTER:
                case eDBType.VARCHAR:
                case eDBType.BITVAL:
                    captionFormat = settings.CharacterDescendingOrderCaption;
                    break;
                case eDBType.DATE:
                    captionFormat = settings.DateDescendingOrderCaption;
                    break;
                case eDBType.DATETIME:
                    captionFormat = settings.DateDescendingOrderCaption;
                    break;
                default:
                    captionFormat = settings.OtherTypeDescendingOrderCaption;
                    break;
            }

            #endregion

            // Replaces every "<AttDescription>" marker in the template with the attribute's
            // description. For example, the template "<AttDescription> (high to low)" with the
            // description "Price" becomes "Price (high to low)". A template without the marker is
            // returned unchanged.
            value = captionFormat.Replace("<AttDescription>", Attribute.GetKBObject(FormDesignerPart.Model).Description);

            return true;
        }

        /// <summary>
        /// Picks a caption template by attribute type and fills in the description. It always
        /// returns true, so the returned text is used as the default.
        /// </summary>
        private bool GetDefaultValueForAscendingCaption(out object value, SDPanelDesignerSettings settings)
        {
            string captionFormat = null;
            eDBType type;

            #region CAPTION RESOLVER

            type = (Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;

            switch (type)
            {
                case eDBType.NUMERIC:
                    captionFormat = settings.NumericAscendingOrderCaption;
                    break;
                case eDBType.CHARACTER:
                case eDBType.VARCHAR:
                case eDBType.BITVAL:
                    captionFormat = settings.CharacterAscendingOrderCaption;
                    break;
                case eDBType.DATE:
                    captionFormat = settings.DateAscendingOrderCaption;
                    break;
                case eDBType.DATETIME:
                    captionFormat = settings.DateAscendingOrderCaption;
                    break;
                default:
                    captionFormat = settings.OtherTypeAscendingOrderCaption;
                    break;
            }

            #endregion

            // Same substitution as the descending case, applied to the ascending template.
            value = captionFormat.Replace("<AttDescription>", Attribute.GetKBObject(FormDesignerPart.Model).Description);

            return true;
        }

        /// <summary>
        /// With Direction Both, both captions are shown. With a single direction, only the matching
        /// caption is shown. DefaultDirection is shown only for Both, since it is the only case
        /// where there is an order to choose.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "AscendingCaption")
            {
                if (Direction == OrderDirection_Enum.Both)
                {
                    return true;
                }
                else
                {
                    return Direction == OrderDirection_Enum.Ascending;
                }
            }
            else if (propertyName == "DescendingCaption")
            {
                if (Direction == OrderDirection_Enum.Both)
                {
                    return true;
                }
                else
                {
                    return Direction == OrderDirection_Enum.Descending;
                }
            }
            else
            {
                if (propertyName == "DefaultDirection")
                {
                    return Direction == OrderDirection_Enum.Both;
                }
            }

            // Reached only for property names not handled above, including when this method is
            // called for a property that has no visibility rule here.
            throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
        }

        /// <summary>
        /// Yields the options lazily; a Direction value outside the three cases yields nothing. For
        /// Both, the option for DefaultDirection is yielded first. For example, with
        /// DefaultDirection Descending, the descending option comes before the ascending one.
        /// </summary>
        IEnumerable<OrderOption> IOrderOptionProvider.GecyviLorptions()
        {
            switch (Direction)
            {
                case OrderDirection_Enum.Ascending:
                    yield return AddAscendingOrderToResult();
                    break;
                case OrderDirection_Enum.Descending:
                    yield return AddDescendingOrderToResult();
                    break;
                case OrderDirection_Enum.Both:
                    if (DefaultDirection == OrderDefaultDirection_Enum.Ascending)
                    {
                        yield return AddAscendingOrderToResult();
                        yield return AddDescendingOrderToResult();
                    }
                    else
                    {
                        yield return AddDescendingOrderToResult();
                        yield return AddAscendingOrderToResult();
                    }
                    break;
            }
        }

        /// <summary>
        /// Builds one OrderOption from the current DescendingCaption and a single (attribute,
        /// false) pair. False marks descending, matching the true used in the ascending builder.
        /// </summary>
        private OrderOption AddDescendingOrderToResult()
        {
            // Resolves the referenced attribute again against the current model on each call,
            // instead of keeping a cached copy.
            Jalnora.Genexus.Common.Objects.Attribute attribute = Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
            return new OrderOption(DescendingCaption, new (Jalnora.Genexus.Common.Objects.Attribute, bool)[] { (attribute, false) });
        }

        private OrderOption AddAscendingOrderToResult()
        {
            Jalnora.Genexus.Common.Objects.Attribute attribute = Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
            // The true flag marks the sort on this attribute as ascending, and the current
            // AscendingCaption labels the option.
            return new OrderOption(AscendingCaption, new (Jalnora.Genexus.Common.Objects.Attribute, bool)[] { (attribute, true) } );
        }

        /// <summary>
        /// Returns a fixed help page number for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 21037;
        }
    }
}
