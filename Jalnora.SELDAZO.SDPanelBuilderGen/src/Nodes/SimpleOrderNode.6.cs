/*
 * Defines a designer node that orders a panel by one attribute, in the ascending direction, the
 * descending direction or both. Its properties live in the node's property bag under their own
 * names, and GetDefaultValue and IsVisibleProperty switch on those same names. Default captions
 * come from the panel designer settings, chosen by the attribute's data type, with the attribute
 * description filled in. Direction decides which of the caption and default-direction properties
 * are visible. The order-option enumeration turns the current settings into one or two OrderOption
 * values.
 */
using System;
using System.ComponentModel;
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
using System.Collections.Generic;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("SimpleOrder",
		false,
		"LanviRa.Resources.Icons, Order",
		typeof(Icons),
		InternalNameVisible = false,
		CaptionProperties = "Attribute:Direction")]

	public class SimpleOrderNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IOrderOptionProvider
	{
		public override string InternalCaption
		{
			get
			{
				// Without an attribute reference the caption falls back to the plain label, so the
				// name lookup runs only when an attribute is set.
				if (Attribute != null)
					return string.Format("Simple Order (Att:{0}, Direction:{1})", Attribute.GetName(FormDesignerPart.Model), Direction);

				return "Simple Order";
			}
		}

		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("Attribute");
			}
			set
			{
				SetPropertyValue("Attribute", value);
			}
		}

		/// <summary>
		/// Both is the default, so a new node shows both captions and DefaultDirection.
		/// </summary>
		[DefaultValue(OrderDirection_Enum.Both)]
		[NodePropertyDefinition(NotNull = true)]
		public OrderDirection_Enum Direction
		{
			get
			{
				return GetPropertyValue<OrderDirection_Enum>("Direction");
			}
			set
			{
				SetPropertyValue("Direction", value);
			}
		}

		/// <summary>
		/// The resolver attributes send default values to GetDefaultValue, keyed by Attribute, and
		/// visibility to IsVisibleProperty, keyed by Direction. The string passed to
		/// GetPropertyValue must match the name those methods switch on.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		[BaseDesignerNodeVisibleResolver("Direction")]
		[NodePropertyDefinition(NotNull = true)]
		public string AscendingCaption
		{
			get
			{
				return GetPropertyValue<string>("AscendingCaption");
			}
			set
			{
				SetPropertyValue("AscendingCaption", value);
			}
		}

		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		[BaseDesignerNodeVisibleResolver("Direction")]
		[NodePropertyDefinition(NotNull = true)]
		public string DescendingCaption
		{
			get
			{
				return GetPropertyValue<string>("DescendingCaption");
			}
			set
			{
				SetPropertyValue("DescendingCaption", value);
			}
		}

		[DefaultValue(OrderDefaultDirection_Enum.Ascending)]
		[BaseDesignerNodeVisibleResolver("Direction")]
		[NodePropertyDefinition(NotNull = true)]
		public OrderDefaultDirection_Enum DefaultDirection
		{
			get
			{
				return GetPropertyValue<OrderDefaultDirection_Enum>("DefaultDirection");
			}
			set
			{
				SetPropertyValue("DefaultDirection", value);
			}
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Settings are read once and handed to the helper for the requested caption.
			var settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			switch (propertyName)
			{
				case "AscendingCaption":
				{
					return GetDefaultValueForAscendingCaption(out value, settings);
				}
				case "DescendingCaption":
				{
					return GetDefaultValueForDescendingCaption(out value, settings);
				}
				// Only the two caption properties have a default resolver, so any other name is
				// reported along with the node path.
				default:
					throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
			}
		}

		private bool GetDefaultValueForDescendingCaption(out object value, SDPanelDesignerSettings settings)
		{
			string caption = null;

			eDBType attType = (Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;

			// The attribute's type code selects one of four settings captions: one code gives the
			// numeric caption, three give the character caption, two give the date caption, and
			// every other code gives the other-type caption.
			switch (attType)
			{
				case (eDBType)4:
					caption = settings.NumericDescendingOrderCaption;
					break;
				case (eDBType)5:
				case (eDBType)8:
				case (eDBType)13:
					caption = settings.CharacterDescendingOrderCaption;
					break;
				case (eDBType)6:
				case (eDBType)12:
					caption = settings.DateDescendingOrderCaption;
					break;
				default:
					caption = settings.OtherTypeDescendingOrderCaption;
					break;
			}

			// The <AttDescription> placeholder in the chosen caption is replaced with the
			// attribute's description, so one template in the settings fits any attribute.
			value = caption.Replace("<AttDescription>", (Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Udm.Framework.Entity).Description);

			return true;
		}

		private bool GetDefaultValueForAscendingCaption(out object value, SDPanelDesignerSettings settings)
		{
			string caption = null;

			eDBType attType = (Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;

			switch (attType)
			{
				case (eDBType)4:
					caption = settings.NumericAscendingOrderCaption;
					break;
				case (eDBType)5:
				case (eDBType)8:
				case (eDBType)13:
					caption = settings.CharacterAscendingOrderCaption;
					break;
				case (eDBType)6:
				case (eDBType)12:
					caption = settings.DateAscendingOrderCaption;
					break;
				default:
					caption = settings.OtherTypeAscendingOrderCaption;
					break;
			}

			value = caption.Replace("<AttDescription>", (Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Udm.Framework.Entity).Description);

			return true;
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "AscendingCaption":
					// For example, Direction set to Ascending shows AscendingCaption and hides
					// DescendingCaption and DefaultDirection.
					return Direction == OrderDirection_Enum.Both || Direction == OrderDirection_Enum.Ascending;
				case "DescendingCaption":
					return Direction == OrderDirection_Enum.Both || Direction == OrderDirection_Enum.Descending;
				case "DefaultDirection":
					return Direction == OrderDirection_Enum.Both;
				default:
					throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
			}
		}

		/// <summary>
		/// As an iterator, this method reads Direction, DefaultDirection and the captions only
		/// while the caller enumerates, not at the call. A Direction outside the three cases yields
		/// nothing.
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
					// The default direction is listed first; any value other than Descending keeps
					// ascending first.
					if (DefaultDirection == OrderDefaultDirection_Enum.Descending)
					{
						yield return AddDescendingOrderToResult();
						yield return AddAscendingOrderToResult();
					}
					else
					{
						yield return AddAscendingOrderToResult();
						yield return AddDescendingOrderToResult();
					}
					break;
			}
		}

		private OrderOption AddDescendingOrderToResult()
		{
			Jalnora.Genexus.Common.Objects.Attribute att = Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
			// The tuple pairs the attribute with false for descending; the ascending helper passes
			// true.
			return new OrderOption(DescendingCaption, (att, false));
		}

		private OrderOption AddAscendingOrderToResult()
		{
			Jalnora.Genexus.Common.Objects.Attribute att = Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
			return new OrderOption(AscendingCaption, (att, true));
		}

		public override int GetHelpPageId()
		{
			return 21037;
		}
	}
}
