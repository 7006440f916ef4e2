/*
 * Provides a panel-designer node that sorts by one attribute, in ascending order, descending order
 * or both. Its properties are stored in the node's property bag through GetPropertyValue and
 * SetPropertyValue. The designer calls GetDefaultValue to fill in the two caption properties and
 * IsVisibleProperty to show or hide the captions and DefaultDirection. Default captions are
 * templates from the designer settings, chosen by the attribute's database type, with
 * "<AttDescription>" replaced by the attribute's description. The order-option provider turns
 * Direction and DefaultDirection into one or two OrderOption entries, each pairing a caption with
 * the attribute and an ascending flag.
 */
using Artech.Architecture.Common.Combos;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common;
using Artech.Common.Properties;
using System.Collections.Generic;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using System.ComponentModel;
using LanviRa.Resources;
using System;
using SDAttribute = Artech.Genexus.Common.Objects.Attribute;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("SimpleOrder", false, "LanviRa.Resources.Icons, Order", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Attribute:Direction")]
	public class SimpleOrderNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IOrderOptionProvider
	{
		/// <summary>
		/// The attribute name needs a resolved reference, so the plain fallback is used until
		/// Attribute is set.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (Attribute != null)
					return string.Format("Simple Order (Att:{0}, Direction:{1})", Attribute.GetName(this.FormDesignerPart.Model), Direction);

				return "Simple Order";
			}
		}

		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(SDAttribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>(); }
			set { SetPropertyValue(value); }
		}

		[NodePropertyDefinition(NotNull = true)]
		[DefaultValue(OrderDirection_Enum.Both)]
		public OrderDirection_Enum Direction
		{
			get { return GetPropertyValue<OrderDirection_Enum>(); }
			set { SetPropertyValue(value); }
		}

		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Direction")]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		public string AscendingCaption
		{
			get { return GetPropertyValue<string>(); }
			set { SetPropertyValue(value); }
		}

		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Direction")]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		public string DescendingCaption
		{
			get { return GetPropertyValue<string>(); }
			set { SetPropertyValue(value); }
		}

		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Direction")]
		[DefaultValue(OrderDefaultDirection_Enum.Ascending)]
		public OrderDefaultDirection_Enum DefaultDirection
		{
			get { return GetPropertyValue<OrderDefaultDirection_Enum>(); }
			set { SetPropertyValue(value); }
		}
		/// <summary>
		/// Only the two caption properties have defaults here, matching the properties marked with
		/// the default-value resolver. Any other name throws, so adding that resolver to another
		/// property needs a new case. Returning true means a value was supplied.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			SDPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();

			switch (propertyName)
			{
				case "AscendingCaption":
					return GetDefaultValueForAscendingCaption(out value, settings);
				case "DescendingCaption":
					return GetDefaultValueForDescendingCaption(out value, settings);
				default:
					throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
		}

		/// <summary>
		/// The template is picked by database type. Character, varchar and long varchar share one
		/// template, date and datetime share another, and every type not listed falls to the
		/// other-type template. Example: for a VARCHAR attribute, CharacterDescendingOrderCaption
		/// is used, and "&lt;AttDescription&gt;" in it becomes the attribute's description.
		/// </summary>
		private bool GetDefaultValueForDescendingCaption(out object value, SDPanelDesignerSettings settings)
		{
			string defaultValue = null;
			eDBType attributeDBType = (this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;

			switch (attributeDBType)
			{
				case eDBType.CHARACTER:
				case eDBType.VARCHAR:
				case eDBType.LONGVARCHAR:
					defaultValue = settings.CharacterDescendingOrderCaption;
					break;
				case eDBType.NUMERIC:
					defaultValue = settings.NumericDescendingOrderCaption;
					break;
				case eDBType.DATE:
				case eDBType.DATETIME:
					defaultValue = settings.DateDescendingOrderCaption;
					break;
				default:
					defaultValue = settings.OtherTypeDescendingOrderCaption;
					break;
			}

			value = defaultValue.Replace("<AttDescription>", this.Attribute.GetKBObject(this.FormDesignerPart.Model).Description);
			return true;
		}

		/// <summary>
		/// Same type-to-template mapping as the descending caption, but it reads the ascending
		/// templates from the settings.
		/// </summary>
		private bool GetDefaultValueForAscendingCaption(out object value, SDPanelDesignerSettings settings)
		{
			string defaultValue = null;
			eDBType attributeDBType = (this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;

			switch (attributeDBType)
			{
				case eDBType.CHARACTER:
				case eDBType.VARCHAR:
				case eDBType.LONGVARCHAR:
					defaultValue = settings.CharacterAscendingOrderCaption;
					break;
				case eDBType.NUMERIC:
					defaultValue = settings.NumericAscendingOrderCaption;
					break;
				case eDBType.DATE:
				case eDBType.DATETIME:
					defaultValue = settings.DateAscendingOrderCaption;
					break;
				default:
					defaultValue = settings.OtherTypeAscendingOrderCaption;
					break;
			}

			value = defaultValue.Replace("<AttDescription>", this.Attribute.GetKBObject(this.FormDesignerPart.Model).Description);
			return true;

		}

		/// <summary>
		/// Visibility follows Direction. Ascending shows only AscendingCaption, Descending shows
		/// only DescendingCaption, and Both shows both captions plus DefaultDirection, since a
		/// default direction matters only when two options exist. Unknown names throw.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "AscendingCaption":
					return this.Direction == OrderDirection_Enum.Both || this.Direction == OrderDirection_Enum.Ascending;
				case "DescendingCaption":
					return this.Direction == OrderDirection_Enum.Both || this.Direction == OrderDirection_Enum.Descending;
				case "DefaultDirection":
					return this.Direction == OrderDirection_Enum.Both;
				default:
					throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		/// <summary>
		/// The options are yielded lazily, so Direction and DefaultDirection are read when the
		/// sequence is enumerated. For Both, the default direction comes first. Example: Direction
		/// Both with DefaultDirection Descending yields the descending option, then the ascending
		/// one. A Direction value outside the three cases yields nothing.
		/// </summary>
		IEnumerable<OrderOption> IOrderOptionProvider.GecyviLorptions()
		{
			switch (this.Direction)
			{
				case OrderDirection_Enum.Ascending:
					yield return this.AddAscendingOrderToResult();
					break;
				case OrderDirection_Enum.Descending:
					yield return this.AddDescendingOrderToResult();
					break;
				case OrderDirection_Enum.Both:
					if (this.DefaultDirection == OrderDefaultDirection_Enum.Ascending)
					{
						yield return this.AddAscendingOrderToResult();
						yield return this.AddDescendingOrderToResult();
					}
					else
					{
						yield return this.AddDescendingOrderToResult();
						yield return this.AddAscendingOrderToResult();
					}
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Only creates the option and touches no collection. It holds the current
		/// DescendingCaption and a single (attribute, false) pair, where false marks descending.
		/// </summary>
		private OrderOption AddDescendingOrderToResult()
		{
			var att = Attribute.GetKBObject(FormDesignerPart.Model) as SDAttribute;
			return new OrderOption(DescendingCaption, new[] { (att, false) });
		}

		/// <summary>
		/// Counterpart of the descending builder. It uses AscendingCaption and the pair (attribute,
		/// true).
		/// </summary>
		private OrderOption AddAscendingOrderToResult()
		{
			var att = Attribute.GetKBObject(FormDesignerPart.Model) as SDAttribute;
			return new OrderOption(AscendingCaption, new[] { (att, true) });
		}

		public override int GetHelpPageId()
		{
			return 21037;
		}
	}
}
