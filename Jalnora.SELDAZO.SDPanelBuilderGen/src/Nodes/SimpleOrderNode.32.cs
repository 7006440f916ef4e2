/*
 * Defines a designer node that describes one sortable attribute for a panel: the attribute, which
 * directions (Both, Ascending, Descending) are offered, a caption for each direction and, when
 * both are offered, which comes first. Caption defaults come from the designer settings, where a
 * template chosen by the attribute's database type has its "<AttDescription>" placeholder replaced
 * by the attribute's description. Property visibility depends on Direction, and GecyviLorptions
 * turns the configuration into one or two OrderOption values in display order. Each OrderOption
 * pairs a caption with the attribute and an ascending flag.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    using System;
    using Artech.Architecture.Common.Objects;
    using Artech.Common.Properties;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
    using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
    using Artech.Udm.Framework.References;
    using global::LanviRa.Resources;
    using System.ComponentModel;
    using System.Collections.Generic;
    using Artech.Genexus.Common.Objects;
    using Artech.Genexus.Common;
    using Artech.Common.Properties.Serialization;
    using Attribute = Artech.Genexus.Common.Objects.Attribute;

    [NodeDefinition("SimpleOrder", false, "LanviRa.Resources.Icons, Order", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Attribute:Direction")]
    public class SimpleOrderNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IOrderOptionProvider
    {
        /// <summary>
        /// Once an attribute is chosen, the caption shows its name, resolved against the designer
        /// model, and the direction, e.g. "Simple Order (Att:X, Direction:Both)"; without one it
        /// falls back to the plain label.
        /// </summary>
        public override string InternalCaption =>
            Attribute != null ?
            $"Simple Order (Att:{Attribute.GetName(FormDesignerPart.Model)}, Direction:{Direction})" :
            "Simple Order";


        /// <summary>
        /// Attribute.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(Attribute), AllowNone = false, AllowMissingObject = false)]
        public KBObjectReference Attribute
        {
            get { return GetPropertyValue<KBObjectReference>("Attribute"); }
            set { SetPropertyValue("Attribute", value); }
        }

        /// <summary>
        /// Order Direction
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [DefaultValue(OrderDirection_Enum.Both)]
        public OrderDirection_Enum Direction
        {
            get { return GetPropertyValue<OrderDirection_Enum>("Direction"); }
            set { SetPropertyValue("Direction", value); }
        }

        /// <summary>
        /// Ascending Order Caption
        /// </summary>
        [BaseDesignerNodeVisibleResolver(nameof(Direction))]
        [BaseDesignerNodeDefaultValueResolver(nameof(Attribute))]
        [NodePropertyDefinition(NotNull = true)]
        public string AscendingCaption
        {
            // Its default comes from GetDefaultValue and its visibility from IsVisibleProperty,
            // which shows it only when Direction is Both or Ascending.
            get { return GetPropertyValue<string>("AscendingCaption"); }
            set { SetPropertyValue("AscendingCaption", value); }
        }

        /// <summary>
        /// Descending Order Caption
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver(nameof(Attribute))]
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeVisibleResolver(nameof(Direction))]
        public string DescendingCaption
        {
            get { return GetPropertyValue<string>("DescendingCaption"); }
            set { SetPropertyValue("DescendingCaption", value); }
        }


        /// <summary>
        /// Order Default Direction
        /// </summary>
        [BaseDesignerNodeVisibleResolver(nameof(Direction))]
        [DefaultValue(OrderDefaultDirection_Enum.Ascending)]
        [NodePropertyDefinition(NotNull = true)]
        public OrderDefaultDirection_Enum DefaultDirection
        {
            get { return GetPropertyValue<OrderDefaultDirection_Enum>("DefaultDirection"); }
            set { SetPropertyValue("DefaultDirection", value); }
        }

        /// <summary>
        /// The designer settings are read again on every call, and the property name picks a
        /// caption resolver. Only the two caption properties are handled, and both return true. Any
        /// other name throws instead of returning false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {

            // The cast requires the node's part to be a FormDesignerPart, otherwise it throws an
            // InvalidCastException.
            SDPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>();

            switch (propertyName)
            {
                case nameof(AscendingCaption):
                    return GetDefaultValueForAscendingCaption(out value, settings);
                case nameof(DescendingCaption):
                    return GetDefaultValueForDescendingCaption(out value, settings);
            }

            // The message carries the property name and the node's path to locate the
            // misconfigured property.
            throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }

        /// <summary>
        /// Character, VarChar and LongVarChar share one template, Numeric has its own, Date and
        /// DateTime share one, and every other type uses the fallback. For example, for a VarChar
        /// attribute described as "Name" with a character template "&lt;AttDescription&gt; (Z-A)",
        /// the result is "Name (Z-A)".
        /// </summary>
        private bool GetDefaultValueForDescendingCaption(out object value, SDPanelDesignerSettings settings)
        {
            string valueTemplate = null;
            // The reference is resolved and cast directly; Attribute is declared NotNull with
            // AllowNone false, so a resolvable attribute is expected before defaults are
            // requested.
            switch (((Attribute)Attribute.GetKBObject(FormDesignerPart.Model)).Type)
            {
                case eDBType.CHARACTER:
                case eDBType.VARCHAR:
                case eDBType.LONGVARCHAR:
                    valueTemplate = settings.CharacterDescendingOrderCaption;
                    break;
                case eDBType.NUMERIC:
                    valueTemplate = settings.NumericDescendingOrderCaption;
                    break;
                case eDBType.DATE:
                case eDBType.DATETIME:
                    valueTemplate = settings.DateDescendingOrderCaption;
                    break;
                default:
                    valueTemplate = settings.OtherTypeDescendingOrderCaption;
                    break;
            }

            // Replace substitutes every occurrence of the placeholder, and a template without it
            // is returned unchanged.
            value = valueTemplate.Replace("<AttDescription>", ((Attribute)Attribute.GetKBObject(FormDesignerPart.Model)).Description);
            return true;
        }

        /// <summary>
        /// Uses the same type grouping as the descending resolver but with the ascending templates,
        /// so a change to one grouping needs the same change in the other.
        /// </summary>
        private bool GetDefaultValueForAscendingCaption(out object value, SDPanelDesignerSettings settings)
        {
            string valueTemplate = null;
            switch (((Attribute)Attribute.GetKBObject(FormDesignerPart.Model)).Type)
            {
                case eDBType.CHARACTER:
                case eDBType.VARCHAR:
                case eDBType.LONGVARCHAR:
                    valueTemplate = settings.CharacterAscendingOrderCaption;
                    break;
                case eDBType.NUMERIC:
                    valueTemplate = settings.NumericAscendingOrderCaption;
                    break;
                case eDBType.DATE:
                case eDBType.DATETIME:
                    valueTemplate = settings.DateAscendingOrderCaption;
                    break;
                default:
                    valueTemplate = settings.OtherTypeAscendingOrderCaption;
                    break;
            }

            value = valueTemplate.Replace("<AttDescription>", ((Attribute)Attribute.GetKBObject(FormDesignerPart.Model)).Description);
            return true;
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case nameof(AscendingCaption):
                    // The ascending caption matters only when ascending order can actually be
                    // offered.
                    return Direction == OrderDirection_Enum.Both || Direction == OrderDirection_Enum.Ascending;

                case nameof(DescendingCaption):
                    return Direction == OrderDirection_Enum.Both || Direction == OrderDirection_Enum.Descending;

                case nameof(DefaultDirection):
                    // DefaultDirection only reorders the two options, so it is hidden unless both
                    // directions are offered.
                    return Direction == OrderDirection_Enum.Both;
            }

            throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        /// <summary>
        /// An iterator, so nothing runs until it is enumerated, and each enumeration resolves the
        /// attribute again. With Both and an Ascending default it yields ascending then descending,
        /// and with the other default the reverse. A Direction value outside the three cases yields
        /// nothing.
        /// </summary>
        IEnumerable<OrderOption> IOrderOptionProvider.GecyviLorptions()
        {
            switch (this.Direction)
            {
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
                case OrderDirection_Enum.Ascending:
                    yield return AddAscendingOrderToResult();
                    break;
                case OrderDirection_Enum.Descending:
                    yield return AddDescendingOrderToResult();
                    break;
            }
        }

        private OrderOption AddDescendingOrderToResult()
        {
            // The attribute is resolved with "as", so a reference to something other than an
            // Attribute puts null into the option rather than throwing, unlike the caption
            // resolvers' direct cast.
            var attr = this.Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;
            // The false in the tuple marks this option as descending, and the caption is the
            // current DescendingCaption value.
            return new OrderOption(DescendingCaption,
                               (attr, false));
        }

        private OrderOption AddAscendingOrderToResult()
        {
            var attr = this.Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;
            // The true in the tuple marks this option as ascending.
            return new OrderOption(AscendingCaption,
                               (attr, true));
        }

        /// <summary>
        /// Returns a fixed help page identifier for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 21037;
        }
    }
}
