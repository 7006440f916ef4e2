/*
 * Defines a designer node for one sortable attribute, offering an ascending sort, a descending
 * sort or both. The Direction property drives the rest: IsVisibleProperty hides caption and
 * default-direction properties that do not apply, and GecyviLorptions yields one or two
 * OrderOption entries in an order set by DefaultDirection. GetDefaultValue supplies default
 * captions from the designer settings, choosing a template by the attribute's data type and
 * inserting the attribute's description. Each option looks up the referenced attribute in the
 * designer model when it is built.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("SimpleOrder", false, "LanviRa.Resources.Icons, Order", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Attribute:Direction")]
	public class SimpleOrderNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IOrderOptionProvider
	{
		/// <summary>
		/// The attribute name is looked up through the designer model, so this caption has detail
		/// only once an attribute is referenced.
		/// </summary>
		public override string InternalCaption =>
			Attribute != null ? $"Simple Order (Att:{Attribute.GetName(FormDesignerPart.Model)}, Direction:{Direction})" : "Simple Order";

		#region Properties

		/// <summary>
		/// The settings only allow a reference to an Attribute object and reject both "none" and a
		/// missing object.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Attribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>(nameof(Attribute)); }
			set { SetPropertyValue(nameof(Attribute), value); }
		}

		[NodePropertyDefinition(NotNull = true)]
		[DefaultValue(OrderDirection_Enum.Both)]
		public OrderDirection_Enum Direction
		{
			get { return GetPropertyValue<OrderDirection_Enum>(nameof(Direction)); }
			set { SetPropertyValue(nameof(Direction), value); }
		}

		/// <summary>
		/// Visibility depends on Direction and the default depends on Attribute, which matches the
		/// cases handled in IsVisibleProperty and GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver(nameof(Direction))]
		[BaseDesignerNodeDefaultValueResolver(nameof(Attribute))]
		public string AscendingCaption
		{
			get { return GetPropertyValue<string>(nameof(AscendingCaption)); }
			set { SetPropertyValue(nameof(AscendingCaption), value); }
		}

		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver(nameof(Direction))]
		[BaseDesignerNodeDefaultValueResolver(nameof(Attribute))]
		public string DescendingCaption
		{
			get { return GetPropertyValue<string>(nameof(DescendingCaption)); }
			set { SetPropertyValue(nameof(DescendingCaption), value); }
		}

		[NodePropertyDefinition(NotNull = true)]
		[DefaultValue(OrderDefaultDirection_Enum.Ascending)]
		[BaseDesignerNodeVisibleResolver(nameof(Direction))]
		public OrderDefaultDirection_Enum DefaultDirection
		{
			get { return GetPropertyValue<OrderDefaultDirection_Enum>(nameof(DefaultDirection)); }
			set { SetPropertyValue(nameof(DefaultDirection), value); }
		}
		#endregion

		/// <summary>
		/// Returns true for both caption properties. Any other name throws with this node's Path,
		/// so a new property marked with a default resolver needs its own case here.
		/// </summary>
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			var settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			switch (propertyName)
			{
				case nameof(AscendingCaption):
					return GetDefaultValueForAscendingCaption(out value, settings);
				case nameof(DescendingCaption):
					return GetDefaultValueForDescendingCaption(out value, settings);
				default:
					throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
		}

		private bool GetDefaultValueForDescendingCaption(out object value, SDPanelDesignerSettings settings)
		{
			string caption;
			// The data type picks the template group: the three character types share one, NUMERIC
			// has its own, DATE and DATETIME share one, and every other type uses the "other"
			// caption.
			eDBType type = (Attribute.GetKBObject(FormDesignerPart.Model) as Attribute).Type;
			switch (type)
			{
				case eDBType.CHARACTER:
				case eDBType.VARCHAR:
				case eDBType.LONGVARCHAR:
					caption = settings.CharacterDescendingOrderCaption;
					break;
				case eDBType.NUMERIC:
					caption = settings.NumericDescendingOrderCaption;
					break;
				case eDBType.DATE:
				case eDBType.DATETIME:
					caption = settings.DateDescendingOrderCaption;
					break;
				default:
					caption = settings.OtherTypeDescendingOrderCaption;
					break;
			}
			// Every occurrence of the placeholder is replaced. For example, a character template
			// "<AttDescription> (Z-A)" with the description "Name" gives "Name (Z-A)".
			value  = caption.Replace("<AttDescription>", Attribute.GetKBObject(FormDesignerPart.Model).Description);
			return true;
		}

		private bool GetDefaultValueForAscendingCaption(out object value, SDPanelDesignerSettings settings)
		{
			string caption;
			eDBType type = (Attribute.GetKBObject(FormDesignerPart.Model) as Attribute).Type;
			switch (type)
			{
				case eDBType.CHARACTER:
				case eDBType.VARCHAR:
				case eDBType.LONGVARCHAR:
					caption = settings.CharacterAscendingOrderCaption;
					break;
				case eDBType.NUMERIC:
					caption = settings.NumericAscendingOrderCaption;
					break;
				case eDBType.DATE:
				case eDBType.DATETIME:
					caption = settings.DateAscendingOrderCaption;
					break;
				default:
					caption = settings.OtherTypeAscendingOrderCaption;
					break;
			}
			// This mirrors the descending method but reads the ascending caption settings.
			value = caption.Replace("<AttDescription>", Attribute.GetKBObject(FormDesignerPart.Model).Description);
			return true;
		}

		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case nameof(AscendingCaption):
					// With Both, each caption is shown. Otherwise only the caption for the chosen
					// direction is visible.
					return Direction == OrderDirection_Enum.Both ? true : Direction == OrderDirection_Enum.Ascending;
				case nameof(DescendingCaption):
					return Direction == OrderDirection_Enum.Both ? true : Direction == OrderDirection_Enum.Descending;
				case nameof(DefaultDirection):
					// DefaultDirection only decides which option comes first, so it is shown only
					// when both options exist.
					return Direction == OrderDirection_Enum.Both;
				default:
					throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		/// <summary>
		/// This yields two options for Both and one otherwise, and nothing for a Direction outside
		/// these three cases. For example, Both with DefaultDirection Descending yields the
		/// descending option first and then the ascending one.
		/// </summary>
		IEnumerable<OrderOption> IOrderOptionProvider.GecyviLorptions()
		{
			switch (Direction)
			{
				case OrderDirection_Enum.Descending:
					yield return AddDescendingOrderToResult();
					break;
				case OrderDirection_Enum.Both:
					if (DefaultDirection == OrderDefaultDirection_Enum.Ascending)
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
			}
		}

		private OrderOption AddDescendingOrderToResult()
		{
			var att = (Attribute.GetKBObject(FormDesignerPart.Model) as Attribute);
			// The caption comes from the DescendingCaption property, and the tuple's false flag
			// marks the option as descending.
			var option = new OrderOption(this.DescendingCaption, (att, false));
			return option;
		}
		private OrderOption AddAscendingOrderToResult()
		{
			var att = (Attribute.GetKBObject(FormDesignerPart.Model) as Attribute);
			// Here the tuple flag is true, which marks the option as ascending.
			var option = new OrderOption(this.AscendingCaption, (att, true));
			return option;
		}

		public override int GetHelpPageId()
		{
			return 21037;
		}
	}
}
