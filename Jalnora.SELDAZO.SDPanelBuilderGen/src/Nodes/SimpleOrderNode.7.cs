/*
 * Defines a designer node that offers sorting on one attribute in ascending order, descending
 * order or both. The Attribute and Direction properties drive the rest: caption defaults come from
 * designer settings chosen by the attribute's data type, visibility rules hide the captions and
 * default direction that the chosen Direction makes irrelevant, and the order option enumeration
 * turns the node into one or two OrderOption values. Every property is stored in the base node's
 * property bag under a string key equal to its own name, and the default and visibility resolvers
 * branch on those same strings.
 */
using Artech.Architecture.BL.Framework;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Architecture.Common.Objects;
using System.ComponentModel;
using LanviRa.Resources;
using Artech.Common.Properties;
using LanviRa.Utils;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("SimpleOrder", false, "LanviRa.Resources.Icons, Order", typeof(LanviRa.Resources.Icons),
                InternalNameVisible = false,
                CaptionProperties = "Attribute:Direction")]

    public class SimpleOrderNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode,
                                   INodeGetDefaultValue,
                                   INodeIsVisibleProperty,
                                   IOrderOptionProvider
    {
        /// <summary>
        /// Shows the attribute's name, resolved against the form model, and the direction once an
        /// attribute is set, and a plain label otherwise.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (Attribute != null)
                    return string.Format("Simple Order (Att:{0}, Direction:{1})", Attribute.GetName(base.FormDesignerPart.Model), Direction);
                else
                    return "Simple Order";
            }
        }

        /// <summary>
        /// The attribute being sorted on; the settings allow neither an empty choice nor a missing
        /// object.
        /// </summary>
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false),
          NodePropertyDefinition(NotNull = true)]
        public KBObjectReference Attribute
        {
            get { return GetPropertyValue<KBObjectReference>("Attribute"); }
            set { SetPropertyValue("Attribute", value); }
        }

        /// <summary>
        /// Defaults to Both, so a new node offers both directions until narrowed.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [DefaultValue(OrderDirection_Enum.Both)]
        public OrderDirection_Enum Direction
        {
            get { return GetPropertyValue<OrderDirection_Enum>("Direction"); }
            set { SetPropertyValue("Direction", value); }
        }

        /// <summary>
        /// Its default depends on Attribute and its visibility depends on Direction; both are
        /// resolved through the two interface methods below.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("Attribute"),
        NodePropertyDefinition(NotNull = true),
        BaseDesignerNodeVisibleResolver("Direction")]
        public string AscendingCaption
        {
            get { return GetPropertyValue<string>("AscendingCaption"); }
            set { SetPropertyValue("AscendingCaption", value); }
        }

        [BaseDesignerNodeDefaultValueResolver("Attribute"),
        NodePropertyDefinition(NotNull = true),
        BaseDesignerNodeVisibleResolver("Direction")]
        public string DescendingCaption
        {
            get { return GetPropertyValue<string>("DescendingCaption"); }
            set { SetPropertyValue("DescendingCaption", value); }
        }

        /// <summary>
        /// Only meaningful when Direction is Both, where it decides which option comes first.
        /// </summary>
        [NodePropertyDefinition(NotNull = true),
         DefaultValue(OrderDefaultDirection_Enum.Ascending),
         BaseDesignerNodeVisibleResolver("Direction")]
        public OrderDefaultDirection_Enum DefaultDirection
        {
            get { return GetPropertyValue<OrderDefaultDirection_Enum>("DefaultDirection"); }
            set { SetPropertyValue("DefaultDirection", value); }
        }

        /// <summary>
        /// Answers defaults only for the two caption properties and always reports success for
        /// them; any other property name throws, naming the property and this node's path.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Settings are read on every call, so edited settings take effect the next time a
            // default is resolved.
            SDPanelDesignerSettings settings = base.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();

            if (propertyName == "AscendingCaption")
            {
                return GetDefaultValueForAscendingCaption(out value, settings);
            }
            else if (propertyName == "DescendingCaption")
            {
                return GetDefaultValueForDescendingCaption(out value, settings);
            }
            else
            {
                throw new SDPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
        }

        /// <summary>
        /// Maps the attribute's data type to a settings caption: numeric, character-like
        /// (character, varchar, long varchar), date-like (date, datetime), or the other-type
        /// caption for anything else.
        /// </summary>
        private bool GetDefaultValueForDescendingCaption(out object value, SDPanelDesignerSettings settings)
        {
            string resultValue = String.Empty;
            eDBType attributeType = (Attribute.GetKBObject(base.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
            switch (attributeType)
            {
                case eDBType.NUMERIC:
                    resultValue = settings.NumericDescendingOrderCaption;
                    break;

                case eDBType.CHARACTER:
                case eDBType.VARCHAR:
                case eDBType.LONGVARCHAR:
                    resultValue = settings.CharacterDescendingOrderCaption;
                    break;

                case eDBType.DATE:
                case eDBType.DATETIME:
                    resultValue = settings.DateDescendingOrderCaption;
                    break;

                // Any data type not listed above, including types added later, falls back to the
                // generic caption.
                default:
                    resultValue = settings.OtherTypeDescendingOrderCaption;
                    break;
            }

            // The placeholder is substituted with the attribute's description; for example, a
            // setting of "<AttDescription> (high to low)" with description "Price" gives "Price
            // (high to low)".
            value = resultValue.Replace("<AttDescription>", Attribute.GetKBObject(base.FormDesignerPart.Model).Description);
            return true;
        }

        /// <summary>
        /// Mirrors the descending version, choosing among the ascending captions with the same
        /// data-type grouping and placeholder substitution.
        /// </summary>
        private bool GetDefaultValueForAscendingCaption(out object value, SDPanelDesignerSettings settings)
        {
            {
                string resultValue = String.Empty;
                eDBType attributeType = (Attribute.GetKBObject(base.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;

                switch (attributeType)
                {
                    case eDBType.NUMERIC:
                        resultValue = settings.NumericAscendingOrderCaption;
                        break;

                    case eDBType.CHARACTER:
                    case eDBType.VARCHAR:
                    case eDBType.LONGVARCHAR:
                        resultValue = settings.CharacterAscendingOrderCaption;
                        break;

                    case eDBType.DATE:
                    case eDBType.DATETIME:
                        resultValue = settings.DateAscendingOrderCaption;
                        break;

                    default:
                        resultValue = settings.OtherTypeAscendingOrderCaption;
                        break;
                }
                value = resultValue.Replace("<AttDescription>", Attribute.GetKBObject(base.FormDesignerPart.Model).Description);
                return true;
            }
        }

        /// <summary>
        /// Decides which direction-related properties the designer shows; any property name without
        /// a rule here throws instead of defaulting to visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "DefaultDirection")
            {
                // A default direction only matters when both orders are offered.
                return Direction == OrderDirection_Enum.Both;
            }
            else if (propertyName == "AscendingCaption")
            {
                // Visible for Both or Ascending, hidden for Descending.
                if (Direction == OrderDirection_Enum.Both)
                    return true;
                else
                    return Direction == OrderDirection_Enum.Ascending;
            }
            else if (propertyName == "DescendingCaption")
            {
                // Visible for Both or Descending, hidden for Ascending.
                if (Direction == OrderDirection_Enum.Both)
                    return true;
                else
                    return Direction == OrderDirection_Enum.Descending;
            }
            else
            {
                throw new SDPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

        /// <summary>
        /// As an iterator, this body runs only when the result is enumerated, so Direction and
        /// DefaultDirection are read at that moment rather than when the method is called. A
        /// Direction value outside the three cases yields no options.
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

                // With Both, the default direction goes first; for example, DefaultDirection
                // Descending yields the descending option and then the ascending one.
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
        /// Builds a single-key option from the current DescendingCaption, paired with the resolved
        /// attribute.
        /// </summary>
        private OrderOption AddDescendingOrderToResult()
        {
            Jalnora.Genexus.Common.Objects.Attribute att = Attribute.GetKBObject(base.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
            // The boolean in the key tuple is false here and true in the ascending builder, so it
            // marks the sort direction.
            return new OrderOption(DescendingCaption, new[] { (att, false) });
        }

        private OrderOption AddAscendingOrderToResult()
        {
            Jalnora.Genexus.Common.Objects.Attribute att = Attribute.GetKBObject(base.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
            // Same as the descending builder but uses AscendingCaption and marks the key with
            // true.
            return new OrderOption(AscendingCaption, new[] { (att, true) });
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
