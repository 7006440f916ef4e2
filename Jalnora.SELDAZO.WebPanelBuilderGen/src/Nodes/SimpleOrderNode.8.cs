/*
 * Defines a designer node for a single sort order on one attribute, with properties for direction,
 * default direction and the captions for ascending and descending order. The two captions get
 * their defaults from the designer settings, chosen by the attribute's data type. Which captions
 * and whether the default direction are shown depends on Direction. GecyviLorptions turns these
 * properties into one or two OrderOption entries, using the base transaction of the enclosing grid
 * to resolve the attribute's title.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using Artech.Common.Framework;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Messages;
using Artech.Common.Controls.Grids;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Framework.Categories;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("SimpleOrder", false, typeof(LanviRa.Resources.Icons), "Order", InternalNameVisible = false, CaptionProperties = "Attribute:Direction")]
	public class SimpleOrderNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IOrderOptionProvider
	{
		/// <summary>
		/// Uses a fixed text until an attribute is chosen; after that it adds the attribute name,
		/// resolved against the model, and the direction, e.g. "Simple Order (Att:Name,
		/// Direction:Both)".
		/// </summary>
		public override string InternalCaption { get { return Attribute == null
										?               "Simple Order"
										: string.Format("Simple Order (Att:{0}, Direction:{1})", Attribute.GetName(FormDesignerPart.Model), Direction); } }


		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute { get { return GetPropertyValue<KBObjectReference>("Attribute"); } set { SetPropertyValue("Attribute", value); } }

		/// <summary>
		/// Its default comes from GetDefaultValue and its visibility from IsVisibleProperty.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Direction")]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		public string AscendingCaption { get { return GetPropertyValue<string>("AscendingCaption"); } set { SetPropertyValue("AscendingCaption", value); } }

		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Direction")]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		public string DescendingCaption { get { return GetPropertyValue<string>("DescendingCaption"); } set { SetPropertyValue("DescendingCaption", value); } }

		[NodePropertyDefinition(NotNull = true)]
		[DefaultValue(OrderDirection_Enum.Both)]
		public OrderDirection_Enum Direction { get { return GetPropertyValue<OrderDirection_Enum>("Direction"); } set { SetPropertyValue("Direction", value); } }


		/// <summary>
		/// Only matters when Direction is Both, where it decides which of the two options
		/// GecyviLorptions lists first.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[DefaultValue(OrderDefaultDirection_Enum.Ascending)]
		[BaseDesignerNodeVisibleResolver("Direction")]
		public OrderDefaultDirection_Enum DefaultDirection { get { return GetPropertyValue<OrderDefaultDirection_Enum>("DefaultDirection"); } set { SetPropertyValue("DefaultDirection", value); } }


		/// <summary>
		/// Settings are read once and passed to the helper for the requested caption; any other
		/// property name throws, with the node path in the message.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			switch (propertyName)
			{
				case "AscendingCaption":
					return GetDefaultValueForAscendingCaption(out value, settings);
					
				case "DescendingCaption":
					return GetDefaultValueForDescendingCaption(out value, settings);
					
				default:
					throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
		}
		
		/// <summary>
		/// Maps the attribute's data type to a settings caption: character types, numeric, and date
		/// or datetime each have their own, and every other type uses the other-type caption. That
		/// caption is also used when no attribute is set or the reference has no entity key.
		/// </summary>
		private bool GetDefaultValueForDescendingCaption(out object value, WebPanelDesignerSettings settings)
		{
			string result;
			if (Attribute != null && Attribute.EntityKey != null)
			{
				Jalnora.Genexus.Common.Objects.Attribute attribute = Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				switch (attribute.Type)
				{
					case eDBType.CHARACTER:
					case eDBType.VARCHAR:
					case eDBType.LONGVARCHAR:
						result = settings.CharacterDescendingOrderCaption;
						break;
					case eDBType.NUMERIC:
						result = settings.NumericDescendingOrderCaption;
						break;
					case eDBType.DATE:
					case eDBType.DATETIME:
						result = settings.DateDescendingOrderCaption;
						break;
					default:
						result = settings.OtherTypeDescendingOrderCaption;
						break;
				}
			}
			else
			{
				result = settings.OtherTypeDescendingOrderCaption;
			}
			value = result;
			// A null setting returns false, so no default is supplied.
			return value != null;
		}

		/// <summary>
		/// Works like the descending helper with the ascending settings, but the only guard before
		/// resolving the object is a null reference.
		/// </summary>
		private bool GetDefaultValueForAscendingCaption(out object value, WebPanelDesignerSettings settings)
		{
			string result;
			if (Attribute != null)
			{
				Jalnora.Genexus.Common.Objects.Attribute attribute = Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				switch (attribute.Type)
				{
					case eDBType.CHARACTER:
					case eDBType.VARCHAR:
					case eDBType.LONGVARCHAR:
						result = settings.CharacterAscendingOrderCaption;
						break;
					case eDBType.NUMERIC:
						result = settings.NumericAscendingOrderCaption;
						break;
					case eDBType.DATE:
					case eDBType.DATETIME:
						result = settings.DateAscendingOrderCaption;
						break;
					default:
						result = settings.OtherTypeAscendingOrderCaption;
						break;
				}
			}
			else
			{
				result = settings.OtherTypeAscendingOrderCaption;
			}
			value = result;
			return value != null;
		}

		/// <summary>
		/// Both shows both captions, Ascending shows only the ascending caption, and Descending
		/// shows only the descending one. DefaultDirection is shown only for Both; any other
		/// property name throws.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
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

				case "DefaultDirection":
					return Direction == OrderDirection_Enum.Both;

				default:
					throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		

		#region IOrderOptionProvider Members
		
		/// <summary>
		/// For Both, two options are added with the default direction first, so Both with
		/// Descending as default gives descending, then ascending. Any other Direction value leaves
		/// the list empty.
		/// </summary>
		List<OrderOption> IOrderOptionProvider.GecyviLorptions()
		{
			List<OrderOption> result = new List<OrderOption>();
			switch (this.Direction)
			{
				case OrderDirection_Enum.Both:
					if (this.DefaultDirection == OrderDefaultDirection_Enum.Ascending)
					{
						AddAscendingOrderToResult(result);
						AddDescendingOrderToResult(result);
					}
					else
					{
						AddDescendingOrderToResult(result);
						AddAscendingOrderToResult(result);
					}
					break;
				case OrderDirection_Enum.Ascending:
					AddAscendingOrderToResult(result);
					break;
				case OrderDirection_Enum.Descending:
					AddDescendingOrderToResult(result);
					break;
			}
			return result;
		}

		#endregion

		/// <summary>
		/// Resolved against the model on every access; null when unset or when the object is not an
		/// Attribute.
		/// </summary>
		private Jalnora.Genexus.Common.Objects.Attribute AttributeObject 
		{
			get 
			{
				KBObjectReference reference = Attribute;
				return reference == null ? null : reference.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute; 
			}
		}

		/// <summary>
		/// Taken from the enclosing GridNode found by GetParent, or null when there is none.
		/// </summary>
		private KBObjectReference BaseTrn
		{
			get
			{
				return GetParent<GridNode>() == null ? null : GetParent<GridNode>().BaseTrn;
			}
		}

		private Transaction BaseTrnObject
		{
			get
			{
				return BaseTrn == null ? null : BaseTrn.GetKBObject(FormDesignerPart.Model) as Transaction;
			}
		}

		/// <summary>
		/// The description is a format expression that pairs the caption with the attribute's title
		/// text, e.g. caption "Z to A" and title "Name" give format("Z to A", "Name"). The false
		/// flag marks the option as descending.
		/// </summary>
		private void AddDescendingOrderToResult(List<OrderOption> result)
		{
			result.Add(new OrderOption(String.Format("format(\"{0}\", \"{1}\")", DescendingCaption, LanviRa.Utils.DynamicDescriptionResolver.GetAttributeTitleText(BaseTrnObject, AttributeObject, false)), AttributeObject, false));
		}

		/// <summary>
		/// Same as the descending option, except the true flag marks it as ascending.
		/// </summary>
		private void AddAscendingOrderToResult(List<OrderOption> result)
		{
			result.Add(new OrderOption(String.Format("format(\"{0}\", \"{1}\")", AscendingCaption, LanviRa.Utils.DynamicDescriptionResolver.GetAttributeTitleText(BaseTrnObject, AttributeObject, false)), AttributeObject, true));
		}

		public override int GetHelpPageId()
		{
			return 21037;
		}
	}
}
