/*
 * Describes an embedded-page control for the web panel designer and renders it as markup in two
 * forms from four string properties: Align, ScrollBars, Height and Width. GetWebForm formats one
 * gxEmbeddedPage element directly, while GetAbstractWebForm passes the same values as an attribute
 * dictionary to WebLayoutHelper.EmbeddedPage. Both take the control name from the node id with the
 * "EmbeddedPage" prefix.
 */
using System.Collections.Generic;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.ComponentModel;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("EmbeddedPage", false, "EmbeddedPage", InternalNameVisible=true, InternalNameDescription="ControlName", CaptionProperties="InternalName")]
	[ControlDef("EmbeddedPage", ControlType_Enum.Other, ControlVisibilityType_Enum.HiddenReadOnly, "{InternalName}", false)]
	public class EmbeddedPageNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator
	{
		/// <summary>
		/// Shows the internal name as the node caption, and falls back to the base caption while no
		/// internal name is set.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(base.InternalName))
				{
					return base.InternalCaption;
				}
				return base.InternalName;
			}
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			// The array order must match the numbered placeholders in the format string below, so
			// Height is at index 3 and Width at index 4; reordering either list swaps the emitted
			// GxHeight and GxWidth values.
			object[] obj = new object[5]
			{
				Align,
				base.GetControlNameFromId("EmbeddedPage"),
				ScrollBars,
				Height,
				Width
			};
			return string.Format("<gxEmbeddedPage align=\"{0}\" ControlName=\"{1}\" PROP_EMBPAGE_scrolling=\"{2}\" GxHeight=\"{3}\" GxWidth=\"{4}\" />", obj);
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// Uses the same attribute names as the literal markup in GetWebForm, so both
			// renderings carry the same values. Dictionary.Add throws on a repeated key, so each
			// attribute may be added only once.
			Dictionary<string, object> additionalAttributes = new Dictionary<string, object>();
			additionalAttributes.Add("align", Align);
			additionalAttributes.Add("PROP_EMBPAGE_scrolling", ScrollBars);
			additionalAttributes.Add("GxWidth", Width);
			additionalAttributes.Add("GxHeight", Height);
			return WebLayoutHelper.EmbeddedPage(base.GetControlNameFromId("EmbeddedPage"), null, additionalAttributes);
		}

		/// <summary>
		/// The designer offers only Right, Left or Center, and Center is the default.
		/// </summary>
		[DefaultValue("Center")]
		[NodePropertyDefinition(Values="{Right;Left;Center}")]
		public string Align
		{
			get
			{
				return base.GetPropertyValue<string>("Align");
			}
			set
			{
				base.SetPropertyValue("Align", value);
			}
		}

		[DefaultValue("Automatic")]
		[NodePropertyDefinition(Values="{Automatic;Yes;No}")]
		public string ScrollBars
		{
			get
			{
				return base.GetPropertyValue<string>("ScrollBars");
			}
			set
			{
				base.SetPropertyValue("ScrollBars", value);
			}
		}

		/// <summary>
		/// Width is checked by MeasureValidResolver, while Height carries no resolver, so Height
		/// input is not validated the same way.
		/// </summary>
		[DefaultValue("")]
		[NodePropertyDefinition(ValidResolverType=typeof(MeasureValidResolver))]
		public string Width
		{
			get
			{
				return base.GetPropertyValue<string>("Width");
			}
			set
			{
				base.SetPropertyValue("Width", value);
			}
		}

		[NodePropertyDefinition]
		[DefaultValue("")]
		public string Height
		{
			get
			{
				return base.GetPropertyValue<string>("Height");
			}
			set
			{
				base.SetPropertyValue("Height", value);
			}
		}

		public override int GetHelpPageId()
		{
			return 19927;
		}
	}
}
