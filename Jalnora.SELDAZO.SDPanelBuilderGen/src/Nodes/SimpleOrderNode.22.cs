/*
 * Describes one sort option for a panel designer, built on a single attribute with ascending,
 * descending or both directions. Every property is kept in the node's property bag through
 * GetPropertyValue and SetPropertyValue. The designer asks GetDefaultValue for the two caption
 * defaults, which come from type-specific templates in SDPanelDesignerSettings with the attribute
 * description filled in. It asks IsVisibleProperty to show or hide the captions and
 * DefaultDirection according to Direction. GecyviLorptions turns the current settings into one or
 * two OrderOption entries, each pairing a caption with the attribute and a direction flag.
 */
using Artech.Architecture.BL.Framework;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Events;
using Artech.Common.Framework.KnowledgeBase;
using Artech.Common.Helpers.Source;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Forms;
using Artech.Genexus.Common.Parts.SDPanel;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("SimpleOrder", false, "LanviRa.Resources.Icons, Order", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Attribute:Direction")]
	public class SimpleOrderNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IOrderOptionProvider
	{
		/// <summary>
		/// With no attribute the caption is just "Simple Order"; otherwise, for an attribute named
		/// CustomerName with Direction Both, it reads "Simple Order (Att:CustomerName,
		/// Direction:Both)".
		/// </summary>
		public override string InternalCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (Attribute != null)
				{
					return $"Simple Order (Att:{Attribute.GetName(this.FormDesignerPart.Model)}, Direction:{this.Direction})";
				}
				return "Simple Order";
			}
		}

		/// <summary>
		/// Later code calls GetKBObject on this reference without a null check, so the caption
		/// defaults and the order options all need it set.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Attribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Attribute", value); }
		}

		/// <summary>
		/// New nodes offer both directions unless changed.
		/// </summary>
		[System.ComponentModel.DefaultValue(OrderDirection_Enum.Both)]
		[NodePropertyDefinition(NotNull = true)]
		public OrderDirection_Enum Direction
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<OrderDirection_Enum>("Direction"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Direction", value); }
		}

		/// <summary>
		/// The default value is resolved through GetDefaultValue keyed on Attribute, and visibility
		/// through IsVisibleProperty keyed on Direction; DescendingCaption below is handled the
		/// same way.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		[BaseDesignerNodeVisibleResolver("Direction")]
		public string AscendingCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("AscendingCaption"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("AscendingCaption", value); }
		}

		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		[BaseDesignerNodeVisibleResolver("Direction")]
		public string DescendingCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("DescendingCaption"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("DescendingCaption", value); }
		}

		/// <summary>
		/// Read only when Direction is Both, where it decides which of the two options is yielded
		/// first.
		/// </summary>
		[System.ComponentModel.DefaultValue(OrderDefaultDirection_Enum.Ascending)]
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Direction")]
		public OrderDefaultDirection_Enum DefaultDirection
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<OrderDefaultDirection_Enum>("DefaultDirection"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("DefaultDirection", value); }
		}



		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Settings are read once here and handed to whichever caption helper is chosen.
			SDPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			if (propertyName == "DescendingCaption")
			{
				return GetDefaultValueForDescendingCaption(out value, settings);
			}
			else if (propertyName == "AscendingCaption")
			{
				return GetDefaultValueForAscendingCaption(out value, settings);
			}
			else
				throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool GetDefaultValueForDescendingCaption(out object value, SDPanelDesignerSettings settings)
		{


			string result = null;

			// The attribute's database type picks the settings template: NUMERIC uses the numeric
			// caption, CHARACTER, VARCHAR and LONGVARCHAR the character one, DATE and DATETIME the
			// date one, and every other type the fallback.
			switch ((this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute).Type)
			{
				case eDBType.NUMERIC:
					result = settings.NumericDescendingOrderCaption;
					break;

				case eDBType.CHARACTER:
				case eDBType.VARCHAR:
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

			// The "<AttDescription>" placeholder is replaced with the attribute's Description, so
			// a template such as "<AttDescription> (Z-A)" on an attribute described as Name gives
			// "Name (Z-A)"; a template without the placeholder is returned as is.
			value = result.Replace("<AttDescription>", ((Attribute)this.Attribute.GetKBObject(this.FormDesignerPart.Model)).Description);

			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool GetDefaultValueForAscendingCaption(out object value, SDPanelDesignerSettings settings)
		{
			string result = null;

			// Same type-to-template mapping as the descending helper; only the case order differs.
			switch ((this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute).Type)
			{
				case eDBType.NUMERIC:
					result = settings.NumericAscendingOrderCaption;
					break;

				case eDBType.DATE:
				case eDBType.DATETIME:
					result = settings.DateAscendingOrderCaption;
					break;

				case eDBType.CHARACTER:
				case eDBType.VARCHAR:
				case eDBType.LONGVARCHAR:
					result = settings.CharacterAscendingOrderCaption;
					break;

				default:
					result = settings.OtherTypeAscendingOrderCaption;
					break;
			}

			value = result.Replace("<AttDescription>", ((Attribute)this.Attribute.GetKBObject(this.FormDesignerPart.Model)).Description);

			return true;
		}

		/// <summary>
		/// Example: Direction Ascending shows AscendingCaption and hides DescendingCaption and
		/// DefaultDirection; Direction Both shows all three.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "AscendingCaption")
			{
				return this.Direction == OrderDirection_Enum.Both || this.Direction == OrderDirection_Enum.Ascending;
			}
			else if (propertyName == "DescendingCaption")
			{
				return this.Direction == OrderDirection_Enum.Both || this.Direction == OrderDirection_Enum.Descending;
			}
			else if (propertyName == "DefaultDirection")
			{
				return this.Direction == OrderDirection_Enum.Both;
			}

			// Unknown property names throw instead of defaulting to visible.
			throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		/// <summary>
		/// As an iterator this runs only when enumerated, so it reflects Direction and
		/// DefaultDirection at that moment; Both yields two options with the default direction
		/// first, and any other value yields nothing.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		IEnumerable<OrderOption> IOrderOptionProvider.GecyviLorptions()
		{
			if (this.Direction == OrderDirection_Enum.Ascending)
			{
				yield return AddAscendingOrderToResult();
			}
			else if (this.Direction == OrderDirection_Enum.Descending)
			{
				yield return AddDescendingOrderToResult();
			}
			else if (this.Direction == OrderDirection_Enum.Both)
			{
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
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private OrderOption AddDescendingOrderToResult()
		{
			// The attribute is resolved against the form designer part's model at each call, not
			// cached.
			Genexus.Common.Objects.Attribute attribute = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Genexus.Common.Objects.Attribute;

			// The false flag in the single (attribute, bool) pair marks a descending sort, and the
			// option carries DescendingCaption.
			return new OrderOption(this.DescendingCaption, new (Genexus.Common.Objects.Attribute, bool)[] { (attribute, false) });
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private OrderOption AddAscendingOrderToResult()
		{
			Genexus.Common.Objects.Attribute attribute = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Genexus.Common.Objects.Attribute;

			// The true flag marks an ascending sort, paired with AscendingCaption.
			return new OrderOption(this.AscendingCaption, new (Genexus.Common.Objects.Attribute, bool)[] { (attribute, true) });
		}

		/// <summary>
		/// Returns a fixed help page id for this node type.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			return (21037);
		}
	}
}
