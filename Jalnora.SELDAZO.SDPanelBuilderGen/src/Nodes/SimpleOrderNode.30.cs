/*
 * Defines a designer node that turns one attribute and a direction setting into sort options for a
 * panel. Its values live in the node's property bag and are read and written by name through
 * GetPropertyValue and SetPropertyValue. When a caption property has no value, GetDefaultValue
 * picks a caption template from the designer settings by the attribute's data type and fills in
 * the attribute's description. IsVisibleProperty shows the captions and the default direction only
 * where Direction makes them relevant. GecyviLorptions then yields one or two OrderOption objects,
 * built from those captions, in the order DefaultDirection asks for.
 */
using System.Collections.Generic;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Flow;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Udm.Framework;

using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("SimpleOrder", false, "LanviRa.Resources.Icons, Order", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Attribute:Direction")]
	public class SimpleOrderNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IOrderOptionProvider
	{
		/// <summary>
		/// Falls back to the bare label while no attribute is set, so the node still has a caption
		/// before it is filled in.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (Attribute != null)
				{
					return string.Format("Simple Order (Att:{0}, Direction:{1})", Attribute.GetName(FormDesignerPart.Model), Direction);
				}
				return "Simple Order";
			}
		}

		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Attribute), AllowNone=false, AllowMissingObject=false)]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { SetPropertyValue("Attribute", value); }
		}

		[NodePropertyDefinition(NotNull = true)]
		[System.ComponentModel.DefaultValue(OrderDirection_Enum.Both)]
		public OrderDirection_Enum Direction
		{
			get { return GetPropertyValue<OrderDirection_Enum>("Direction"); }
			set { SetPropertyValue("Direction", value);}
		}
		[BaseDesignerNodeVisibleResolver("Direction")]
		[NodePropertyDefinition(NotNull = true)]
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

		[System.ComponentModel.DefaultValue(OrderDefaultDirection_Enum.Ascending)]
		[BaseDesignerNodeVisibleResolver("Direction")]
		[NodePropertyDefinition(NotNull = true)]
		public OrderDefaultDirection_Enum DefaultDirection
		{
			get { return GetPropertyValue<OrderDefaultDirection_Enum>("DefaultDirection"); }
			set { SetPropertyValue("DefaultDirection", value); }
		}
		/// <summary>
		/// Only the two caption properties carry BaseDesignerNodeDefaultValueResolver, so only they
		/// are handled here; any other name throws SDPanelDesignerException with the property name
		/// and node path instead of returning false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();

			if (propertyName == "DescendingCaption")
			{
				return GetDefaultValueForDescendingCaption(out value, settings);
			}

			if (propertyName == "AscendingCaption")
			{
				return GetDefaultValueForAscendingCaption(out value, settings);
			}
			throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		private bool GetDefaultValueForDescendingCaption(out object value, SDPanelDesignerSettings settings)
		{

			string caption;

			// Groups the attribute's database type into four families: NUMERIC has its own
			// template, CHARACTER, VARCHAR and LONGVARCHAR share one, DATE and DATE_TIME share
			// one, and every type not listed uses the other-type template.
			switch ((Attribute.GetKBObject(FormDesignerPart.Model) as Attribute).Type)
			{
				case eDBType.NUMERIC:
					caption = settings.NumericDescendingOrderCaption;
					break;
				case eDBType.CHARACTER:
				case eDBType.VARCHAR:
				case eDBType.LONGVARCHAR:
					caption = settings.CharacterDescendingOrderCaption;
					break;
				case eDBType.DATE:
				case eDBType.DATE_TIME:
					caption = settings.DateDescendingOrderCaption;
					break;
				default:
					caption = settings.OtherTypeDescendingOrderCaption;
					break;
			}
			// Every occurrence of the <AttDescription> marker becomes the attribute's description,
			// so a template "<AttDescription> (descending)" for an attribute described as "Price"
			// gives "Price (descending)"; a template without the marker is returned unchanged.
			value = caption.Replace("<AttDescription>", Attribute.GetKBObject(FormDesignerPart.Model).Description);
			return true;
		}

		private bool GetDefaultValueForAscendingCaption(out object value, SDPanelDesignerSettings settings)
		{

			string caption;

			// Uses the same type grouping as the descending method but reads the ascending
			// templates.
			switch ((Attribute.GetKBObject(FormDesignerPart.Model) as Attribute).Type)
			{
				case eDBType.NUMERIC:
					caption = settings.NumericAscendingOrderCaption;
					break;
				case eDBType.CHARACTER:
				case eDBType.VARCHAR:
				case eDBType.LONGVARCHAR:
					caption = settings.CharacterAscendingOrderCaption;
					break;
				case eDBType.DATE:
				case eDBType.DATE_TIME:
					caption = settings.DateAscendingOrderCaption;
					break;
				default:
					caption = settings.OtherTypeAscendingOrderCaption;
					break;
			}
			value = caption.Replace("<AttDescription>", Attribute.GetKBObject(FormDesignerPart.Model).Description);
			return true;
		}

		/// <summary>
		/// Handles the three properties marked with BaseDesignerNodeVisibleResolver. With Direction
		/// Both all three are visible, with Ascending only AscendingCaption, and with Descending
		/// only DescendingCaption.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "AscendingCaption")
			{
				if (this.Direction == OrderDirection_Enum.Both)
					return true;
				return this.Direction == OrderDirection_Enum.Ascending;
			}

			if (propertyName == "DescendingCaption")
			{
				if (this.Direction == OrderDirection_Enum.Both)
					return true;
				return this.Direction == OrderDirection_Enum.Descending;
			}

			if (propertyName == "DefaultDirection")
			{
				return this.Direction == OrderDirection_Enum.Both;
			}
			// Any property without a visibility rule is reported with its name and the node path
			// rather than defaulting to visible.
			throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		/// <summary>
		/// This is an iterator, so Direction and DefaultDirection are read when the sequence is
		/// enumerated, not when it is requested. A Direction outside the three handled values
		/// yields no options.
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
					switch (DefaultDirection)
					{
						case OrderDefaultDirection_Enum.Ascending:
							yield return AddAscendingOrderToResult();
							yield return AddDescendingOrderToResult();
							break;
						// Any DefaultDirection other than Ascending puts the descending option
						// first.
						default:
							yield return AddDescendingOrderToResult();
							yield return AddAscendingOrderToResult();
							break;
					}
					break;
			}
		}

		private OrderOption AddDescendingOrderToResult()
		{
			Attribute attValue = Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;
			// Each option sorts on the single attribute; the flag is false here and true in the
			// ascending builder, and apart from the caption it is what tells the two options
			// apart.
			return new OrderOption(DescendingCaption, new[] { (attValue, false) });
		}

		private OrderOption AddAscendingOrderToResult()
		{
			Attribute attValue = Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;
			return new OrderOption(AscendingCaption, new[] { (attValue, true) });
		}

		public override int GetHelpPageId()
        {
            return 21037;
        }
	}
}
