/*
 * Describes one sort order over a single attribute that can be offered ascending, descending or
 * both ways. The Direction property controls three things: which caption and default-direction
 * properties are shown, which order options are produced, and in what sequence. GetDefaultValue
 * fills in caption defaults. It picks a template from SDPanelDesignerSettings by the attribute's
 * data type and inserts the attribute description. Caption defaults and order options both resolve
 * Attribute against FormDesignerPart.Model, so they need that reference set and the model
 * available.
 */
using Artech.Architecture.Common.Attributes;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("SimpleOrder", false, "LanviRa.Resources.Icons, Order", typeof(Icons), InternalNameVisible = false,
                    CaptionProperties = "Attribute:Direction")]
    public class SimpleOrderNode : ObjectDesigner.UDM.BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IOrderOptionProvider
    {
        public override string InternalCaption
        {
            get {
                // With no attribute the caption is just "Simple Order". Otherwise it reads like
                // "Simple Order (Att:X, Direction:Both)", using the attribute name from the model.
                if (Attribute != null)
                    return string.Format("Simple Order (Att:{0}, Direction:{1})", Attribute.GetName(FormDesignerPart.Model), Direction);
                else
                    return "Simple Order";
            }
        }
        
        #region  Node Design and Properties
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
        public KBObjectReference Attribute
        {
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
        /// The default value for this caption comes from GetDefaultValue, and whether it is shown
        /// comes from IsVisibleProperty, following the resolver attributes on this property.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeDefaultValueResolver(nameof(Attribute))]
        [BaseDesignerNodeVisibleResolver("Direction")]
        public string AscendingCaption
        {
            get { return GetPropertyValue<string>("AscendingCaption"); }
            set { SetPropertyValue("AscendingCaption", value); }
        }

        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeDefaultValueResolver(nameof(Attribute))]
        [BaseDesignerNodeVisibleResolver("Direction")]
        public string DescendingCaption
        {
            get { return GetPropertyValue<string>("DescendingCaption"); }
            set { SetPropertyValue("DescendingCaption", value); }
        }

        /// <summary>
        /// Only shown and used when Direction is Both, where it decides which of the two order
        /// options is yielded first.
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
        /// <summary>
        /// Settings are read once and passed to the chosen helper. Only the two caption property
        /// names are handled; any other name throws SDPanelDesignerException, naming the property
        /// and this node's Path.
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
            }

            throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }

        private bool GetDefaultValueForDescendingCaption(out object value, SDPanelDesignerSettings settings)
        {
            string Caption = null;

            // The attribute's data type selects which of the settings templates becomes the
            // caption, so Attribute must resolve to an attribute in the model.
            var att = Attribute.GetKBObject(FormDesignerPart.Model) as Genexus.Common.Objects.Attribute;
            // NUMERIC has its own template. CHARACTER, VARCHAR and LONGVARCHAR share one, DATETIME
            // and DATE share one, and every other type falls to the other-type template.
            switch (att.Type)
            {
                case eDBType.NUMERIC: Caption = settings.NumericDescendingOrderCaption; break;

                case eDBType.CHARACTER:
                case eDBType.VARCHAR:
                case eDBType.LONGVARCHAR: Caption = settings.CharacterDescendingOrderCaption; break;

                case eDBType.DATETIME:
                case eDBType.DATE: Caption = settings.DateDescendingOrderCaption; break;
                default: Caption = settings.OtherTypeDescendingOrderCaption; break;
            }

            // The placeholder token is replaced by the attribute description. For example, a
            // template "By <AttDescription> descending" with description "Price" yields "By Price
            // descending".
            value = Caption.Replace("<AttDescription>", Attribute.GetKBObject(FormDesignerPart.Model).Description);
            return true;
        }

        /// <summary>
        /// Same type-to-template mapping as the descending helper, but reading the ascending
        /// templates from settings.
        /// </summary>
        private bool GetDefaultValueForAscendingCaption(out object value, SDPanelDesignerSettings settings)
        {
            string Caption = null;

            var att = Attribute.GetKBObject(FormDesignerPart.Model) as Genexus.Common.Objects.Attribute;
            switch (att.Type)
            {
                case eDBType.NUMERIC: Caption = settings.NumericAscendingOrderCaption; break;

                case eDBType.CHARACTER:
                case eDBType.VARCHAR:
                case eDBType.LONGVARCHAR: Caption = settings.CharacterAscendingOrderCaption; break;

                case eDBType.DATETIME:
                case eDBType.DATE: Caption = settings.DateAscendingOrderCaption; break;
                default: Caption = settings.OtherTypeAscendingOrderCaption; break;
            }

            value = Caption.Replace("<AttDescription>", Attribute.GetKBObject(FormDesignerPart.Model).Description);
            return true;
        }

        /// <summary>
        /// Both shows all three properties, Ascending shows only AscendingCaption, and Descending
        /// shows only DescendingCaption. Any other property name throws SDPanelDesignerException.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "AscendingCaption":
                    return (Direction == OrderDirection_Enum.Ascending || Direction == OrderDirection_Enum.Both);
                case "DescendingCaption":
                    return (Direction == OrderDirection_Enum.Descending || Direction == OrderDirection_Enum.Both);
                case "DefaultDirection":
                    return Direction == OrderDirection_Enum.Both;
            }

            throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        /// <summary>
        /// A lazy iterator, so Direction and DefaultDirection are read when the sequence is
        /// enumerated, not when it is requested. A single direction yields one option; Both yields
        /// two, with the DefaultDirection option first.
        /// </summary>
        IEnumerable<OrderOption> IOrderOptionProvider.GecyviLorptions()
        {
            switch (Direction)
            {
                case OrderDirection_Enum.Both:
                    if (DefaultDirection == OrderDefaultDirection_Enum.Descending)
                    {
                        yield return AddDescendingOrderToResult();
                        yield return AddAscendingOrderToResult();
                    }
                    else
                    {
                        yield return AddAscendingOrderToResult();
                        yield return AddDescendingOrderToResult();
                    }
                        // Ends the Both case after its two yields. A Direction value matching none
                        // of the cases yields an empty sequence.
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
        /// Pairs the current DescendingCaption with the resolved attribute and a false flag. The
        /// ascending counterpart passes true, so the flag is what tells the two options apart
        /// besides their captions.
        /// </summary>
        private OrderOption AddDescendingOrderToResult()
        {
            var att = Attribute.GetKBObject(FormDesignerPart.Model) as Genexus.Common.Objects.Attribute;
            return new OrderOption(DescendingCaption, (att, false));
        }

        private OrderOption AddAscendingOrderToResult()
        {
            var att = Attribute.GetKBObject(FormDesignerPart.Model) as Genexus.Common.Objects.Attribute;
            return new OrderOption(AscendingCaption, (att, true));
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
