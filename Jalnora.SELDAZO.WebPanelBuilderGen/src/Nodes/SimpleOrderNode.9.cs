/*
 * Defines a grid designer node that orders by a single attribute, ascending, descending or both.
 * Each property is stored in the node's property bag through GetPropertyValue and
 * SetPropertyValue. The resolver attributes on the captions and DefaultDirection send
 * default-value questions to GetDefaultValue and visibility questions to IsVisibleProperty.
 * Default captions come from the web panel designer settings and are chosen by the attribute's
 * database type. When order options are requested, the node builds one or two OrderOption entries;
 * if both directions are allowed, DefaultDirection decides which comes first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition(
        "SimpleOrder", false,
        "LanviRa.Resources.Icons, Order",
        typeof(Icons),
        InternalNameVisible = false,
        CaptionProperties = "Attribute:Direction")]
    public class SimpleOrderNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IOrderOptionProvider
    {
        /// <summary>
        /// The reference may not be None or missing, but the caption resolvers still test for a
        /// null reference or EntityKey and fall back to the other-type captions.
        /// </summary>
        [KBObjectReferenceSettings(typeof(Attribute),
                                 AllowNone = false,
                                 AllowMissingObject = false)]
        [NodePropertyDefinition(NotNull = true)]
        public KBObjectReference Attribute
        {
            get => GetPropertyValue<KBObjectReference>(nameof(Attribute));
            set => SetPropertyValue(nameof(Attribute), value);
        }

        /// <summary>
        /// Direction drives three things: whether each caption is visible, whether DefaultDirection
        /// is visible, and which options the order provider emits. The default Both makes all three
        /// dependent properties visible.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [DefaultValue(OrderDirection_Enum.Both)]
        public OrderDirection_Enum Direction
        {
            get => GetPropertyValue<OrderDirection_Enum>(nameof(Direction));
            set => SetPropertyValue(nameof(Direction), value);
        }

        /// <summary>
        /// The default text is computed by GetDefaultValue from the attribute's type. Visibility
        /// comes from IsVisibleProperty, which reads Direction.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeDefaultValueResolver(nameof(Attribute))]
        [BaseDesignerNodeVisibleResolver(nameof(Direction))]
        public string AscendingCaption
        {
            get => GetPropertyValue<string>(nameof(AscendingCaption));
            set => SetPropertyValue(nameof(AscendingCaption), value);
        }

        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeDefaultValueResolver(nameof(Attribute))]
        [BaseDesignerNodeVisibleResolver(nameof(Direction))]
        public string DescendingCaption
        {
            get => GetPropertyValue<string>(nameof(DescendingCaption));
            set => SetPropertyValue(nameof(DescendingCaption), value);
        }

        /// <summary>
        /// Only matters when Direction is Both. There it decides whether the ascending or the
        /// descending option is listed first.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [DefaultValue(OrderDefaultDirection_Enum.Ascending)]
        [BaseDesignerNodeVisibleResolver(nameof(Direction))]
        public OrderDefaultDirection_Enum DefaultDirection
        {
            get => GetPropertyValue<OrderDefaultDirection_Enum>(nameof(DefaultDirection));
            set => SetPropertyValue(nameof(DefaultDirection), value);
        }

        /// <summary>
        /// The settings are read on every call, before dispatching by property name. Any other
        /// property name throws. A new property marked with BaseDesignerNodeDefaultValueResolver
        /// therefore needs its own branch here.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

            if (propertyName == nameof(AscendingCaption))
                return GetDefaultValueForAscendingCaption(out value, settings);

            if (propertyName == nameof(DescendingCaption))
                return GetDefaultValueForDescendingCaption(out value, settings);
            else
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
        }

        private bool GetDefaultValueForDescendingCaption(out object value, WebPanelDesignerSettings settings)
        {
            string defaultValue;

            // A null reference or null EntityKey selects the other-type caption without loading
            // the knowledge base object.
            if (Attribute == null || Attribute.EntityKey == null)
            {
                defaultValue = settings.OtherTypeDescendingOrderCaption;
            }
            else
            {
                eDBType attrType = (Attribute.GetKBObject(FormDesignerPart.Model) as Attribute).Type;
                // Types are grouped into caption families. For example, VARCHAR and LONGVARCHAR
                // share the character caption, and DATETIME shares the date caption. Any type not
                // listed falls to the other-type caption.
                switch (attrType)
                {
                    case eDBType.NUMERIC:
                        defaultValue = settings.NumericDescendingOrderCaption;
                        break;
                    case eDBType.CHARACTER:
                    case eDBType.VARCHAR:
                    case eDBType.LONGVARCHAR:
                        defaultValue = settings.CharacterDescendingOrderCaption;
                        break;
                    case eDBType.DATE:
                    case eDBType.DATETIME:
                        defaultValue = settings.DateDescendingOrderCaption;
                        break;
                    default:
                        defaultValue = settings.OtherTypeDescendingOrderCaption;
                        break;
                }
            }

            value = defaultValue;
            // Returns false when the chosen settings caption is null. This reports that no default
            // is available, rather than supplying an empty value.
            return value != null;
        }

        private bool GetDefaultValueForAscendingCaption(out object value, WebPanelDesignerSettings settings)
        {
            string defaultValue;
            // Like the descending resolver, this check treats a null reference or a null EntityKey
            // as "other type".
            if (Attribute == null || Attribute.EntityKey == null)
            {
                defaultValue = settings.OtherTypeAscendingOrderCaption;
            }
            else
            {
                // Uses the same type-to-family mapping as the descending resolver, but reads the
                // ascending captions from the settings.
                eDBType attrType = (Attribute.GetKBObject(FormDesignerPart.Model) as Attribute).Type;
                switch (attrType)
                {
                    case eDBType.NUMERIC:
                        defaultValue = settings.NumericAscendingOrderCaption;
                        break;
                    case eDBType.CHARACTER:
                    case eDBType.VARCHAR:
                    case eDBType.LONGVARCHAR:
                        defaultValue = settings.CharacterAscendingOrderCaption;
                        break;
                    case eDBType.DATE:
                    case eDBType.DATETIME:
                        defaultValue = settings.DateAscendingOrderCaption;
                        break;
                    default:
                        defaultValue = settings.OtherTypeAscendingOrderCaption;
                        break;
                }
            }

            value = defaultValue;
            return value != null;
        }

        /// <summary>
        /// Direction Ascending shows only AscendingCaption, and Descending shows only
        /// DescendingCaption. Both shows the two captions plus DefaultDirection. As in
        /// GetDefaultValue, any other property name throws.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == nameof(AscendingCaption))
            {
                return Direction == OrderDirection_Enum.Ascending || Direction == OrderDirection_Enum.Both;
            }
            else if (propertyName == nameof(DescendingCaption))
            {
                return Direction == OrderDirection_Enum.Descending || Direction == OrderDirection_Enum.Both;
            }
            else if (propertyName == nameof(DefaultDirection))
            {
                return Direction == OrderDirection_Enum.Both;
            }
            else
            {
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented,
                                                  propertyName, Path));
            }
        }

        /// <summary>
        /// Example: Direction Both with DefaultDirection Descending yields [descending, ascending].
        /// Direction Ascending yields just the ascending option. A Direction value not matched by
        /// any case returns an empty list.
        /// </summary>
        List<OrderOption> IOrderOptionProvider.GecyviLorptions()
        {
            List<OrderOption> result = new List<OrderOption>();
            switch (Direction)
            {
                case OrderDirection_Enum.Both:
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
        /// The attribute object is looked up again from the model on each access. The base
        /// transaction comes from the nearest GridNode ancestor. With no such ancestor, both
        /// BaseTrn and BaseTrnObject are null.
        /// </summary>
        private Attribute AttributeObject => Attribute?.GetKBObject(FormDesignerPart.Model) as Attribute;
        private KBObjectReference BaseTrn => GetParent<GridNode>()?.BaseTrn;
        private Transaction BaseTrnObject => BaseTrn?.GetKBObject(FormDesignerPart.Model) as Transaction;

        private void AddDescendingOrderToResult(List<OrderOption> result)
        {
            // Builds the expression text by concatenation. A caption X and an attribute title Y
            // give format("X", "Y"). The final false marks this option as descending, whereas the
            // ascending builder passes true.
            result.Add(new OrderOption("format(\"" + DescendingCaption + "\", \"" + DynamicDescriptionResolver.GetAttributeTitleText(BaseTrnObject, AttributeObject, false) + "\")",
                                          AttributeObject, false));
        }

        private void AddAscendingOrderToResult(List<OrderOption> result)
        {
            // Same shape as the descending builder, but uses AscendingCaption and passes true.
            result.Add(new OrderOption("format(\"" + AscendingCaption + "\", \"" + DynamicDescriptionResolver.GetAttributeTitleText(BaseTrnObject, AttributeObject, false) + "\")",
                AttributeObject, true));
        }

        public override int GetHelpPageId()
        {
            return 21037;
        }

        /// <summary>
        /// Shows the attribute name and Direction once an attribute is set. For example, an
        /// attribute named Code with Direction Both gives "Simple Order (Att:Code,
        /// Direction:Both)".
        /// </summary>
        public override string InternalCaption => Attribute == null
                                                  ? "Simple Order"
                                                  : string.Format("Simple Order (Att:{0}, Direction:{1})",
                                                    Attribute.GetName(FormDesignerPart.Model), Direction);
    }
}
