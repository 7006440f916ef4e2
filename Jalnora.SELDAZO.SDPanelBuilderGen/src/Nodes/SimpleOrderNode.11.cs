/*
 * Defines a designer node for a sort order on one attribute, with a direction that can be
 * ascending, descending or both. Its properties are read and written by string key through the
 * base node's property storage. The ascending and descending captions get defaults from the
 * designer settings: the attribute's database type picks the setting, and the attribute
 * description is put into its placeholder. Direction controls which caption and default-direction
 * properties are visible. As an order option provider, the node yields one or two order options,
 * and DefaultDirection sets which comes first.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Core;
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
        #region CORE
        /// <summary>
        /// With no attribute set, the caption is plain text; otherwise it shows the attribute name,
        /// resolved against the current model, and the Direction enum value.
        /// </summary>
        public override string InternalCaption =>
            Attribute == null
                ? "Simple Order"
                : $"Simple Order (Att:{Attribute.GetName(FormDesignerPart.Model)}, Direction:{Direction})";

        #region PROPS
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
        public KBObjectReference Attribute
        {
            // The string key must match the property name, because GetDefaultValue and
            // IsVisibleProperty dispatch on those same names.
            get => GetPropertyValue<KBObjectReference>("Attribute");
            set => SetPropertyValue("Attribute", value);
        }

        [NodePropertyDefinition(NotNull = true)]
        [DefaultValue(OrderDirection_Enum.Both)]
        public OrderDirection_Enum Direction
        {
            get => GetPropertyValue<OrderDirection_Enum>("Direction");
            set => SetPropertyValue("Direction", value);
        }

        /// <summary>
        /// GetDefaultValue computes this default from the referenced attribute's database type, and
        /// IsVisibleProperty decides visibility from Direction.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("Attribute")]
        [BaseDesignerNodeVisibleResolver("Direction")]
        [NodePropertyDefinition(NotNull = true)]
        public string AscendingCaption
        {
            get => GetPropertyValue<string>("AscendingCaption");
            set => SetPropertyValue("AscendingCaption", value);
        }

        [BaseDesignerNodeDefaultValueResolver("Attribute")]
        [BaseDesignerNodeVisibleResolver("Direction")]
        [NodePropertyDefinition(NotNull = true)]
        public string DescendingCaption
        {
            get => GetPropertyValue<string>("DescendingCaption");
            set => SetPropertyValue("DescendingCaption", value);
        }

        [NodePropertyDefinition(NotNull = true)]
        [DefaultValue(OrderDefaultDirection_Enum.Ascending)]
        [BaseDesignerNodeVisibleResolver("Direction")]
        public OrderDefaultDirection_Enum DefaultDirection
        {
            get => GetPropertyValue<OrderDefaultDirection_Enum>("DefaultDirection");
            set => SetPropertyValue("DefaultDirection", value);
        }
        #endregion

        /// <summary>
        /// Settings are fetched once and passed to the helper. Any property name other than the two
        /// captions throws SDPanelDesignerException with that name and this node's Path, so every
        /// property marked for default resolution needs a case here.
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
            throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
        }
        private bool GetDefaultValueForDescendingCaption(out object value, SDPanelDesignerSettings settings)
        {
            string node = null;
            // The referenced object is cast to an attribute so its database type can choose the
            // caption setting. For example, a VARCHAR attribute takes
            // CharacterDescendingOrderCaption, and any type outside the numeric, character and
            // date groups takes OtherTypeDescendingOrderCaption.
            switch ((Attribute.GetKBObject(FormDesignerPart.Model) as Genexus.Common.Objects.Attribute).Type)
            {
                case Genexus.Common.eDBType.NUMERIC:
                    node = settings.NumericDescendingOrderCaption;
                    break;
                case Genexus.Common.eDBType.CHARACTER:
                case Genexus.Common.eDBType.VARCHAR:
                case Genexus.Common.eDBType.LONGVARCHAR:
                    node = settings.CharacterDescendingOrderCaption;
                    break;
                case Genexus.Common.eDBType.DATE:
                case Genexus.Common.eDBType.DATETIME:
                    node = settings.DateDescendingOrderCaption;
                    break;
                default:
                    node = settings.OtherTypeDescendingOrderCaption;
                    break;
            }
            // Every literal "<AttDescription>" in the chosen setting is replaced with the
            // attribute's description. For example, "<AttDescription> (newest first)" with the
            // description "Order Date" becomes "Order Date (newest first)".
            value = node.Replace("<AttDescription>", Attribute.GetKBObject(FormDesignerPart.Model).Description);
            return true;
        }
        private bool GetDefaultValueForAscendingCaption(out object value, SDPanelDesignerSettings settings)
        {
            string node = null;
            // Mirrors the descending helper with the ascending settings. The cases are listed in a
            // different order, but each type maps to the same group.
            Genexus.Common.eDBType ent = (Attribute.GetKBObject(FormDesignerPart.Model) as Genexus.Common.Objects.Attribute).Type;
            switch (ent)
            {
                case Genexus.Common.eDBType.CHARACTER:
                case Genexus.Common.eDBType.VARCHAR:
                case Genexus.Common.eDBType.LONGVARCHAR:    
                    node = settings.CharacterAscendingOrderCaption;
                    break;
                case Genexus.Common.eDBType.DATE:
                case Genexus.Common.eDBType.DATETIME:
                    node = settings.DateAscendingOrderCaption;
                    break;
                case Genexus.Common.eDBType.NUMERIC:
                        node = settings.NumericAscendingOrderCaption;
                    break;
                default:
                    node = settings.OtherTypeAscendingOrderCaption;
                    break;
            }
            value = node.Replace("<AttDescription>", Attribute.GetKBObject(FormDesignerPart.Model).Description);
            return true;
        }
        /// <summary>
        /// For example, with Direction set to Ascending, only AscendingCaption is visible.
        /// DescendingCaption and DefaultDirection are hidden, and DefaultDirection is shown only
        /// for Both. Unknown names throw, as in GetDefaultValue.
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
            }
            throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
        }
        #endregion

        /// <summary>
        /// This is an iterator, so options are built only when enumerated, and they read the
        /// captions and attribute current at that time. A Direction value outside the three listed
        /// cases yields nothing.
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
                    // For Both, the default direction comes first. Any DefaultDirection other than
                    // Ascending puts the descending option first.
                    switch (DefaultDirection)
                    {
                        case OrderDefaultDirection_Enum.Ascending:
                            yield return AddAscendingOrderToResult();
                            yield return AddDescendingOrderToResult();
                            break;
                        default:
                            yield return AddDescendingOrderToResult();
                            yield return AddAscendingOrderToResult();
                            break;
                    }
                    break;
            }
        }
        /// <summary>
        /// The tuple pairs the resolved attribute with false for descending; its ascending
        /// counterpart below passes true. The caption comes from the property value, which may be
        /// the resolved default.
        /// </summary>
        private OrderOption AddDescendingOrderToResult() =>
            new OrderOption(DescendingCaption, (Attribute.GetKBObject(FormDesignerPart.Model) as Genexus.Common.Objects.Attribute, false));
        private OrderOption AddAscendingOrderToResult() =>
            new OrderOption(AscendingCaption, (Attribute.GetKBObject(FormDesignerPart.Model) as Genexus.Common.Objects.Attribute, true));
        public override int GetHelpPageId() => 21037;
    }
}
