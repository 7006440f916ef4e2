/*
 * Defines a designer node for one sortable attribute and the order options it offers. Attribute
 * and Direction drive everything else. Direction decides which caption and default-direction
 * properties the property grid shows. Captions left unset are filled from per-data-type templates
 * in the panel designer settings, with the attribute's description substituted in. When asked for
 * order options, the node yields one or two options on the same attribute. If both directions are
 * allowed, DefaultDirection sets which comes first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.UI.Framework;
using Artech.Common;
using Artech.Common.Framework;
using Artech.Common.Properties;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("SimpleOrder", false, "LanviRa.Resources.Icons, Order", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Attribute:Direction")]
	public class SimpleOrderNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IOrderOptionProvider
	{

		/// <summary>
		/// Once an attribute is set, the caption includes its name and the direction, for example
		/// "Simple Order (Att:X, Direction:Both)". Without one it falls back to the bare text.
		/// </summary>
		public override string InternalCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (this.Attribute != null)
				{
					return String.Format("Simple Order (Att:{0}, Direction:{1})", this.Attribute.GetName(FormDesignerPart.Model), Direction);
				}
				return "Simple Order";
			}
		}



		/// <summary>
		/// Every other property's default and the option builders read this reference. It is marked
		/// not null and allows no "none" value, so code below dereferences it without checking.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<KBObjectReference>("Attribute");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("Attribute", value);
			}
		}


		
		/// <summary>
		/// Controls which caption properties and whether DefaultDirection are visible, and which
		/// options the node yields. It defaults to Both.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[DefaultValue(OrderDirection_Enum.Both)]
		public OrderDirection_Enum Direction
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<OrderDirection_Enum>("Direction");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("Direction", value);
			}
		}

		/// <summary>
		/// Default and visibility for this property are answered by GetDefaultValue and
		/// IsVisibleProperty below. Both dispatch on this exact property name string.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		[BaseDesignerNodeVisibleResolver("Direction")]
		public string AscendingCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<string>("AscendingCaption");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("AscendingCaption", value);
			}
		}

		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		[BaseDesignerNodeVisibleResolver("Direction")]
		public string DescendingCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<string>("DescendingCaption");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("DescendingCaption", value);
			}
		}

		/// <summary>
		/// Only meaningful, and only shown, when Direction is Both. It then decides which of the
		/// two options is yielded first.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[DefaultValue(OrderDefaultDirection_Enum.Ascending)]
		[BaseDesignerNodeVisibleResolver("Direction")]
		public OrderDefaultDirection_Enum DefaultDirection
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<OrderDefaultDirection_Enum>("DefaultDirection");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("DefaultDirection", value);
			}
		}
		
		/// <summary>
		/// Handles only the two caption names. Any other property name throws
		/// SDPanelDesignerException with the name and this node's path, so giving another property
		/// a default resolver needs a new branch here.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{	
			// The settings are read once here and passed to whichever caption helper runs.
			SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			if (propertyName == "AscendingCaption")
			{
				return GetDefaultValueForAscendingCaption(out value, settings);
			}
			else if (propertyName == "DescendingCaption")
			{
				return GetDefaultValueForDescendingCaption(out value, settings);
			}
			else
			{ throw new SDPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path)); }
		}
			
		

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool GetDefaultValueForDescendingCaption(out object value, SDPanelDesignerSettings settings)
		{
			string template = null;
			// The referenced KB object is cast to an attribute only to read its database type,
			// which selects the caption template.
			Jalnora.Genexus.Common.eDBType dataType = (this.Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
			// Numeric types use one template, character, varchar and GUID share one, date and
			// datetime share one. The remaining listed types and any unlisted type all fall back
			// to the OtherType template.
			switch (dataType)
			{
				case Jalnora.Genexus.Common.eDBType.NUMERIC:
					template = settings.NumericDescendingOrderCaption;
					break;
				case Jalnora.Genexus.Common.eDBType.CHARACTER:
				case Jalnora.Genexus.Common.eDBType.VARCHAR:
				case Jalnora.Genexus.Common.eDBType.GUID:
					template = settings.CharacterDescendingOrderCaption;
					break;
				case Jalnora.Genexus.Common.eDBType.DATE:
				case Jalnora.Genexus.Common.eDBType.DATETIME:
					template = settings.DateDescendingOrderCaption;
					break;
				case Jalnora.Genexus.Common.eDBType.Boolean:
				case Jalnora.Genexus.Common.eDBType.LONGVARCHAR:
				case Jalnora.Genexus.Common.eDBType.BLOB:
				case Jalnora.Genexus.Common.eDBType.BITMAP:
					template = settings.OtherTypeDescendingOrderCaption;
					break;
				default:
					template = settings.OtherTypeDescendingOrderCaption;
					break;
			}
			// Replaces every "<AttDescription>" placeholder with the attribute's description. For
			// example, a template "<AttDescription> (Z-A)" with description "Name" gives "Name
			// (Z-A)". The method returns true on every path that reaches here.
			value = template.Replace("<AttDescription>",
				this.Attribute.GetKBObject(FormDesignerPart.Model).Description);
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool GetDefaultValueForAscendingCaption(out object value, SDPanelDesignerSettings settings)
		{
			string template = null;
			// Same steps as the descending helper, but reads the ascending templates from the
			// settings.
			Jalnora.Genexus.Common.eDBType dataType = (this.Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
			switch (dataType)
			{
				case Jalnora.Genexus.Common.eDBType.NUMERIC:
					template = settings.NumericAscendingOrderCaption;
					break;
				case Jalnora.Genexus.Common.eDBType.CHARACTER:
				case Jalnora.Genexus.Common.eDBType.VARCHAR:
				case Jalnora.Genexus.Common.eDBType.GUID:
					template = settings.CharacterAscendingOrderCaption;
					break;
				case Jalnora.Genexus.Common.eDBType.DATE:
				case Jalnora.Genexus.Common.eDBType.DATETIME:
					template = settings.DateAscendingOrderCaption;
					break;
				case Jalnora.Genexus.Common.eDBType.Boolean:
				case Jalnora.Genexus.Common.eDBType.LONGVARCHAR:
				case Jalnora.Genexus.Common.eDBType.BLOB:
				case Jalnora.Genexus.Common.eDBType.BITMAP:
					template = settings.OtherTypeAscendingOrderCaption;
					break;
				default:
					template = settings.OtherTypeAscendingOrderCaption;
					break;
			}
			value = template.Replace("<AttDescription>",
				this.Attribute.GetKBObject(FormDesignerPart.Model).Description);
			return true;
		}

		/// <summary>
		/// Answers visibility for the properties marked with the visible resolver, using only the
		/// current Direction. Unknown names throw, as in GetDefaultValue.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "AscendingCaption")
			{
				// Both shows both captions; otherwise only the caption matching the single
				// direction is shown.
				if (Direction == OrderDirection_Enum.Both)
					return true;
				return Direction == OrderDirection_Enum.Ascending;
			}
			else if (propertyName == "DescendingCaption")
			{
				if (Direction == OrderDirection_Enum.Both)
					return true;
				return Direction == OrderDirection_Enum.Descending;
			}
			else if (propertyName == "DefaultDirection")
			{
				// A single direction leaves nothing to choose between, so DefaultDirection is
				// hidden.
				if (Direction == OrderDirection_Enum.Both)
					return true;
				else
					return false;
			}
			else
			{
				throw new SDPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		/// <summary>
		/// This is an iterator, so Direction and DefaultDirection are read when the result is
		/// enumerated, not when the method is called. Ascending or Descending yields one option.
		/// Both yields two; with DefaultDirection Descending the descending option comes first. Any
		/// other Direction value yields nothing.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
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
		[MethodImpl(MethodImplOptions.NoInlining)]
		private OrderOption AddDescendingOrderToResult()
		{
			var att = this.Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
			// The tuple flag false marks descending order on this single attribute. The caption
			// may come from the default resolver if none was set.
			return new OrderOption(this.DescendingCaption, new[] { (att, false) });
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private OrderOption AddAscendingOrderToResult()
		{
			var att = this.Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
			// The tuple flag true marks ascending order. Otherwise this is built the same way as
			// the descending option.
			return new OrderOption(this.AscendingCaption, new[] { (att, true) });
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			// Fixed help page identifier for this node type.
			return 21037;
		}
	}
}
