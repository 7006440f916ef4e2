/*
 * Describes one sortable attribute for a panel's order list. Direction decides whether ascending,
 * descending or both options exist. Captions default to per-type texts from
 * SDPanelDesignerSettings, with the attribute's description substituted for the "<AttDescription>"
 * placeholder. IsVisibleProperty hides captions and the default direction that the chosen
 * Direction does not use. The order-option provider yields the resulting OrderOption entries,
 * putting the default direction first when both are offered. Both resolver methods throw
 * SDPanelDesignerException for any property they do not handle.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using LanviRa.Resources;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("SimpleOrder", false, "Order", InternalNameVisible = false, CaptionProperties = "Attribute:Direction")]
    public class SimpleOrderNode: BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IOrderOptionProvider
    {
        public SimpleOrderNode(BaseDesignerNode parentNode, FormDesignerPart formDesignerPart)
            : base(parentNode, formDesignerPart) { }

        #region Captions
        /// <summary>
        /// With no attribute chosen the caption is just "Simple Order"; otherwise it gives the
        /// attribute name and direction, for example "Simple Order (Att:Price, Direction:Both)".
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (Attribute == null)
                    return "Simple Order";

                return String.Format("Simple Order (Att:{0}, Direction:{1})",
                    Attribute.GetName(FormDesignerPart.Model), Direction);
            }
        }
        #endregion

        #region Properties

        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(Attribute), AllowNone = false, AllowMissingObject = false)]
        public KBObjectReference Attribute
        {
            get { return GetPropertyValue<KBObjectReference>("Attribute"); }
            set { SetPropertyValue("Attribute", value); }
        }

        /// <summary>
        /// Defaults to Both, which offers two options and makes DefaultDirection relevant.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [DefaultValue(OrderDirection_Enum.Both)]
        public OrderDirection_Enum Direction
        {
            get { return GetPropertyValue<OrderDirection_Enum>("Direction"); }
            set { SetPropertyValue("Direction", value); }
        }

        /// <summary>
        /// When unset, GetDefaultValue derives it from the attribute's type and description;
        /// IsVisibleProperty shows it only when Direction includes ascending.
        /// </summary>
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

        /// <summary>
        /// Only consulted when Direction is Both, to decide which option is yielded first.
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

        #region INodeGetDefaultValue Members

        /// <summary>
        /// Reads the designer settings on every call and dispatches on the property name. Any
        /// property other than the two captions throws, so only those may be routed here.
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
                default:
                    throw new SDPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
            }
        }



        /// <summary>
        /// Picks the settings caption matching the attribute's database type, then replaces the
        /// placeholder. For example, a NUMERIC attribute described as "Price" with a numeric
        /// caption of "&lt;AttDescription&gt; desc" yields "Price desc".
        /// </summary>
        private bool GetDefaultValueForDescendingCaption(out object value, SDPanelDesignerSettings settings)
        {
            String descCaption = null;
            // A new node has no attribute yet, and then no default caption. A set attribute is
            // assumed to resolve to an Attribute, which its NotNull reference settings with no
            // missing object require.
            if (Attribute == null)
            {
                value = null;
                return false;
            }
            // CHARACTER, LONGVARCHAR and VARCHAR share the character caption, and DATE and
            // DATETIME share the date caption; any other type falls to the OtherType caption.
            switch ((Attribute.GetKBObject(FormDesignerPart.Model) as Attribute).Type)
            {
                case Artech.Genexus.Common.eDBType.NUMERIC:
                    descCaption = settings.NumericDescendingOrderCaption;
                    break;
                case Artech.Genexus.Common.eDBType.CHARACTER:
                case Artech.Genexus.Common.eDBType.LONGVARCHAR:
                case Artech.Genexus.Common.eDBType.VARCHAR:
                    descCaption = settings.CharacterDescendingOrderCaption;
                    break;
                case Artech.Genexus.Common.eDBType.DATE:
                case Artech.Genexus.Common.eDBType.DATETIME:
                    descCaption = settings.DateDescendingOrderCaption;
                    break;
                default:
                    descCaption = settings.OtherTypeDescendingOrderCaption;
                    break;
            }

            // Replaces every occurrence of the placeholder, and returns a caption without one
            // unchanged.
            value = descCaption.Replace("<AttDescription>",
                Attribute.GetKBObject(FormDesignerPart.Model).Description
                );
            return true;
        }

        /// <summary>
        /// Mirrors the descending resolver, reading the ascending captions from the same type
        /// groups.
        /// </summary>
        private bool GetDefaultValueForAscendingCaption(out object value, SDPanelDesignerSettings settings)
        {
            String ascCaption = null;
            if (Attribute == null)
            {
                value = null;
                return false;
            }
            switch ((Attribute.GetKBObject(FormDesignerPart.Model) as Attribute).Type)
            {
                case Artech.Genexus.Common.eDBType.NUMERIC:
                    ascCaption = settings.NumericAscendingOrderCaption;
                    break;
                case Artech.Genexus.Common.eDBType.CHARACTER:
                case Artech.Genexus.Common.eDBType.LONGVARCHAR:
                case Artech.Genexus.Common.eDBType.VARCHAR:
                    ascCaption = settings.CharacterAscendingOrderCaption;
                    break;
                case Artech.Genexus.Common.eDBType.DATE:
                case Artech.Genexus.Common.eDBType.DATETIME:
                    ascCaption = settings.DateAscendingOrderCaption;
                    break;
                default:
                    ascCaption = settings.OtherTypeAscendingOrderCaption;
                    break;
            }

            value = ascCaption.Replace("<AttDescription>",
                Attribute.GetKBObject(FormDesignerPart.Model).Description
                );
            return true;
        }

        #endregion

        #region INodeIsVisibleProperty

        /// <summary>
        /// AscendingCaption shows for Both or Ascending, DescendingCaption for Both or Descending,
        /// and DefaultDirection only for Both; any other name throws.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "AscendingCaption":
                    return Direction == OrderDirection_Enum.Both || Direction == OrderDirection_Enum.Ascending;
                case "DescendingCaption":
                    return Direction == OrderDirection_Enum.Both || Direction == OrderDirection_Enum.Descending;
                case "DefaultDirection":
                    return Direction == OrderDirection_Enum.Both;
                default:
                    throw new SDPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
            }
        }

        #endregion

        #region IOrderOptionProvider Members

        /// <summary>
        /// A lazy iterator, so nothing is resolved until it is enumerated. Both yields two options,
        /// ascending first unless DefaultDirection is not Ascending. A single direction yields one
        /// option, and any other Direction yields none.
        /// </summary>
        IEnumerable<OrderOption> IOrderOptionProvider.GecyviLorptions()
        {
            switch (Direction)
            {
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
                case OrderDirection_Enum.Ascending:
                    yield return AddAscendingOrderToResult();
                    break;
                case OrderDirection_Enum.Descending:
                    yield return AddDescendingOrderToResult();
                    break;
            }
        }

        /// <summary>
        /// Resolves the attribute each call and pairs it with false to mark descending order,
        /// labelled with DescendingCaption.
        /// </summary>
        private OrderOption AddDescendingOrderToResult()
        {
            Attribute att = Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;

            return new OrderOption(DescendingCaption,
                    new (Attribute, bool)[] { (att, false) }
                    );
        }

        /// <summary>
        /// Same as the descending builder but pairs the attribute with true and uses
        /// AscendingCaption.
        /// </summary>
        private OrderOption AddAscendingOrderToResult()
        {
            Attribute att = Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;

            return new OrderOption(AscendingCaption,
                    new (Attribute, bool)[] { (att, true) }
                    );
        }

        #endregion

        #region IHelp Members
        public override int GetHelpPageId()
        {
            return 21037;
        }
        #endregion
    }
}
