/*
 * Models one ordering choice on a single attribute for a web panel grid: the attribute, which
 * directions are offered, a caption for each direction, and which direction comes first. Every
 * property is stored in the base node's property bag under its own name. Missing captions are
 * filled by GetDefaultValue from designer settings chosen by the attribute's data type.
 * IsVisibleProperty hides the captions and default direction that the chosen Direction does not
 * use. GecyviLorptions turns these settings into OrderOption entries, each pairing a format(...)
 * caption expression with the attribute and an ascending flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using LanviRa.Resources;
using LanviRa.Resources.Attributes;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Properties;
using Artech.Common.Helpers.Forms;
using Artech.Common.Controls;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;

using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Manager;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("SimpleOrder", false, "LanviRa.Resources.Icons, Order", typeof(Icons), CaptionProperties = "Attribute:Direction", InternalNameVisible = false)]			
	public class SimpleOrderNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IOrderOptionProvider
	{
		public override string InternalCaption
		{
			get
			{
				// The attribute's name and the direction are added only once an attribute is set;
				// otherwise the bare caption is shown.
				if (Attribute != null)
					return String.Format("Simple Order (Att:{0}, Direction:{1})", Attribute.GetName(base.FormDesignerPart.Model), Direction);
				return "Simple Order";
			}
		}
			
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Attribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { SetPropertyValue("Attribute", value); }
		}

		[NodePropertyDefinition(NotNull = true), DefaultValue(OrderDirection_Enum.Both)]
		public OrderDirection_Enum Direction
		{
			get { return GetPropertyValue<OrderDirection_Enum>("Direction"); }
			set { SetPropertyValue("Direction", value); }
		}

		/// <summary>
		/// Its default text comes from GetDefaultValue and depends on the attribute's type.
		/// IsVisibleProperty shows it only when Direction is Both or Ascending.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		[BaseDesignerNodeVisibleResolver("Direction")]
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

		/// <summary>
		/// Only matters when both directions are offered: it decides which option GecyviLorptions
		/// lists first.
		/// </summary>
		[NodePropertyDefinition(NotNull = true), DefaultValue(OrderDefaultDirection_Enum.Ascending)]
		[BaseDesignerNodeVisibleResolver("Direction")]				
		public OrderDefaultDirection_Enum DefaultDirection
		{
			get { return GetPropertyValue<OrderDefaultDirection_Enum>("DefaultDirection"); }
			set { SetPropertyValue("DefaultDirection", value); }
		}

		/// <summary>
		/// Only the two caption properties have default resolvers, and any other name throws with
		/// the property name and node Path. The designer settings are read fresh on each call
		/// rather than cached.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "AscendingCaption":
					WebPanelDesignerSettings settings = base.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					return GetDefaultValueForAscendingCaption(out value, settings);
				case "DescendingCaption":
					settings = base.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					return GetDefaultValueForDescendingCaption(out value, settings);
				default:
					throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
			}
		}

		/// <summary>
		/// Picks the descending caption by the attribute's database type. Character types use the
		/// character caption, NUMERIC the numeric one, and DATE or DATETIME the date one. Every
		/// other type, or no attribute, falls back to the other-type caption. For example, a
		/// VARCHAR attribute yields CharacterDescendingOrderCaption. It returns false when the
		/// chosen setting is null, telling the caller there is no default.
		/// </summary>
		private bool GetDefaultValueForDescendingCaption(out object value, WebPanelDesignerSettings settings)
		{
			string defaultTitle;
			if (Attribute != null)
			{
				Attribute attribute = Attribute.GetKBObject(base.FormDesignerPart.Model) as Attribute;
				switch (attribute.Type)
				{					
					case eDBType.CHARACTER:
					case eDBType.VARCHAR:
					case eDBType.LONGVARCHAR:
						defaultTitle = settings.CharacterDescendingOrderCaption;
						break;
					case eDBType.NUMERIC:
						defaultTitle = settings.NumericDescendingOrderCaption;
						break;
					case eDBType.DATE:
					case eDBType.DATETIME:
						defaultTitle = settings.DateDescendingOrderCaption;
						break;
					default:
						defaultTitle = settings.OtherTypeDescendingOrderCaption;
						break;
				}
			}
			else
				defaultTitle = settings.OtherTypeDescendingOrderCaption;

			value = defaultTitle;
			return value != null;
		}

		/// <summary>
		/// Mirrors the descending resolver, reading the ascending settings instead.
		/// </summary>
		private bool GetDefaultValueForAscendingCaption(out object value, WebPanelDesignerSettings settings)
		{
			string defaultTitle;
			if (Attribute != null)
			{
				Attribute attribute = Attribute.GetKBObject(base.FormDesignerPart.Model) as Attribute;
				switch (attribute.Type)
				{
					case eDBType.CHARACTER:
					case eDBType.VARCHAR:
					case eDBType.LONGVARCHAR:
						defaultTitle = settings.CharacterAscendingOrderCaption;
						break;
					case eDBType.NUMERIC:
						defaultTitle = settings.NumericAscendingOrderCaption;
						break;
					case eDBType.DATE:
					case eDBType.DATETIME:
						defaultTitle = settings.DateAscendingOrderCaption;
						break;
					default:
						defaultTitle = settings.OtherTypeAscendingOrderCaption;
						break;
				}
			}
			else
				defaultTitle = settings.OtherTypeAscendingOrderCaption;

			value = defaultTitle;
			return value != null;
		}

		/// <summary>
		/// For example, Direction Ascending hides DefaultDirection and DescendingCaption and shows
		/// AscendingCaption. Any property without a rule here throws.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "DefaultDirection":
					return Direction == OrderDirection_Enum.Both;
				case "AscendingCaption":
					return Direction == OrderDirection_Enum.Both || Direction == OrderDirection_Enum.Ascending;
				case "DescendingCaption":
					return Direction == OrderDirection_Enum.Both || Direction == OrderDirection_Enum.Descending;
				default:
					throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
			}
		}


		#region IOrderOptionProvider
		/// <summary>
		/// With Both, DefaultDirection sets the order, so Descending yields [descending,
		/// ascending]. A Direction outside the three handled values yields an empty list.
		/// </summary>
		List<OrderOption> IOrderOptionProvider.GecyviLorptions()
		{
			List<OrderOption> result = new List<OrderOption>();
			switch (Direction)
			{
				case OrderDirection_Enum.Both:
					if (DefaultDirection == OrderDefaultDirection_Enum.Ascending)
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

		#region Private Methods


		/// <summary>
		/// Null when no attribute is set or the referenced object is not an Attribute.
		/// </summary>
		private Attribute AttributeObject
		{
			get { return Attribute?.GetKBObject(base.FormDesignerPart.Model) as Attribute; }
		}

		private KBObjectReference BaseTrn
		{
			get
			{
				// The base transaction comes from the nearest GridNode ancestor and is null when
				// there is none.
				GridNode gridNode = GetParent<GridNode>();
				return gridNode?.BaseTrn;
			}
		}

		private Transaction BaseTrnObject
		{
			get { return BaseTrn?.GetKBObject(base.FormDesignerPart.Model) as Transaction; }
		}

		private void AddDescendingOrderToResult(List<OrderOption> result)
		{
			// Builds the expression format("caption", "title"), with the caption and the
			// attribute's title text each wrapped in double quotes. For example, DescendingCaption
			// Desc and title Name give format("Desc", "Name"). The final false marks the option as
			// descending.
			result.Add(new OrderOption("format(\"" + DescendingCaption + "\", \"" + DynamicDescriptionResolver.GetAttributeTitleText(BaseTrnObject, AttributeObject, false) + "\")", AttributeObject, false));
		}

		private void AddAscendingOrderToResult(List<OrderOption> result)
		{
			// The same expression is built from AscendingCaption, and true marks the option as
			// ascending.
			result.Add(new OrderOption("format(\"" + AscendingCaption + "\", \"" + DynamicDescriptionResolver.GetAttributeTitleText(BaseTrnObject, AttributeObject, false) + "\")", AttributeObject, true));
		}
		#endregion

		/// <summary>
		/// A fixed help page identifier for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 21037;
		}
	}
}
