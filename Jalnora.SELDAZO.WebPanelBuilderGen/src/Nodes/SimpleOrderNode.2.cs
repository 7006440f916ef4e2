/*
 * Defines a designer node that sorts a grid by a single attribute, with every setting kept in the
 * node's property bag under string keys. Caption defaults come from WebPanelDesignerSettings,
 * picked by the attribute's database type. Which caption and default-direction properties are
 * visible depends on Direction. The node also yields one or two OrderOption entries. Each entry's
 * expression text combines a caption with the attribute title, which is resolved against the base
 * transaction of the GridNode that GetParent returns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Artech.Common.Properties;
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Architecture.Common.Objects;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Default values and visibility for the properties marked with resolver attributes below are
    /// answered through INodeGetDefaultValue and INodeIsVisibleProperty, so each such property
    /// needs a matching case in those methods.
    /// </summary>
    [NodeDefinition("SimpleOrder", false, "Order", InternalNameVisible = false,
        CaptionProperties="Attribute:Direction")]
    public class SimpleOrderNode: BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty,
        IOrderOptionProvider
    {
        public override string InternalCaption
        {
            get
            {
                // With no attribute chosen this falls back to the plain label; otherwise an
                // attribute named X with Direction Both reads "Simple Order (Att:X,
                // Direction:Both)", the enum being formatted by its name.
                if (Attribute != null)
                    return string.Format("Simple Order (Att:{0}, Direction:{1})", Attribute.GetName(FormDesignerPart.Model),
                        Direction);
                else
                    return "Simple Order";
            }
        }

        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowMissingObject = false, AllowNone = false)]
        public KBObjectReference Attribute
        {
            // The string keys used here must match the property names in the switch statements of
            // the resolvers, since those dispatch on the same text.
            get { return GetPropertyValue<KBObjectReference>("Attribute"); }
            set { SetPropertyValue("Attribute", value); }
        }

        /// <summary>
        /// Carries no fixed default: GetDefaultValue derives it from the settings and the
        /// attribute's type, and it is hidden when Direction is Descending only.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeDefaultValueResolver("Attribute")]
        [BaseDesignerNodeVisibleResolver("Direction")]
        public string AscendingCaption
        {
            get { return GetPropertyValue<string>("AscendingCaption"); }
            set { SetPropertyValue("AscendingCaption", value); }
        }

        /// <summary>
        /// Resolved the same way as AscendingCaption, and hidden when Direction is Ascending only.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeDefaultValueResolver("Attribute")]
        [BaseDesignerNodeVisibleResolver("Direction")]
        public string DescendingCaption
        {
            get { return GetPropertyValue<string>("DescendingCaption"); }
            set { SetPropertyValue("DescendingCaption", value); }
        }

        [NodePropertyDefinition(NotNull = true)]
        [DefaultValue(OrderDirection_Enum.Both)]
        public OrderDirection_Enum Direction
        {
            get { return GetPropertyValue<OrderDirection_Enum>("Direction"); }
            set { SetPropertyValue("Direction", value); }
        }

        /// <summary>
        /// Shown only when Direction is Both, where it decides which of the two order options comes
        /// first.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeVisibleResolver("Direction")]
        [DefaultValue(OrderDefaultDirection_Enum.Ascending)]
        public OrderDefaultDirection_Enum DefaultDirection
        {
            get { return GetPropertyValue<OrderDefaultDirection_Enum>("DefaultDirection"); }
            set { SetPropertyValue("DefaultDirection", value); }
        }

        /// <summary>
        /// Any property name without a case throws instead of returning false, so adding a default
        /// resolver attribute to a property requires a case here.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;

            // Settings are fetched on each call, so a changed setting shows up the next time a
            // default is asked for.
            WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

            switch (propertyName)
            {
                case "AscendingCaption":
                    return GetDefaultValueForAscendingCaption(out value, settings);
                case "DescendingCaption":
                    return GetDefaultValueForDescendingCaption(out value, settings);
            }
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }

        /// <summary>
        /// Starts from the "other type" caption so that this value stands when no attribute entity
        /// is set; for example a VARCHAR attribute yields CharacterDescendingOrderCaption, and a
        /// type not listed falls to the default branch.
        /// </summary>
        private bool GetDefaultValueForDescendingCaption(out object value, WebPanelDesignerSettings settings)
        {
            string caption = settings.OtherTypeDescendingOrderCaption;
            eDBType attType = eDBType.CHARACTER;

            if (Attribute?.EntityKey != null)
            {
                // The referenced KB object is cast to Attribute to read its database type.
                attType = (Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
                switch (attType)
                {
                    //Numeric
                    case eDBType.NUMERIC:
                        caption = settings.NumericDescendingOrderCaption;
                        break;

                    //Character
                    case eDBType.CHARACTER:
                    case eDBType.LONGVARCHAR:
                    case eDBType.VARCHAR:
                        caption = settings.CharacterDescendingOrderCaption;
                        break;

                    //Date
                    case eDBType.DATE:
                    case eDBType.DATETIME:
                        caption = settings.DateDescendingOrderCaption;
                        break;

                    default:
                        caption = settings.OtherTypeDescendingOrderCaption;
                        break;
                }
            }

            value = caption;
            // Returns false only when the chosen settings caption is null, which tells the caller
            // no default was produced.
            return (value != null);
        }

        /// <summary>
        /// Mirrors the descending resolver with the ascending settings captions, but its guard
        /// tests only that the reference itself is non-null.
        /// </summary>
        private bool GetDefaultValueForAscendingCaption(out object value, WebPanelDesignerSettings settings)
        {
            string caption = settings.OtherTypeAscendingOrderCaption;
            eDBType attType = eDBType.CHARACTER;

            if (Attribute != null)
            {
                attType = (Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
                switch (attType)
                {
                    //Numeric
                    case eDBType.NUMERIC:
                        caption = settings.NumericAscendingOrderCaption;
                        break;

                    //Character
                    case eDBType.CHARACTER:
                    case eDBType.LONGVARCHAR:
                    case eDBType.VARCHAR:
                        caption = settings.CharacterAscendingOrderCaption;
                        break;

                    //Date
                    case eDBType.DATE:
                    case eDBType.DATETIME:
                        caption = settings.DateAscendingOrderCaption;
                        break;

                    default:
                        caption = settings.OtherTypeAscendingOrderCaption;
                        break;
                }
            }

            value = caption;
            return (value != null);
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Example: with Direction Ascending, AscendingCaption is visible while
            // DescendingCaption and DefaultDirection are hidden; with Both all three are visible.
            switch (propertyName)
            {
                case "AscendingCaption":
                    if (Direction == OrderDirection_Enum.Both)
                        return true;

                    return (Direction == OrderDirection_Enum.Ascending);

                case "DescendingCaption":
                    if (Direction == OrderDirection_Enum.Both)
                        return true;

                    return (Direction == OrderDirection_Enum.Descending);

                case "DefaultDirection":
                    return (Direction == OrderDirection_Enum.Both);

            }
            // Unknown property names throw, so a new visibility resolver attribute needs a case
            // here.
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        List<OrderOption> IOrderOptionProvider.GecyviLorptions()
        {
            List<OrderOption> result = new List<OrderOption>();

            // List order is the option order: with Both and a Descending default the result is
            // [descending, ascending]. A Direction value outside the three cases gives an empty
            // list.
            switch (Direction)
            {
                case OrderDirection_Enum.Both:
                    if (DefaultDirection == OrderDefaultDirection_Enum.Ascending)
                    {
                        AddAscendingOrderToResult(result);
                        AddDescendingOrderToResult(result);
                    }
                    else
                    {
                        AddDescendingOrderToResult(result);
                        AddAscendingOrderToResult(result);
                    }
                    break;
                case OrderDirection_Enum.Ascending:
                    AddAscendingOrderToResult(result);
                    break;
                case OrderDirection_Enum.Descending:
                    AddDescendingOrderToResult(result);
                    break;
            }

            return result;
        }

        private Jalnora.Genexus.Common.Objects.Attribute AttributeObject
        {
            // Null when no attribute is referenced or the object is not an Attribute.
            get { return Attribute?.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute; }
        }

        private KBObjectReference BaseTrn
        {
            // Null when GetParent finds no GridNode, in which case BaseTrnObject is null as well.
            get { return this.GetParent<GridNode>()?.BaseTrn; }
        }

        private Transaction BaseTrnObject
        {
            get { return BaseTrn?.GetKBObject(FormDesignerPart.Model) as Transaction; }
        }

        private void AddDescendingOrderToResult(List<OrderOption> result)
        {
            // Builds expression text of the form format("<caption>", "<title>"), with the caption
            // and the resolved title inserted verbatim between the quotes; the trailing false
            // separates this entry from the ascending one, which passes true.
            result.Add(new OrderOption(
                $"format(\"{this.DescendingCaption}\", \"{DynamicDescriptionResolver.GetAttributeTitleText(BaseTrnObject, AttributeObject, false)}\")",
                AttributeObject,
                false));
        }

        private void AddAscendingOrderToResult(List<OrderOption> result)
        {
            // Same shape as the descending entry, using AscendingCaption and passing true.
            result.Add(new OrderOption(
                $"format(\"{this.AscendingCaption}\", \"{DynamicDescriptionResolver.GetAttributeTitleText(BaseTrnObject, AttributeObject, false)}\")",
                AttributeObject,
                true));
        }

        public override int GetHelpPageId()
        {
            // Overrides the base implementation with a constant id for this node type.
            return 21037;
        }
    }
}
