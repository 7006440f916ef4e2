/*
 * Defines a grid designer node that makes one attribute sortable, and stores which directions are
 * offered, a caption for each direction and which direction comes first. When a caption is unset,
 * GetDefaultValue derives it from the designer settings, picked by the attribute's database type.
 * IsVisibleProperty hides the caption and default-direction properties that the chosen Direction
 * makes irrelevant. GecyviLorptions turns these values into one or two OrderOption entries, whose
 * label text is a format(...) expression combining the caption with the attribute's title. That
 * title is resolved against the BaseTrn of the enclosing GridNode.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Architecture.Common.Objects;
using System.ComponentModel;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Common.Properties;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("SimpleOrder",false, "LanviRa.Resources.Icons, Order", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Attribute:Direction")]
    public class SimpleOrderNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty ,IOrderOptionProvider
    {
        #region Properties

        /// <summary>
        /// Shows the attribute name and direction once an attribute is chosen, and plain "Simple
        /// Order" while the reference is null.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (Attribute != null)
                    return string.Format("Simple Order (Att:{0}, Direction:{1})", Attribute.GetName(FormDesignerPart.Model), Direction);
                else
                    return "Simple Order";
            }
        }

        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(Attribute), AllowNone = false, AllowMissingObject = false)]
        public KBObjectReference Attribute
        {
            get { return GetPropertyValue<KBObjectReference>("Attribute"); }
            set { SetPropertyValue("Attribute", value); }
        }

        /// <summary>
        /// Resolves the reference in the current model. It is null when the reference is null or
        /// when the resolved object is not an Attribute.
        /// </summary>
        private Attribute AttributeObject
        {
            get
            {
                return Attribute is null ? null : Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;
            }
        }

        [NodePropertyDefinition(NotNull = true)]
        [DefaultValue(OrderDirection_Enum.Both)]
        public OrderDirection_Enum Direction
        {
            get { return GetPropertyValue<OrderDirection_Enum>("Direction"); }
            set { SetPropertyValue("Direction", value); }
        }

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
        /// Null when there is no GridNode ancestor, because BaseTrn then short-circuits to null
        /// through the ?. operator.
        /// </summary>
        private Transaction BaseTrnObject => BaseTrn is null ? null : BaseTrn.GetKBObject(FormDesignerPart.Model) as Transaction;
        private KBObjectReference BaseTrn => GetParent<GridNode>()?.BaseTrn;

        #endregion

        #region Default Value Resolver

        /// <summary>
        /// Called for properties marked with BaseDesignerNodeDefaultValueResolver. Settings are
        /// read again on each call, so changes to them show up in later defaults.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            
            if (propertyName == "AscendingCaption")
            {
                return GetDefaultValueForAscendingCaption(out value, settings);
            }
            else if (propertyName == "DescendingCaption")
            {
                return GetDefaultValueForDescendingCaption(out value,settings);
            }

            // Any property name not handled above throws. A new property that uses the
            // default-value resolver therefore needs its own branch here.
            throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
        }


        /// <summary>
        /// Maps the attribute's database type to a descending caption from settings. For example, a
        /// VARCHAR attribute gets CharacterDescendingOrderCaption and a DATETIME attribute gets
        /// DateDescendingOrderCaption.
        /// </summary>
        private bool GetDefaultValueForDescendingCaption(out object value, WebPanelDesignerSettings settings)
        {
            string strValue;

            // Besides the null check, this also requires a non-null EntityKey before resolving.
            // Otherwise it falls back to the other-type caption.
            if (Attribute != null && Attribute.EntityKey != null)
            {
                eDBType type = (Attribute.GetKBObject(FormDesignerPart.Model) as Attribute).Type;
                switch (type)
                {
                    case eDBType.CHARACTER:
                    case eDBType.LONGVARCHAR:
                    case eDBType.VARCHAR:
                        strValue = settings.CharacterDescendingOrderCaption;
                        break;
                    case eDBType.DATE:
                    case eDBType.DATETIME:
                        strValue = settings.DateDescendingOrderCaption;
                        break;
                    case eDBType.NUMERIC:
                        strValue = settings.NumericDescendingOrderCaption;
                        break;
                    default:
                        strValue = settings.OtherTypeDescendingOrderCaption;
                        break;
                }
            }
            else
                strValue = settings.OtherTypeDescendingOrderCaption;

            value = strValue;
            // Reports no default when the chosen settings caption is null, so the caller gets
            // false instead of a null string.
            return value != null;
        }

        /// <summary>
        /// Mirrors the descending resolver but reads the ascending captions. For example, a NUMERIC
        /// attribute gets NumericAscendingOrderCaption.
        /// </summary>
        private bool GetDefaultValueForAscendingCaption(out object value, WebPanelDesignerSettings settings)
        {
            string strValue;

            // Only the reference is null-checked here before the model lookup, and a null
            // reference takes the other-type caption.
            if (Attribute != null)
            {
                eDBType type = (Attribute.GetKBObject(FormDesignerPart.Model) as Attribute).Type;
                switch (type)
                {
                    case eDBType.CHARACTER:
                    case eDBType.LONGVARCHAR:
                    case eDBType.VARCHAR:
                        strValue = settings.CharacterAscendingOrderCaption;
                        break;
                    case eDBType.DATE:
                    case eDBType.DATETIME:
                        strValue = settings.DateAscendingOrderCaption;
                        break;
                    case eDBType.NUMERIC:
                        strValue = settings.NumericAscendingOrderCaption;
                        break;
                    default:
                        strValue = settings.OtherTypeAscendingOrderCaption;
                        break;
                }
            }
            else
                strValue = settings.OtherTypeAscendingOrderCaption;

            value = strValue;
            return value != null;
        }

        #endregion

        #region Visible Resolver

        /// <summary>
        /// Visibility follows Direction. With Ascending, only AscendingCaption shows, while
        /// DescendingCaption and DefaultDirection are hidden. With Both, all three show.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "AscendingCaption")
            {
                return Direction == OrderDirection_Enum.Both || Direction == OrderDirection_Enum.Ascending;
            }
            else if (propertyName == "DescendingCaption")
            {
                return Direction == OrderDirection_Enum.Both || Direction == OrderDirection_Enum.Descending;
            }
            else if (propertyName == "DefaultDirection")
            {
                // DefaultDirection only matters when both directions are offered, because it
                // decides which option is listed first.
                return Direction == OrderDirection_Enum.Both;
            }

            // Unhandled property names throw, just as in GetDefaultValue.
            throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
        }

        #endregion

        #region IOrderOptionProvider Members

        /// <summary>
        /// Builds the order options in display order. With Both and a Descending default, the list
        /// holds descending then ascending. With a single direction, it holds just that one entry.
        /// A Direction value matching none of the three cases yields an empty list.
        /// </summary>
        List<OrderOption> IOrderOptionProvider.GecyviLorptions()
        {
            List<OrderOption> result = new List<OrderOption>();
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

        /// <summary>
        /// Add descending order to the result list
        /// </summary>
        private void AddDescendingOrderToResult(List<OrderOption> result)
        {
            // The label is a format expression string: the caption fills its first argument and
            // the attribute's title text fills the second. The final false is passed only from
            // this method, and its ascending counterpart passes true.
            result.Add(new OrderOption(string.Format("format(\"{0}\", \"{1}\")", DescendingCaption, LanviRa.Utils.DynamicDescriptionResolver.GetAttributeTitleText(BaseTrnObject, AttributeObject, false)), AttributeObject, false));
        }

        /// <summary>
        /// Add ascending order to the result list
        /// </summary>
        private void AddAscendingOrderToResult(List<OrderOption> result)
        {
            // Same label construction as the descending option, but with AscendingCaption and a
            // final argument of true.
            result.Add(new OrderOption(string.Format("format(\"{0}\", \"{1}\")", AscendingCaption, LanviRa.Utils.DynamicDescriptionResolver.GetAttributeTitleText(BaseTrnObject, AttributeObject, false)), AttributeObject, true));
        }

        #endregion

        #region Help

        /// <summary>
        /// Returns a fixed help page identifier for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 21037;
        }

        #endregion
    }
}
