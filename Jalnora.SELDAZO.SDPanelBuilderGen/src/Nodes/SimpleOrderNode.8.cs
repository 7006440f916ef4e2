/*
 * Models ordering a panel by a single attribute in ascending order, descending order or both, as a
 * designer node whose values live in its property bag. When a caption is left unset, a default is
 * built from the panel designer settings: the attribute's data type picks the template, and
 * "<AttDescription>" in it is replaced by the attribute's description. Direction controls which
 * caption and default-direction properties are visible. Through IOrderOptionProvider the node
 * turns its settings into order options, putting the default direction first when both directions
 * are offered.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Helpers.Types;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using System.Collections.Generic;
using System.ComponentModel;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("SimpleOrder", false, "LanviRa.Resources.Icons, Order", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Attribute:Direction")]
    public class SimpleOrderNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IOrderOptionProvider
    {
        /// <summary>
        /// With no attribute chosen the caption is plain; otherwise an attribute named CustomerId
        /// with Direction Both gives "Simple Order (Att:CustomerId, Direction:Both)".
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (Attribute == null)
                    return "Simple Order";

                string attName = Attribute.GetName(FormDesignerPart.Model);
                return string.Format("Simple Order (Att:{0}, Direction:{1})", attName, Direction);
            }
        }

        #region "Properties"

        /// <summary>
        /// The reference settings limit this to Attribute objects and reject a "none" choice or a
        /// missing object, which the caption defaults and the order options depend on.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(Attribute), AllowNone = false, AllowMissingObject = false)]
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
        /// The default comes from GetDefaultValue, based on the attribute's type, and visibility
        /// comes from IsVisibleProperty, based on Direction.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("Attribute")]
        [BaseDesignerNodeVisibleResolver("Direction")]
        [NodePropertyDefinition(NotNull = true)]
        public string AscendingCaption
        {
            get { return GetPropertyValue<string>("AscendingCaption"); }
            set { SetPropertyValue("AscendingCaption", value); }
        }

        [BaseDesignerNodeDefaultValueResolver("Attribute")]
        [BaseDesignerNodeVisibleResolver("Direction")]
        [NodePropertyDefinition(NotNull = true)]
        public string DescendingCaption
        {
            get { return GetPropertyValue<string>("DescendingCaption"); }
            set { SetPropertyValue("DescendingCaption", value); }
        }

        /// <summary>
        /// Only meaningful when Direction is Both, where it decides which of the two order options
        /// is listed first.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("Direction")]
        [NodePropertyDefinition(NotNull = true)]
        [DefaultValue(OrderDefaultDirection_Enum.Ascending)]
        public OrderDefaultDirection_Enum DefaultDirection
        {
            get { return GetPropertyValue<OrderDefaultDirection_Enum>("DefaultDirection"); }
            set { SetPropertyValue("DefaultDirection", value); }
        }

        #endregion

        /// <summary>
        /// Loads the designer settings once and passes them to the per-property builder; any
        /// property name without a case here throws, so a new property that declares a default
        /// resolver needs a matching case.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            var settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();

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
        /// Numeric attributes use the numeric template, CHARACTER, LONGVARCHAR and VARCHAR share
        /// the character template, DATE and DATETIME share the date template, and every other type
        /// falls back to the "other type" template.
        /// </summary>
        private bool GetDefaultValueForDescendingCaption(out object value, SDPanelDesignerSettings settings)
        {
            string str;

            switch (((Attribute)Attribute.GetKBObject(FormDesignerPart.Model)).Type)
            {
                case Genexus.Common.eDBType.NUMERIC:
                    str = settings.NumericDescendingOrderCaption;
                    break;
                case Genexus.Common.eDBType.CHARACTER:
                case Genexus.Common.eDBType.LONGVARCHAR:
                case Genexus.Common.eDBType.VARCHAR:
                    str = settings.CharacterDescendingOrderCaption;
                    break;
                case Genexus.Common.eDBType.DATE:
                case Genexus.Common.eDBType.DATETIME:
                    str = settings.DateDescendingOrderCaption;
                    break;
                default:
                    str = settings.OtherTypeDescendingOrderCaption;
                    break;
            }

            // Every occurrence of the placeholder is replaced, so a template "<AttDescription>
            // (high to low)" for an attribute described as "Price" yields "Price (high to low)".
            value = str.Replace("<AttDescription>", ((Attribute)Attribute.GetKBObject(FormDesignerPart.Model)).Description);

            // Always reports that a default was supplied.
            return true;
        }

        /// <summary>
        /// Mirrors the descending builder but reads the ascending templates; the two type mappings
        /// should be kept in step.
        /// </summary>
        private bool GetDefaultValueForAscendingCaption(out object value, SDPanelDesignerSettings settings)
        {
            string str;

            switch (((Attribute)Attribute.GetKBObject(FormDesignerPart.Model)).Type)
            {
                case Genexus.Common.eDBType.NUMERIC:
                    str = settings.NumericAscendingOrderCaption;
                    break;
                case Genexus.Common.eDBType.CHARACTER:
                case Genexus.Common.eDBType.LONGVARCHAR:
                case Genexus.Common.eDBType.VARCHAR:
                    str = settings.CharacterAscendingOrderCaption;
                    break;
                case Genexus.Common.eDBType.DATE:
                case Genexus.Common.eDBType.DATETIME:
                    str = settings.DateAscendingOrderCaption;
                    break;
                default:
                    str = settings.OtherTypeAscendingOrderCaption;
                    break;
            }

            value = str.Replace("<AttDescription>", ((Attribute)Attribute.GetKBObject(FormDesignerPart.Model)).Description);

            return true;
        }

        /// <summary>
        /// Direction Both shows both captions and DefaultDirection; Ascending shows only
        /// AscendingCaption; Descending shows only DescendingCaption, and in both single-direction
        /// cases DefaultDirection is hidden.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                // Each guarded case sits before the unguarded case with the same label, so Both is
                // checked first and the fallback compares Direction with the single direction.
                case "AscendingCaption" when Direction == OrderDirection_Enum.Both:
                    return true;
                case "AscendingCaption":
                    return Direction == OrderDirection_Enum.Ascending;
                case "DescendingCaption" when Direction == OrderDirection_Enum.Both:
                    return true;
                case "DescendingCaption":
                    return Direction == OrderDirection_Enum.Descending;
                case "DefaultDirection":
                    return Direction == OrderDirection_Enum.Both;
                default:
                    throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
            }
        }

        /// <summary>
        /// An iterator, so options are built only when enumerated and read the captions current at
        /// that moment. Ascending or Descending yields one option; Both yields two, for example
        /// DefaultDirection Descending gives the descending option and then the ascending one. A
        /// Direction outside these three yields nothing.
        /// </summary>
        IEnumerable<OrderOption>  IOrderOptionProvider.GecyviLorptions()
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
        /// Pairs the current DescendingCaption with the resolved attribute and false; the ascending
        /// builder passes true, so the flag marks the direction. Because of the "as" cast, an
        /// object that is not an Attribute gives null here.
        /// </summary>
        private OrderOption AddDescendingOrderToResult()
        {
            Attribute att = Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;

            return new OrderOption(DescendingCaption, (att, false));
        }

        private OrderOption AddAscendingOrderToResult()
        {
            Attribute att = Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;

            return new OrderOption(AscendingCaption, (att, true));
        }
        /// <summary>
        /// Fixed identifier of this node's help page.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 0x522d;
        }
    }
}
