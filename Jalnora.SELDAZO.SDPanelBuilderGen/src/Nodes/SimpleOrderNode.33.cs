/*
 * Defines a designer node that orders by one attribute in ascending order, descending order or
 * both, and builds the captions and order options for it. Caption defaults come from designer
 * settings, picked by the attribute's database type, and every "<AttDescription>" in them is
 * replaced with the attribute's description. GetDefaultValue and IsVisibleProperty answer by
 * property name and throw for any name they do not handle. Direction and DefaultDirection decide
 * how many order options are produced and in which order, and each option resolves the attribute
 * against the designer part's model when it is built.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Attributes;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Expressions;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Attributes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.TypeProviders;
using Artech.Common.Properties;
using Jalnora.SELDAZO.SDPanelBuilderGen.Utils;
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.Common.TypeProviders;
using System.ComponentModel;
using LanviRa.Resources;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("SimpleOrder", false, "LanviRa.Resources.Icons, Order", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Attribute:Direction")]
    public class SimpleOrderNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IOrderOptionProvider
    {
        /// <summary>
        /// Once Attribute is set, the caption shows the attribute's name and Direction, for example
        /// "Simple Order (Att:CustomerId, Direction:Both)". Otherwise it falls back to the plain
        /// label.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (Attribute != null)
                    return String.Format("Simple Order (Att:{0}, Direction:{1})", Attribute.GetName(FormDesignerPart.Model), this.Direction);

                return "Simple Order";
            }
        }

        /// <summary>
        /// Must reference an existing Attribute object and cannot be None. The caption defaults and
        /// both order options resolve this reference to read the attribute's type and description.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(Attribute), AllowNone = false, AllowMissingObject = false)]
        public KBObjectReference Attribute
        {
            get { return GetPropertyValue<KBObjectReference>(nameof(Attribute));}
            set { SetPropertyValue(nameof(Attribute), value); }
        }

        /// <summary>
        /// Starts as Both, which makes both captions and DefaultDirection visible and yields two
        /// order options.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [DefaultValue(OrderDirection_Enum.Both)]
        public OrderDirection_Enum Direction 
        { 
            get { return GetPropertyValue<OrderDirection_Enum>(nameof(Direction)); }
            set { SetPropertyValue(nameof(Direction), value); }
        }

        /// <summary>
        /// Shown only when Direction is Ascending or Both, according to IsVisibleProperty. Its
        /// default comes from GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeDefaultValueResolver(nameof(Attribute))]
        [BaseDesignerNodeVisibleResolver(nameof(Direction))]
        public string AscendingCaption
        {
            get { return GetPropertyValue<string>(nameof(AscendingCaption)); }
            set { SetPropertyValue(nameof(AscendingCaption), value) ; }
        }

        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeDefaultValueResolver(nameof(Attribute))]
        [BaseDesignerNodeVisibleResolver(nameof(Direction))]
        public string DescendingCaption
        {
            get { return GetPropertyValue<string>(nameof(DescendingCaption)); }
            set { SetPropertyValue(nameof(DescendingCaption), value); }
        }

        /// <summary>
        /// Counts only when Direction is Both, where it decides which of the two order options is
        /// yielded first.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [DefaultValue(OrderDefaultDirection_Enum.Ascending)]
        [BaseDesignerNodeVisibleResolver(nameof(Direction))]
        public OrderDefaultDirection_Enum DefaultDirection
        {
            get { return GetPropertyValue<OrderDefaultDirection_Enum>(nameof(DefaultDirection)); }
            set { SetPropertyValue(nameof(DefaultDirection), value); }
        }

        /// <summary>
        /// Reads the designer settings on every call. Only the two caption names resolve, and both
        /// return true. Any other name throws with the property name and the node's path.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();

            switch (propertyName)
            {
                case nameof(AscendingCaption):
                    return GetDefaultValueForAscendingCaption(out value, settings);

                case nameof(DescendingCaption):
                    return GetDefaultValueForDescendingCaption(out value, settings);
            }
            throw new SDPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }

        private bool GetDefaultValueForDescendingCaption(out object value, SDPanelDesignerSettings settings)
        {
            String strValue;
            eDBType attributeType;
            
            // The referenced attribute's database type selects which group of settings captions
            // applies.
            attributeType = (Attribute.GetKBObject(FormDesignerPart.Model) as Attribute).Type;
            
            // For example, a VARCHAR attribute uses CharacterDescendingOrderCaption, and a
            // DATETIME attribute uses DateDescendingOrderCaption. Any type not listed uses the
            // OtherType caption.
            switch(attributeType)
            {
                case eDBType.NUMERIC:
                    strValue = settings.NumericDescendingOrderCaption;
                    break;
                case eDBType.CHARACTER:
                case eDBType.LONGVARCHAR:
                case eDBType.VARCHAR:
                    strValue = settings.CharacterDescendingOrderCaption;
                    break;
                case eDBType.DATE:
                case eDBType.DATETIME:
                    strValue = settings.DateDescendingOrderCaption;
                    break;
                
                default:
                    strValue = settings.OtherTypeDescendingOrderCaption;
                    break;
            }

            // String.Replace swaps every occurrence of the token, and a setting without the token
            // is used unchanged. A setting "<AttDescription> (Z-A)" with description "Name" gives
            // "Name (Z-A)".
            value = strValue.Replace("<AttDescription>", Attribute.GetKBObject(FormDesignerPart.Model).Description);

            return true;
        }

        /// <summary>
        /// Uses the same type grouping as the descending variant but reads the ascending settings.
        /// </summary>
        private bool GetDefaultValueForAscendingCaption(out object value, SDPanelDesignerSettings settings)
        {
            String strValue;
            eDBType attributeType;

            attributeType = (Attribute.GetKBObject(FormDesignerPart.Model) as Attribute).Type;
            
            switch (attributeType)
            {
                case eDBType.NUMERIC:
                    strValue = settings.NumericAscendingOrderCaption;
                    break;
                case eDBType.CHARACTER:
                case eDBType.LONGVARCHAR:
                case eDBType.VARCHAR:
                    strValue = settings.CharacterAscendingOrderCaption;
                    break;
                case eDBType.DATE:
                case eDBType.DATETIME:
                    strValue = settings.DateAscendingOrderCaption;
                    break;

                default:
                    strValue = settings.OtherTypeAscendingOrderCaption;
                    break;
            }

            value = strValue.Replace("<AttDescription>", Attribute.GetKBObject(FormDesignerPart.Model).Description);

            return true;
        }


        /// <summary>
        /// Direction Ascending shows only AscendingCaption, Descending shows only
        /// DescendingCaption, and Both shows these two and DefaultDirection. Any other property
        /// name throws.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case nameof(AscendingCaption):
                    return Direction == OrderDirection_Enum.Both || Direction == OrderDirection_Enum.Ascending;

                case nameof(DescendingCaption):
                    return Direction == OrderDirection_Enum.Both || Direction == OrderDirection_Enum.Descending;

                case nameof(DefaultDirection):
                    return Direction == OrderDirection_Enum.Both;
            }
            throw new SDPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        /// <summary>
        /// This is an iterator, so Direction, DefaultDirection and the captions are read when the
        /// result is enumerated, not when the method is called. A single direction yields one
        /// option and Both yields two. A Direction value outside the three cases yields nothing.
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
                    // Descending first only when it is the default. Every other DefaultDirection
                    // value keeps ascending first.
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
                    break;
            }
        }

        /// <summary>
        /// Builds an option with DescendingCaption and a single (attribute, false) pair. The false
        /// flag is what separates it from the ascending option, which pairs the attribute with
        /// true. The attribute reference is resolved again on each call.
        /// </summary>
        private OrderOption AddDescendingOrderToResult()
        {
            Attribute att = this.Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;
            return new OrderOption(DescendingCaption, new (Attribute, bool)[] { (att, false) });
        }

        private OrderOption AddAscendingOrderToResult()
        {
            Attribute att = this.Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;
            return new OrderOption(AscendingCaption, new (Attribute, bool)[] { (att, true) });
        }

        /// <summary>
        /// Returns a fixed help page id that does not depend on the node's properties.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 21037;
        }
    }
}
