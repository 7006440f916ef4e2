/*
 * Describes one sort choice on a single attribute for a panel designer, with its captions and
 * order kept in the node's property bag through GetPropertyValue and SetPropertyValue. Default
 * captions come from templates in the designer settings, picked by the attribute's data type, and
 * are filled with the attribute description. Direction decides which caption properties
 * IsVisibleProperty shows and which options the order-option iterator yields. DefaultDirection
 * only matters when Direction is Both, where it decides which of the two options comes first.
 */
using Jalnora.Architecture.Common.Attributes;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Controls;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Actions;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.Udm.Framework;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Attribute = Jalnora.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("SimpleOrder", false, @"LanviRa.Resources.Icons, Order", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Attribute:Direction")]
    public class SimpleOrderNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IOrderOptionProvider
    {
        /// <summary>
        /// Falls back to the bare "Simple Order" while no attribute is set; with an attribute named
        /// CustomerName and Direction Both it reads "Simple Order (Att:CustomerName,
        /// Direction:Both)".
        /// </summary>
        public override string InternalCaption => this.Attribute != null ? string.Format("Simple Order (Att:{0}, Direction:{1})", this.Attribute.GetName(this.FormDesignerPart.Model), this.Direction) : "Simple Order";

        /// <summary>
        /// Caption defaults and order options all resolve this reference through the model and cast
        /// the result with "as", so they rely on it pointing to an existing attribute.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(Attribute), AllowNone = false, AllowMissingObject = false)]
        public KBObjectReference Attribute
        {
            get => this.GetPropertyValue<KBObjectReference>("Attribute");
            set => this.SetPropertyValue("Attribute", value);
        }

        /// <summary>
        /// The default of Both makes both captions visible and makes the iterator yield two
        /// options.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [DefaultValue(OrderDirection_Enum.Both)]
        public OrderDirection_Enum Direction
        {
            get => this.GetPropertyValue<OrderDirection_Enum>("Direction");
            set => this.SetPropertyValue("Direction", value);
        }

        /// <summary>
        /// Visibility is decided by IsVisibleProperty from Direction, and the default text comes
        /// from GetDefaultValue using the chosen attribute.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("Direction")]
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeDefaultValueResolver("Attribute")]
        public string AscendingCaption
        {
            get => this.GetPropertyValue<string>("AscendingCaption");
            set => this.SetPropertyValue("AscendingCaption", value);
        }

        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeDefaultValueResolver("Attribute")]
        [BaseDesignerNodeVisibleResolver("Direction")]
        public string DescendingCaption
        {
            get => this.GetPropertyValue<string>("DescendingCaption");
            set => this.SetPropertyValue("DescendingCaption", value);
        }

        /// <summary>
        /// Visible only when Direction is Both, which is the only case the iterator reads it in.
        /// </summary>
        [DefaultValue(OrderDefaultDirection_Enum.Ascending)]
        [BaseDesignerNodeVisibleResolver("Direction")]
        [NodePropertyDefinition(NotNull = true)]
        public OrderDefaultDirection_Enum DefaultDirection
        {
            get => this.GetPropertyValue<OrderDefaultDirection_Enum>("DefaultDirection");
            set => this.SetPropertyValue("DefaultDirection", value);
        }

        /// <summary>
        /// Settings are read from the designer part on every call, so template changes show up in
        /// later defaults. Only the two caption properties have a default resolver; any other name
        /// throws, with the property name and node path in the message.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {

            SDPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
            switch (propertyName)
            {
                case "AscendingCaption":
                    return this.GetDefaultValueForAscendingCaption(out value, settings);
                case "DescendingCaption":
                    return this.GetDefaultValueForDescendingCaption(out value, settings);
                default:
                    throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
        }

        private bool GetDefaultValueForDescendingCaption(out object value, SDPanelDesignerSettings settings)
        {
            string descendingFormatCaption;

            // Character-like types share one template, NUMERIC has its own, DATE and DATETIME
            // share one, and every other type falls to the "other type" template.
            switch ((this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute).Type)
            {
                case eDBType.CHARACTER:
                case eDBType.VARCHAR:
                case eDBType.LONGVARCHAR:
                    descendingFormatCaption = settings.CharacterDescendingOrderCaption;
                    break;
                case eDBType.NUMERIC:
                    descendingFormatCaption = settings.NumericDescendingOrderCaption;
                    break;
                case eDBType.DATE:
                case eDBType.DATETIME:
                    descendingFormatCaption = settings.DateDescendingOrderCaption;
                    break;
                default:
                    descendingFormatCaption = settings.OtherTypeDescendingOrderCaption;
                    break;
            }

            // The placeholder "<AttDescription>" is the only one substituted, and Replace is
            // case-sensitive. For example, a template "<AttDescription> (Z-A)" with description
            // "Customer Name" yields "Customer Name (Z-A)". A template without the placeholder is
            // returned unchanged.
            value = descendingFormatCaption.Replace("<AttDescription>", (this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute).Description);
            return true;
        }

        /// <summary>
        /// Mirrors the descending resolver but reads the ascending templates from the settings.
        /// </summary>
        private bool GetDefaultValueForAscendingCaption(out object value, SDPanelDesignerSettings settings)
        {
            string ascendingFormatCaption;

            switch ((this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute).Type)
            {
                case eDBType.CHARACTER:
                case eDBType.VARCHAR:
                case eDBType.LONGVARCHAR:
                    ascendingFormatCaption = settings.CharacterAscendingOrderCaption;
                    break;
                case eDBType.NUMERIC:
                    ascendingFormatCaption = settings.NumericAscendingOrderCaption;
                    break;
                case eDBType.DATE:
                case eDBType.DATETIME:
                    ascendingFormatCaption = settings.DateAscendingOrderCaption;
                    break;
                default:
                    ascendingFormatCaption = settings.OtherTypeAscendingOrderCaption;
                    break;
            }

            value = ascendingFormatCaption.Replace("<AttDescription>", (this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute).Description);
            return true;
        }

        /// <summary>
        /// Resolves visibility for the three properties linked to Direction. Both shows all three.
        /// Ascending shows only AscendingCaption, and Descending shows only DescendingCaption. Any
        /// other property name throws.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "AscendingCaption":
                    if (this.Direction == OrderDirection_Enum.Both)
                        return true;

                    return this.Direction == OrderDirection_Enum.Ascending;
                case "DescendingCaption":
                    if (this.Direction == OrderDirection_Enum.Both)
                        return true;

                    return this.Direction == OrderDirection_Enum.Descending;
                case "DefaultDirection":
                    return this.Direction == OrderDirection_Enum.Both;
                default:
                    throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

        #region IOrderOptionProvider Members

        /// <summary>
        /// Because this is an iterator, Direction, DefaultDirection and the captions are read when
        /// the result is enumerated, not when the method is called. Both yields two options, with
        /// the one matching DefaultDirection first. A single direction yields one option, and a
        /// Direction value outside the three cases yields nothing.
        /// </summary>
        IEnumerable<OrderOption> IOrderOptionProvider.GecyviLorptions()
        {
            switch (this.Direction)
            {
                case OrderDirection_Enum.Both:
                    if (this.DefaultDirection == OrderDefaultDirection_Enum.Ascending)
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

        /// <summary>
        /// Builds an option from the current DescendingCaption and a single attribute pair flagged
        /// false. The ascending builder below flags its pair true.
        /// </summary>
        private OrderOption AddDescendingOrderToResult()
        {
            Attribute attribute = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute;
            return new OrderOption(this.DescendingCaption, new[] { (attribute, false) });
        }

        /// <summary>
        /// Resolves the attribute again on each call, so it follows the current Attribute
        /// reference.
        /// </summary>
        private OrderOption AddAscendingOrderToResult()
        {
            Attribute attribute = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute;
            return new OrderOption(this.AscendingCaption, new[] { (attribute, true) });
        }

        #endregion

        /// <summary>
        /// Returns a fixed help page identifier for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 21037;
        }

    }
}
