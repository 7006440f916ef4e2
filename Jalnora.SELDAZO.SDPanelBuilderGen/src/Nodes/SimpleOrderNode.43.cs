/*
 * Models a single-attribute sort choice for a panel designer, keeping an attribute reference, a
 * direction, two captions and a default direction in the node's property bag. Default captions
 * come from the panel designer settings, picked by the attribute's data type, with every
 * "<AttDescription>" in the template replaced by the attribute's description. Direction controls
 * which caption and default-direction properties are visible. Through IOrderOptionProvider the
 * node yields one or two OrderOption entries, each pairing a caption with the attribute and a flag
 * that is true for ascending.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using GarmeLin.WorkWithDevices.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using LanviRa.Resources;
using Artech.Genexus.Common;
using System.Collections.Generic;
using System.ComponentModel;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("SimpleOrder", false, "LanviRa.Resources.Icons, Order", typeof(Icons), InternalNameVisible = false, CaptionProperties = nameof(Attribute) + ":" + nameof(Direction))]
    public class SimpleOrderNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IOrderOptionProvider
    {
        /// <summary>
        /// Resolves the attribute's name against the designer model, so an attribute named Price
        /// with Direction Both reads "Simple Order (Att:Price, Direction:Both)"; with no attribute
        /// set only the plain text is shown.
        /// </summary>
        public override string InternalCaption => Attribute != null
            ? string.Format("Simple Order (Att:{0}, Direction:{1})", Attribute.GetName(FormDesignerPart.Model), Direction)
            : "Simple Order";

        #region Properties

        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(Attribute), AllowNone = false, AllowMissingObject = false)]
        public KBObjectReference Attribute
        {
            // Values live in the base node's property bag keyed by name; nameof keeps each key
            // equal to its property name, which the name switches in GetDefaultValue and
            // IsVisibleProperty also compare against.
            get { return GetPropertyValue<KBObjectReference>(nameof(Attribute)); }
            set { SetPropertyValue(nameof(Attribute), value); }
        }

        [NodePropertyDefinition(NotNull = true)]
        [DefaultValue(OrderDirection_Enum.Both)]
        public OrderDirection_Enum Direction
        {
            get { return GetPropertyValue<OrderDirection_Enum>(nameof(Direction)); }
            set { SetPropertyValue(nameof(Direction), value); }
        }

        /// <summary>
        /// GetDefaultValue supplies this caption's default and IsVisibleProperty decides whether it
        /// is shown.
        /// </summary>
        [BaseDesignerNodeVisibleResolver(nameof(Direction))]
        [BaseDesignerNodeDefaultValueResolver(nameof(Attribute))]
        [NodePropertyDefinition(NotNull = true)]
        public string AscendingCaption
        {
            get { return GetPropertyValue<string>(nameof(AscendingCaption)); }
            set { SetPropertyValue(nameof(AscendingCaption), value); }
        }

        [BaseDesignerNodeDefaultValueResolver(nameof(Attribute))]
        [BaseDesignerNodeVisibleResolver(nameof(Direction))]
        [NodePropertyDefinition(NotNull = true)]
        public string DescendingCaption
        {
            get { return GetPropertyValue<string>(nameof(DescendingCaption)); }
            set { SetPropertyValue(nameof(DescendingCaption), value); }
        }

        /// <summary>
        /// Matters only when Direction is Both, where it decides which of the two order options is
        /// yielded first.
        /// </summary>
        [BaseDesignerNodeVisibleResolver(nameof(Direction))]
        [NodePropertyDefinition(NotNull = true)]
        [DefaultValue(OrderDefaultDirection_Enum.Ascending)]
        public OrderDefaultDirection_Enum DefaultDirection
        {
            get { return GetPropertyValue<OrderDefaultDirection_Enum>(nameof(DefaultDirection)); }
            set { SetPropertyValue(nameof(DefaultDirection), value); }
        }
        #endregion
        /// <summary>
        /// Only the two caption properties have defaults here; any other property name throws
        /// instead of returning false, so a new property with a default resolver needs its own
        /// case.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Settings are read once per call and passed to whichever caption helper runs.
            SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();

            switch (propertyName)
            {
                case nameof(DescendingCaption):
                    return GetDefaultValueForDescendingCaption(out value, settings);
                case nameof(AscendingCaption):
                    return GetDefaultValueForAscendingCaption(out value, settings);
            }

            throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
        }

        private bool GetDefaultValueForDescendingCaption(out object value, SDPanelDesignerSettings settings)
        {
            string caption = null;
            // Chooses the descending template by data type: NUMERIC, the three character types,
            // DATE or DATETIME, and a shared fallback for every other type.
            switch ((Attribute.GetKBObject(FormDesignerPart.Model) as Attribute).Type)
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

            // Replaces every occurrence of the placeholder, so a template "By <AttDescription>"
            // for an attribute described as Price becomes "By Price".
            value = caption.Replace("<AttDescription>", Attribute.GetKBObject(FormDesignerPart.Model).Description);
            return true;
        }

        /// <summary>
        /// Same type-to-template mapping as the descending helper, but drawing on the ascending
        /// caption settings.
        /// </summary>
        private bool GetDefaultValueForAscendingCaption(out object value, SDPanelDesignerSettings settings)
        {
            string caption = null;
            switch ((Attribute.GetKBObject(FormDesignerPart.Model) as Attribute).Type)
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

            value = caption.Replace("<AttDescription>", Attribute.GetKBObject(FormDesignerPart.Model).Description);
            return true;
        }

        /// <summary>
        /// With Direction Both all three properties are visible; Ascending shows only
        /// AscendingCaption and Descending only DescendingCaption. Names not listed throw.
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

            throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented,
                propertyName, Path));
        }

        /// <summary>
        /// An iterator, so Direction and DefaultDirection are read only once enumeration begins,
        /// not when the method is called. A Direction outside the three handled values yields no
        /// options.
        /// </summary>
        IEnumerable<OrderOption> IOrderOptionProvider.GecyviLorptions()
        {
            OrderDirection_Enum orderDirection = Direction;

            if (orderDirection == OrderDirection_Enum.Ascending)
            {
                yield return AddAscendingOrderToResult();
            }
            else if (orderDirection == OrderDirection_Enum.Descending)
            {
                yield return AddDescendingOrderToResult();
            }
            else if (orderDirection == OrderDirection_Enum.Both)
            {
                // The default direction is yielded first; any DefaultDirection other than
                // Ascending puts the descending option ahead.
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
            }
        }

        /// <summary>
        /// Reads DescendingCaption when called, so the option carries the caption as it stands at
        /// enumeration time. The single pair holds the attribute with false, marking descending
        /// order.
        /// </summary>
        private OrderOption AddDescendingOrderToResult()
        {
            Attribute att = Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;

            return new OrderOption(DescendingCaption, new[]
            {
                (att, false)
            });
        }

        /// <summary>
        /// Mirrors the descending builder, pairing the attribute with true to mark ascending order
        /// and using AscendingCaption.
        /// </summary>
        private OrderOption AddAscendingOrderToResult()
        {
            Attribute att = Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;

            return new OrderOption(AscendingCaption, new[]
            {
                (att, true)
            });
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
