/*
 * A designer node that sorts by one attribute in ascending order, descending order or both. Every
 * property is kept in the base node's property bag under a string key, so each key must match the
 * name that the switch statements below test. Direction decides which of the other properties the
 * designer shows. Caption defaults come from the designer settings, chosen by the attribute's
 * database type. The order provider turns the captions into one or two OrderOption entries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;

using LanviRa.Resources;

using Messages = LanviRa.Resources.Messages;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("SimpleOrder", false, "LanviRa.Resources.Icons, Order", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Attribute:Direction")]
	public class SimpleOrderNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IOrderOptionProvider
	{
		#region Properties 

		[NodePropertyDefinition(NotNull = true)]
		[DefaultValue(OrderDirection_Enum.Both)]
		public  OrderDirection_Enum Direction
		{
			get { return GetPropertyValue<OrderDirection_Enum>("Direction"); }
			set { SetPropertyValue("Direction", value); }
		}

		public override string InternalCaption
		{
			get
			{
				// With no attribute set, as on a newly added node, the caption is just "Simple
				// Order". Otherwise it shows the attribute name and direction, e.g. "Simple Order
				// (Att:OrderDate, Direction:Both)".
				if (Attribute != null)
					return string.Format("Simple Order (Att:{0}, Direction:{1})", Attribute.GetName(FormDesignerPart.Model), Direction);
				else
					return "Simple Order";
			}
		}
		
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone=false, AllowMissingObject = false)]
		public  KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { SetPropertyValue("Attribute", value); }
		}
		

		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		[BaseDesignerNodeVisibleResolver("Direction")]
		public string AscendingCaption
		{
			get { return GetPropertyValue<string>("AscendingCaption"); }
			set { SetPropertyValue("AscendingCaption", value); }
		}

		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Direction")]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		public string DescendingCaption
		{
			get { return GetPropertyValue<string>("DescendingCaption"); }
			set { SetPropertyValue("DescendingCaption", value); }
		}

		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Direction")]
		[DefaultValue(OrderDefaultDirection_Enum.Ascending)]
		public OrderDefaultDirection_Enum DefaultDirection
		{
			get { return GetPropertyValue<OrderDefaultDirection_Enum>("DefaultDirection"); }
			set { SetPropertyValue("DefaultDirection", value); }
		} 
		#endregion
		
		#region INodeGetDefaultValue implementation
		/// <summary>
		/// Only AscendingCaption and DescendingCaption have defaults here. Any other name throws
		/// SDPanelDesignerException with the property name and node path, so a new property with a
		/// default resolver needs its own case. The settings are read once and handed to the chosen
		/// helper.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();

			switch (propertyName)
			{
				case "AscendingCaption":
					return this.GetDefaultValueForAscendingCaption(out value,settings);

				case "DescendingCaption":
					return this.GetDefaultValueForDescendingCaption(out value, settings);

				default:
					throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
			}
		}

		/// <summary>
		/// Picks the descending caption template by the attribute's database type: NUMERIC, DATE or
		/// DATETIME, CHARACTER, VARCHAR or LONGVARCHAR, and a catch-all for every other type. It
		/// reads the Attribute reference, so that reference must be set before a default is asked
		/// for.
		/// </summary>
		private bool GetDefaultValueForDescendingCaption(out object value, SDPanelDesignerSettings settings)
		{
			string stringFormat;
			switch ((Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type)
			{
				case Jalnora.Genexus.Common.eDBType.NUMERIC:
					stringFormat = settings.NumericDescendingOrderCaption;
					break;

				case Jalnora.Genexus.Common.eDBType.DATE:
				case Jalnora.Genexus.Common.eDBType.DATETIME:
					stringFormat = settings.DateDescendingOrderCaption;
					break;

				case Jalnora.Genexus.Common.eDBType.CHARACTER:
				case Jalnora.Genexus.Common.eDBType.VARCHAR:
				case Jalnora.Genexus.Common.eDBType.LONGVARCHAR:
					stringFormat = settings.CharacterDescendingOrderCaption;
					break;

				default:
					stringFormat = settings.OtherTypeDescendingOrderCaption;
					break;
			}

			// Replace is literal and case-sensitive and swaps every "<AttDescription>"
			// placeholder. For example, the template "<AttDescription> (newest first)" with the
			// description "Order date" gives "Order date (newest first)". A template without the
			// placeholder comes back unchanged. A default is always produced, so the method
			// returns true.
			value = stringFormat.Replace("<AttDescription>", Attribute.GetKBObject(FormDesignerPart.Model).Description);

			return true;
		}

		/// <summary>
		/// Mirrors the descending helper but uses the ascending templates. The two type switches
		/// must be kept in step, or a type change will affect only one caption.
		/// </summary>
		private bool GetDefaultValueForAscendingCaption(out object value, SDPanelDesignerSettings settings)
		{
			string stringFormat;

			switch ((Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type)
			{
				case Jalnora.Genexus.Common.eDBType.NUMERIC:
					stringFormat = settings.NumericAscendingOrderCaption;
					break;

				case Jalnora.Genexus.Common.eDBType.DATE:
				case Jalnora.Genexus.Common.eDBType.DATETIME:
					stringFormat = settings.DateAscendingOrderCaption;
                    break;

				case Jalnora.Genexus.Common.eDBType.CHARACTER:
				case Jalnora.Genexus.Common.eDBType.VARCHAR:
				case Jalnora.Genexus.Common.eDBType.LONGVARCHAR:
					stringFormat = settings.CharacterAscendingOrderCaption;
					break;

				default:
					stringFormat = settings.OtherTypeAscendingOrderCaption;
					break;
			}
			value = stringFormat.Replace("<AttDescription>", Attribute.GetKBObject(FormDesignerPart.Model).Description);

			return true;
		}
		#endregion

		/// <summary>
		/// Ascending shows only AscendingCaption, and Descending shows only DescendingCaption. Both
		/// shows both captions plus DefaultDirection, since a default is only needed when there is
		/// a choice. Any other property name throws.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "AscendingCaption":
					return this.Direction == OrderDirection_Enum.Ascending || this.Direction == OrderDirection_Enum.Both;

				case "DescendingCaption":
					return this.Direction == OrderDirection_Enum.Descending || this.Direction == OrderDirection_Enum.Both;

				case "DefaultDirection":
					return this.Direction == OrderDirection_Enum.Both;

				default:
					throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
			}
		}

		#region Order interface implementation
		/// <summary>
		/// This is an iterator, so nothing is built until the result is enumerated, and the
		/// Direction and captions in effect at that moment are used. With Both, DefaultDirection
		/// sets the order. For example, a Descending default yields the descending option first and
		/// then the ascending one. A Direction value outside the three cases yields nothing.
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
			}
		}

		/// <summary>
		/// Pairs DescendingCaption with the attribute and false. The bool in the tuple marks the
		/// direction: false here, and true in the ascending builder below.
		/// </summary>
		OrderOption AddDescendingOrderToResult()
		{
			Jalnora.Genexus.Common.Objects.Attribute att = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
			return new OrderOption(this.DescendingCaption, new System.ValueTuple<Jalnora.Genexus.Common.Objects.Attribute, bool>(att, false));
		}

		OrderOption AddAscendingOrderToResult()
		{
			Jalnora.Genexus.Common.Objects.Attribute att = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
			return new OrderOption(this.AscendingCaption, new System.ValueTuple<Jalnora.Genexus.Common.Objects.Attribute, bool>(att, true));
		} 
		#endregion

		/// <summary>
		/// Returns a fixed id for this node's help page.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 21037;
		}
	}
}
