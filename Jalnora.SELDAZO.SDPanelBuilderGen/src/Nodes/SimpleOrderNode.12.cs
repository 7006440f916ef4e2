/*
 * Describes one sort option for a panel designer: a single attribute sorted ascending, descending
 * or both ways, with a caption for each direction. Direction is the controlling value. It decides
 * which caption and default-direction properties the property grid shows through
 * IsVisibleProperty, and which OrderOption entries the iterator yields, and in what order. Blank
 * captions are filled by GetDefaultValue from designer settings, with the template chosen by the
 * referenced attribute's data type. Both the resolvers and the option builders load the attribute
 * through FormDesignerPart.Model.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Constants = LanviRa.Resources.Constants;
using Settings = Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("SimpleOrder", false, "LanviRa.Resources.Icons, Order", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Attribute:Direction")]
    public class SimpleOrderNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IOrderOptionProvider
    {
        public override string InternalCaption
        {
            // With no attribute set, the plain text is used; otherwise it reads, for example,
            // "Simple Order (Att:CustomerName, Direction:Both)".
            get { return Attribute == null ? "Simple Order" : string.Format("Simple Order (Att:{0}, Direction:{1})", Attribute.GetName(FormDesignerPart.Model), Direction); }
        }

        #region Properties

        /// <summary>
        /// Must point to an existing Attribute object, because the caption defaults and both option
        /// builders load it and read its Type and Description.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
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
        /// Shown or hidden according to Direction, and defaulted from the attribute's type and
        /// description by GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeVisibleResolver("Direction")]
        [BaseDesignerNodeDefaultValueResolver("Attribute")]
        public string AscendingCaption
        {
            get { return GetPropertyValue<string>("AscendingCaption"); }
            set { SetPropertyValue("AscendingCaption", value); }
        }

        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeVisibleResolver("Direction")]
        [BaseDesignerNodeDefaultValueResolver("Attribute")]
        public string DescendingCaption
        {
            get { return GetPropertyValue<string>("DescendingCaption"); }
            set { SetPropertyValue("DescendingCaption", value); }
        }

        /// <summary>
        /// Only takes effect when Direction is Both, where it picks which of the two options is
        /// yielded first.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [DefaultValue(OrderDefaultDirection_Enum.Ascending)]
        [BaseDesignerNodeVisibleResolver("Direction")]
        public OrderDefaultDirection_Enum DefaultDirection
        {
            get { return GetPropertyValue<OrderDefaultDirection_Enum>("DefaultDirection"); }
            set { SetPropertyValue("DefaultDirection", value); }
        }

        #endregion

        #region Resolvers

        /// <summary>
        /// Settings are read again on every call, so changes to the designer settings show up in
        /// later defaults. Only the two caption properties are resolved; any other name throws with
        /// the property name and this node's Path.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            Settings.SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<Settings.SDPanelDesignerSettings>();

            if (propertyName == "AscendingCaption")
                return GetDefaultValueForAscendingCaption(out value, settings);
            else if (propertyName == "DescendingCaption")
                return GetDefaultValueForDescendingCaption(out value, settings);

            throw new Exception.SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
        }

        /// <summary>
        /// Picks the settings template by attribute type: NUMERIC, then the three character types,
        /// then DATE and DATE_TIME, with every other type falling to the generic template. It
        /// always returns true.
        /// </summary>
        private bool GetDefaultValueForDescendingCaption(out object value, Settings.SDPanelDesignerSettings settings)
        {
            string caption;
            eDBType attributeType = (Attribute.GetKBObject(FormDesignerPart.Model) as Genexus.Common.Objects.Attribute).Type;
            switch (attributeType)
            {
                case eDBType.NUMERIC:
                    caption = settings.NumericDescendingOrderCaption;
                    break;
                case eDBType.CHARACTER:
                case eDBType.VARCHAR:
                case eDBType.LONGVARCHAR:
                    caption = settings.CharacterDescendingOrderCaption;
                    break;
                case eDBType.DATE:
                case eDBType.DATE_TIME:
                    caption = settings.DateDescendingOrderCaption;
                    break;
                default:
                    caption = settings.OtherTypeDescendingOrderCaption;
                    break;
            }

            // A VARCHAR attribute described as "Customer Name" with the template "<AttDescription>
            // (Z-A)" gives "Customer Name (Z-A)". A template without the placeholder is returned
            // unchanged.
            value = caption.Replace("<AttDescription>", Attribute.GetKBObject(FormDesignerPart.Model).Description);
            return true;
        }

        /// <summary>
        /// Same type grouping as the descending resolver, but reads the ascending templates from
        /// settings.
        /// </summary>
        private bool GetDefaultValueForAscendingCaption(out object value, Settings.SDPanelDesignerSettings settings)
        {
            string caption;
            eDBType attributeType = (Attribute.GetKBObject(FormDesignerPart.Model) as Genexus.Common.Objects.Attribute).Type;
            switch (attributeType)
            {
                case eDBType.NUMERIC:
                    caption = settings.NumericAscendingOrderCaption;
                    break;
                case eDBType.CHARACTER:
                case eDBType.VARCHAR:
                case eDBType.LONGVARCHAR:
                    caption = settings.CharacterAscendingOrderCaption;
                    break;
                case eDBType.DATE:
                case eDBType.DATE_TIME:
                    caption = settings.DateAscendingOrderCaption;
                    break;
                default:
                    caption = settings.OtherTypeAscendingOrderCaption;
                    break;
            }

            value = caption.Replace("<AttDescription>", Attribute.GetKBObject(FormDesignerPart.Model).Description);
            return true;
        }

        /// <summary>
        /// A caption is hidden only when Direction excludes its own direction, so Both shows both
        /// captions. DefaultDirection is shown only for Both, the one case where it is used. Any
        /// other property name throws.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "AscendingCaption":
                    return (Direction != OrderDirection_Enum.Descending);
                case "DescendingCaption":
                    return (Direction != OrderDirection_Enum.Ascending);
                case "DefaultDirection":
                    return (Direction == OrderDirection_Enum.Both);
                default:
                    throw new Exception.SDPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
            }
        }

        /// <summary>
        /// Lazy iterator, so Direction and DefaultDirection are read when a caller enumerates, not
        /// when the method is called. A single direction yields one option. Both yields two
        /// options, default first: Both with Descending gives descending and then ascending.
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
                    switch (DefaultDirection)
                    {
                        case OrderDefaultDirection_Enum.Ascending:
                            yield return AddAscendingOrderToResult();
                            yield return AddDescendingOrderToResult();
                            break;
                        case OrderDefaultDirection_Enum.Descending:
                            yield return AddDescendingOrderToResult();
                            yield return AddAscendingOrderToResult();
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Builds a one-attribute option from the current DescendingCaption. In the tuple, false
        /// marks descending; the ascending builder passes true.
        /// </summary>
        private OrderOption AddDescendingOrderToResult()
        {
            Genexus.Common.Objects.Attribute orderByAtt = Attribute.GetKBObject(FormDesignerPart.Model) as Genexus.Common.Objects.Attribute;
            return new OrderOption(DescendingCaption, new (Genexus.Common.Objects.Attribute, bool)[] { (orderByAtt, false) });
        }

        private OrderOption AddAscendingOrderToResult()
        {
            // The attribute is loaded again here rather than cached, so each option reflects the
            // current Attribute reference.
            Genexus.Common.Objects.Attribute orderByAtt = Attribute.GetKBObject(FormDesignerPart.Model) as Genexus.Common.Objects.Attribute;
            return new OrderOption(AscendingCaption, new (Genexus.Common.Objects.Attribute, bool)[] { (orderByAtt, true) });
        }

        #endregion Resolvers

        #region Methods

        /// <summary>
        /// Fixed identifier handed to the designer's help lookup for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 21037;
        }

        #endregion Methods
    }
}
