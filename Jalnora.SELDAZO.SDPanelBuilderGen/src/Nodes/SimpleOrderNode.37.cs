/*
 * Defines a designer node for one sort option on a single attribute, offered ascending, descending
 * or both. Each property value lives in the node's property bag through GetPropertyValue and
 * SetPropertyValue. Default captions come from the designer settings, picked by the attribute's
 * data type, with "<AttDescription>" replaced by the attribute's description. The Direction value
 * decides which caption properties are shown and which order options are produced, and in what
 * sequence.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using Icons = LanviRa.Resources.Icons;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("SimpleOrder", false, "LanviRa.Resources.Icons, Order", typeof(Icons), InternalNameVisible = false,
        CaptionProperties = "Attribute:Direction")]
    public class SimpleOrderNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IOrderOptionProvider
    {
        public override string InternalCaption
        {
            get
            {
                // A null reference means no attribute is chosen yet, so the caption falls back to
                // the plain text; for example, an attribute named CustomerName with Direction Both
                // gives "Simple Order (Att:CustomerName, Direction:Both)".
                if ((KBObjectReference) Attribute != null)
                {
                    return string.Format("Simple Order (Att:{0}, Direction:{1})",
                        Attribute.GetName((this.FormDesignerPart).Model), Direction);
                }
                return "Simple Order";
            }
        }

        /// <summary>
        /// Must name an existing attribute: none and missing objects are disallowed, and both
        /// caption defaults depend on resolving it.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(Attribute), AllowNone = false, AllowMissingObject = false)]
        public KBObjectReference Attribute
        {
            get { return this.GetPropertyValue<KBObjectReference>("Attribute"); }
            set { this.SetPropertyValue("Attribute", value); }
        }

        /// <summary>
        /// Defaults to Both, so a new node offers both orders, ascending first.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [DefaultValue(OrderDirection_Enum.Both)]
        public OrderDirection_Enum Direction
        {
            get { return this.GetPropertyValue<OrderDirection_Enum>("Direction"); }
            set { this.SetPropertyValue("Direction", value); }
        }

        /// <summary>
        /// The node supplies this caption's default through GetDefaultValue and its visibility
        /// through IsVisibleProperty; the resolver attributes name Attribute and Direction as the
        /// properties they depend on.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("Direction")]
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeDefaultValueResolver("Attribute")]
        public string AscendingCaption
        {
            get { return this.GetPropertyValue<string>("AscendingCaption"); }
            set { this.SetPropertyValue("AscendingCaption", value); }
        }

        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeDefaultValueResolver("Attribute")]
        [BaseDesignerNodeVisibleResolver("Direction")]
        public string DescendingCaption
        {
            get { return this.GetPropertyValue<string>("DescendingCaption"); }
            set { this.SetPropertyValue("DescendingCaption", value); }
        }


        /// <summary>
        /// Only decides which of the two options comes first when Direction is Both; otherwise it
        /// is hidden and unused.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [DefaultValue(OrderDefaultDirection_Enum.Ascending)]
        [BaseDesignerNodeVisibleResolver("Direction")]
        public OrderDefaultDirection_Enum DefaultDirection
        {
            get => GetPropertyValue<OrderDefaultDirection_Enum>("DefaultDirection");
            set => SetPropertyValue("DefaultDirection", value);
        }

        /// <summary>
        /// Settings are read once per call and passed to the helper; only the two caption names are
        /// handled, and any other name throws with the property name and the node Path so an
        /// unhandled resolver surfaces at once.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            SDPanelDesignerSettings settings = (this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>();
            switch (propertyName)
            {
                case "AscendingCaption":
                    return GetDefaultValueForAscendingCaption(out value, settings);
                case "DescendingCaption":
                    return GetDefaultValueForDescendingCaption(out value, settings);
                default:
                    throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
            }
        }

        /// <summary>
        /// Resolves the attribute from the model, picks the settings caption for its data type,
        /// then fills in the description; it always reports that a default was supplied.
        /// </summary>
        private bool GetDefaultValueForDescendingCaption(out object value, SDPanelDesignerSettings settings)
        {
            string sOrderDescendingCaption;
            // DATE and DATETIME share one caption, the three character types share another, and
            // every other type, including any not listed, uses the OtherType caption.
            switch (((Attribute)Attribute.GetKBObject(this.FormDesignerPart.Model)).Type)
            {
                case Jalnora.Genexus.Common.eDBType.NUMERIC:
                    sOrderDescendingCaption = settings.NumericDescendingOrderCaption;
                    break;
                case Jalnora.Genexus.Common.eDBType.DATE:
                case Jalnora.Genexus.Common.eDBType.DATETIME:
                    sOrderDescendingCaption = settings.DateDescendingOrderCaption;
                    break;
                case Jalnora.Genexus.Common.eDBType.CHARACTER:
                case Jalnora.Genexus.Common.eDBType.LONGVARCHAR:
                case Jalnora.Genexus.Common.eDBType.VARCHAR:
                    sOrderDescendingCaption = settings.CharacterDescendingOrderCaption;
                    break;
                default:
                    sOrderDescendingCaption = settings.OtherTypeDescendingOrderCaption;
                    break;
            }
            
            // For example, a setting of "<AttDescription> (Z-A)" with description "Customer Name"
            // yields "Customer Name (Z-A)"; a setting without the placeholder is used unchanged.
            value = sOrderDescendingCaption.Replace("<AttDescription>", (((Attribute) Attribute.GetKBObject(this.FormDesignerPart.Model)).Description));
            return true;
        }

        /// <summary>
        /// Mirrors the descending helper with the ascending settings captions.
        /// </summary>
        private bool GetDefaultValueForAscendingCaption(out object value, SDPanelDesignerSettings settings)
        {
            string sOrderAscendingCaption;
            switch (((Attribute) Attribute.GetKBObject(this.FormDesignerPart.Model)).Type)
            {
                case Jalnora.Genexus.Common.eDBType.NUMERIC:
                    sOrderAscendingCaption = settings.NumericAscendingOrderCaption;
                    break;
                case Jalnora.Genexus.Common.eDBType.DATE:
                case Jalnora.Genexus.Common.eDBType.DATETIME:
                    sOrderAscendingCaption = settings.DateAscendingOrderCaption;
                    break;
                case Jalnora.Genexus.Common.eDBType.CHARACTER:
                case Jalnora.Genexus.Common.eDBType.LONGVARCHAR:
                case Jalnora.Genexus.Common.eDBType.VARCHAR:
                    sOrderAscendingCaption = settings.CharacterAscendingOrderCaption;
                    break;
                default:
                    sOrderAscendingCaption = settings.OtherTypeAscendingOrderCaption;
                    break;
            }
            value = sOrderAscendingCaption.Replace("<AttDescription>", (((Attribute) Attribute.GetKBObject(this.FormDesignerPart.Model)).Description));
            return true;
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                //AscendingCaption only make sense when we allow ascending orders
                case "AscendingCaption":
                    return Direction == OrderDirection_Enum.Ascending || Direction == OrderDirection_Enum.Both;
                // The descending caption is shown only when descending orders are allowed, that
                // is, for Descending or Both.
                case "DescendingCaption":
                    return Direction == OrderDirection_Enum.Descending || Direction == OrderDirection_Enum.Both;
                // With a single direction there is no choice of which order comes first, so this
                // property is shown only for Both.
                case "DefaultDirection":
                    return Direction == OrderDirection_Enum.Both;
                default:
                    throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
            }
        }

        /// <summary>
        /// Being an iterator, this runs only when enumerated, so the attribute lookups and captions
        /// reflect the properties at that moment. Both yields two options with DefaultDirection
        /// first: Both with Descending gives descending, then ascending. A Direction value outside
        /// the three cases yields nothing.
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
        /// Pairs the current descending caption with the attribute and false; the ascending builder
        /// passes true, so the flag tells the two apart. The as-cast gives null if the reference
        /// resolves to something other than an attribute.
        /// </summary>
        private OrderOption AddDescendingOrderToResult()
        {
            Attribute att = Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute;
            return new OrderOption(DescendingCaption, (att, false));
        }

        private OrderOption AddAscendingOrderToResult()
        {
            Attribute att = Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute;
            return new OrderOption(AscendingCaption, (att, true));
        }
        
        /// <summary>
        /// Returns a fixed constant that does not depend on any of the node's properties.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 21037;
        }
    }
}
