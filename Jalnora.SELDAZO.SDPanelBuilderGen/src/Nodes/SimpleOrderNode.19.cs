/*
 * Models one sortable attribute on a panel as a designer node and turns it into one or two order
 * options. All properties are stored through the base class's property bag. Default captions come
 * from the panel designer settings, chosen by the attribute's database type. Direction controls
 * which caption properties are visible and which options are produced. When both directions are
 * allowed, DefaultDirection decides which option comes first.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Udm;
using LanviRa;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("SimpleOrder", false, "LanviRa.Resources.Icons, Order", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Attribute:Direction")]
    public class SimpleOrderNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IOrderOptionProvider
    {
        /// <summary>
        /// Falls back to the plain caption when no attribute is set, because the name lookup needs
        /// a reference; otherwise it shows the attribute name and the Direction enum name, e.g.
        /// "Simple Order (Att:X, Direction:Both)".
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (Attribute != null)
                    return string.Format("Simple Order (Att:{0}, Direction:{1})", Attribute.GetName(this.FormDesignerPart.Model), this.Direction);
                else
                    return "Simple Order";
            
            }
        }

        /// <summary>
        /// Required reference to an Attribute object, with neither none nor a missing object
        /// allowed. The caption defaults and order options dereference it without a null check, so
        /// they rely on it being set.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(Attribute), AllowNone = false, AllowMissingObject = false)]
        public KBObjectReference Attribute
        {
            get
            {
                return base.GetPropertyValue<KBObjectReference>("Attribute");
            }
            set
            {
                base.SetPropertyValue("Attribute", value);
            }
        }

        /// <summary>
        /// Defaults to Both, which shows every caption property and yields two order options.
        /// </summary>
        [NodePropertyDefinition(NotNull = true), DefaultValue(OrderDirection_Enum.Both)]
        public OrderDirection_Enum Direction
        {
            get
            {
                return base.GetPropertyValue<OrderDirection_Enum>("Direction");
            }
            set
            {
                base.SetPropertyValue("Direction", value);
            }
        }        //Order direction
        
        /// <summary>
        /// Its default value is resolved by GetDefaultValue and its visibility by
        /// IsVisibleProperty; the resolver attributes name Attribute and Direction as the
        /// properties these depend on.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeDefaultValueResolver("Attribute")]
        [BaseDesignerNodeVisibleResolver("Direction")]
        public string AscendingCaption
        {
            get
            {
                return base.GetPropertyValue<string>("AscendingCaption");
            }
            set
            {
                base.SetPropertyValue("AscendingCaption", value);
            }
        }

        /// <summary>
        /// Mirrors AscendingCaption, but is visible only for Descending or Both.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeDefaultValueResolver("Attribute")]
        [BaseDesignerNodeVisibleResolver("Direction")]
        public string DescendingCaption
        {
            get
            {
                return base.GetPropertyValue<string>("DescendingCaption");
            }
            set
            {
                base.SetPropertyValue("DescendingCaption", value);
            }
        }

        /// <summary>
        /// Only visible, and only used by the option enumeration, when Direction is Both; it
        /// chooses which option is yielded first.
        /// </summary>
        [NodePropertyDefinition(NotNull = true), DefaultValue(OrderDefaultDirection_Enum.Ascending)]
        [BaseDesignerNodeVisibleResolver("Direction")]
        public OrderDefaultDirection_Enum DefaultDirection
        {
            get
            {
                return base.GetPropertyValue<OrderDefaultDirection_Enum>("DefaultDirection");
            }
            set
            {
                base.SetPropertyValue("DefaultDirection", value);
            }
        }

        /// <summary>
        /// Reads the designer settings from the form designer part on every call, then dispatches
        /// on the property name. Only the two caption properties have defaults here; any other name
        /// throws SDPanelDesignerException with the property name and this node's path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            SDPanelDesignerSettings properties2 = null;
            properties2 = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>();

            switch (propertyName)
            {
                case "AscendingCaption":
                    return this.GetDefaultValueForAscendingCaption(out value, properties2);
                case "DescendingCaption":
                    return this.GetDefaultValueForDescendingCaption(out value, properties2);
                default:
                    throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
        }
        /// <summary>
        /// Picks a caption format by the attribute's type: NUMERIC, the character group (CHARACTER,
        /// VARCHAR, LONGVARCHAR), the date group (DATE, DATETIME), or the "other" setting for
        /// everything else. For example, a VARCHAR attribute uses CharacterDescendingOrderCaption.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool GetDefaultValueForDescendingCaption(out object value, SDPanelDesignerSettings settings)
        {
            string format;
            switch (((Attribute)this.Attribute.GetKBObject(this.FormDesignerPart.Model)).Type)
            {
                case Genexus.Common.eDBType.NUMERIC:
                    format = settings.NumericDescendingOrderCaption;
                    break;
                case Genexus.Common.eDBType.CHARACTER:
                case Genexus.Common.eDBType.VARCHAR:
                case Genexus.Common.eDBType.LONGVARCHAR:
                    format = settings.CharacterDescendingOrderCaption;
                    break;
                case Genexus.Common.eDBType.DATE:
                case Genexus.Common.eDBType.DATETIME:
                    format = settings.DateDescendingOrderCaption;
                    break;
                default:
                    format = settings.OtherTypeDescendingOrderCaption;
                    break;
            }
            // Replace substitutes every "<AttDescription>" with the attribute's description, so a
            // format without the placeholder is returned unchanged. The KB object is looked up
            // again here rather than reused from the switch.
            value = format.Replace("<AttDescription>", ((Attribute)this.Attribute.GetKBObject(this.FormDesignerPart.Model)).Description);
            return true;
        }

        /// <summary>
        /// Same type grouping as the descending variant but reads the ascending settings; a new
        /// type group must be added to both methods to keep the captions paired.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool GetDefaultValueForAscendingCaption(out object value, SDPanelDesignerSettings settings)
        {
            string format;
            switch (((Attribute)this.Attribute.GetKBObject(this.FormDesignerPart.Model)).Type)
            {
                case Genexus.Common.eDBType.NUMERIC:
                    format = settings.NumericAscendingOrderCaption;
                    break;
                case Genexus.Common.eDBType.CHARACTER:
                case Genexus.Common.eDBType.VARCHAR:
                case Genexus.Common.eDBType.LONGVARCHAR:
                    format = settings.CharacterAscendingOrderCaption;
                    break;
                case Genexus.Common.eDBType.DATE:
                case Genexus.Common.eDBType.DATETIME:
                    format = settings.DateAscendingOrderCaption;
                    break;
                default:
                    format = settings.OtherTypeAscendingOrderCaption;
                    break;
            }
            value = format.Replace("<AttDescription>", ((Attribute)this.Attribute.GetKBObject(this.FormDesignerPart.Model)).Description);
            return true;
        }

        /// <summary>
        /// With Both, all three properties are visible. With Ascending, only AscendingCaption is
        /// visible, and with Descending only DescendingCaption. Property names outside these three
        /// throw SDPanelDesignerException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "AscendingCaption":
                    return this.Direction == OrderDirection_Enum.Both || this.Direction == OrderDirection_Enum.Ascending;
                case "DescendingCaption":
                    return this.Direction == OrderDirection_Enum.Both || this.Direction == OrderDirection_Enum.Descending;
                case "DefaultDirection":
                    return this.Direction == OrderDirection_Enum.Both;
                default:
                    throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

        /// <summary>
        /// This is an iterator, so Direction, DefaultDirection, the captions and the attribute are
        /// read only when the result is enumerated, not when the method is called. A Direction
        /// value outside the three handled cases yields nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        IEnumerable<OrderOption> IOrderOptionProvider.GecyviLorptions()
        {
            switch (this.Direction)
            {
                case OrderDirection_Enum.Ascending:
                    yield return this.AddAscendingOrderToResult();
                    break;
                case OrderDirection_Enum.Descending:
                    yield return this.AddDescendingOrderToResult();
                    break;
                case OrderDirection_Enum.Both:
                    // For Both, DefaultDirection decides the order: Ascending yields ascending
                    // then descending, and any other value yields descending first.
                    if (this.DefaultDirection == OrderDefaultDirection_Enum.Ascending)
                    {
                        yield return this.AddAscendingOrderToResult();
                        yield return this.AddDescendingOrderToResult();
                    }
                    else
                    {
                        yield return this.AddDescendingOrderToResult();
                        yield return this.AddAscendingOrderToResult();
                    }
                    break;
            }
            yield break;
        }

        /// <summary>
        /// Uses DescendingCaption, which may come from its resolved default, and a single attribute
        /// pair whose flag is false here and true in the ascending builder.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private OrderOption AddDescendingOrderToResult()
        {
            Attribute attribute = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute;
            return new OrderOption(this.DescendingCaption, new[] { (attribute, false) });
        }

        /// <summary>
        /// Same as the descending builder, but with AscendingCaption and the flag set to true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private OrderOption AddAscendingOrderToResult()
        {
            Attribute attribute = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute;
            return new OrderOption(this.AscendingCaption, new[] { (attribute, true) });
        }


        /// <summary>
        /// Returns a fixed help page id for this node type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHelpPageId()
        {
            return 21037;
        }
    }
}
