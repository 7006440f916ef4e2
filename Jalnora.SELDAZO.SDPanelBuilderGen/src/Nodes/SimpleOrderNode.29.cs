/*
 * A designer node that pairs one attribute reference with an order direction and turns them into
 * one or two order options. Its caption properties get default text from the panel designer
 * settings, picked by the attribute's data type, with the "<AttDescription>" token replaced by the
 * attribute's description. Direction decides which caption and default-direction properties are
 * visible and which options are produced. DefaultDirection sets their order when both directions
 * are offered. The default-value and visibility resolvers throw for any property name they do not
 * handle.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Core.Interaction;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("SimpleOrder", false, "LanviRa.Resources.Icons, Order", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Attribute:Direction")]
	public class SimpleOrderNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty, IOrderOptionProvider
	{
		public override string InternalCaption
		{
			get
			{
				// Once an attribute is set, the caption shows its name in the form's model and the
				// current direction; otherwise it shows the bare label.
				if (this.Attribute != null)
					return string.Format("Simple Order (Att:{0}, Direction:{1})", this.Attribute.GetName(this.FormDesignerPart.Model), this.Direction);

				return "Simple Order";
			}
		}

		/// <summary>
		/// Required and may not be None; every member below resolves it to the knowledge-base
		/// object through FormDesignerPart.Model on each use rather than caching it.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false,AllowMissingObject = false)]
		public KBObjectReference Attribute
		{
			get { return this.GetPropertyValue<KBObjectReference>("Attribute"); }
			set { this.SetPropertyValue("Attribute", value); }
		}

		/// <summary>
		/// Defaults to Both, so a new node shows both captions and DefaultDirection.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[DefaultValue(OrderDirection_Enum.Both)]
		public OrderDirection_Enum Direction
		{
			get { return this.GetPropertyValue<OrderDirection_Enum>("Direction"); }
			set { this.SetPropertyValue("Direction", value); }
		}

		/// <summary>
		/// Visibility comes from IsVisibleProperty and the default text from GetDefaultValue, both
		/// keyed by this property's name.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Direction")]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		public string AscendingCaption
		{
			get { return this.GetPropertyValue<string>("AscendingCaption"); }
			set { this.SetPropertyValue("AscendingCaption", value); }
		}
		[BaseDesignerNodeVisibleResolver("Direction")]
		[NodePropertyDefinitionAttribute(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		public string DescendingCaption
		{
			get { return this.GetPropertyValue<string>("DescendingCaption"); }
			set { this.SetPropertyValue("DescendingCaption", value); }
		}
		[NodePropertyDefinition(NotNull = true)]
		[DefaultValue(OrderDefaultDirection_Enum.Ascending)]
		[BaseDesignerNodeVisibleResolver("Direction")]
		public OrderDefaultDirection_Enum DefaultDirection
		{
			get { return this.GetPropertyValue<OrderDefaultDirection_Enum>("DefaultDirection"); }
			set { this.SetPropertyValue("DefaultDirection", value); }
		}
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Settings are read on every call, so a change to the designer settings affects the
			// next default that is computed.
			SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();

			if (propertyName == "AscendingCaption")
			{
				return this.GetDefaultValueForAscendingCaption(out value, settings);
			}
			else if (propertyName == "DescendingCaption")
			{
				return this.GetDefaultValueForDescendingCaption(out value, settings);
			}
			// Only the two caption names have defaults here; any other name throws with the name
			// and this node's path in the message.
			throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}
		private bool GetDefaultValueForDescendingCaption(out object value, SDPanelDesignerSettings settings)
		{
			string defaultValueStr;

			// Maps the attribute type to a settings caption: NUMERIC uses the numeric caption, the
			// three character types share one caption, DATE and DATETIME share the date caption,
			// and every other type uses the other-type caption.
			switch ((Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type)
			{
				case Jalnora.Genexus.Common.eDBType.NUMERIC:
					defaultValueStr = settings.NumericDescendingOrderCaption;
					break;
				case Jalnora.Genexus.Common.eDBType.CHARACTER:
				case Jalnora.Genexus.Common.eDBType.VARCHAR:
				case Jalnora.Genexus.Common.eDBType.LONGVARCHAR:
					defaultValueStr = settings.CharacterDescendingOrderCaption;
					break;
				case Jalnora.Genexus.Common.eDBType.DATE:
				case Jalnora.Genexus.Common.eDBType.DATETIME:
					defaultValueStr = settings.DateDescendingOrderCaption;
					break;
				default:
					defaultValueStr = settings.OtherTypeDescendingOrderCaption;
					break;
			}
			// Replace swaps every token occurrence; for example, a setting of "<AttDescription>
			// (high to low)" and a description "Price" give "Price (high to low)". The method
			// returns true in every case that reaches here.
			value = defaultValueStr.Replace("<AttDescription>", this.Attribute.GetKBObject(this.FormDesignerPart.Model).Description);
			return true;
		}
		private bool GetDefaultValueForAscendingCaption(out object value, SDPanelDesignerSettings settings)
		{
			string defaultValueStr;

			// Same type-to-setting mapping as the descending method, but with the ascending
			// settings; the two switches must be kept in step.
			switch ((this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type)
			{
				case Jalnora.Genexus.Common.eDBType.NUMERIC:
					defaultValueStr = settings.NumericAscendingOrderCaption;
					break;
				case Jalnora.Genexus.Common.eDBType.CHARACTER:
				case Jalnora.Genexus.Common.eDBType.VARCHAR:
				case Jalnora.Genexus.Common.eDBType.LONGVARCHAR:
					defaultValueStr = settings.CharacterAscendingOrderCaption;
					break;
				case Jalnora.Genexus.Common.eDBType.DATE:
				case Jalnora.Genexus.Common.eDBType.DATETIME:
					defaultValueStr = settings.DateAscendingOrderCaption;
					break;
				default:
					defaultValueStr = settings.OtherTypeAscendingOrderCaption;
					break;
			}
			value = defaultValueStr.Replace("<AttDescription>", this.Attribute.GetKBObject(this.FormDesignerPart.Model).Description);
			return true;
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "AscendingCaption")
			{
				// The ascending caption applies when ascending sorting is offered, alone or
				// together with descending.
				return this.Direction == OrderDirection_Enum.Ascending || this.Direction == OrderDirection_Enum.Both;
			}
			else if (propertyName == "DescendingCaption")
			{
				return this.Direction == OrderDirection_Enum.Descending || this.Direction == OrderDirection_Enum.Both;
			}
			else if (propertyName == "DefaultDirection")
			{
				// A default direction only matters when both directions are offered.
				return this.Direction == OrderDirection_Enum.Both;
			}

			// Unlisted property names throw, in the same way as GetDefaultValue.
			throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}
		
		/// <summary>
		/// An iterator, so options are built only as the caller enumerates them. For example,
		/// Direction Both with DefaultDirection Descending yields the descending option first and
		/// the ascending one second.
		/// </summary>
		IEnumerable<OrderOption> IOrderOptionProvider.GecyviLorptions()
		{
			// A Direction value outside the three cases yields no options.
			switch ( this.Direction)
			{
				case OrderDirection_Enum.Both:
					if (this.DefaultDirection == OrderDefaultDirection_Enum.Ascending)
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
		private OrderOption AddDescendingOrderToResult()
		{
			Jalnora.Genexus.Common.Objects.Attribute att = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
			// Each option holds one attribute paired with false for descending order, captioned
			// with the descending caption.
			return new OrderOption(this.DescendingCaption, new[] { (att, false) });
		}
		private OrderOption AddAscendingOrderToResult()
		{
			Jalnora.Genexus.Common.Objects.Attribute att = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
			// Same as the descending builder but with true for ascending order and the ascending
			// caption.
			return new OrderOption(this.AscendingCaption, new[] { (att, true) });
		}

		// Summary:
		//     Gets the help page id of the node. Used to associate this node with a help
		//     page. Return 'HelpManager.InvalidHelpPageId' for no help.
		public override int GetHelpPageId() { return 21037; }
	}
}
