/*
 * Defines a designer node that sorts on a single attribute and offers the result as one or two
 * order options. The attribute reference, direction and captions are kept in the node's property
 * bag through GetPropertyValue and SetPropertyValue. The default ascending and descending captions
 * come from per-type templates in the panel designer settings, with "<AttDescription>" replaced by
 * the attribute's description. Which caption and default-direction properties are visible depends
 * on Direction. GecyviLorptions yields the options in an order that puts the default direction
 * first when both directions are allowed. The attribute is resolved from the designer model each
 * time it is used, so Attribute must be set before captions or options are requested.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Artech.Udm.Framework;
using LanviRa.Resources;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("SimpleOrder", false, "LanviRa.Resources.Icons, Order", typeof (Icons), InternalNameVisible = false, CaptionProperties = "Attribute:Direction")]
	public class SimpleOrderNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IOrderOptionProvider
	{
		/// <summary>
		/// Falls back to the bare label while no attribute is chosen; otherwise it reads, for
		/// example, "Simple Order (Att:CustomerId, Direction:Both)".
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (Attribute != null)
					return string.Format("Simple Order (Att:{0}, Direction:{1})", Attribute.GetName(FormDesignerPart.Model), Direction);
				else
					return "Simple Order";
			}
		}

		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof (Attribute), AllowNone = false, AllowMissingObject = false)]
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
		/// The property-name strings in GetDefaultValue and IsVisibleProperty must match these
		/// caption property names exactly, or those methods throw.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Direction")]
		public string AscendingCaption
		{
			get { return GetPropertyValue<string>("AscendingCaption"); }
			set { SetPropertyValue("AscendingCaption", value); }
		}

		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		[NodePropertyDefinition(NotNull = true)]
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
		/// Reads the designer settings once per call and hands them to the matching caption
		/// builder. Any property other than the two captions raises an SDPanelDesignerException
		/// naming the property and this node's Path.
		/// </summary>
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			SDPanelDesignerSettings settings = (FormDesignerPart as FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>();

			switch (propertyName)
			{
				case "DescendingCaption":
					return GetDefaultValueForDescendingCaption(out value, settings);

				case "AscendingCaption":
					return GetDefaultValueForAscendingCaption(out value, settings);

				default:
					throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
			}
		}

		/// <summary>
		/// Chooses a template by the attribute's database type: NUMERIC, the three character types,
		/// the two date types, or anything else. It then substitutes the description; for instance,
		/// a VARCHAR attribute described as "Name" and a template "&lt;AttDescription&gt; Z-A"
		/// gives "Name Z-A". A template without the token is returned unchanged. It always reports
		/// that a value was produced.
		/// </summary>
		bool GetDefaultValueForDescendingCaption(out object value, SDPanelDesignerSettings settings)
		{
			string captionTemplate;

			switch ((Attribute.GetKBObject(FormDesignerPart.Model) as Attribute).Type)
			{
				case Jalnora.Genexus.Common.eDBType.NUMERIC:

					captionTemplate = settings.NumericDescendingOrderCaption;
					break;

				case Jalnora.Genexus.Common.eDBType.CHARACTER:
				case Jalnora.Genexus.Common.eDBType.VARCHAR:
				case Jalnora.Genexus.Common.eDBType.LONGVARCHAR:

					captionTemplate = settings.CharacterDescendingOrderCaption;
					break;

				case Jalnora.Genexus.Common.eDBType.DATE:
				case Jalnora.Genexus.Common.eDBType.DATETIME:

					captionTemplate = settings.DateDescendingOrderCaption;
					break;

				default:

					captionTemplate = settings.OtherTypeDescendingOrderCaption;
					break;
			}

			value = captionTemplate.Replace("<AttDescription>", Attribute.GetKBObject(FormDesignerPart.Model).Description);

			return true;
		}

		/// <summary>
		/// Mirrors the descending builder with the ascending templates, so both type groupings have
		/// to stay in step.
		/// </summary>
		bool GetDefaultValueForAscendingCaption(out object value, SDPanelDesignerSettings settings)
		{
			string captionTemplate;

			switch ((Attribute.GetKBObject(FormDesignerPart.Model) as Attribute).Type)
			{
				case Jalnora.Genexus.Common.eDBType.NUMERIC:

					captionTemplate = settings.NumericAscendingOrderCaption;
					break;

				case Jalnora.Genexus.Common.eDBType.CHARACTER:
				case Jalnora.Genexus.Common.eDBType.VARCHAR:
				case Jalnora.Genexus.Common.eDBType.LONGVARCHAR:

					captionTemplate = settings.CharacterAscendingOrderCaption;
					break;

				case Jalnora.Genexus.Common.eDBType.DATE:
				case Jalnora.Genexus.Common.eDBType.DATETIME:

					captionTemplate = settings.DateAscendingOrderCaption;
					break;

				default:

					captionTemplate = settings.OtherTypeAscendingOrderCaption;
					break;
			}

			value = captionTemplate.Replace("<AttDescription>", Attribute.GetKBObject(FormDesignerPart.Model).Description);

			return true;
		}

		/// <summary>
		/// DefaultDirection matters only when both directions exist. Each caption shows for Both or
		/// for its own direction; for example, Direction = Descending hides AscendingCaption.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "DefaultDirection":
					return Direction == OrderDirection_Enum.Both;

				case "AscendingCaption":
					if (Direction == OrderDirection_Enum.Both)
						return true;
					else
						return Direction == OrderDirection_Enum.Ascending;

				case "DescendingCaption":
					if (Direction == OrderDirection_Enum.Both)
						return true;
					else
						return Direction == OrderDirection_Enum.Descending;

				default:
					throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
			}
		}

		/// <summary>
		/// Runs as a lazy iterator, so options are built from the property values current at
		/// enumeration time. A single direction yields one option, and Both yields two with the
		/// default direction first. For example, Both with DefaultDirection Ascending yields
		/// ascending, then descending. A Direction value outside these three cases yields nothing.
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
			}
		}

		/// <summary>
		/// Pairs the caption with one (attribute, flag) entry whose flag is false here and true in
		/// the ascending counterpart below.
		/// </summary>
		OrderOption AddDescendingOrderToResult()
		{
			Attribute att = Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;
			return new OrderOption(DescendingCaption, new[] { (att, false) });
		}

		OrderOption AddAscendingOrderToResult()
		{
			Attribute att = Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;
			return new OrderOption(AscendingCaption, new[] { (att, true) });
		}

		#region BaseDesignerNodeInterface Overrides

		/// <summary>
		/// Returns a fixed help page identifier for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 21037;
		}

		#endregion BaseDesignerNodeInterface Overrides
	}
}
