/*
 * Describes, at design time, a sort on a single attribute for a panel builder, and keeps all of
 * its settings in the node's property bag through GetPropertyValue and SetPropertyValue.
 * GetDefaultValue fills in the ascending and descending captions from the designer settings,
 * choosing the caption by the attribute's database type. IsVisibleProperty shows or hides the two
 * captions and DefaultDirection according to Direction. The IOrderOptionProvider implementation
 * turns the same properties into one or two OrderOption entries, and the resolver attributes on
 * each property name the property whose value it depends on.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Jalnora.Common.Framework.Composition;
using Jalnora.Common.Properties;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Collections.Generic;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Services;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Dialogs;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Dialogs;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common;
using LanviRa.Resources;
using Attribute = Jalnora.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// This class implements the design-time Simple order for Other panel builder.
    /// </summary>
    [NodeDefinitionAttribute("SimpleOrder", false, "LanviRa.Resources.Icons, Order", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Attribute:Direction")]
    public class SimpleOrderNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IOrderOptionProvider
    {
        /// <summary>
        /// With an attribute set, the caption shows the attribute's name in the model and the
        /// Direction value, for example "Simple Order (Att:X, Direction:Both)"; without one it is
        /// just "Simple Order".
        /// </summary>
        public override string InternalCaption => Attribute != null
                ? string.Format("Simple Order (Att:{0}, Direction:{1})", Attribute.GetName(FormDesignerPart.Model), Direction)
                : "Simple Order";

        /// <summary>
        /// Required, and None is not allowed, because the caption defaults and both order options
        /// resolve this reference to an Attribute in the model.
        /// </summary>
        [NodePropertyDefinition(NotNull = true), KBObjectReferenceSettings(typeof(Attribute), AllowNone = false, AllowMissingObject = false)]
        public KBObjectReference Attribute
        {
            get { return GetPropertyValue<KBObjectReference>("Attribute"); }
            set { SetPropertyValue("Attribute", value); }
        }

        /// <summary>
        /// Decides which caption properties are visible and which order options are produced; Both
        /// is the default, offering both directions.
        /// </summary>
        [NodePropertyDefinition(NotNull = true), DefaultValue(OrderDirection_Enum.Both)]
        public OrderDirection_Enum Direction
        {
            get { return GetPropertyValue<OrderDirection_Enum>("Direction"); }
            set { SetPropertyValue("Direction", value); }
        }

        /// <summary>
        /// The default comes from the referenced attribute's type and description, and the property
        /// is hidden when Direction is Descending.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("Direction"), BaseDesignerNodeDefaultValueResolver("Attribute")]
        [NodePropertyDefinition(NotNull = true)]
        public string AscendingCaption
        {
            get { return GetPropertyValue<string>("AscendingCaption"); }
            set { SetPropertyValue("AscendingCaption", value); }
        }
        
        /// <summary>
        /// Mirrors AscendingCaption: the default depends on Attribute and visibility on Direction,
        /// hidden when Direction is Ascending.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("Attribute"), BaseDesignerNodeVisibleResolver("Direction")]
        [NodePropertyDefinition(NotNull = true)]
        public string DescendingCaption
        {
            get { return GetPropertyValue<string>("DescendingCaption"); }
            set { SetPropertyValue("DescendingCaption", value); }
        }

        /// <summary>
        /// Only matters, and is only visible, when Direction is Both, where it picks which of the
        /// two options is listed first.
        /// </summary>
        [DefaultValue(OrderDefaultDirection_Enum.Ascending)]
        [NodePropertyDefinition(NotNull = true), BaseDesignerNodeVisibleResolver("Direction")]
        public OrderDefaultDirection_Enum DefaultDirection
        {
            get { return GetPropertyValue<OrderDefaultDirection_Enum>("DefaultDirection"); }
            set { SetPropertyValue("DefaultDirection",value); }
        }

        /// <summary>
        /// Reads the settings once and passes them to the caption helper; any property name other
        /// than the two captions throws an SDPanelDesignerException that names the property and
        /// this node's path.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            Nodes.Settings.SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<Settings.SDPanelDesignerSettings>();
            if (propertyName == "DescendingCaption")
                return GetDefaultValueForDescendingCaption(out value, settings);
            else if(propertyName == "AscendingCaption")
                return GetDefaultValueForAscendingCaption(out value, settings);
            else
                throw new Exception.SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }

        /// <summary>
        /// Returns false with a null value while no attribute is chosen, so no default caption is
        /// produced yet.
        /// </summary>
        private bool GetDefaultValueForDescendingCaption(out object value, Nodes.Settings.SDPanelDesignerSettings settings)
        {
            String valueText; 

            if (Attribute == null)
            {
                value = null;
                return false;
            }
            // Picks a settings caption by type: CHARACTER, VARCHAR and LONGVARCHAR share the
            // character caption, DATE and DATETIME share the date caption, NUMERIC has its own,
            // and every other type gets the other-type caption.
            switch ((Attribute.GetKBObject(FormDesignerPart.Model)as Attribute).Type)
            {
                    case eDBType.CHARACTER: 
                    case eDBType.VARCHAR: 
                    case eDBType.LONGVARCHAR: 
                        valueText = settings.CharacterDescendingOrderCaption; 
                        break; 
                    case eDBType.NUMERIC: 
                        valueText = settings.NumericDescendingOrderCaption; 
                        break; 
                    case eDBType.DATE: 
                    case eDBType.DATETIME: 
                        valueText = settings.DateDescendingOrderCaption; 
                        break; 
                    default: 
                        valueText = settings.OtherTypeDescendingOrderCaption; 
                        break; 
            }
            // Substitutes the attribute's description for each <AttDescription> token, so a
            // setting "<AttDescription> descending" with description "Price" becomes "Price
            // descending".
            value = valueText.Replace("<AttDescription>", (Attribute.GetKBObject(FormDesignerPart.Model) as Entity).Description);
            return true;
        }

        /// <summary>
        /// Uses the same type-to-setting mapping and &lt;AttDescription&gt; substitution as the
        /// descending helper, but with the ascending captions.
        /// </summary>
        private bool GetDefaultValueForAscendingCaption(out object value, Nodes.Settings.SDPanelDesignerSettings settings)
        {
            String valueText;
             switch ((Attribute.GetKBObject(FormDesignerPart.Model) as Attribute).Type)
                    {
                        case eDBType.CHARACTER: 
                        case eDBType.VARCHAR: 
                        case eDBType.LONGVARCHAR: 
                            valueText = settings.CharacterAscendingOrderCaption; 
                            break; 
                        case eDBType.NUMERIC: 
                            valueText = settings.NumericAscendingOrderCaption; 
                            break;
                        case eDBType.DATE: 
                        case eDBType.DATETIME: 
                            valueText = settings.DateAscendingOrderCaption; 
                            break; 
                        default: 
                            valueText = settings.OtherTypeAscendingOrderCaption; 
                            break; 
                    }
            value = valueText.Replace("<AttDescription>", (Attribute.GetKBObject(FormDesignerPart.Model) as Entity).Description);
            return true;
        }

        /// <summary>
        /// With Both, all three properties are visible; with Ascending, only AscendingCaption; with
        /// Descending, only DescendingCaption; DefaultDirection is hidden unless Direction is Both.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {

            if (propertyName == "DescendingCaption")

                return (Direction == OrderDirection_Enum.Both) ? true : Direction == OrderDirection_Enum.Descending;
            else
                if (propertyName == "AscendingCaption")
                return (Direction == OrderDirection_Enum.Both) ? true : Direction == OrderDirection_Enum.Ascending;
            else
                if (propertyName == "DefaultDirection")
                return (Direction == OrderDirection_Enum.Both) ? true : false;

            // Reached only for a property name with no visibility rule above, reported with the
            // node path.
            throw new Exception.SDPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        /// <summary>
        /// Runs as an iterator, so Direction, DefaultDirection and the captions are read when the
        /// sequence is enumerated, not when this is called. For Both it yields two options, the
        /// DefaultDirection one first; a single direction yields one.
        /// </summary>
        IEnumerable<OrderOption> IOrderOptionProvider.GecyviLorptions()
        {
            switch (Direction)
            {
                case OrderDirection_Enum.Both:
                    if(DefaultDirection == OrderDefaultDirection_Enum.Ascending)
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
        /// Wraps the current DescendingCaption and a single (attribute, false) pair; the attribute
        /// reference is resolved again against the model on every call.
        /// </summary>
        private OrderOption AddDescendingOrderToResult()
        {
            Attribute att = this.Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;
            return new OrderOption(DescendingCaption, new (Attribute att, bool isAscending)[] { (att, false) });
        }

        /// <summary>
        /// Same as the descending builder, but uses AscendingCaption and marks the pair ascending
        /// with true.
        /// </summary>
        private OrderOption AddAscendingOrderToResult()
        {
            Attribute att = this.Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;
            return new OrderOption(AscendingCaption, new (Attribute att, bool isAscending)[] { (att, true) });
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
