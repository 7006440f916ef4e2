/*
 * Models one sort-order entry for a single attribute inside a panel designer, keeping its values
 * in the node's property bag through GetPropertyValue and SetPropertyValue. Direction drives both
 * which caption properties are shown (IsVisibleProperty) and which order options are produced
 * (GecyviLorptions). Missing captions are filled by GetDefaultValue, which chooses a caption
 * template from the designer settings by the attribute's database type and puts the attribute's
 * description in place of the <AttDescription> token. Each produced option pairs a caption with
 * the resolved attribute and a flag that is true for ascending.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using LanviRa.Resources;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("SimpleOrder", false, "LanviRa.Resources.Icons, Order", typeof (Icons), InternalNameVisible = false, CaptionProperties = "Attribute:Direction")]
	public class SimpleOrderNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IOrderOptionProvider
	{
		/// <summary>
		/// With no attribute set, a bare label is shown; otherwise it reads like "Simple Order
		/// (Att:CustomerName, Direction:Both)".
		/// </summary>
		public override string InternalCaption
		{
			get { return Attribute == null ? "Simple Order" : string.Format("Simple Order (Att:{0}, Direction:{1})", Attribute.GetName(FormDesignerPart.Model), Direction); }
		}

		/// <summary>
		/// The attribute is required and must resolve to an existing attribute object, because the
		/// caption defaults and the option builders all dereference it.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Attribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute { get { return GetPropertyValue<KBObjectReference>("Attribute"); } set { SetPropertyValue("Attribute", value); } }

		/// <summary>
		/// Defaults to Both, so a new node shows both captions and DefaultDirection, and yields two
		/// options.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[DefaultValue(OrderDirection_Enum.Both)]
		public OrderDirection_Enum Direction { get { return GetPropertyValue<OrderDirection_Enum>("Direction"); }
			set { SetPropertyValue("Direction", value); }
		}

		/// <summary>
		/// The resolver attributes route this property's visibility to IsVisibleProperty and its
		/// default value to GetDefaultValue below.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Direction")]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		[NodePropertyDefinition(NotNull = true)]
		public string AscendingCaption { get { return GetPropertyValue<String>("AscendingCaption"); } set { SetPropertyValue("AscendingCaption", value); } }

		[BaseDesignerNodeVisibleResolver("Direction")]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		[NodePropertyDefinition(NotNull = true)]
		public string DescendingCaption { get { return GetPropertyValue<String>("DescendingCaption"); } set { SetPropertyValue("DescendingCaption", value); } }

		/// <summary>
		/// Unlike the captions, this default is a fixed constant, and the property is only visible
		/// while Direction is Both.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Direction")]
		[NodePropertyDefinition(NotNull = true)]
		[DefaultValue(OrderDefaultDirection_Enum.Ascending)]
		public OrderDefaultDirection_Enum DefaultDirection
		{
			get { return GetPropertyValue<OrderDefaultDirection_Enum>("DefaultDirection"); }
			set { SetPropertyValue("DefaultDirection", value); }
		}
		/// <summary>
		/// Settings are read again on every call, so edits to the designer settings show up in
		/// later defaults; a property name other than the two captions throws rather than returning
		/// false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();

			if (propertyName == "DescendingCaption") return GetDefaultValueForDescendingCaption(out value, settings);
			if (propertyName == "AscendingCaption") return GetDefaultValueForAscendingCaption(out value, settings);
			throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		private bool GetDefaultValueForDescendingCaption(out object value, SDPanelDesignerSettings settings)
		{
			string text;
			// Numeric, the three character kinds and the two date kinds each get their own
			// template, and every other type falls back to the "other type" caption; the cast
			// assumes the reference resolves to an Attribute.
			switch (((Attribute)Attribute.GetKBObject(FormDesignerPart.Model)).Type)
			{
				case Jalnora.Genexus.Common.eDBType.NUMERIC:
					text = settings.NumericDescendingOrderCaption;
					break;
				case Jalnora.Genexus.Common.eDBType.CHARACTER:
				case Jalnora.Genexus.Common.eDBType.VARCHAR:
				case Jalnora.Genexus.Common.eDBType.LONGVARCHAR:
					text = settings.CharacterDescendingOrderCaption;
					break;
				case Jalnora.Genexus.Common.eDBType.DATE:
				case Jalnora.Genexus.Common.eDBType.DATETIME:
					text = settings.DateDescendingOrderCaption;
					break;
				default:
					text = settings.OtherTypeDescendingOrderCaption;
					break;
			}
			// Every occurrence of the token is replaced, so a template "<AttDescription> (Z-A)"
			// with description "Customer Name" gives "Customer Name (Z-A)".
			value = text.Replace("<AttDescription>", ((Jalnora.Genexus.Common.Objects.Attribute)Attribute.GetKBObject(FormDesignerPart.Model)).Description);
			// The method always reports that a default was found.
			return true;
		}

		/// <summary>
		/// Mirrors the descending resolver, reading the ascending templates instead.
		/// </summary>
		private bool GetDefaultValueForAscendingCaption(out object value, SDPanelDesignerSettings settings)
		{
			string text;
			switch (((Attribute)Attribute.GetKBObject(FormDesignerPart.Model)).Type)
			{
				case Jalnora.Genexus.Common.eDBType.NUMERIC:
					text = settings.NumericAscendingOrderCaption;
					break;
				case Jalnora.Genexus.Common.eDBType.CHARACTER:
				case Jalnora.Genexus.Common.eDBType.VARCHAR:
				case Jalnora.Genexus.Common.eDBType.LONGVARCHAR:
					text = settings.CharacterAscendingOrderCaption;
					break;
				case Jalnora.Genexus.Common.eDBType.DATE:
				case Jalnora.Genexus.Common.eDBType.DATETIME:
					text = settings.DateAscendingOrderCaption;
					break;
				default:
					text = settings.OtherTypeAscendingOrderCaption;
					break;
			}
			value = text.Replace("<AttDescription>", ((Jalnora.Genexus.Common.Objects.Attribute)Attribute.GetKBObject(FormDesignerPart.Model)).Description);
			return true;
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// With Direction set to Ascending, this caption and DefaultDirection are hidden and
			// only AscendingCaption stays visible.
			if (propertyName == "DescendingCaption") return Direction == OrderDirection_Enum.Both || Direction == OrderDirection_Enum.Descending;
			if (propertyName == "AscendingCaption") return Direction == OrderDirection_Enum.Both || Direction == OrderDirection_Enum.Ascending;
			// DefaultDirection only matters when both directions are allowed, matching its use in
			// GecyviLorptions.
			if (propertyName == "DefaultDirection") return Direction == OrderDirection_Enum.Both;
			// Unknown property names are treated as an error, not as visible or hidden.
			throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		/// <summary>
		/// Yields one option per allowed direction: Both contributes the DefaultDirection side
		/// first, then the other. An enum value outside the three cases
		/// yields nothing.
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
					// With Both and DefaultDirection Descending, the descending option comes first
					// and the ascending option second.
					if (DefaultDirection == OrderDefaultDirection_Enum.Ascending) { yield return AddAscendingOrderToResult(); yield return AddDescendingOrderToResult(); }
					else { yield return AddDescendingOrderToResult(); yield return AddAscendingOrderToResult(); }
					break;
			}

			yield break;
		}

		private OrderOption AddDescendingOrderToResult()
		{
			// The as-cast yields null if the reference resolves to something other than an
			// Attribute, and that null is stored in the option as is.
			var att = Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;
			// False in the tuple marks this option as descending.
			return new OrderOption(DescendingCaption, new ValueTuple<Attribute, bool>(att, false));
		}

		private OrderOption AddAscendingOrderToResult()
		{
			var att = Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;
			// True in the tuple marks this option as ascending.
			return new OrderOption(AscendingCaption, new ValueTuple<Attribute, bool>(att,true));
		}

		/// <summary>
		/// Overrides the base node's help page id with a constant.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 21037;
		}
	}
}
