/*
 * Defines a designer node that orders a panel by one attribute. It holds the attribute, which
 * directions are offered, a caption for each direction and the default direction. When a caption
 * is unset, it is taken from the designer settings, chosen by the attribute's database type, with
 * "<AttDescription>" replaced by the attribute's description. Direction decides which caption and
 * default-direction properties are shown. As an order option provider, the node yields one or two
 * options, each pairing a caption with the attribute and an ascending flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.Common.Properties;
using LanviRa.Resources;
using Attribute = Jalnora.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("SimpleOrder", false, "Order", InternalNameVisible = false, CaptionProperties = "Attribute:Direction")]
	public class SimpleOrderNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IOrderOptionProvider
	{
		public override string InternalCaption
		{
			get
			{
				// With no attribute chosen, a plain label is shown; otherwise Direction prints its
				// enum name, e.g. "Simple Order (Att:X, Direction:Both)".
				if (Attribute != null)
				{
					return string.Format("Simple Order (Att:{0}, Direction:{1})", Attribute.GetName(FormDesignerPart.Model), Direction);
				}
				return "Simple Order";
			}
		}

		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowMissingObject = false, AllowNone = false)]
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

		[NodePropertyDefinition(NotNull = true)]
		[DefaultValue(OrderDirection_Enum.Both)]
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
		/// IsVisibleProperty decides whether this is shown, from Direction, and GetDefaultValue
		/// supplies its text, from the attribute's type and description.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Direction")]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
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

		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Direction")]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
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

		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Direction")]
		[DefaultValue(OrderDefaultDirection_Enum.Ascending)]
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

		/// <summary>
		/// Only the two caption properties have computed defaults; any other name throws with the
		/// property name and this node's Path. The settings are read before the switch, so
		/// FormDesignerPart must be the ObjectDesigner form part or the cast fails.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			SDPanelDesignerSettings settings = ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>();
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
			string result = null;
			// Character-like types (CHARACTER, VARCHAR, LONGVARCHAR) share one caption, DATE and
			// DATETIME share another, and any type not listed falls to the OtherType caption; e.g.
			// a VARCHAR attribute uses CharacterDescendingOrderCaption.
			switch ((Attribute.GetKBObject(FormDesignerPart.Model) as Attribute).Type)
			{
				case eDBType.NUMERIC:
					result = settings.NumericDescendingOrderCaption;
					break;
				case eDBType.CHARACTER:
				case eDBType.VARCHAR:
				case eDBType.LONGVARCHAR:
					result = settings.CharacterDescendingOrderCaption;
					break;
				case eDBType.DATE:
				case eDBType.DATETIME:
					result = settings.DateDescendingOrderCaption;
					break;
				default:
					result = settings.OtherTypeDescendingOrderCaption;
					break;
			}
			// Every occurrence of the placeholder is replaced; e.g. a setting "<AttDescription>
			// (Z-A)" with description "Name" gives "Name (Z-A)".
			value = result.Replace("<AttDescription>", (Attribute.GetKBObject(FormDesignerPart.Model) as Attribute).Description);
			return true;
		}

		/// <summary>
		/// Mirrors the descending resolver, reading the ascending setting for each type group.
		/// </summary>
		private bool GetDefaultValueForAscendingCaption(out object value, SDPanelDesignerSettings settings)
		{
			string result = null;
			switch ((Attribute.GetKBObject(FormDesignerPart.Model) as Attribute).Type)
			{
				case eDBType.NUMERIC:
					result = settings.NumericAscendingOrderCaption;
					break;
				case eDBType.CHARACTER:
				case eDBType.VARCHAR:
				case eDBType.LONGVARCHAR:
					result = settings.CharacterAscendingOrderCaption;
					break;
				case eDBType.DATE:
				case eDBType.DATETIME:
					result = settings.DateAscendingOrderCaption;
					break;
				default:
					result = settings.OtherTypeAscendingOrderCaption;
					break;
			}
			value = result.Replace("<AttDescription>", (Attribute.GetKBObject(FormDesignerPart.Model) as Attribute).Description);
			return true;
		}

		/// <summary>
		/// Example: with Direction Ascending, only AscendingCaption is visible; DefaultDirection
		/// only matters, and is only shown, when both directions are offered. Unknown names throw.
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

		/// <summary>
		/// This is an iterator, so Direction, DefaultDirection and the captions are read when the
		/// sequence is enumerated, not when it is requested. With Both, the default direction comes
		/// first: Descending yields descending then ascending, any other default yields ascending
		/// first. A Direction outside the three cases yields nothing.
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
				default:
					break;
			}
		}

		/// <summary>
		/// The flag false marks descending order, as opposed to true in the ascending builder; the
		/// caption is the property's current value, whether set or resolved as a default.
		/// </summary>
		private OrderOption AddDescendingOrderToResult()
		{
			global::Jalnora.Genexus.Common.Objects.Attribute description = Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;
			return new OrderOption(DescendingCaption, new (Attribute, bool)[] { (description, false) });
		}

		private OrderOption AddAscendingOrderToResult()
		{
			global::Jalnora.Genexus.Common.Objects.Attribute description = Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;
			return new OrderOption(AscendingCaption, new (Attribute, bool)[] { (description, true) });
		}

		/// <summary>
		/// Returns a fixed help page id for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 21037;
		}
	}
}
