/*
 * A designer node that describes one sort option for a grid: the attribute to sort by, which
 * directions are offered, a caption for each direction and which direction comes first. The
 * designer asks it for default captions through GetDefaultValue, which chooses caption settings by
 * the attribute's database type, and for property visibility through IsVisibleProperty, which
 * depends only on Direction. Through GecyviLorptions it turns these properties into OrderOption
 * entries. Each entry carries a format expression built from a caption and the attribute's title,
 * and that title is looked up against the base transaction of an enclosing GridNode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using LanviRa.Utils;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Helpers.Guid;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Common.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.Collections;
using Artech.Architecture.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.VisualElements;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Factories;
using Jalnora.SELDAZO.WebPanelBuilderGen.Factories.Abstractions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Factories.Thinkers;
using Statement = Jalnora.SELDAZO.WebPanelBuilderGen.Generators.Statement;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// CaptionProperties names Attribute and Direction, the same two values that InternalCaption
	/// puts into its text.
	/// </summary>
	[NodeDefinition("SimpleOrder", false, "Order", InternalNameVisible = false, CaptionProperties = "Attribute:Direction")]
	public class SimpleOrderNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IOrderOptionProvider
	{
		#region Properties

		/// <summary>
		/// When an attribute is set, an attribute named CustomerName with Direction Both gives
		/// "Simple Order (Att:CustomerName, Direction:Both)". Without an attribute the caption is
		/// the fixed text.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
                if (Attribute != null)
                {
                    return string.Format("Simple Order (Att:{0}, Direction:{1})", Attribute.GetName(FormDesignerPart.Model), Direction);
                }
                else{
				    return "Simple Order";
                }
			}
		}

		/// <summary>
		/// The value is kept in the node's property bag under the key "Attribute", and every other
		/// member reads it through this property. The settings allow only Attribute objects and no
		/// empty choice.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Attribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute
		{
			get
			{
                return this.GetPropertyValue<KBObjectReference>("Attribute");
			}
			set
			{
				this.SetPropertyValue("Attribute", value);
			}
		}

		/// <summary>
		/// Direction defaults to Both. It decides which captions are visible and which order
		/// options are produced.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[DefaultValue(OrderDirection_Enum.Both)]
		public OrderDirection_Enum Direction
		{
			get
			{
				return this.GetPropertyValue<OrderDirection_Enum>("Direction");
			}
			set
			{
				this.SetPropertyValue("Direction", value);
			}
		}

		/// <summary>
		/// When no value is set, the caption comes from GetDefaultValue, picked by the attribute's
		/// type. IsVisibleProperty decides whether it is visible, based on Direction.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeDefaultValueResolver("Attribute")]
        [BaseDesignerNodeVisibleResolver("Direction")]
		public string AscendingCaption
		{
			get
			{
				return this.GetPropertyValue<string>("AscendingCaption");
			}
			set
			{
				this.SetPropertyValue("AscendingCaption", value);
			}
		}

		[NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeDefaultValueResolver("Attribute")]
        [BaseDesignerNodeVisibleResolver("Direction")]
		public string DescendingCaption
		{
            get
			{
				return this.GetPropertyValue<string>("DescendingCaption");
			}
			set
			{
				this.SetPropertyValue("DescendingCaption", value);
			}
		}

		/// <summary>
		/// DefaultDirection only matters when Direction is Both, where it sets which option is
		/// listed first. IsVisibleProperty hides it otherwise.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[DefaultValue(OrderDefaultDirection_Enum.Ascending)]
        [BaseDesignerNodeVisibleResolver("Direction")]
		public OrderDefaultDirection_Enum DefaultDirection
		{
			get
			{
				return this.GetPropertyValue<OrderDefaultDirection_Enum>("DefaultDirection");
			}
			set
			{
				this.SetPropertyValue("DefaultDirection", value);
			}
		}

		#endregion

		#region Interop Interface methods

		/// <summary>
		/// The settings are read from the form designer part on every call. Only the two caption
		/// names are handled, and any other name throws, so a property that gains a default
		/// resolver attribute also needs a branch here.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
			if (propertyName == "AscendingCaption")
			{
				return this.GetDefaultValueForAscendingCaption(out value, settings);
			}
			
            if (propertyName == "DescendingCaption")
			{
				return this.GetDefaultValueForDescendingCaption(out value, settings);
			}

			throw new WebPanelDesignerException(string.Format(
                Messages.PELRETECNoDefaultResolverImplemented,
                propertyName,
                this.Path));
		}

        /// <summary>
        /// The attribute's database type selects the caption setting. With no reference or no
        /// entity key the type falls back to default(eDBType). For example, a VARCHAR attribute
        /// gets CharacterDescendingOrderCaption. The result is false when the chosen setting is
        /// null, which tells the caller that no default exists.
        /// </summary>
        private bool GetDefaultValueForDescendingCaption(out object value, WebPanelDesignerSettings settings)
        {
            string valueString = null;
            Jalnora.Genexus.Common.eDBType type = (this.Attribute?.EntityKey != null) ? (Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute).Type : default(Jalnora.Genexus.Common.eDBType);
            switch (type)
            {
                case Jalnora.Genexus.Common.eDBType.NUMERIC:
                    valueString = settings.NumericDescendingOrderCaption;
                    break;
                case Jalnora.Genexus.Common.eDBType.CHARACTER:
                case Jalnora.Genexus.Common.eDBType.VARCHAR:
                case Jalnora.Genexus.Common.eDBType.LONGVARCHAR:
                    valueString = settings.CharacterDescendingOrderCaption;
                    break;
                case Jalnora.Genexus.Common.eDBType.DATE:
                case Jalnora.Genexus.Common.eDBType.DATETIME:
                    valueString = settings.DateDescendingOrderCaption;
                    break;
                default:
                    valueString = settings.OtherTypeDescendingOrderCaption;
                    break;

            }
            value = valueString;
            return value != null;
        }

		/// <summary>
		/// This uses the same type-to-setting mapping as the descending version, reading the
		/// ascending settings instead. For example, a DATETIME attribute gets
		/// DateAscendingOrderCaption, and an unlisted type gets OtherTypeAscendingOrderCaption.
		/// </summary>
		private bool GetDefaultValueForAscendingCaption(out object value, WebPanelDesignerSettings settings)
		{
			string valueString = null;
            // Like the descending version, this checks EntityKey, and it also falls back to the
            // default type when the reference resolves to no object. Keep the two guards in mind
            // together when changing either one.
            Jalnora.Genexus.Common.eDBType type = (this.Attribute?.EntityKey != null) ? ((Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute)?.Type ?? default(Jalnora.Genexus.Common.eDBType)) : default(Jalnora.Genexus.Common.eDBType);
            switch (type)
            {
                case Jalnora.Genexus.Common.eDBType.NUMERIC:
                    valueString = settings.NumericAscendingOrderCaption;
                    break;
                case Jalnora.Genexus.Common.eDBType.CHARACTER:
                case Jalnora.Genexus.Common.eDBType.VARCHAR:
                case Jalnora.Genexus.Common.eDBType.LONGVARCHAR:
                    valueString = settings.CharacterAscendingOrderCaption;
                    break;
                case Jalnora.Genexus.Common.eDBType.DATE:
                case Jalnora.Genexus.Common.eDBType.DATETIME:
                    valueString = settings.DateAscendingOrderCaption;
                    break;
                default:
                    valueString = settings.OtherTypeAscendingOrderCaption;
                    break;

            }
            value = valueString;
            return value != null;
		}

		/// <summary>
		/// With Direction Both, both captions and DefaultDirection are visible. With Ascending only
		/// AscendingCaption is visible, and with Descending only DescendingCaption. Property names
		/// not handled here throw, as in GetDefaultValue.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "AscendingCaption")
			{
				if (this.Direction == OrderDirection_Enum.Both)
				{
					return true;
				}
				return this.Direction == OrderDirection_Enum.Ascending;
			}

			if (propertyName == "DescendingCaption")
			{
				if (this.Direction == OrderDirection_Enum.Both)
				{
					return true;
				}
				return this.Direction == OrderDirection_Enum.Descending;
			}

            if (propertyName == "DefaultDirection")
            {
                return this.Direction == OrderDirection_Enum.Both;
            }

			throw new WebPanelDesignerException(string.Format(
                Messages.PELRETECNoVisibleResolverImplemented,
                propertyName,
                this.Path));
		}
		#endregion


        /// <summary>
        /// Both yields two options, ascending first unless DefaultDirection is not Ascending. A
        /// single direction yields one option, and a Direction value outside the three cases
        /// returns an empty list.
        /// </summary>
        List<OrderOption> IOrderOptionProvider.GecyviLorptions()
        {
            List<OrderOption> result = new List<OrderOption>();

            switch (this.Direction)
            {
                case OrderDirection_Enum.Both:
                    if (this.DefaultDirection == OrderDefaultDirection_Enum.Ascending)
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
        /// This resolves the reference against the model on every access. It is null when Attribute
        /// is unset or does not resolve to an Attribute.
        /// </summary>
        private Attribute AttributeObject
        {
            get { return Attribute?.GetKBObject(this.FormDesignerPart.Model) as Attribute; }
        }

        /// <summary>
        /// The base transaction comes from an enclosing GridNode and is null when there is none.
        /// </summary>
        private KBObjectReference BaseTrn
        {
            get { return GetParent<GridNode>()?.BaseTrn; }
        }

        private Transaction BaseTrnObject
        {
            get { return BaseTrn?.GetKBObject(this.FormDesignerPart.Model) as Transaction; }
        }

        /// <summary>
        /// The description is a format expression whose first argument is the caption and whose
        /// second is the attribute's title. For example, caption "Sort by %1" and title "Name" give
        /// format("Sort by %1", "Name"). Both strings are placed between quotes unchanged. The last
        /// argument is false here and true in the ascending version.
        /// </summary>
        private void AddDescendingOrderToResult(List<OrderOption> result)
        {
            result.Add(new OrderOption("format(\"" + this.DescendingCaption + "\", \"" + DynamicDescriptionResolver.GetAttributeTitleText(this.BaseTrnObject, AttributeObject, false) + "\")", AttributeObject, false));
        }

        /// <summary>
        /// This builds the same expression as the descending version but uses AscendingCaption, and
        /// the last argument is true.
        /// </summary>
        private void AddAscendingOrderToResult(List<OrderOption> result)
        {
            result.Add(new OrderOption("format(\"" + this.AscendingCaption + "\", \"" + DynamicDescriptionResolver.GetAttributeTitleText(this.BaseTrnObject, AttributeObject, false) + "\")", AttributeObject, true));
        }

        public override int GetHelpPageId()
        {
            return 21037;
        }
    }
}
