/*
 * Defines a panel designer node for sorting on one attribute, with its direction and captions kept
 * in the base node's property bag. The designer resolver attributes on the caption and
 * default-direction properties are answered by GetDefaultValue and IsVisibleProperty. Default
 * captions come from SDPanelDesignerSettings: a caption is picked by the attribute's data type,
 * and its "<AttDescription>" token is filled with the attribute's description. GecyviLorptions
 * turns the node into one or two OrderOption entries. Each entry pairs a caption with the
 * attribute and a flag that is true for ascending.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using System;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using OdInterop = Jalnora.SELDAZO.ObjectDesigner.Interop;
using Attribute = Jalnora.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[OdInterop.NodeDefinition("SimpleOrder", false, "LanviRa.Resources.Icons, Order", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Attribute:Direction")]
	public class SimpleOrderNode : BaseDesignerNode, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue,
		Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty, IOrderOptionProvider
	{
		 
		/// <summary>
		/// Returns "Simple Order" until an attribute is chosen. After that, a Price attribute with
		/// Direction Both reads "Simple Order (Att:Price, Direction:Both)".
		/// </summary>
		public override string InternalCaption
		{
			get {
				if (Attribute != null)
					return String.Format("Simple Order (Att:{0}, Direction:{1})", Attribute.GetName(FormDesignerPart.Model), Direction);
	    
				return "Simple Order";
			}
		}

		[OdInterop.NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { SetPropertyValue("Attribute", value); }
		}

		[OdInterop.NodePropertyDefinition(NotNull = true)]
		[DefaultValue(OrderDirection_Enum.Both)]
		public OrderDirection_Enum Direction
		{
			get { return GetPropertyValue<OrderDirection_Enum>("Direction"); }
			set { SetPropertyValue("Direction", value); }
		}
 
		[OdInterop.NodePropertyDefinition(NotNull = true)]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("Direction")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("Attribute")]
		public string AscendingCaption
		{
			get { return GetPropertyValue<string>("AscendingCaption"); }
			set { SetPropertyValue("AscendingCaption", value); }
		}

		[OdInterop.NodePropertyDefinition(NotNull = true)]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("Direction")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("Attribute")]
		public string DescendingCaption
		{
			get { return GetPropertyValue<string>("DescendingCaption"); }
			set { SetPropertyValue("DescendingCaption", value); }
		}

		[OdInterop.NodePropertyDefinition(NotNull = true)]
		[DefaultValue(OrderDefaultDirection_Enum.Ascending)]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("Direction")]
		public OrderDefaultDirection_Enum DefaultDirection
		{
			get { return GetPropertyValue<OrderDefaultDirection_Enum>("DefaultDirection"); }
			set { SetPropertyValue("DefaultDirection", value); }
		}

		/// <summary>
		/// Settings are read on every call, so edits to the designer settings show up in later
		/// defaults.
		/// </summary>
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			SDPanelDesignerSettings settings = null;
			settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			if (propertyName == "AscendingCaption")
				return GetDefaultValueForAscendingCaption(out value, settings);
			if (propertyName == "DescendingCaption")
				return GetDefaultValueForDescendingCaption(out value, settings);
			// Any property name not handled above throws. A new property given
			// BaseDesignerNodeDefaultValueResolver needs a matching branch here.
			throw new Exception.SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		private bool GetDefaultValueForDescendingCaption(out object value, SDPanelDesignerSettings settings)
		{
			string defaultValue = null;
			// The type switch forms four groups. Numeric types use the numeric caption, the three
			// text types share the character caption, and date and date-time share the date
			// caption. Every other type falls back to the other-type caption.
			switch ((this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute).Type)
			{
				case Jalnora.Genexus.Common.eDBType.NUMERIC:
					defaultValue = settings.NumericDescendingOrderCaption;
					break;
				case Jalnora.Genexus.Common.eDBType.LONGVARCHAR:
				case Jalnora.Genexus.Common.eDBType.VARCHAR:
				case Jalnora.Genexus.Common.eDBType.CHARACTER:
					defaultValue = settings.CharacterDescendingOrderCaption;
					break;
				case Jalnora.Genexus.Common.eDBType.DATE:
				case Jalnora.Genexus.Common.eDBType.DATE_TIME:
					defaultValue = settings.DateDescendingOrderCaption;
					break;
				default:
					defaultValue = settings.OtherTypeDescendingOrderCaption;
					break;
			}
			// String.Replace is ordinal and case-sensitive, and it replaces each occurrence. A
			// setting of "By <AttDescription>" with description "Price" gives "By Price", while
			// "<attdescription>" stays as written.
			value = defaultValue.Replace("<AttDescription>", (Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute).Description);
			return true;
		}

		private bool GetDefaultValueForAscendingCaption(out object value, SDPanelDesignerSettings settings)
		{
			string defaultValue = null;
			// With no attribute chosen, it returns false with a null value, so no default is
			// supplied.
			if (this.Attribute == null)
			{
				value = null;
				return false;
			}
			switch ((this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute).Type)
			{
				case Jalnora.Genexus.Common.eDBType.NUMERIC:
					defaultValue = settings.NumericAscendingOrderCaption;
					break;
				case Jalnora.Genexus.Common.eDBType.LONGVARCHAR:
				case Jalnora.Genexus.Common.eDBType.VARCHAR:
				case Jalnora.Genexus.Common.eDBType.CHARACTER:
					defaultValue = settings.CharacterAscendingOrderCaption;
					break;
				case Jalnora.Genexus.Common.eDBType.DATE:
				case Jalnora.Genexus.Common.eDBType.DATE_TIME:
					defaultValue = settings.DateAscendingOrderCaption;
					break;
				default:
					defaultValue = settings.OtherTypeAscendingOrderCaption;
					break;
			}
			value = defaultValue.Replace("<AttDescription>", (Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute).Description);
			return true;
		}

		/// <summary>
		/// Visibility follows Direction. Ascending shows only AscendingCaption, Descending shows
		/// only DescendingCaption, and Both shows both captions plus DefaultDirection.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			if (propertyName == "AscendingCaption")
				return Direction == OrderDirection_Enum.Both || Direction == OrderDirection_Enum.Ascending;
			if (propertyName == "DescendingCaption")
				return Direction == OrderDirection_Enum.Both || Direction == OrderDirection_Enum.Descending;
			if (propertyName == "DefaultDirection")
				return Direction == OrderDirection_Enum.Both;
			// As in GetDefaultValue, a property using BaseDesignerNodeVisibleResolver that is not
			// matched above throws.
			throw new Exception.SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		IEnumerable<OrderOption> IOrderOptionProvider.GecyviLorptions()
		{
			// An iterator: nothing runs until enumerated, and Direction and DefaultDirection are
			// read then, not when GecyviLorptions is called.
			switch (this.Direction)
			{
				// A Direction value outside the three handled cases yields an empty sequence.
				case OrderDirection_Enum.Descending:
					yield return AddDescendingOrderToResult();
					break;
				case OrderDirection_Enum.Ascending:
					yield return AddAscendingOrderToResult();
					break;
				case OrderDirection_Enum.Both:
					// With Both, DefaultDirection sets the order. Descending yields the descending
					// option and then the ascending one; any other value yields ascending first.
					if (this.DefaultDirection == OrderDefaultDirection_Enum.Descending)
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
			// Here the first Attribute names the type, and the second is this node's reference
			// property, resolved against the designer model.
			Attribute attribute = Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute;
			// The false in the tuple marks the attribute as sorted descending. The caption comes
			// from the property, so a user-edited caption wins over the settings default.
			return new OrderOption(this.DescendingCaption, new[] { (attribute, false) });
		}

		private OrderOption AddAscendingOrderToResult()
		{
			Attribute attribute = Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute;
			// The true in the tuple marks ascending, mirroring the descending helper above.
			return new OrderOption(this.AscendingCaption, new[] { (attribute, true) });
		}

		/// <summary>
		/// The base node's help lookup is replaced by a fixed page id.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 21037;
		}
	}
}
