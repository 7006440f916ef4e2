/*
 * A designer node that orders a panel by one attribute in ascending order, descending order or
 * both. Its settings live in the node's property bag through GetPropertyValue and
 * SetPropertyValue. The designer calls GetDefaultValue to fill the two captions from per-type
 * templates, and IsVisibleProperty to hide settings that the chosen Direction makes irrelevant.
 * GecyviLorptions turns the current settings into one or two OrderOption entries. Caption defaults
 * and options resolve the Attribute reference against FormDesignerPart.Model, so they need it set.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The caption is built from the Attribute and Direction properties, and the internal name is
	/// hidden.
	/// </summary>
	[NodeDefinition("SimpleOrder", false, "LanviRa.Resources.Icons, Order", typeof(Icons), InternalNameVisible = false, CaptionProperties = nameof(Attribute) + ":" + nameof(Direction))]
	public class SimpleOrderNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IOrderOptionProvider
	{
		public override string InternalCaption
		{
			get
			{
				// With no attribute chosen, the name cannot be resolved, so a fixed caption is
				// returned. Otherwise the result reads like "Simple Order (Att:<name>,
				// Direction:Both)".
				if (Attribute == null)
				{
					return "Simple Order";
				}
				else
				{
					return string.Format("Simple Order (Att:{0}, Direction:{1})", Attribute.GetName(FormDesignerPart.Model), Direction);
				}
			}
		}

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
		/// The resolver attributes name the property that visibility or the default depends on. The
		/// rules themselves are in IsVisibleProperty and GetDefaultValue.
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
		[BaseDesignerNodeDefaultValueResolver(nameof(Attribute))]
		[BaseDesignerNodeVisibleResolver(nameof(Direction))]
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

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			SDPanelDesignerSettings sdPanelDesignerSettings;
			// The settings supply the caption templates for each data type and are read once,
			// before dispatching on the property name.
			sdPanelDesignerSettings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			if (propertyName == nameof(AscendingCaption))
			{
				return GetDefaultValueForAscendingCaption(out value, sdPanelDesignerSettings);
			}
			else if (propertyName == nameof(DescendingCaption))
			{
				return GetDefaultValueForDescendingCaption(out value, sdPanelDesignerSettings);
			}
			else
			{
				// Any other property name throws, so a property given a default resolver needs its
				// own branch here.
				throw new SDPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
			}
		}
		private bool GetDefaultValueForDescendingCaption(out object value, SDPanelDesignerSettings settings)
		{
			String format;
			// The template is chosen by the attribute's database type. NUMERIC uses the numeric
			// template, the three character types share one, DATE and DATETIME share one, and
			// every other type falls to the "other" template.
			switch ((Attribute.GetKBObject(FormDesignerPart.Model) as Attribute).Type)
			{
				case Genexus.Common.eDBType.NUMERIC:
					format = settings.NumericDescendingOrderCaption;
					break;
				case Genexus.Common.eDBType.CHARACTER:
				case Genexus.Common.eDBType.VARCHAR:
				case Genexus.Common.eDBType.LONGVARCHAR:
					format = settings.CharacterDescendingOrderCaption;
					break;
				case Genexus.Common.eDBType.DATE:
				case Genexus.Common.eDBType.DATETIME:
					format = settings.DateDescendingOrderCaption;
					break;
				default:
					format = settings.OtherTypeDescendingOrderCaption;
					break;
			}

			// Every "<AttDescription>" token is replaced with the attribute's description. For
			// example, the template "<AttDescription> descending" with the description "Customer
			// Name" gives "Customer Name descending".
			value = format.Replace("<AttDescription>", Attribute.GetKBObject(FormDesignerPart.Model).Description);
			return true;
		}
		/// <summary>
		/// Mirrors the descending resolver with the ascending templates, so any change to the type
		/// grouping must be made in both.
		/// </summary>
		private bool GetDefaultValueForAscendingCaption(out object value, SDPanelDesignerSettings settings)
		{
			String format;
			switch ((Attribute.GetKBObject(FormDesignerPart.Model) as Attribute).Type)
			{
				case Genexus.Common.eDBType.NUMERIC:
					format = settings.NumericAscendingOrderCaption;
					break;
				case Genexus.Common.eDBType.CHARACTER:
				case Genexus.Common.eDBType.VARCHAR:
				case Genexus.Common.eDBType.LONGVARCHAR:
					format = settings.CharacterAscendingOrderCaption;
					break;
				case Genexus.Common.eDBType.DATE:
				case Genexus.Common.eDBType.DATETIME:
					format = settings.DateAscendingOrderCaption;
					break;
				default:
					format = settings.OtherTypeAscendingOrderCaption;
					break;
			}

			value = format.Replace("<AttDescription>", Attribute.GetKBObject(FormDesignerPart.Model).Description);
			return true;
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Ascending shows only AscendingCaption, Descending shows only DescendingCaption, and
			// Both shows both captions plus DefaultDirection.
			if (propertyName == nameof(AscendingCaption))
			{
				return Direction == OrderDirection_Enum.Ascending || Direction == OrderDirection_Enum.Both;
			}
			else if (propertyName == nameof(DescendingCaption))
			{
				return Direction == OrderDirection_Enum.Descending || Direction == OrderDirection_Enum.Both;
			}
			else if (propertyName == nameof(DefaultDirection))
			{
				return Direction == OrderDirection_Enum.Both;
			}
			else
			{
				// Unknown property names throw, just as in GetDefaultValue.
				throw new SDPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
			}

		}

		/// <summary>
		/// This is an iterator, so the options are built on each enumeration from the current
		/// Direction and captions. A Direction outside the three cases yields nothing.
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
					// With Both, an Ascending default puts ascending first. Any other
					// DefaultDirection value puts descending first.
					switch (DefaultDirection)
					{
						case OrderDefaultDirection_Enum.Ascending:
							yield return AddAscendingOrderToResult();
							yield return AddDescendingOrderToResult();
							break;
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
			Attribute attribute = Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;
			// Wraps a single-element array that pairs the resolved attribute with false, meaning
			// descending. The caption is the current DescendingCaption value.
			return new OrderOption(DescendingCaption, new (Attribute Attribute, bool Ascending)[] { (attribute, false) });
		}

		private OrderOption AddAscendingOrderToResult()
		{
			Attribute attribute = Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;
			// Same as the descending builder, with true for ascending and the AscendingCaption
			// value.
			return new OrderOption(AscendingCaption, new (Attribute Attribute, bool Ascending)[] { (attribute, true) });
		}

		public override int GetHelpPageId()
		{
			// Returns a fixed help page id for this node type.
			return 21037;
		}
	}
}
