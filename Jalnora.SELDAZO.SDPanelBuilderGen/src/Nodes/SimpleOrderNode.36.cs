/*
 * A designer node for a sort order on one attribute. Through the base class's property storage it
 * keeps an attribute reference, a direction (ascending, descending or both), a caption for each
 * direction and a default direction. Caption defaults come from the panel designer settings,
 * chosen by the attribute's database type, with "<AttDescription>" replaced by the attribute's
 * description. Which captions are visible depends on Direction. The order-option provider turns
 * these values into one or two OrderOption entries, each pairing a caption with the attribute and
 * an ascending flag.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Properties;
using Jalnora.Common.Services;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using System.Collections.Generic;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Attribute = Jalnora.Genexus.Common.Objects.Attribute;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("SimpleOrder", false, "LanviRa.Resources.Icons, Order", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Attribute:Direction")]
	public class SimpleOrderNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IOrderOptionProvider
	{
		/// <summary>
		/// When an attribute is set, its name is resolved against the designer part's model, so the
		/// label reads like "Simple Order (Att:CustomerName, Direction:Both)". Without an attribute
		/// it is just "Simple Order".
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (Attribute != null)
				{
					return string.Format("Simple Order (Att:{0}, Direction:{1})", Attribute.GetName(this.FormDesignerPart.Model as KBObject.KBModel), Direction);
				}
				return "Simple Order";
			}
		}

		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Attribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute { get => GetPropertyValue<KBObjectReference>(); set { SetPropertyValue("Attribute", value); } }
		[NodePropertyDefinition(NotNull = true)]
		[DefaultValue(OrderDirection_Enum.Both)]
		public OrderDirection_Enum Direction { get => GetPropertyValue<OrderDirection_Enum>(); set { SetPropertyValue("Direction", value); } }

		/// <summary>
		/// GetDefaultValue and IsVisibleProperty below both handle this property by its name
		/// string. Renaming it without updating those switch cases makes them throw.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		[BaseDesignerNodeVisibleResolver("Direction")]
		public string AscendingCaption { get => GetPropertyValue<string>(); set { SetPropertyValue("AscendingCaption", value); } }
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		[BaseDesignerNodeVisibleResolver("Direction")]
		public string DescendingCaption { get => GetPropertyValue<string>(); set { SetPropertyValue("DescendingCaption", value); } }
		[DefaultValue(OrderDefaultDirection_Enum.Ascending)]
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Direction")]
		public OrderDefaultDirection_Enum DefaultDirection{ get => GetPropertyValue<OrderDefaultDirection_Enum>(); set { SetPropertyValue("DefaultDirection", value); } }

		/// <summary>
		/// The settings are read once and passed to the per-caption helper. Only the two caption
		/// names are handled. Any other name throws SDPanelDesignerException, formatted with that
		/// name and this node's path. Both handled cases return true.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			switch (propertyName)
			{
				case "AscendingCaption":
					return GetDefaultValueForAscendingCaption(out value, settings);
				case "DescendingCaption":
					return GetDefaultValueForDescendingCaption(out value, settings);
				default:
					throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
		}

		private bool GetDefaultValueForDescendingCaption(out object value, SDPanelDesignerSettings settings)
		{
			string defaultDescription = null;
			// The template is picked by the attribute's database type. NUMERIC has its own
			// template, DATE and DATETIME share one, and CHARACTER, LONGVARCHAR and VARCHAR share
			// another. Every other type falls through to the other-type template.
			switch (((Attribute.GetKBObject(this.FormDesignerPart.Model as KBObject.KBModel) as Attribute)).Type)
			{
				case eDBType.NUMERIC:
					defaultDescription = settings.NumericDescendingOrderCaption;
					break;
				case eDBType.DATE:
				case eDBType.DATETIME:
					defaultDescription = settings.DateDescendingOrderCaption;
					break;
				case eDBType.CHARACTER:
				case eDBType.LONGVARCHAR:
				case eDBType.VARCHAR:
					defaultDescription = settings.CharacterDescendingOrderCaption;
					break;
				default:
					defaultDescription = settings.OtherTypeDescendingOrderCaption;
					break;
			}
			// The attribute is resolved from the model again here. Replace substitutes every
			// occurrence of the placeholder. For example, a template "Sort by <AttDescription>"
			// and a description "Customer Name" give "Sort by Customer Name".
			value = defaultDescription.Replace("<AttDescription>", ((Attribute.GetKBObject(this.FormDesignerPart.Model as KBObject.KBModel) as Attribute)).Description);
			return true;
		}

		/// <summary>
		/// Mirrors the descending helper, but reads the ascending templates for each type group.
		/// </summary>
		private bool GetDefaultValueForAscendingCaption(out object value, SDPanelDesignerSettings settings)
		{
			string defaultDescription;
			switch (((Attribute.GetKBObject(this.FormDesignerPart.Model as KBObject.KBModel) as Attribute)).Type)
			{
				case eDBType.NUMERIC:
					defaultDescription = settings.NumericAscendingOrderCaption;
					break;
				case eDBType.DATE:
				case eDBType.DATETIME:
					defaultDescription = settings.DateAscendingOrderCaption;
					break;
				case eDBType.CHARACTER:
				case eDBType.LONGVARCHAR:
				case eDBType.VARCHAR:
					defaultDescription = settings.CharacterAscendingOrderCaption;
					break;
				default:
					defaultDescription = settings.OtherTypeAscendingOrderCaption;
					break;
			}
			value = defaultDescription.Replace("<AttDescription>", ((Attribute.GetKBObject(this.FormDesignerPart.Model as KBObject.KBModel) as Attribute)).Description);
			return true;
		}

		/// <summary>
		/// With Both, all three properties are visible. Ascending shows only AscendingCaption, and
		/// Descending shows only DescendingCaption. DefaultDirection appears only when both orders
		/// exist, since otherwise there is nothing to choose between. An unknown name throws, just
		/// as in GetDefaultValue.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "AscendingCaption":
					return Direction == OrderDirection_Enum.Ascending || Direction == OrderDirection_Enum.Both;
				case "DescendingCaption":
					return Direction == OrderDirection_Enum.Descending || Direction == OrderDirection_Enum.Both;
				case "DefaultDirection":
					return Direction == OrderDirection_Enum.Both;
				default:
					throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		#region IOrderOptionProvider Members

		/// <summary>
		/// This is a lazy iterator, so Direction and DefaultDirection are read when enumeration
		/// starts. With Both, two options are yielded and the default direction comes first. For
		/// example, Both with a Descending default yields descending, then ascending. A Direction
		/// value outside the three cases yields an empty sequence.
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

		/// <summary>
		/// The attribute is resolved on each call and paired with false, which marks descending.
		/// The option's caption is the current DescendingCaption value.
		/// </summary>
		private OrderOption AddDescendingOrderToResult()
		{
			Attribute attribute = Attribute.GetKBObject(this.FormDesignerPart.Model as KBObject.KBModel) as Attribute;
			return new OrderOption(DescendingCaption, new (Attribute, bool)[] { (attribute, false) });
		}

		private OrderOption AddAscendingOrderToResult()
		{
			// Same as the descending builder, but paired with true for ascending and captioned
			// with AscendingCaption.
			Attribute attribute = Attribute.GetKBObject(this.FormDesignerPart.Model as KBObject.KBModel) as Attribute;
			return new OrderOption(AscendingCaption, new (Attribute, bool)[] { (attribute, true) });
		}

		#endregion

		/// <summary>
		/// Returns a fixed help page identifier for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 21037;
		}
	}
}
