/*
 * Defines a designer node for one sort option on a single attribute. The attribute, direction,
 * captions and default direction are stored as node properties. Caption defaults are picked from
 * WebPanelDesignerSettings by the attribute's data type. Caption and default-direction properties
 * are shown or hidden according to Direction. The node's order options combine each caption with
 * the attribute's title text, which is taken relative to the base transaction of the enclosing
 * GridNode.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using Artech.Architecture.Common.Attributes;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Editors;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Udm.Framework;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("SimpleOrder", false, "LanviRa.Resources.Icons, Order", typeof(Icons), InternalNameVisible = false,
		CaptionProperties = "Attribute:Direction")]
	public class SimpleOrderNode : BaseDesignerNode, INodeGetDefaultValue, IOrderOptionProvider, INodeIsVisibleProperty
	{
		public override string InternalCaption
		{
			get
			{
				// With no attribute chosen, the caption is fixed text. Otherwise the attribute's
				// name is resolved in the designer model, giving, for example, "Simple Order
				// (Att:X, Direction:Both)".
				return (Attribute == null)
					? "Simple Order"
					: string.Format("Simple Order (Att:{0}, Direction:{1})", Attribute.GetName(FormDesignerPart.Model), Direction);
			}
		}

		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Attribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("Attribute");
			}
			set
			{
				SetPropertyValue("Attribute", value);
			}
		}

		[NodePropertyDefinition(NotNull = true)]
		[DefaultValue(OrderDirection_Enum.Both)]
		public OrderDirection_Enum Direction
		{
			get
			{
				return GetPropertyValue<OrderDirection_Enum>("Direction");
			}
			set
			{
				SetPropertyValue("Direction", value);
			}
		}

		/// <summary>
		/// GetDefaultValue and IsVisibleProperty below both handle this property name.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolverAttribute("Attribute")]
		[BaseDesignerNodeVisibleResolverAttribute("Direction")]
		public string AscendingCaption
		{
			get
			{
				return GetPropertyValue<string>("AscendingCaption");
			}
			set
			{
				SetPropertyValue("AscendingCaption", value);
			}
		}

		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolverAttribute("Attribute")]
		[BaseDesignerNodeVisibleResolverAttribute("Direction")]
		public string DescendingCaption
		{
			get
			{
				return GetPropertyValue<string>("DescendingCaption");
			}
			set
			{
				SetPropertyValue("DescendingCaption", value);
			}
		}

		[NodePropertyDefinition(NotNull = true)]
		[DefaultValue(OrderDefaultDirection_Enum.Ascending)]
		[BaseDesignerNodeVisibleResolverAttribute("Direction")]
		public OrderDefaultDirection_Enum DefaultDirection
		{
			get
			{
				return GetPropertyValue<OrderDefaultDirection_Enum>("DefaultDirection");
			}
			set
			{
				SetPropertyValue("DefaultDirection", value);
			}
		}

		/// <summary>
		/// The settings are fetched again on every call and passed to the type-specific helper. Any
		/// property name other than the two caption names throws, so new resolver-attributed
		/// properties need a branch here.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			WebPanelDesignerSettings designerSettings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			if (propertyName == "AscendingCaption")
				return GetDefaultValueForAscendingCaption(out value, designerSettings);
			else if (propertyName == "DescendingCaption")
				return GetDefaultValueForDescendingCaption(out value, designerSettings);
			else
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		/// <summary>
		/// Starts from the other-type caption and only switches when the attribute reference is set
		/// and has an entity key. For example, a VARCHAR attribute yields
		/// CharacterDescendingOrderCaption. Returning false when the chosen setting is null tells
		/// the caller that no default exists.
		/// </summary>
		private bool GetDefaultValueForDescendingCaption(out object value, WebPanelDesignerSettings settings)
		{
			string result = settings.OtherTypeDescendingOrderCaption;
			if (Attribute != null && Attribute.EntityKey != null)
			{
				switch (this.AttributeObject.Type)
				{
					case eDBType.NUMERIC:
						result = settings.NumericDescendingOrderCaption;
						break;
					case eDBType.VARCHAR:
					case eDBType.CHARACTER:
					case eDBType.LONGVARCHAR:
						result = settings.CharacterDescendingOrderCaption;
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
			value = result;
			return value != null;
		}

		/// <summary>
		/// Mirrors the descending helper but reads the ascending settings. The type mapping is the
		/// same: NUMERIC, the three character types, DATE/DATETIME, and everything else.
		/// </summary>
		private bool GetDefaultValueForAscendingCaption(out object value, WebPanelDesignerSettings settings)
		{
			string result = settings.OtherTypeAscendingOrderCaption;
			if (Attribute != null)
			{
				switch (this.AttributeObject.Type)
				{
					case eDBType.NUMERIC:
						result = settings.NumericAscendingOrderCaption;
						break;
					case eDBType.VARCHAR:
					case eDBType.CHARACTER:
					case eDBType.LONGVARCHAR:
						result = settings.CharacterAscendingOrderCaption;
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
			value = result;
			return value != null;
		}

		/// <summary>
		/// Visibility follows Direction alone. For example, Ascending shows AscendingCaption but
		/// hides DescendingCaption and DefaultDirection, which only matters when both directions
		/// are offered. Unknown names throw.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "AscendingCaption":
					return Direction == OrderDirection_Enum.Both || Direction == OrderDirection_Enum.Ascending;
				case "DescendingCaption":
					return Direction == OrderDirection_Enum.Both || Direction == OrderDirection_Enum.Descending;
				case "DefaultDirection":
					return Direction == OrderDirection_Enum.Both;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		/// <summary>
		/// Both yields two options, and DefaultDirection decides which comes first. A single
		/// direction yields one option. Any other Direction value returns an empty list.
		/// </summary>
		List<OrderOption> IOrderOptionProvider.GecyviLorptions()
		{
			var result = new List<OrderOption>();
			if (Direction == OrderDirection_Enum.Both)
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
			else if (Direction == OrderDirection_Enum.Ascending)
				AddAscendingOrderToResult(result);
			else if (Direction == OrderDirection_Enum.Descending)
				AddDescendingOrderToResult(result);

			return result;
		}

		/// <summary>
		/// This is null when the reference is null or does not resolve to an Attribute in the
		/// designer model.
		/// </summary>
		private Attribute AttributeObject => Attribute?.GetKBObject(FormDesignerPart.Model) as Attribute;

		private KBObjectReference BaseTrn
		{
			get
			{
				// Uses the nearest GridNode ancestor. Without one, BaseTrn and BaseTrnObject are
				// null.
				var gridNode = GetParent<GridNode>();
				return gridNode?.BaseTrn;
			}
		}

		private Transaction BaseTrnObject => BaseTrn?.GetKBObject(FormDesignerPart.Model) as Transaction;

		private void AddDescendingOrderToResult(List<OrderOption> result)
		{
			// Builds a text expression by splicing the caption and the attribute title between
			// literal double quotes. A caption X and title Y give format("X", "Y"). The final
			// false marks the option as descending.
			result.Add(new OrderOption("format(\"" + this.DescendingCaption + "\", \"" +
				DynamicDescriptionResolver.GetAttributeTitleText(this.BaseTrnObject, this.AttributeObject, false) + "\")",
				this.AttributeObject, false));
		}

		private void AddAscendingOrderToResult(List<OrderOption> result)
		{
			// Same expression shape as the descending option, using AscendingCaption. The final
			// true marks it as ascending.
			result.Add(new OrderOption("format(\"" + this.AscendingCaption + "\", \"" +
				DynamicDescriptionResolver.GetAttributeTitleText(this.BaseTrnObject, this.AttributeObject, false) + "\")",
				this.AttributeObject, true));
		}

		public override int GetHelpPageId()
		{
			return 21037;
		}
	}
}
