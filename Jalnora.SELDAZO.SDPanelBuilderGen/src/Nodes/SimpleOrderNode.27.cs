/*
 * Defines a designer node that sorts by a single attribute in ascending order, descending order or
 * both. All settings live in the base property bag under string keys that must match the names
 * used in the resolver attributes. When no caption is given, GetDefaultValue builds one from the
 * panel designer settings, picked by the attribute's data type. IsVisibleProperty shows or hides
 * the caption and default-direction properties based on Direction. The order-option iterator
 * yields one or two options, and DefaultDirection decides which comes first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.Objects;
using LanviRa.Resources;
using Artech.Genexus.Common;
using Artech.Udm.Framework;
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("SimpleOrder", false, "LanviRa.Resources.Icons, Order", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Attribute:Direction")]
    public class SimpleOrderNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IOrderOptionProvider
    {
        /// <summary>
        /// With no attribute set, the caption falls back to the plain label. Otherwise the
        /// attribute name is resolved through the model and shown with the current Direction value.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (Attribute != null)
                {
                    return String.Format("Simple Order (Att:{0}, Direction:{1})", Attribute.GetName(FormDesignerPart.Model), Direction);
                }

                else
                {
                    return "Simple Order";
                }
            }
        }

        /// <summary>
        /// The resolver attributes on both caption properties name "Attribute" as their
        /// default-value dependency, so this key string must stay in step with them.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
        public KBObjectReference Attribute
        {
            get
            {
                return base.GetPropertyValue<KBObjectReference>("Attribute");
            }
            set
            {
                this.SetPropertyValue("Attribute", value);
            }
        }

        /// <summary>
        /// Defaults to Both. It drives which caption and default-direction properties are visible
        /// and how many order options are produced.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [DefaultValue(OrderDirection_Enum.Both)]
        public OrderDirection_Enum Direction
        {
            get
            {
                return base.GetPropertyValue<OrderDirection_Enum>("Direction");
            }
            set
            {
                this.SetPropertyValue("Direction", value);
            }
        }

        /// <summary>
        /// The default value comes from GetDefaultValue, keyed on "Attribute". Visibility comes
        /// from IsVisibleProperty, keyed on "Direction".
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("Attribute")]
        [BaseDesignerNodeVisibleResolver("Direction")]
        [NodePropertyDefinition(NotNull = true)]
        public string AscendingCaption
        {
            get
            {
                return base.GetPropertyValue<string>("AscendingCaption");
            }
            set
            {
                this.SetPropertyValue("AscendingCaption", value);
            }
        }

        [BaseDesignerNodeDefaultValueResolver("Attribute")]
        [BaseDesignerNodeVisibleResolver("Direction")]
        [NodePropertyDefinition(NotNull = true)]
        public string DescendingCaption
        {
            get
            {
                return base.GetPropertyValue<string>("DescendingCaption");
            }
            set
            {
                this.SetPropertyValue("DescendingCaption", value);
            }
        }

        /// <summary>
        /// Only meaningful when Direction is Both. It sets which of the two order options is
        /// yielded first.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [DefaultValue(OrderDefaultDirection_Enum.Ascending)]
        [BaseDesignerNodeVisibleResolver("Direction")]
        public OrderDefaultDirection_Enum DefaultDirection
        {
            get
            {
                return base.GetPropertyValue<OrderDefaultDirection_Enum>("DefaultDirection");
            }
            set
            {
                this.SetPropertyValue("DefaultDirection", value);
            }
        }

        /// <summary>
        /// Dispatches on the property name and fetches the settings once so both helpers share
        /// them. Any other name throws with the node path, so a new property tagged with a
        /// default-value resolver needs its own branch here.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            var settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();

            if (propertyName == "AscendingCaption")
            {
                return GetDefaultValueForAscendingCaption(out value, settings);
            }

            if (propertyName == "DescendingCaption")
            {
                return GetDefaultValueForDescendingCaption(out value, settings);
            }

            throw new SDPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }


        /// <summary>
        /// Maps the attribute's data type to a settings caption. CHARACTER, VARCHAR and LONGVARCHAR
        /// use the character caption, NUMERIC the numeric one, DATE and DATETIME the date one, and
        /// anything else the other-type caption. The "&lt;AttDescription&gt;" placeholder is then
        /// replaced with the attribute's description. For example, a caption of "By
        /// &lt;AttDescription&gt; desc" with description "Name" becomes "By Name desc".
        /// </summary>
        private bool GetDefaultValueForDescendingCaption(out object value, SDPanelDesignerSettings settings)
        {
            string textOrderDefaultCaption;
            // The reference is resolved here and again for the description. The cast result is
            // used directly, relying on the reference settings limiting Attribute to attribute
            // objects.
            switch ((Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type)
            {
                case eDBType.CHARACTER:
                case eDBType.VARCHAR:
                    textOrderDefaultCaption = settings.CharacterDescendingOrderCaption;
                    break;
                case eDBType.LONGVARCHAR:
                    textOrderDefaultCaption = settings.CharacterDescendingOrderCaption;
                    break;
                case eDBType.NUMERIC:
                    textOrderDefaultCaption = settings.NumericDescendingOrderCaption;
                    break;
                case eDBType.DATE:
                case eDBType.DATETIME:
                    textOrderDefaultCaption = settings.DateDescendingOrderCaption;
                    break;
                default:
                    textOrderDefaultCaption = settings.OtherTypeDescendingOrderCaption;
                    break;
            }
            value = textOrderDefaultCaption.Replace("<AttDescription>", Attribute.GetKBObject(FormDesignerPart.Model).Description);
            return true;
        }

        /// <summary>
        /// Mirrors the descending helper, with the same type mapping and placeholder replacement
        /// but using the ascending captions.
        /// </summary>
        private bool GetDefaultValueForAscendingCaption(out object value, SDPanelDesignerSettings settings)
        {
            string textOrderDefaultCaption;
            switch ((Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type)
            {
                case eDBType.CHARACTER:
                case eDBType.VARCHAR:
                    textOrderDefaultCaption = settings.CharacterAscendingOrderCaption;
                    break;
                case eDBType.LONGVARCHAR:
                    textOrderDefaultCaption = settings.CharacterAscendingOrderCaption;
                    break;
                case eDBType.NUMERIC:
                    textOrderDefaultCaption = settings.NumericAscendingOrderCaption;
                    break;
                case eDBType.DATE:
                case eDBType.DATETIME:
                    textOrderDefaultCaption = settings.DateAscendingOrderCaption;
                    break;
                default:
                    textOrderDefaultCaption = settings.OtherTypeAscendingOrderCaption;
                    break;
            }
            value = textOrderDefaultCaption.Replace("<AttDescription>", Attribute.GetKBObject(FormDesignerPart.Model).Description);
            return true;
        }
        /// <summary>
        /// With Ascending, only AscendingCaption is visible. With Descending, only
        /// DescendingCaption is visible. With Both, both captions and DefaultDirection are shown.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "DefaultDirection")
            {
                return Direction == OrderDirection_Enum.Both;
            }
            
            if (propertyName == "AscendingCaption")
            {
                // When Direction is Both, this is true. Otherwise it is true only for Ascending.
                return Direction != OrderDirection_Enum.Both ? Direction == OrderDirection_Enum.Ascending : true;
            }
            
            if (propertyName == "DescendingCaption")
            {
                return Direction != OrderDirection_Enum.Both ? Direction == OrderDirection_Enum.Descending : true;
            }

            // Reached for any property tagged with a visibility resolver that has no branch above.
            throw new SDPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        /// <summary>
        /// An iterator, so Direction, DefaultDirection and the captions are read only when the
        /// caller enumerates it. Ascending or Descending yields a single option, and Both yields
        /// two.
        /// </summary>
        IEnumerable<OrderOption> IOrderOptionProvider.GecyviLorptions()
        {
            switch (Direction) {
                case OrderDirection_Enum.Ascending:
                    yield return AddAscendingOrderToResult();
                    break;
                case OrderDirection_Enum.Descending:
                    yield return AddDescendingOrderToResult();
                    break;
                case OrderDirection_Enum.Both:
                    // For example, with Both and a Descending default, the descending option is
                    // yielded first and the ascending one second.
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
        /// Builds an option with one (attribute, false) pair. False marks descending here, as the
        /// ascending builder uses true.
        /// </summary>
        private OrderOption AddDescendingOrderToResult()
        {
            var attributeObject = Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
            return new OrderOption(DescendingCaption, new (Jalnora.Genexus.Common.Objects.Attribute, bool)[] { (attributeObject, false) });
        }

        /// <summary>
        /// Same shape as the descending builder, but the flag is true and the caption is
        /// AscendingCaption.
        /// </summary>
        private OrderOption AddAscendingOrderToResult()
        {
            var attributeObject = Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
            return new OrderOption(AscendingCaption, new (Jalnora.Genexus.Common.Objects.Attribute, bool)[] { (attributeObject, true) });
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
