/*
 * Defines a designer node that sorts by a single attribute in one or both directions. Attribute
 * and Direction drive the rest of the node: Direction decides which caption and default-direction
 * properties are visible and which order options are produced. The two captions get default text
 * from designer settings, chosen by the attribute's data type, with "<AttDescription>" replaced by
 * the attribute's description. Properties are read and written by string name, and those names
 * must match the case labels in GetDefaultValue and IsVisibleProperty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// CaptionProperties refers to the Attribute and Direction properties by name, so renaming
    /// either property means updating this string too.
    /// </summary>
    [NodeDefinition("SimpleOrder", false, "LanviRa.Resources.Icons, Order", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Attribute:Direction")]
    public class SimpleOrderNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IOrderOptionProvider
    {
        /// <summary>
        /// When an attribute is set, the caption shows its name (resolved against the designer
        /// model) and the direction, for example "Simple Order (Att:X, Direction:Both)". Otherwise
        /// it is just "Simple Order".
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                return (Attribute != null)
                    ? string.Format("Simple Order (Att:{0}, Direction:{1})", Attribute.GetName(FormDesignerPart.Model), Direction)
                    : "Simple Order";
            }
        }

        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
        public KBObjectReference Attribute
        {
            get { return GetPropertyValue<KBObjectReference>("Attribute"); }
            set { SetPropertyValue("Attribute", value); }
        }

        /// <summary>
        /// The default is Both, so both captions and DefaultDirection are visible on a new node
        /// until Direction is changed.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [DefaultValue(OrderDirection_Enum.Both)]
        public OrderDirection_Enum Direction
        {
            get { return GetPropertyValue<OrderDirection_Enum>("Direction"); }
            set { SetPropertyValue("Direction", value); }
        }

        /// <summary>
        /// The default text is resolved through GetDefaultValue, and visibility through
        /// IsVisibleProperty, depending on Direction.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeDefaultValueResolver("Attribute")]
        [BaseDesignerNodeVisibleResolver("Direction")]
        public string AscendingCaption
        {
            get { return GetPropertyValue<string>("AscendingCaption"); }
            set { SetPropertyValue("AscendingCaption", value); }
        }

        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeDefaultValueResolver("Attribute")]
        [BaseDesignerNodeVisibleResolver("Direction")]
        public string DescendingCaption
        {
            get { return GetPropertyValue<string>("DescendingCaption"); }
            set { SetPropertyValue("DescendingCaption", value); }
        }

        [NodePropertyDefinition(NotNull = true)]
        [DefaultValue(OrderDefaultDirection_Enum.Ascending)]
        [BaseDesignerNodeVisibleResolver("Direction")]
        public OrderDefaultDirection_Enum DefaultDirection
        {
            get { return GetPropertyValue<OrderDefaultDirection_Enum>("DefaultDirection"); }
            set { SetPropertyValue("DefaultDirection", value); }
        }

        /// <summary>
        /// Settings are fetched once per call and handed to the helper. Any property name other
        /// than the two captions throws, so a new property marked with the default-value resolver
        /// needs its own case here.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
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
        /// With no attribute, this returns false and a null value. Otherwise the settings template
        /// is chosen by type: NUMERIC uses the numeric caption, CHARACTER, VARCHAR and LONGVARCHAR
        /// use the character caption, DATE and DATETIME use the date caption, and every other type
        /// uses the "other" caption.
        /// </summary>
        private bool GetDefaultValueForDescendingCaption(out object value, SDPanelDesignerSettings settings)
        {
            string caption;
            if (Attribute == null) { value = null; return false; }
            switch ((Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type)
            {
                case eDBType.NUMERIC:
                    caption = settings.NumericDescendingOrderCaption;
                    break;
                case eDBType.CHARACTER:
                case eDBType.VARCHAR:
                case eDBType.LONGVARCHAR:
                    caption = settings.CharacterDescendingOrderCaption;
                    break;
                case eDBType.DATETIME:
                case eDBType.DATE:
                    caption = settings.DateDescendingOrderCaption;
                    break;
                default:
                    caption = settings.OtherTypeDescendingOrderCaption;
                    break;
            };
            // Replace substitutes every occurrence of the placeholder. For example, a template
            // "<AttDescription> descending" with description "Price" gives "Price descending". The
            // attribute is resolved from the model a second time here.
            value = caption.Replace("<AttDescription>", (Attribute.GetKBObject(FormDesignerPart.Model).Description));
            return true;
        }

        /// <summary>
        /// Mirrors the descending resolver but reads the ascending templates, so the two type
        /// mappings should be kept in step.
        /// </summary>
        private bool GetDefaultValueForAscendingCaption(out object value, SDPanelDesignerSettings settings)
        {
            string caption;
            if (Attribute == null) { value = null; return false; }
            switch ((Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type)
            {
                case eDBType.NUMERIC:
                    caption = settings.NumericAscendingOrderCaption;
                    break;
                case eDBType.CHARACTER:
                case eDBType.VARCHAR:
                case eDBType.LONGVARCHAR:
                    caption = settings.CharacterAscendingOrderCaption;
                    break;
                case eDBType.DATETIME:
                case eDBType.DATE:
                    caption = settings.DateAscendingOrderCaption;
                    break;
                default:
                    caption = settings.OtherTypeAscendingOrderCaption;
                    break;
            };
            value = caption.Replace("<AttDescription>", (Attribute.GetKBObject(FormDesignerPart.Model).Description));
            return true;
        }

        /// <summary>
        /// Ascending shows only AscendingCaption, Descending shows only DescendingCaption, and Both
        /// shows both captions plus DefaultDirection. Any other property name throws.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "AscendingCaption":
                    return Direction == OrderDirection_Enum.Ascending || Direction == OrderDirection_Enum.Both;
                case "DescendingCaption":
                    return Direction == OrderDirection_Enum.Descending || Direction == OrderDirection_Enum.Both;
                case "DefaultDirection":
                    return Direction == OrderDirection_Enum.Both;
                default:
                    throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
            }
        }

        /// <summary>
        /// An iterator, so the attribute is only resolved when the sequence is enumerated. With
        /// Both, two options are yielded and DefaultDirection decides which comes first. A
        /// Direction value outside the three cases yields nothing.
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
        /// Builds a one-entry option pairing the resolved attribute with false. The ascending
        /// builder uses true, so the flag carries the direction.
        /// </summary>
        private OrderOption AddDescendingOrderToResult()
        {
            Jalnora.Genexus.Common.Objects.Attribute attribute = Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
            return new OrderOption(DescendingCaption, new[] { (attribute, false) });
        }

        private OrderOption AddAscendingOrderToResult()
        {
            Jalnora.Genexus.Common.Objects.Attribute attribute = Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
            return new OrderOption(AscendingCaption, new[] { (attribute, true) });
        }

        /// <summary>
        /// Returns a constant help page identifier for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 21037;
        }
    }
}
