/*
 * Defines a designer node for sorting on a single attribute. It stores the attribute reference,
 * the allowed direction or directions, a caption for each direction and which direction comes
 * first, all kept by name in the base node's property bag. When a caption is unset,
 * GetDefaultValue builds it from a panel designer settings template chosen by the attribute's
 * database type. IsVisibleProperty hides settings that Direction makes irrelevant. The order
 * option provider turns the node into one or two OrderOption entries in the chosen sequence.
 */
using System.Collections.Generic;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("SimpleOrder", false, "LanviRa.Resources.Icons, Order", typeof(Icons), InternalNameVisible = false, CaptionProperties="Attribute:Direction")]
	public class SimpleOrderNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IOrderOptionProvider
	{
		/// <summary>
		/// Shows a fixed label until an attribute is chosen. After that it shows the attribute
		/// name, resolved against the designer model, and the direction, for example "Simple Order
		/// (Att:Price, Direction:Both)".
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				return (Attribute == null) ? "Simple Order" : string.Format("Simple Order (Att:{0}, Direction:{1})", Attribute.GetName(FormDesignerPart.Model), Direction);
			}
		}

		/// <summary>
		/// The reference must point to an Attribute object that exists, and it cannot be left as
		/// none.
		/// </summary>
		[KBObjectReferenceSettings(typeof(Attribute), AllowMissingObject = false, AllowNone = false)]
		[NodePropertyDefinition(NotNull = true)]
		public KBObjectReference Attribute
		{
			get
			{
				return base.GetPropertyValue<KBObjectReference>("Attribute");
			}
			set
			{
				this.SetPropertyValue("Attribute", value);
			}
		}

		/// <summary>
		/// IsVisibleProperty decides whether this is shown, based on Direction. When it is unset,
		/// GetDefaultValue derives it from Attribute.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Direction")]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		public string AscendingCaption
		{
			get
			{
				return base.GetPropertyValue<string>("AscendingCaption");
			}
			set
			{
				this.SetPropertyValue("AscendingCaption", value);
			}
		}

		/// <summary>
		/// Both is the default, so a new node offers both sort directions.
		/// </summary>
		[System.ComponentModel.DefaultValue(OrderDirection_Enum.Both)]
		[NodePropertyDefinition(NotNull = true)]
		public OrderDirection_Enum Direction
		{
			get
			{
				return base.GetPropertyValue<OrderDirection_Enum>("Direction");
			}
			set
			{
				this.SetPropertyValue("Direction", value);
			}
		}

		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Direction")]
		public string DescendingCaption
		{
			get
			{
				return base.GetPropertyValue<string>("DescendingCaption");
			}
			set
			{
				this.SetPropertyValue("DescendingCaption", value);
			}
		}

		/// <summary>
		/// Read only when Direction is Both, where it decides which of the two options is yielded
		/// first.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[System.ComponentModel.DefaultValue(OrderDefaultDirection_Enum.Ascending)]
		[BaseDesignerNodeVisibleResolver("Direction")]
		public OrderDefaultDirection_Enum DefaultDirection
		{
			get
			{
				return base.GetPropertyValue<OrderDefaultDirection_Enum>("DefaultDirection");
			}
			set
			{
				this.SetPropertyValue("DefaultDirection", value);
			}
		}

		/// <summary>
		/// Only the two caption properties have a default resolver, and any other name throws. The
		/// settings are fetched before the name check, so they are read even for a name that is
		/// about to be rejected.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			SDPanelDesignerSettings sDPanelDesignerSettings = null;
			sDPanelDesignerSettings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			if (!string.Equals(propertyName, "AscendingCaption") && !string.Equals(propertyName, "DescendingCaption"))
			{
				throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, base.Path));
			}

			if (string.Equals(propertyName, "AscendingCaption"))
			{
				return GetDefaultValueForAscendingCaption(out value, sDPanelDesignerSettings);
			}
			return GetDefaultValueForDescendingCaption(out value, sDPanelDesignerSettings);
		}

		/// <summary>
		/// Picks a settings template by the attribute's data type: NUMERIC; CHARACTER, VARCHAR or
		/// LONGVARCHAR; DATE or DATETIME; otherwise the other-type template. It then replaces the
		/// &lt;AttDescription&gt; placeholder with the attribute's description. For example, a
		/// template "&lt;AttDescription&gt; (Z-A)" on an attribute described "Name" gives "Name
		/// (Z-A)".
		/// </summary>
		private bool GetDefaultValueForDescendingCaption(out object value, SDPanelDesignerSettings settings)
		{
			string text = null;
			eDBType _eDBType = default(eDBType);
			if (Attribute != null)
			{
				_eDBType = (Attribute.GetKBObject(FormDesignerPart.Model) as Attribute).Type;
				switch (_eDBType)
				{
					default:
					text = settings.OtherTypeDescendingOrderCaption;
					break;
					case eDBType.NUMERIC:
					text = settings.NumericDescendingOrderCaption;
					break;
					case eDBType.CHARACTER:
					case eDBType.VARCHAR:
					case eDBType.LONGVARCHAR:
					text = settings.CharacterDescendingOrderCaption;
					break;
					case eDBType.DATE:
					case eDBType.DATETIME:
					text = settings.DateDescendingOrderCaption;
					break;
				}
			}
			// With no attribute there is nothing to describe, so it reports that no default
			// applies and returns a null value.
			if (Attribute == null)
			{
				value = null;
				return false;
			}
			value = text.Replace("<AttDescription>", Attribute.GetKBObject(FormDesignerPart.Model).Description);
			return true;
		}

		/// <summary>
		/// Mirrors the descending version, using the ascending templates from the same settings.
		/// </summary>
		private bool GetDefaultValueForAscendingCaption(out object value, SDPanelDesignerSettings settings)
		{
			string text = null;
			eDBType _eDBType = default(eDBType);
			if (Attribute != null)
			{
				_eDBType = (Attribute.GetKBObject(FormDesignerPart.Model) as Attribute).Type;
				switch (_eDBType)
				{
					default:
					text = settings.OtherTypeAscendingOrderCaption;
					break;
					case eDBType.NUMERIC:
					text = settings.NumericAscendingOrderCaption;
					break;
					case eDBType.CHARACTER:
					case eDBType.VARCHAR:
					case eDBType.LONGVARCHAR:
					text = settings.CharacterAscendingOrderCaption;
					break;
					case eDBType.DATE:
					case eDBType.DATETIME:
					text = settings.DateAscendingOrderCaption;
					break;
				}
			}
			if (Attribute == null)
			{
				value = null;
				return false;
			}
			value = text.Replace("<AttDescription>", Attribute.GetKBObject(FormDesignerPart.Model).Description);
			return true;
		}

		/// <summary>
		/// A caption is visible when Direction is Both or equals that caption's direction.
		/// DefaultDirection is visible only for Both. For example, Direction set to Descending
		/// hides both AscendingCaption and DefaultDirection. Unknown property names throw.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (string.Equals(propertyName, "AscendingCaption"))
			{
				if (Direction != OrderDirection_Enum.Both)
				{
					return Direction == OrderDirection_Enum.Ascending;
				}
				return true;
			}
			if (string.Equals(propertyName, "DescendingCaption"))
			{
				if (Direction != OrderDirection_Enum.Both)
				{
					return Direction == OrderDirection_Enum.Descending;
				}
				return true;
			}
			if (string.Equals(propertyName, "DefaultDirection"))
			{
				return Direction == OrderDirection_Enum.Both;
			}
			throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, base.Path));
		}

		/// <summary>
		/// Yields options lazily. With Both, DefaultDirection sets the order, so Both with
		/// Descending yields the descending option and then the ascending one. Any other Direction
		/// yields a single option.
		/// </summary>
		IEnumerable<OrderOption> IOrderOptionProvider.GecyviLorptions()
		{
			switch (Direction)
			{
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
					break;
			}
		}

		/// <summary>
		/// Builds a one-key order option whose flag is false, which marks the descending direction.
		/// The caption is read when the option is built.
		/// </summary>
		private OrderOption AddDescendingOrderToResult()
		{
			Attribute attribute = Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;
			return new OrderOption(DescendingCaption, new (Attribute, bool)[1]
			{
				(attribute, false)
			});
		}

		/// <summary>
		/// Same as the descending builder, but with the flag set to true for ascending order.
		/// </summary>
		private OrderOption AddAscendingOrderToResult()
		{
			Attribute attribute = Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;
			return new OrderOption(AscendingCaption, new (Attribute, bool)[1]
			{
				(attribute, true)
			});
		}

		/// <summary>
		/// Fixed help page identifier returned for every node of this type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 21037;
		}
	}
}
