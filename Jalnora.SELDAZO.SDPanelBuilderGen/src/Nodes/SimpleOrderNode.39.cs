/*
 * Defines a designer node for a single-attribute sort order on a panel. It holds the attribute,
 * the directions offered, a caption for each direction, and which direction comes first when both
 * are offered. Default captions come from the designer settings: a family of captions is chosen by
 * the attribute's database type, and "<AttDescription>" is replaced with the attribute's
 * description. Visibility of the captions and of DefaultDirection depends on Direction. Through
 * IOrderOptionProvider the node yields one or two OrderOption values, each pairing a caption with
 * the attribute and an ascending flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// Registers the node under the name SimpleOrder, with an icon taken from the Icons resource
    /// type, and hides the internal name.
    /// </summary>
    [NodeDefinition("SimpleOrder",
                    false,
                    @"LanviRa.Resources.Icons, Order",
                    typeof(Icons),
                    InternalNameVisible = false,
                    CaptionProperties = "Attribute:Direction")]
    public class SimpleOrderNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IOrderOptionProvider
    {
        #region Overridden properties

        /// <summary>
        /// Resolves the attribute's name against the designer model and appends the direction, e.g.
        /// attribute Price with Direction Both gives "Simple Order (Att:Price, Direction:Both)".
        /// Falls back to the bare text while no attribute is set.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (Attribute != null)
                    return string.Format("Simple Order (Att:{0}, Direction:{1})", Attribute.GetName(this.FormDesignerPart.Model), Direction);
                else
                    return "Simple Order";
            }
        }

        #endregion
        #region Public Node Properties

        /// <summary>
        /// Stored in the node property bag under the key "Attribute". Both caption properties name
        /// it in their default-value resolver, and the caption defaults read its database type and
        /// description.
        /// </summary>
        [NodePropertyDefinitionAttribute(NotNull = true)]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
        public KBObjectReference Attribute
        {
            get { return GetPropertyValue<KBObjectReference>("Attribute"); }
            set { SetPropertyValue("Attribute", value); }
        }

        /// <summary>
        /// Defaults to Both. It decides which caption properties are visible, whether
        /// DefaultDirection is shown, and how many options the provider yields.
        /// </summary>
        [NodePropertyDefinitionAttribute(NotNull = true)]
		[DefaultValue(OrderDirection_Enum.Both)]
		public OrderDirection_Enum Direction
        {
            get { return GetPropertyValue<OrderDirection_Enum>("Direction"); }
            set { SetPropertyValue("Direction", value); }
        }

        /// <summary>
        /// Visibility is answered by IsVisibleProperty and the default by GetDefaultValue. Both
        /// dispatch on this property's name string, so renaming it requires updating those switch
        /// cases.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("Direction")]
        [NodePropertyDefinitionAttribute(NotNull = true)]
        [BaseDesignerNodeDefaultValueResolver("Attribute")]
        public string AscendingCaption
        {
            get { return GetPropertyValue<string>("AscendingCaption"); }
            set { SetPropertyValue("AscendingCaption", value); }
        }

        /// <summary>
        /// Shown when Direction is Descending or Both. Its default text comes from the descending
        /// caption settings chosen by the attribute's database type.
        /// </summary>
        [NodePropertyDefinitionAttribute(NotNull = true)]
        [BaseDesignerNodeDefaultValueResolver("Attribute")]
        [BaseDesignerNodeVisibleResolver("Direction")]
        public string DescendingCaption
        {
            get { return GetPropertyValue<string>("DescendingCaption"); }
            set { SetPropertyValue("DescendingCaption", value); }
        }

        /// <summary>
        /// Only visible, and only consulted by the provider, when Direction is Both; it then
        /// decides which option is yielded first.
        /// </summary>
        [DefaultValue(OrderDefaultDirection_Enum.Ascending)]
        [BaseDesignerNodeVisibleResolver("Direction")]
        [NodePropertyDefinitionAttribute(NotNull = true)]
        public OrderDefaultDirection_Enum DefaultDirection
        {
            get { return GetPropertyValue<OrderDefaultDirection_Enum>("DefaultDirection"); }
            set { SetPropertyValue("DefaultDirection", value); }
        }
        #endregion

        #region Public Node Resolvers
        /// <summary>
        /// Gets the Node default value indicated in <paramref name="propertyName"/> resolver.
        /// </summary>
        /// <param name="propertyName">The node property name which default value needs to be resolved.</param>
        /// <param name="properties">The node property bag.</param>
        /// <param name="value">The default value.</param>
        /// <returns><c>true</c> when the default value for the node property is resolved</returns>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Settings are read once per call and passed to the helper. The cast to
            // FormDesignerPart is what exposes GetSettingsProperties.
            SDPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>();
            switch (propertyName)
            {
                case "AscendingCaption":
                    return GetDefaultValueForAscendingCaption(out value, settings);
                case "DescendingCaption":
                    return GetDefaultValueForDescendingCaption(out value, settings);
                // Any property other than the two captions throws, naming the property and this
                // node's path. A new property that gets a default-value resolver therefore also
                // needs a case here.
                default:
                    throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
        }
        private bool GetDefaultValueForDescendingCaption(out object value, SDPanelDesignerSettings settings)
		{
            string sDefaultValue = null;

			// The attribute's database type picks the caption family: NUMERIC gives numeric,
			// CHARACTER/VARCHAR/LONGVARCHAR give character, DATE/DATETIME give date, and every
			// other type falls to the "other" caption.
			switch (SDPanelDesignerHelpers.GetDBType(this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute))
            {
                case Genexus.Common.eDBType.NUMERIC:
                    sDefaultValue = settings.NumericDescendingOrderCaption;
                    break;
                case Genexus.Common.eDBType.CHARACTER:
                case Genexus.Common.eDBType.VARCHAR:
                case Genexus.Common.eDBType.LONGVARCHAR:
                    sDefaultValue = settings.CharacterDescendingOrderCaption;
                    break;
                case Genexus.Common.eDBType.DATE:
                case Genexus.Common.eDBType.DATETIME:
                    sDefaultValue = settings.DateDescendingOrderCaption;
                    break;
                default:
                    sDefaultValue = settings.OtherTypeDescendingOrderCaption;
                    break;

			}
            // Substitutes the attribute description for the placeholder. For example, a setting of
            // "<AttDescription> (high to low)" with description "Price" yields "Price (high to
            // low)".
            value = sDefaultValue.Replace("<AttDescription>", this.Attribute.GetKBObject(this.FormDesignerPart.Model).Description);
            return true;
        }

        /// <summary>
        /// Mirrors the descending resolver but reads the ascending settings, so the type-to-family
        /// mapping should be changed in both methods together.
        /// </summary>
        private bool GetDefaultValueForAscendingCaption(out object value, SDPanelDesignerSettings settings)
        {
            string sDefaultValue = null;

            switch (SDPanelDesignerHelpers.GetDBType(this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute))
            {
                case Genexus.Common.eDBType.NUMERIC:
                    sDefaultValue = settings.NumericAscendingOrderCaption;
                    break;
                case Genexus.Common.eDBType.CHARACTER:
                case Genexus.Common.eDBType.VARCHAR:
                case Genexus.Common.eDBType.LONGVARCHAR:
                    sDefaultValue = settings.CharacterAscendingOrderCaption;
                    break;
                case Genexus.Common.eDBType.DATE:
                case Genexus.Common.eDBType.DATETIME:
                    sDefaultValue = settings.DateAscendingOrderCaption;
                    break;
                default:
                    sDefaultValue = settings.OtherTypeAscendingOrderCaption;
                    break;
            }
            value = sDefaultValue.Replace("<AttDescription>", this.Attribute.GetKBObject(this.FormDesignerPart.Model).Description);
            return true;
        }
        /// <summary>
        /// Return true if the specified property is visible
        /// </summary>
        /// <param name="propertyName">Name of the property</param>
        /// <param name="propertyBag">The actual property bag</param>
        /// <returns><c>true</c> if the node property is visible; <c>false</c> otherwise</returns>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Each case returns visibility computed from the current Direction, not from the
            // passed property bag.
            switch (propertyName)
            {
                case "DefaultDirection":
                    return this.Direction == OrderDirection_Enum.Both;
                case "DescendingCaption":
                    {
                        switch (this.Direction)
                        {
                            case OrderDirection_Enum.Ascending:
                                return false;
                            case OrderDirection_Enum.Descending:
                                return true;
                            case OrderDirection_Enum.Both:
                                return true;
                        }
                        // Reached only for a Direction value outside the three named members,
                        // which hides the caption.
                        return false;
                    }
                case "AscendingCaption":
                    {
                        switch (this.Direction)
                        {
                            case OrderDirection_Enum.Ascending:
                                return true;
                            case OrderDirection_Enum.Descending:
                                return false;
                            case OrderDirection_Enum.Both:
                                return true;
                        }
                        return false;
                    }
            }
            // Names outside the three handled cases throw, like the default-value resolver.
            throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// An iterator, so the attribute lookups in the helpers run only when the sequence is
        /// enumerated. With Both and DefaultDirection Descending it yields the descending option
        /// and then the ascending one. A Direction outside the three cases yields nothing.
        /// </summary>
        IEnumerable<OrderOption> IOrderOptionProvider.GecyviLorptions()
        {
            switch (this.Direction)
            {
                case OrderDirection_Enum.Ascending:
                    yield return AddAscendingOrderToResult();
                    break;
                case OrderDirection_Enum.Descending:
                    yield return AddDescendingOrderToResult();
                    break;
                case OrderDirection_Enum.Both:
                    if (this.DefaultDirection == OrderDefaultDirection_Enum.Ascending)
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
        /// Builds an option from DescendingCaption with a one-element array pairing the attribute
        /// with false, meaning not ascending. The as cast gives null rather than throwing when the
        /// referenced object is not an Attribute.
        /// </summary>
        private OrderOption AddDescendingOrderToResult()
        {
            Jalnora.Genexus.Common.Objects.Attribute objAtt = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
            return new OrderOption(this.DescendingCaption, new (Jalnora.Genexus.Common.Objects.Attribute, /*Asc*/ bool) []{
                    (objAtt, false)
                });
        }

        /// <summary>
        /// Same shape as the descending helper, but uses AscendingCaption and the flag true.
        /// </summary>
        private OrderOption AddAscendingOrderToResult()
        {
            Jalnora.Genexus.Common.Objects.Attribute objAtt = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
            return new OrderOption(this.AscendingCaption
                                    , new (Jalnora.Genexus.Common.Objects.Attribute, /*Asc*/ bool)[]{
                                          (objAtt, true)
                                       });
        }
        #endregion
        #region Overriden methods

        /// <summary>
        /// Returns the fixed help page identifier for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 21037;
        }

        #endregion
    }
}
