/*
 * Defines a designer node for ordering on a single attribute. It keeps the attribute reference,
 * the allowed direction, one caption per direction and a default direction in the node's property
 * bag, and turns them into one or two OrderOption values. Default captions come from the designer
 * settings: a template is picked by the attribute's data type, and "<AttDescription>" in it is
 * replaced with the attribute's description. Which caption and default-direction properties are
 * shown depends on Direction. Each time the attribute is resolved, the code casts FormDesignerPart
 * to ObjectDesigner.FormDesignerPart and reads its Model, so that cast has to hold for the node to
 * work.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("SimpleOrder", false, "LanviRa.Resources.Icons, Order", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Attribute:Direction")]
    public class SimpleOrderNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IOrderOptionProvider
    {
        /// <summary>
        /// When an attribute is set, the caption shows its name as resolved through the model plus
        /// the direction, for example "Simple Order (Att:Price, Direction:Both)". With no attribute
        /// it falls back to the bare label.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (Attribute != null)
                    return string.Format("Simple Order (Att:{0}, Direction:{1})", Attribute.GetName((FormDesignerPart as ObjectDesigner.FormDesignerPart).Model), Direction);
                return "Simple Order";
            }
        }

        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
        public KBObjectReference Attribute
        {
            // Every property is stored in the property bag under its own name. GetDefaultValue and
            // IsVisibleProperty switch on those same strings, so renaming a property means
            // updating those switches too.
            get { return GetPropertyValue<KBObjectReference>("Attribute"); }
            set { SetPropertyValue("Attribute", value); }
        }

        [NodePropertyDefinition(NotNull = true)]
        [DefaultValue(OrderDirection_Enum.Both)]
        public OrderDirection_Enum Direction
        {
            get { return GetPropertyValue<OrderDirection_Enum>("Direction"); }
            set { SetPropertyValue("Direction", value); }
        }

        /// <summary>
        /// The resolver attributes name the property each answer depends on. The answers themselves
        /// come from IsVisibleProperty and GetDefaultValue below.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeVisibleResolver(nameof(Direction))]
        [BaseDesignerNodeDefaultValueResolver(nameof(Attribute))]
        public string AscendingCaption
        {
            get { return GetPropertyValue<string>("AscendingCaption"); }
            set { SetPropertyValue("AscendingCaption", value); }
        }

        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeVisibleResolver(nameof(Direction))]
        [BaseDesignerNodeDefaultValueResolver(nameof(Attribute))]
        public string DescendingCaption
        {
            get { return GetPropertyValue<string>("DescendingCaption"); }
            set { SetPropertyValue("DescendingCaption", value); }
        }

        /// <summary>
        /// This property only matters when Direction is Both, where it decides which option is
        /// yielded first.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [DefaultValue(OrderDefaultDirection_Enum.Ascending)]
        [BaseDesignerNodeVisibleResolver(nameof(Direction))]
        public OrderDefaultDirection_Enum DefaultDirection
        {
            get { return GetPropertyValue<OrderDefaultDirection_Enum>("DefaultDirection"); }
            set { SetPropertyValue("DefaultDirection", value); }
        }

        /// <summary>
        /// The settings are read once and passed to the caption helper that matches the property
        /// name. Only the two captions have computed defaults. Any other name throws, and the
        /// message includes the property name and this node's Path.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            SDPanelDesignerSettings settings = (FormDesignerPart as ObjectDesigner.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>();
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
        /// The template is chosen by attribute type. NUMERIC uses the numeric caption; CHARACTER,
        /// VARCHAR and LONGVARCHAR use the character caption; DATE and DATETIME use the date
        /// caption; every other type uses the "other" caption.
        /// </summary>
        private bool GetDefaultValueForDescendingCaption(out object value, SDPanelDesignerSettings settings)
        {
            string captionOption;
            // The result of the as-cast is dereferenced on the next line, so the reference must
            // resolve to an attribute object.
            Jalnora.Genexus.Common.Objects.Attribute att = (Attribute.GetKBObject((FormDesignerPart as ObjectDesigner.FormDesignerPart).Model) as Genexus.Common.Objects.Attribute);
            Jalnora.Genexus.Common.eDBType type = att.Type;
            switch (type)
            {
                case Genexus.Common.eDBType.NUMERIC:
                    captionOption = settings.NumericDescendingOrderCaption;
                    break;
                case Genexus.Common.eDBType.CHARACTER:
                case Genexus.Common.eDBType.VARCHAR:
                case Genexus.Common.eDBType.LONGVARCHAR:
                    captionOption = settings.CharacterDescendingOrderCaption;
                    break;
                case Genexus.Common.eDBType.DATE:
                case Genexus.Common.eDBType.DATETIME:
                    captionOption = settings.DateDescendingOrderCaption;
                    break;
                default:
                    captionOption = settings.OtherTypeDescendingOrderCaption;
                    break;
            }

            // The object is resolved a second time to read its description. Replace swaps every
            // occurrence of the placeholder, and a template without it is returned unchanged. For
            // example, a template "<AttDescription> (high to low)" with description "Price" gives
            // "Price (high to low)".
            value = captionOption.Replace("<AttDescription>", Attribute.GetKBObject((FormDesignerPart as ObjectDesigner.FormDesignerPart).Model).Description);
            return true;
        }

        /// <summary>
        /// Same type-to-template mapping as the descending helper, but reading the ascending
        /// caption settings.
        /// </summary>
        private bool GetDefaultValueForAscendingCaption(out object value, SDPanelDesignerSettings settings)
        {
            string captionOption;
            Jalnora.Genexus.Common.Objects.Attribute att = (Attribute.GetKBObject((FormDesignerPart as ObjectDesigner.FormDesignerPart).Model) as Genexus.Common.Objects.Attribute);
            Jalnora.Genexus.Common.eDBType type = att.Type;
            switch (type)
            {
                case Genexus.Common.eDBType.NUMERIC:
                    captionOption = settings.NumericAscendingOrderCaption;
                    break;
                case Genexus.Common.eDBType.CHARACTER:
                case Genexus.Common.eDBType.VARCHAR:
                case Genexus.Common.eDBType.LONGVARCHAR:
                    captionOption = settings.CharacterAscendingOrderCaption;
                    break;
                case Genexus.Common.eDBType.DATE:
                case Genexus.Common.eDBType.DATETIME:
                    captionOption = settings.DateAscendingOrderCaption;
                    break;
                default:
                    captionOption = settings.OtherTypeAscendingOrderCaption;
                    break;
            }

            value = captionOption.Replace("<AttDescription>", Attribute.GetKBObject((FormDesignerPart as ObjectDesigner.FormDesignerPart).Model).Description);
            return true;
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                // A default direction only makes sense when both options exist, because it only
                // sets their order.
                case "DefaultDirection":
                    return Direction == OrderDirection_Enum.Both;
                case "AscendingCaption":
                    // Each caption stays visible only while its direction can be produced by
                    // GecyviLorptions.
                    return Direction == OrderDirection_Enum.Both || Direction == OrderDirection_Enum.Ascending;
                case "DescendingCaption":
                    return Direction == OrderDirection_Enum.Both || Direction == OrderDirection_Enum.Descending;
                // An unknown property name is treated as an error rather than defaulting to
                // visible.
                default:
                    throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
            }            
        }

        /// <summary>
        /// This is an iterator, so the attribute is resolved and the captions are read only when
        /// the result is enumerated. Ascending and Descending each yield one option. Both yields
        /// two options, in the order set by DefaultDirection. Any other enum value yields nothing.
        /// </summary>
        IEnumerable<OrderOption> IOrderOptionProvider.GecyviLorptions()
        {
            switch (this.Direction)
            {
                case (OrderDirection_Enum.Ascending):
                    yield return AddAscendingOrderToResult();
                    break;
                case (OrderDirection_Enum.Descending):
                    yield return AddDescendingOrderToResult();
                    break;
                case (OrderDirection_Enum.Both):
                    // For example, Both with DefaultDirection Descending yields the descending
                    // option first and the ascending option second.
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

        private OrderOption AddDescendingOrderToResult()
        {
            var attribute = (Attribute.GetKBObject((FormDesignerPart as ObjectDesigner.FormDesignerPart).Model) as Genexus.Common.Objects.Attribute);
            // The tuple pairs the resolved attribute with a flag, where false marks descending
            // order. The caption is the current DescendingCaption value, whether it was set or
            // taken from its default.
            return new OrderOption(DescendingCaption, (attribute, false));
        }

        private OrderOption AddAscendingOrderToResult()
        {
            var attribute = (Attribute.GetKBObject((FormDesignerPart as ObjectDesigner.FormDesignerPart).Model) as Genexus.Common.Objects.Attribute);
            // Here the flag is true, marking ascending order, and the caption is AscendingCaption.
            return new OrderOption(AscendingCaption, (attribute, true));
        }

        /// <summary>
        /// Returns a fixed id that is the same for every SimpleOrder node.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 21037;
        }
    }
}
