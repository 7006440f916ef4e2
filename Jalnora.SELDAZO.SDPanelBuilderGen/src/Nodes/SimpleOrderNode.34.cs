/*
 * Lets a panel offer sorting on a single attribute, with the attribute, allowed directions,
 * captions and default direction all kept in the node's property bag. The designer calls
 * GetDefaultValue to fill the captions from panel settings, chosen by the attribute's database
 * type, and calls IsVisibleProperty to hide settings that the current Direction makes pointless.
 * GecyviLorptions then turns the node into one or two OrderOption entries, each pairing a caption
 * with the attribute and an ascending flag, with the default direction first when both are
 * allowed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Jalnora.Architecture.Common;

using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Objects.Source;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Model;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Static;
using GarmeLin.WorkWithDevices.Utils;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("SimpleOrder", false,"LanviRa.Resources.Icons, Order", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Attribute:Direction")]
	public class SimpleOrderNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IOrderOptionProvider
	{
		public override string InternalCaption
		{
			// The attribute name is resolved against the designer's model on each read, and the
			// Direction enum value is formatted by name; with no attribute set, only the plain
			// label is shown.
			get { return Attribute != null ? string.Format("Simple Order (Att:{0}, Direction:{1})", Attribute.GetName(this.FormDesignerPart.Model), Direction) : "Simple Order"; }
		}

		[NodePropertyDefinition(NotNull = true)]
		[Jalnora.Architecture.Common.Objects.KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		
		public Jalnora.Architecture.Common.Objects.KBObjectReference Attribute
		{
			// Each property is stored under a key equal to its own name, and those same strings
			// are the propertyName cases in GetDefaultValue and IsVisibleProperty, so renaming one
			// means updating both switches.
			get { return base.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("Attribute"); }
			set { this.SetPropertyValue("Attribute", value); }
		}

		[NodePropertyDefinition(NotNull = true)]
		[DefaultValue(OrderDirection_Enum.Both)]
		public OrderDirection_Enum Direction
		{
			get { return base.GetPropertyValue<OrderDirection_Enum>("Direction"); }
			set { this.SetPropertyValue("Direction", value); }
		}

		/// <summary>
		/// Visibility is decided by IsVisibleProperty from Direction, and the default text comes
		/// from GetDefaultValue using the chosen Attribute.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Direction")]
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		public string AscendingCaption
		{
			get { return base.GetPropertyValue<string>("AscendingCaption"); }
			set { this.SetPropertyValue("AscendingCaption", value); }
		}

		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		[BaseDesignerNodeVisibleResolver("Direction")]
		public string DescendingCaption
		{
			get { return base.GetPropertyValue<string>("DescendingCaption"); }
			set { this.SetPropertyValue("DescendingCaption", value); }
		}

		[DefaultValue(OrderDefaultDirection_Enum.Ascending)]
		[BaseDesignerNodeVisibleResolver("Direction")]
		[NodePropertyDefinition(NotNull = true)]
		public OrderDefaultDirection_Enum DefaultDirection
		{
			get { return base.GetPropertyValue<OrderDefaultDirection_Enum>("DefaultDirection"); }
			set { this.SetPropertyValue("DefaultDirection", value); }
		}

		/// <summary>
		/// Settings are fetched again on every call, and the cast requires the designer part to be
		/// a FormDesignerPart. Only the two caption properties are handled, so giving another
		/// property a default-value resolver without adding a case here makes this throw.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			SDPanelDesignerSettings settings;
			settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>();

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

		private bool GetDefaultValueForDescendingCaption(out object value, SDPanelDesignerSettings settings)
		{
			string caption = null;
			// NUMERIC uses the numeric caption, CHARACTER, VARCHAR and LONGVARCHAR share the
			// character caption, DATE and DATETIME share the date caption, and every other type
			// falls to the other-type caption.
			switch ((this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type)
			{
				case Jalnora.Genexus.Common.eDBType.NUMERIC:
					caption = settings.NumericDescendingOrderCaption;
					break;
				case Jalnora.Genexus.Common.eDBType.CHARACTER:
				case Jalnora.Genexus.Common.eDBType.VARCHAR:
				case Jalnora.Genexus.Common.eDBType.LONGVARCHAR:
					caption = settings.CharacterDescendingOrderCaption;
					break;
				case Jalnora.Genexus.Common.eDBType.DATE:
				case Jalnora.Genexus.Common.eDBType.DATETIME:
					caption = settings.DateDescendingOrderCaption;
					break;
				default:
					caption = settings.OtherTypeDescendingOrderCaption;
					break;
			}

			// Every occurrence of the literal "<AttDescription>" becomes the attribute's
			// description; for example, a setting of "Highest <AttDescription>" with description
			// "Price" yields "Highest Price". A default is always produced, hence the constant
			// true.
			value = caption.Replace("<AttDescription>", this.Attribute.GetKBObject(this.FormDesignerPart.Model).Description);
			return true;
		}

		private bool GetDefaultValueForAscendingCaption(out object value, SDPanelDesignerSettings settings)
		{
			string caption = null;
			// Mirrors the descending method branch for branch, using the ascending settings
			// instead; the two type mappings have to be changed together.
			switch ((this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type)
			{
				case Jalnora.Genexus.Common.eDBType.NUMERIC:
					caption = settings.NumericAscendingOrderCaption;
					break;
				case Jalnora.Genexus.Common.eDBType.CHARACTER:
				case Jalnora.Genexus.Common.eDBType.VARCHAR:
				case Jalnora.Genexus.Common.eDBType.LONGVARCHAR:
					caption = settings.CharacterAscendingOrderCaption;
					break;
				case Jalnora.Genexus.Common.eDBType.DATE:
				case Jalnora.Genexus.Common.eDBType.DATETIME:
					caption = settings.DateAscendingOrderCaption;
					break;
				default:
					caption = settings.OtherTypeAscendingOrderCaption;
					break;
			}

			value = caption.Replace("<AttDescription>", this.Attribute.GetKBObject(this.FormDesignerPart.Model).Description);

			return true;
		}

		/// <summary>
		/// Each caption is shown only when its direction is allowed, and DefaultDirection is shown
		/// only for Both, because with a single direction there is nothing to choose. Unknown names
		/// throw rather than defaulting to visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "DescendingCaption":
					return this.Direction == OrderDirection_Enum.Both || this.Direction == OrderDirection_Enum.Descending;
				case "AscendingCaption":
					return this.Direction == OrderDirection_Enum.Both || this.Direction == OrderDirection_Enum.Ascending;
				case "DefaultDirection":
					if (this.Direction == OrderDirection_Enum.Both)
						return true;
					else
						return false;
				default:
					throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		/// <summary>
		/// Being an iterator, this reads Direction and DefaultDirection only when enumeration
		/// starts, not when the method is called. For Both, an Ascending default yields ascending
		/// then descending, and any other default yields descending first; a Direction outside the
		/// three cases yields nothing.
		/// </summary>
		IEnumerable<OrderOption> IOrderOptionProvider.GecyviLorptions()
		{
			switch (this.Direction)
			{
				case OrderDirection_Enum.Ascending:
					yield return AddAscendingOrderToResult();
					break;
				case OrderDirection_Enum.Descending:
					yield return AddDescendingOrderToResult();
					break;
				case OrderDirection_Enum.Both:
					switch (this.DefaultDirection)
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
			Jalnora.Genexus.Common.Objects.Attribute attribute = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
			// The false flag marks a descending sort; the caption comes from the current property
			// value, which may be the resolved default text.
			return new OrderOption(DescendingCaption, new (Jalnora.Genexus.Common.Objects.Attribute, bool)[] { (attribute, false) });
		}

		private OrderOption AddAscendingOrderToResult()
		{
			Jalnora.Genexus.Common.Objects.Attribute attribute = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
			// The true flag marks an ascending sort on the same single attribute.
			return new OrderOption(AscendingCaption, new (Jalnora.Genexus.Common.Objects.Attribute, bool)[] { (attribute, true) });
		}

		public override int GetHelpPageId()
		{
			return 21037;
		}
	}
}
