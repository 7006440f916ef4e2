/*
 * Describes a one-attribute sort order as a designer node. The referenced attribute, the offered
 * directions, the two captions and the default direction live in the node's property bag through
 * GetPropertyValue and SetPropertyValue. Default captions come from the panel designer settings: a
 * template is picked by the attribute's data type, and "<AttDescription>" in it is replaced by the
 * attribute's description. Direction controls which caption and default-direction properties are
 * visible. It also controls how many order options the node yields, one or two, and
 * DefaultDirection sets which of two comes first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinitionAttribute("SimpleOrder", false, "LanviRa.Resources.Icons, Order", typeof(Icons),
        InternalNameVisible = false, CaptionProperties = "Attribute:Direction")]
    public class SimpleOrderNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IOrderOptionProvider
    {
        /// <summary>
        /// With an attribute set, the caption carries its name and the direction; for example, an
        /// attribute named Price with Direction Both gives "Simple Order (Att:Price,
        /// Direction:Both)". Without one it falls back to the plain label.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (Attribute != null)
                {
                    string orderCaption = String.Format("Simple Order (Att:{0}, Direction:{1})", this.Attribute.GetName(this.FormDesignerPart.Model), Direction);
                    return orderCaption;
                }
                else
                    return "Simple Order";
            }
        }

        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
        public KBObjectReference Attribute
        {
            get { return GetPropertyValue<KBObjectReference>("Attribute"); }
            set { SetPropertyValue("Attribute", value); }
        }

        /// <summary>
        /// Reads the designer settings on every call and passes them to the resolver for the
        /// requested property. Only the two caption properties have a resolver, and both report
        /// true. Any other name throws, with the property name and this node's path in the message.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            //Get the PELRETEC Settings
            SDPanelDesignerSettings settingsProperties = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();

            switch (propertyName)
            {
                case "AscendingCaption":
                    return GetDefaultValueForAscendingCaption(out value, settingsProperties);

                case "DescendingCaption":
                    return GetDefaultValueForDescendingCaption(out value, settingsProperties);

                default:
                    throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
            }
        }

        /// <summary>
        /// Resolves the referenced attribute through the current model to read its data type.
        /// CHARACTER, VARCHAR and LONGVARCHAR share one template, DATE and DATETIME share another,
        /// NUMERIC has its own, and every other type uses the OtherType template.
        /// </summary>
        private bool GetDefaultValueForDescendingCaption(out object value, SDPanelDesignerSettings settings)
        {
            string placeholderText;
            eDBType attrType = (Attribute.GetKBObject(FormDesignerPart.Model) as Genexus.Common.Objects.Attribute).Type;
            switch (attrType)
            {
                case eDBType.CHARACTER:
                case eDBType.VARCHAR:
                case eDBType.LONGVARCHAR:
                    placeholderText = settings.CharacterDescendingOrderCaption;
                    break;
                case eDBType.NUMERIC:
                    placeholderText = settings.NumericDescendingOrderCaption;
                    break;
                case eDBType.DATE:
                case eDBType.DATETIME:
                    placeholderText = settings.DateDescendingOrderCaption;
                    break;
                default:
                    placeholderText = settings.OtherTypeDescendingOrderCaption;
                    break;
            }

            // String.Replace swaps every occurrence of the placeholder. A template such as
            // "<AttDescription> (Z-A)" with the description "Customer Name" becomes "Customer Name
            // (Z-A)". A template without the placeholder is returned unchanged.
            value = placeholderText.Replace("<AttDescription>", Attribute.GetKBObject(FormDesignerPart.Model).Description);

            return (true);
        }

        /// <summary>
        /// Same type-to-template mapping as the descending resolver, but it reads the ascending
        /// templates from the settings.
        /// </summary>
        private bool GetDefaultValueForAscendingCaption(out object value, SDPanelDesignerSettings settings)
        {
            string placeholderText;
            eDBType attrType = (Attribute.GetKBObject(FormDesignerPart.Model) as Genexus.Common.Objects.Attribute).Type;
            switch (attrType)
            {
                case eDBType.CHARACTER:
                case eDBType.VARCHAR:
                case eDBType.LONGVARCHAR:
                    placeholderText = settings.CharacterAscendingOrderCaption;
                    break;
                case eDBType.NUMERIC:
                    placeholderText = settings.NumericAscendingOrderCaption;
                    break;
                case eDBType.DATE:
                case eDBType.DATETIME:
                    placeholderText = settings.DateAscendingOrderCaption;
                    break;
                default:
                    placeholderText = settings.OtherTypeAscendingOrderCaption;
                    break;
            }

            value = placeholderText.Replace("<AttDescription>", Attribute.GetKBObject(FormDesignerPart.Model).Description);

            return (true);
        }

        /// <summary>
        /// Defaults to Both. The visibility resolver and the order-option enumeration both branch
        /// on this value.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [DefaultValue(OrderDirection_Enum.Both)]  
        public OrderDirection_Enum Direction
        {
            get { return GetPropertyValue<OrderDirection_Enum>("Direction"); }
            set { SetPropertyValue("Direction", value); }
        }


        /// <summary>
        /// Its default comes from GetDefaultValue, which uses the attribute's type and description.
        /// It is shown only when Direction allows ascending order.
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
        /// Resolved and shown like AscendingCaption, but for the descending side.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeDefaultValueResolver("Attribute")]
        [BaseDesignerNodeVisibleResolver("Direction")]
        public string DescendingCaption
        {
            get { return GetPropertyValue<string>("DescendingCaption"); }
            set { SetPropertyValue("DescendingCaption", value); }
        }


        /// <summary>
        /// Matters only when Direction is Both. It then decides which of the two options is yielded
        /// first.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [DefaultValue(OrderDefaultDirection_Enum.Ascending)]
        [BaseDesignerNodeVisibleResolver("Direction")]
        public OrderDefaultDirection_Enum DefaultDirection
        {
            get { return GetPropertyValue<OrderDefaultDirection_Enum>("DefaultDirection"); }
            set { SetPropertyValue("DefaultDirection", value); }
        }

        /// <summary>
        /// Unknown property names throw, so every property tagged with a visible resolver must be
        /// handled here.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                //Property AscendingCaption
                case "AscendingCaption":
                    if (Direction == OrderDirection_Enum.Both || Direction == OrderDirection_Enum.Ascending)
                        return true;
                    // Breaking out here reaches the final return false. This hides the ascending
                    // caption when Direction is Descending.
                    break;
                //Property DescendingCaption
                case "DescendingCaption":
                    if (Direction == OrderDirection_Enum.Both || Direction == OrderDirection_Enum.Descending)
                        return true;
                    break;
                //Property DefaultDirection
                case "DefaultDirection":
                    // With a single direction there is nothing to choose between, so the default
                    // direction is hidden.
                    return (Direction == OrderDirection_Enum.Both);

                default:
                    throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
            }
            return false;
        }

        /// <summary>
        /// This is a lazy iterator. Options are built only as the caller enumerates, from the
        /// property values current at that moment. With Both, Descending goes first only when
        /// DefaultDirection is Descending; any other DefaultDirection puts Ascending first. A
        /// Direction value other than the three checked yields no options.
        /// </summary>
        IEnumerable<OrderOption> IOrderOptionProvider.GecyviLorptions()
        {
            if(Direction == OrderDirection_Enum.Both)
            {
                if(DefaultDirection == OrderDefaultDirection_Enum.Descending)
                {
                    yield return AddDescendingOrderToResult();
                    yield return AddAscendingOrderToResult();
                }
                else
                {
                    yield return AddAscendingOrderToResult();
                    yield return AddDescendingOrderToResult();
                }
            }
            else if(Direction == OrderDirection_Enum.Ascending)
            {
                yield return AddAscendingOrderToResult();
            }
            else if(Direction == OrderDirection_Enum.Descending)
            {
                yield return AddDescendingOrderToResult();
            }
        }

        /// <summary>
        /// Resolves the attribute again on every call. The option pairs DescendingCaption with a
        /// single attribute whose flag is false.
        /// </summary>
        private OrderOption AddDescendingOrderToResult()
        {
            var attr = Attribute.GetKBObject(this.FormDesignerPart.Model) as Genexus.Common.Objects.Attribute;
            return new OrderOption(DescendingCaption, new (Genexus.Common.Objects.Attribute, bool)[] { (attr, false) });
        }

        /// <summary>
        /// Builds the mirror option: the same attribute with the flag true, paired with
        /// AscendingCaption.
        /// </summary>
        private OrderOption AddAscendingOrderToResult()
        {
            var attr = Attribute.GetKBObject(this.FormDesignerPart.Model) as Genexus.Common.Objects.Attribute;
            return new OrderOption(AscendingCaption, new (Genexus.Common.Objects.Attribute, bool)[] { (attr, true) });
        }

        /// <summary>
        /// Returns a fixed identifier regardless of the node's state.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 21037;
        }
    }
}
