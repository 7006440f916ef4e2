/*
 * Models one sortable attribute in a panel designer and turns it into zero, one or two order
 * options. The node stores an attribute reference and a direction. The designer asks
 * GetDefaultValue for caption defaults, which are picked from the panel's settings by the
 * attribute's data type, with its description filled in. It asks IsVisibleProperty which caption
 * and default-direction fields to show for the chosen direction. The order-option enumerator then
 * reads those captions and emits ascending and descending options in the order DefaultDirection
 * asks for.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Artech.Udm.Framework;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("SimpleOrder", false, "LanviRa.Resources.Icons, Order", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Attribute:Direction")]
    public class SimpleOrderNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IOrderOptionProvider
    {
        /// <summary>
        /// Shown caption when an attribute is set, e.g. "Simple Order (Att:CustomerName,
        /// Direction:Both)"; with no attribute it falls back to the bare label.
        /// </summary>
        public override string InternalCaption => Attribute != null ? $"Simple Order (Att:{Attribute.GetName(this.FormDesignerPart.Model)}, Direction:{Direction})" : "Simple Order";

        /// <summary>
        /// Required attribute reference; its settings allow neither none nor a missing object, and
        /// every caption default and order option resolves it through the designer model.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(Attribute), AllowNone = false, AllowMissingObject = false)]
        public KBObjectReference Attribute { get => GetPropertyValue<KBObjectReference>(); set => SetPropertyValue(value); }

        /// <summary>
        /// Defaults to Both, so a new node offers both directions and shows every caption field.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [DefaultValue(OrderDirection_Enum.Both)]
        public OrderDirection_Enum Direction { get => GetPropertyValue<OrderDirection_Enum>(); set => SetPropertyValue(value); }

        /// <summary>
        /// Caption of the ascending option; its default comes from GetDefaultValue and its
        /// visibility from IsVisibleProperty, which hides it when Direction is Descending.
        /// </summary>
        [BaseDesignerNodeVisibleResolver(nameof(Direction))]
        [BaseDesignerNodeDefaultValueResolver(nameof(Attribute))]
        [NodePropertyDefinition(NotNull = true)]
        public string AscendingCaption { get => GetPropertyValue<string>(); set => SetPropertyValue(value); }

        [BaseDesignerNodeVisibleResolver(nameof(Direction))]
        [BaseDesignerNodeDefaultValueResolver(nameof(Attribute))]
        [NodePropertyDefinition(NotNull = true)]
        public string DescendingCaption { get => GetPropertyValue<string>(); set => SetPropertyValue(value); }

        /// <summary>
        /// Matters, and is visible, only when Direction is Both, where it decides which of the two
        /// options comes first.
        /// </summary>
        [BaseDesignerNodeVisibleResolver(nameof(Direction))]
        [NodePropertyDefinition(NotNull = true)]
        [DefaultValue(OrderDefaultDirection_Enum.Ascending)]
        public OrderDefaultDirection_Enum DefaultDirection { get => GetPropertyValue<OrderDefaultDirection_Enum>(); set => SetPropertyValue(value); }

        /// <summary>
        /// Handles default-value requests for the two caption properties only; settings are read
        /// once here and handed to the per-caption helper, which reports success in every case.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
            switch (propertyName)
            {
                case nameof(AscendingCaption): return GetDefaultValueForAscendingCaption(out value, settings);
                case nameof(DescendingCaption): return GetDefaultValueForDescendingCaption(out value, settings);
                default:
                    // Any other property name means a default resolver was declared without a
                    // matching case here, so it fails with the property name and node path.
                    throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
            }
        }

        /// <summary>
        /// Mirror of the ascending helper using the descending settings; the two type groupings
        /// must be kept in step.
        /// </summary>
        private bool GetDefaultValueForDescendingCaption(out object value, SDPanelDesignerSettings settings)
        {
            string caption = null; 
            // Numeric, the three character types and the two date types each map to their own
            // setting; every other type falls to the "other" caption.
            switch ((Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute).Type)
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
                case eDBType.DATETIME:
                    caption = settings.DateDescendingOrderCaption;
                    break;
                default:
                    caption = settings.OtherTypeDescendingOrderCaption;
                    break;
            }
            // Substitutes the attribute description for the placeholder, e.g. "Sort by
            // <AttDescription>" with description "Customer Name" gives "Sort by Customer Name"; a
            // null setting leaves the value null.
            value = caption?.Replace("<AttDescription>", (Attribute.GetKBObject(this.FormDesignerPart.Model) as Entity).Description);
            return true;
        }

        private bool GetDefaultValueForAscendingCaption(out object value, SDPanelDesignerSettings settings)
        {
            string caption = null;
            switch ((Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute).Type)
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
                case eDBType.DATETIME:
                    caption = settings.DateAscendingOrderCaption;
                    break;
                default:
                    caption = settings.OtherTypeAscendingOrderCaption;
                    break;
            }
            value = caption?.Replace("<AttDescription>", (Attribute.GetKBObject(this.FormDesignerPart.Model) as Entity).Description);
            return true;
        }

        /// <summary>
        /// Only the three properties carrying a visibility resolver are handled; any other name
        /// throws, as in GetDefaultValue.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                // With Direction Ascending only AscendingCaption is shown; with Both all three
                // fields are shown.
                case nameof(AscendingCaption): return Direction == OrderDirection_Enum.Both || Direction == OrderDirection_Enum.Ascending;
                case nameof(DescendingCaption): return Direction == OrderDirection_Enum.Both || Direction == OrderDirection_Enum.Descending;
                case nameof(DefaultDirection): return Direction == OrderDirection_Enum.Both;
                default:
                    throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
            }
        }

        /// <summary>
        /// Lazy iterator: the attribute and captions are read when the caller enumerates the
        /// sequence, not when this method is called.
        /// </summary>
        IEnumerable<OrderOption> IOrderOptionProvider.GecyviLorptions()
        {
            switch (Direction)
            {
                // Both yields two options with the default direction first, so DefaultDirection
                // Descending gives descending then ascending.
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
                    // A Direction value outside the three cases yields an empty sequence.
                    break;
            }
        }

        /// <summary>
        /// Pairs the descending caption with the resolved attribute and false; the ascending
        /// builder passes true, so the flag marks ascending order.
        /// </summary>
        private OrderOption AddDescendingOrderToResult()
        {
            Attribute attribute = Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute;
            return new OrderOption(DescendingCaption, ( attribute, false ));
        }

        private OrderOption AddAscendingOrderToResult()
        {
            Attribute attribute = Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute;
            return new OrderOption(AscendingCaption, ( attribute, true ));
        }

        public override int GetHelpPageId()
        {
            // Fixed identifier of the help page opened for this node.
            return 21037;
        }
    }
}
