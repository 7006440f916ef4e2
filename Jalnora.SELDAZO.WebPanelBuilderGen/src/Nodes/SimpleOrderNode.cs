/*
 * A web panel designer node that orders a grid by one attribute, ascending, descending or both
 * ways. Each property is kept in the node's property bag through
 * GetPropertyValue/SetPropertyValue. The default captions come from the designer's
 * WebPanelDesignerSettings and are picked by the attribute's data type. Direction decides which
 * caption and default-direction properties are visible. The IOrderOptionProvider member turns
 * those settings into a list of OrderOption entries. Each entry's caption is a format(...)
 * expression built with the attribute's title, resolved against the base transaction of the
 * nearest GridNode ancestor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

    using Artech.Architecture.Common.Objects;
    using Artech.Common.Properties;
    using Artech.Genexus.Common;
    using Artech.Genexus.Common.Objects;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.Entities;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
    using LanviRa.Resources;

    [NodeDefinition("SimpleOrder", false, "Order", InternalNameVisible = false, CaptionProperties = "Attribute:Direction")]
    public class SimpleOrderNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IOrderOptionProvider
    {
        #region Constructors

        public SimpleOrderNode(BaseDesignerNode parentNode, FormDesignerPart formDesignerPart)
            : base(parentNode, formDesignerPart)
        {

        }

        #endregion

        #region Properties

        public override string InternalCaption
        {
            get
            {
                // With no attribute set the caption is just "Simple Order". Otherwise the name is
                // resolved through the model, so an attribute X with Direction Both shows "Simple
                // Order (Att:X, Direction:Both)".
                return Attribute != null ? string.Format("Simple Order (Att:{0}, Direction:{1})", Attribute.GetName(FormDesignerPart.Model), Direction) : "Simple Order";
            }
        }

        [KBObjectReferenceSettings(typeof(Artech.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
        [NodePropertyDefinition(NotNull=true)]
        public KBObjectReference Attribute
        {
            get { return GetPropertyValue<KBObjectReference>("Attribute"); }
            set { SetPropertyValue("Attribute", value); }
        }

        /// <summary>
        /// Both is the default, so a new node shows both caption properties and DefaultDirection
        /// until Direction is narrowed.
        /// </summary>
        [DefaultValue(OrderDirection_Enum.Both)]
        [NodePropertyDefinition(NotNull = true)]
        public OrderDirection_Enum Direction
        {
            get { return GetPropertyValue<OrderDirection_Enum>("Direction"); }
            set { SetPropertyValue("Direction", value); }
        }

        [BaseDesignerNodeVisibleResolver("Direction")]
        [BaseDesignerNodeDefaultValueResolver("Attribute")]
        [NodePropertyDefinition(NotNull = true)]
        public string AscendingCaption
        {
            get { return GetPropertyValue<string>("AscendingCaption"); }
            set { SetPropertyValue("AscendingCaption", value); }
        }

        [BaseDesignerNodeVisibleResolver("Direction")]
        [BaseDesignerNodeDefaultValueResolver("Attribute")]
        [NodePropertyDefinition(NotNull = true)]
        public string DescendingCaption
        {
            get { return GetPropertyValue<string>("DescendingCaption"); }
            set { SetPropertyValue("DescendingCaption", value); }
        }

        /// <summary>
        /// Only read when Direction is Both, where it decides which OrderOption comes first;
        /// IsVisibleProperty hides it for the other directions.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("Direction")]
        [DefaultValue(OrderDefaultDirection_Enum.Ascending)]
        [NodePropertyDefinition(NotNull = true)]
        public OrderDefaultDirection_Enum DefaultDirection
        {
            get { return GetPropertyValue<OrderDefaultDirection_Enum>("DefaultDirection"); }
            set { SetPropertyValue("DefaultDirection", value); }
        }

        #endregion

        #region INodeGetDefaultValue Members

        /// <summary>
        /// Answers default-value requests only for the two caption properties, delegating to the
        /// per-direction helpers with the current designer settings. The returned bool tells the
        /// caller whether a default exists, which is false when the chosen settings caption is
        /// null.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            var settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            switch (propertyName)
            {
                case "AscendingCaption": return GetDefaultValueForAscendingCaption(out value, settings);
                case "DescendingCaption": return GetDefaultValueForDescendingCaption(out value, settings);
            }
            // Reached for any property name other than the two captions, so adding a default-value
            // resolver attribute to another property needs a matching case here.
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }

        /// <summary>
        /// Starts from the "other type" caption and replaces it by the attribute's data type when
        /// one is set. For example, a VARCHAR attribute gets CharacterDescendingOrderCaption and a
        /// DATETIME one gets DateDescendingOrderCaption.
        /// </summary>
        private bool GetDefaultValueForDescendingCaption(out object value, WebPanelDesignerSettings settings)
        {
            var valueToAssign = settings.OtherTypeDescendingOrderCaption;
            // The null-conditional check covers both a missing reference and a reference without
            // an entity key; either way the "other type" caption stays.
            if (Attribute?.EntityKey != null)
            {
                switch ((Attribute.GetKBObject(FormDesignerPart.Model) as Artech.Genexus.Common.Objects.Attribute).Type)
                {
                    case eDBType.NUMERIC:
                        valueToAssign = settings.NumericDescendingOrderCaption;
                        break;
                    case eDBType.CHARACTER:
                    case eDBType.VARCHAR:
                    case eDBType.LONGVARCHAR:
                        valueToAssign = settings.CharacterDescendingOrderCaption;
                        break;
                    case eDBType.DATE:
                    case eDBType.DATETIME:
                        valueToAssign = settings.DateDescendingOrderCaption;
                        break;
                    default:
                        valueToAssign = settings.OtherTypeDescendingOrderCaption;
                        break;
                }
            }
            value = valueToAssign;
            // A null caption in the settings is reported as "no default" rather than as a null
            // default value.
            return value != null;
        }

        /// <summary>
        /// Mirrors the descending helper with the ascending settings: NUMERIC, the three character
        /// types and the two date types each map to their own caption, and anything else falls back
        /// to the "other type" caption.
        /// </summary>
        private bool GetDefaultValueForAscendingCaption(out object value, WebPanelDesignerSettings settings)
        {
            var valueToAssign = settings.OtherTypeAscendingOrderCaption;
            if (Attribute?.EntityKey != null)
            {
                switch ((Attribute.GetKBObject(FormDesignerPart.Model) as Artech.Genexus.Common.Objects.Attribute).Type)
                {
                    case eDBType.NUMERIC:
                        valueToAssign = settings.NumericAscendingOrderCaption;
                        break;
                    case eDBType.CHARACTER:
                    case eDBType.VARCHAR:
                    case eDBType.LONGVARCHAR:
                        valueToAssign = settings.CharacterAscendingOrderCaption;
                        break;
                    case eDBType.DATE:
                    case eDBType.DATETIME:
                        valueToAssign = settings.DateAscendingOrderCaption;
                        break;
                    default:
                        valueToAssign = settings.OtherTypeAscendingOrderCaption;
                        break;
                }
            }
            value = valueToAssign;
            return value != null;
        }

        #endregion

        #region INodeIsVisibleProperty Members

        /// <summary>
        /// Visibility follows Direction. For example, Ascending shows AscendingCaption only and
        /// hides DescendingCaption and DefaultDirection, while Both shows all three. Any other
        /// property name throws.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "AscendingCaption": return this.Direction == OrderDirection_Enum.Both || this.Direction == OrderDirection_Enum.Ascending;
                case "DescendingCaption": return this.Direction == OrderDirection_Enum.Both || this.Direction == OrderDirection_Enum.Descending;
                case "DefaultDirection": return this.Direction == OrderDirection_Enum.Both;
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

        #endregion
        #region IOrderOptionProvider Members

        /// <summary>
        /// Produces one option for a single direction and two for Both, with the default direction
        /// first. A Direction value outside the three cases gives an empty list.
        /// </summary>
        List<OrderOption> IOrderOptionProvider.GecyviLorptions()
        {
            List<OrderOption> result = new List<OrderOption>();
            switch (Direction)
            {
                case OrderDirection_Enum.Both:
                    // Insertion order is the only thing that marks the default, so Ascending puts
                    // the ascending option first and Descending puts the descending option first.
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
        /// Resolves the attribute reference to its KB object on each access, and is null when no
        /// reference is set.
        /// </summary>
        private Artech.Genexus.Common.Objects.Attribute AttributeObject => Attribute?.GetKBObject(FormDesignerPart.Model) as Artech.Genexus.Common.Objects.Attribute;

        /// <summary>
        /// Takes the base transaction from the closest GridNode ancestor; with no such ancestor the
        /// null-conditional gives null.
        /// </summary>
        private KBObjectReference BaseTrn => this.GetParent<GridNode>()?.BaseTrn;

        private Transaction BaseTrnObject => BaseTrn?.GetKBObject(this.FormDesignerPart.Model) as Transaction;

        private void AddDescendingOrderToResult(List<OrderOption> result)
        {
            // The attribute title is resolved against the grid's base transaction, which can be
            // null if the node sits outside a grid.
            string attributeTitle = LanviRa.Utils.DynamicDescriptionResolver.GetAttributeTitleText(BaseTrnObject, AttributeObject, false);
            // The option text is an expression string rather than a plain caption. For example,
            // caption Desc and title Name give format("Desc", "Name"). The last argument false
            // marks the descending option.
            result.Add(new OrderOption(string.Concat("format(\"", DescendingCaption, "\", \"", attributeTitle, "\")"), AttributeObject, false));
        }

        private void AddAscendingOrderToResult(List<OrderOption> result)
        {
            string attributeTitle = LanviRa.Utils.DynamicDescriptionResolver.GetAttributeTitleText(BaseTrnObject, AttributeObject, false);
            // Same expression shape as the descending option, built from AscendingCaption; true
            // marks the ascending option.
            result.Add(new OrderOption(string.Concat("format(\"", AscendingCaption, "\", \"", attributeTitle, "\")"), AttributeObject, true));
        }

        #endregion
        public override int GetHelpPageId()
        {
            return 21037;
        }
    }
}
