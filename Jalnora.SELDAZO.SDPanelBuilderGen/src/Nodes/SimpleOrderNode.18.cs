/*
 * A designer node that defines a sort order on one attribute: which attribute, which directions
 * are offered, the caption for each direction, and which direction comes first. Default caption
 * text comes from the designer settings, picked by the attribute's data type, with the attribute's
 * description put in place of a placeholder. Whether the caption and default-direction properties
 * are shown depends on Direction. The order-option provider yields one or two options on the same
 * attribute, with the ascending flag set to true or false, in the order DefaultDirection picks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("SimpleOrder", false, "LanviRa.Resources.Icons, Order", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Attribute:Direction")]
	public class SimpleOrderNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IOrderOptionProvider
	{
		/// <summary>
		/// Falls back to a bare label while no attribute is set, so the attribute name is only
		/// resolved against the model once a reference exists.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (Attribute != null)
					return String.Format("Simple Order (Att:{0}, Direction:{1})", Attribute.GetName(FormDesignerPart.Model), Direction);
				return "Simple Order";
			}
		}
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { SetPropertyValue("Attribute", value); }
		}
		[NodePropertyDefinition(NotNull = true)]
		[DefaultValue(OrderDirection_Enum.Both)]
		public OrderDirection_Enum Direction
		{
			get { return GetPropertyValue<OrderDirection_Enum>("Direction"); }
			set { SetPropertyValue("Direction", value); }
		}
		/// <summary>
		/// Default text is supplied by GetDefaultValue and visibility by IsVisibleProperty below.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Direction")]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		public string AscendingCaption
		{
			get { return GetPropertyValue<string>("AscendingCaption"); }
			set { SetPropertyValue("AscendingCaption", value); }
		}
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		[BaseDesignerNodeVisibleResolver("Direction")]
		public string DescendingCaption
		{
			get { return GetPropertyValue<string>("DescendingCaption"); }
			set { SetPropertyValue("DescendingCaption", value); }
		}
		[NodePropertyDefinition(NotNull = true)]
		[DefaultValue(OrderDefaultDirection_Enum.Ascending)]
		[BaseDesignerNodeVisibleResolver("Direction")]
		public OrderDefaultDirection_Enum DefaultDirection
		{
			get { return GetPropertyValue<OrderDefaultDirection_Enum>("DefaultDirection"); }
			set { SetPropertyValue("DefaultDirection", value); }
		}
		/// <summary>
		/// Settings are read once per call and handed to the caption builder. Only the two caption
		/// properties have defaults here. Any other property name throws SDPanelDesignerException,
		/// carrying the name and this node's Path, instead of returning false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			switch (propertyName)
			{
				case "AscendingCaption":
					return GetDefaultValueForAscendingCaption(out value, settings);
				case "DescendingCaption":
					return GetDefaultValueForDescendingCaption(out value, settings);
				default:
					throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
			}
		}

		/// <summary>
		/// The template is chosen by attribute type: DATE and DATETIME share one, NUMERIC has its
		/// own, CHARACTER, VARCHAR and LONGVARCHAR share one, and every other type uses the
		/// other-type template.
		/// </summary>
		private bool GetDefaultValueForDescendingCaption(out object value, SDPanelDesignerSettings settings)
		{
			string type;
			switch ((Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type)
			{
				case eDBType.DATE:
				case eDBType.DATETIME:
					type = settings.DateDescendingOrderCaption;
					break;
				case eDBType.NUMERIC:
					type = settings.NumericDescendingOrderCaption;
					break;
				case eDBType.CHARACTER:
				case eDBType.VARCHAR:
				case eDBType.LONGVARCHAR:
					type = settings.CharacterDescendingOrderCaption;
					break;
				default:
					type = settings.OtherTypeDescendingOrderCaption;
					break;
			}

			// Replace swaps every "<AttDescription>" token. For example, a template
			// "<AttDescription> (newest)" with description "Invoice Date" gives "Invoice Date
			// (newest)". A template without the token is returned unchanged.
			value = type.Replace("<AttDescription>", Attribute.GetKBObject(FormDesignerPart.Model).Description);
			return true;
		}

		/// <summary>
		/// Mirrors the descending builder, but reads the ascending templates from the settings.
		/// </summary>
		private bool GetDefaultValueForAscendingCaption(out object value, SDPanelDesignerSettings settings)
		{
			string type;
			switch ((Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type)
			{
				case eDBType.DATE:
				case eDBType.DATETIME:
					type = settings.DateAscendingOrderCaption;
					break;
				case eDBType.NUMERIC:
					type = settings.NumericAscendingOrderCaption;
					break;
				case eDBType.CHARACTER:
				case eDBType.VARCHAR:
				case eDBType.LONGVARCHAR:
					type = settings.CharacterAscendingOrderCaption;
					break;
				default:
					type = settings.OtherTypeAscendingOrderCaption;
					break;
			}

			value = type.Replace("<AttDescription>", Attribute.GetKBObject(FormDesignerPart.Model).Description);
			return true;
		}
		/// <summary>
		/// Each caption is shown when Direction is Both or matches its own direction.
		/// DefaultDirection only decides ordering when both directions are offered, so it is shown
		/// only for Both. Any other property name throws.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "AscendingCaption":
					if (Direction == OrderDirection_Enum.Both) return true;
					return Direction == OrderDirection_Enum.Ascending;
				case "DescendingCaption":
					if (Direction == OrderDirection_Enum.Both) return true;
					return Direction == OrderDirection_Enum.Descending;
				case "DefaultDirection":
					return Direction == OrderDirection_Enum.Both;
				default:
					throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
			}
		}
		/// <summary>
		/// An iterator, so options are built lazily when enumerated and read the current property
		/// values at that time. Yield order follows DefaultDirection: with Both and a Descending
		/// default, the descending option comes first and the ascending option second. A Direction
		/// value outside the three handled cases yields nothing.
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
		/// Builds a one-column order whose flag is false, meaning descending, labelled with the
		/// current DescendingCaption value.
		/// </summary>
		private OrderOption AddDescendingOrderToResult()
		{
			Jalnora.Genexus.Common.Objects.Attribute att = Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
			return new OrderOption(DescendingCaption, new (Jalnora.Genexus.Common.Objects.Attribute, bool)[] { (att, false) });
		}

		/// <summary>
		/// Same as the descending builder, but the flag is true and the label is AscendingCaption.
		/// </summary>
		private OrderOption AddAscendingOrderToResult()
		{
			Jalnora.Genexus.Common.Objects.Attribute att = Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
			return new OrderOption(AscendingCaption, new (Jalnora.Genexus.Common.Objects.Attribute, bool)[] { (att, true) });
		}

		public override int GetHelpPageId()
		{
			return 21037;
		}

	}
}
