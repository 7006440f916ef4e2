/*
 * A panel designer node describing a sort on one attribute, with a direction of ascending,
 * descending or both, a caption for each direction, and a default direction used when both are
 * offered. Default captions come from the designer settings, picked by the attribute's database
 * type, with "<AttDescription>" replaced by the attribute's description. Which caption and
 * default-direction properties are visible depends on Direction. As an order option provider it
 * yields one or two options, and for Both the default direction comes first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Core.UI.UDM.Framework;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Artech.Udm.Framework;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("SimpleOrder", false, "LanviRa.Resources.Icons, Order", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Attribute:Direction")]
	public class SimpleOrderNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IOrderOptionProvider
	{
		public override string InternalCaption
		{
			get
			{
				// The attribute is shown by its model name, for example "Simple Order (Att:Price,
				// Direction:Both)". With no attribute set, only the plain title is returned.
				return Attribute != null ? string.Format("Simple Order (Att:{0}, Direction:{1})", ((IBaseDesignerNode)this).FormDesignerPart.Model.GetName(Attribute), Direction) : "Simple Order";
			}
		}

		/// <summary>
		/// <para>Gets or sets the property value 'Attribute'.</para>
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Attribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute
		{
			get
			{
				// Values live in the node's property bag under a string key that must match the
				// property name, or reads and writes would go to a different entry.
				return GetPropertyValue<KBObjectReference>("Attribute");
			}
			set
			{
				SetPropertyValue("Attribute", value);
			}
		}

		/// <summary>
		/// <para>Gets or sets the property value 'Direction'.</para>
		/// </summary>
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
		/// <para>Gets or sets the property value 'AscendingCaption'.</para>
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

		/// <summary>
		/// <para>Gets or sets the property value 'DescendingCaption'.</para>
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		[BaseDesignerNodeVisibleResolver("Direction")]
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

		/// <summary>
		/// <para>Gets or sets the property value 'DefaultDirection'.</para>
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[DefaultValue(OrderDefaultDirection_Enum.Ascending)]
		[BaseDesignerNodeVisibleResolver("Direction")]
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
		/// Settings are fetched on every call, so a change in the designer settings shows up in
		/// later defaults. Only the two caption properties carry the default resolver attribute,
		/// and any other name throws, naming the property and this node's path.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			var settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			switch (propertyName)
			{
				case "AscendingCaption":
					return GetDefaultValueForAscendingCaption(out value, settings);
				case "DescendingCaption":
					return GetDefaultValueForDescendingCaption(out value, settings);
				default:

					throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
			}
		}

		private bool GetDefaultValueForDescendingCaption(out object value, SDPanelDesignerSettings settings)
		{
			string order = null;
			// The attribute's type picks the template group: the three character types share one
			// caption, date and datetime share another, numeric has its own, and every other type
			// uses the fallback.
			switch (((Attribute)Attribute.GetKBObject(((IBaseDesignerNode)this).FormDesignerPart.Model)).Type)
			{
				case eDBType.CHARACTER:
				case eDBType.VARCHAR:
				case eDBType.LONGVARCHAR:
					order = settings.CharacterDescendingOrderCaption;
					break;
				case eDBType.NUMERIC:
					order = settings.NumericDescendingOrderCaption;
					break;
				case eDBType.DATETIME:
				case eDBType.DATE:
					order = settings.DateDescendingOrderCaption;
					break;
				default:
					order = settings.OtherTypeDescendingOrderCaption;
					break;
			}

			// Every occurrence of the placeholder is replaced, and a template without it is
			// returned unchanged. Returning true makes the computed text the property's default.
			value = order.Replace("<AttDescription>", Attribute.GetKBObject(((IBaseDesignerNode)this).FormDesignerPart.Model).Description);
			return true;
		}

		private bool GetDefaultValueForAscendingCaption(out object value, SDPanelDesignerSettings settings)
		{
			string order = null;

			// Same type grouping as the descending case, but using the ascending templates, so
			// both captions of a node come from the same group.
			switch (((Attribute)Attribute.GetKBObject(((IBaseDesignerNode)this).FormDesignerPart.Model)).Type)
			{
				case eDBType.CHARACTER:
				case eDBType.VARCHAR:
				case eDBType.LONGVARCHAR:
					order = settings.CharacterAscendingOrderCaption;
					break;
				case eDBType.NUMERIC:
					order = settings.NumericAscendingOrderCaption;
					break;

				case eDBType.DATETIME:
				case eDBType.DATE:
					order = settings.DateAscendingOrderCaption;
					break;
				default:
					order = settings.OtherTypeAscendingOrderCaption;
					break;
			}

			value = order.Replace("<AttDescription>", Attribute.GetKBObject(((IBaseDesignerNode)this).FormDesignerPart.Model).Description);
			return true;
		}

		/// <summary>
		/// Serves the properties that carry the visible resolver attribute. For example, with
		/// Direction set to Ascending only AscendingCaption is visible, and DescendingCaption and
		/// DefaultDirection are hidden.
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
				default:
					throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
			}
		}

		/// <summary>
		/// An iterator, so options are built only when enumerated, and captions and the attribute
		/// are read at that time. With Both and DefaultDirection set to Descending, the order is
		/// descending then ascending. A Direction outside the three cases yields nothing.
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
			}
		}

		private OrderOption AddDescendingOrderToResult()
		{
			// The "as" cast gives null when the reference does not resolve to an Attribute, and
			// that null goes into the option unchanged.
			var att = Attribute.GetKBObject(((IBaseDesignerNode)this).FormDesignerPart.Model) as Attribute;
			// The false flag in the pair marks this option as descending, paired with the node's
			// descending caption.
			return new OrderOption(DescendingCaption, (att, false));
		}

		private OrderOption AddAscendingOrderToResult()
		{
			var att = Attribute.GetKBObject(((IBaseDesignerNode)this).FormDesignerPart.Model) as Attribute;
			// The true flag marks ascending, mirroring the descending builder above.
			return new OrderOption(AscendingCaption, (att, true));
		}

		public override int GetHelpPageId()
		{
			// A fixed help page number for this node type.
			return 21037;
		}
	}
}
