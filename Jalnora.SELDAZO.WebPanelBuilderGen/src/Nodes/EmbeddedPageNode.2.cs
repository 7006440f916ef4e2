/*
 * Represents an embedded-page control in the web panel designer and keeps its alignment,
 * scrolling, width and height in the node's property store. Two renderings read those same four
 * values. GetWebForm builds a literal gxEmbeddedPage tag string, and GetAbstractWebForm passes a
 * dictionary to WebLayoutHelper.EmbeddedPage. Both name the control through
 * GetControlNameFromId("EmbeddedPage").
 */
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Collections.Generic;
using System.ComponentModel;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("EmbeddedPage", false, "EmbeddedPage", InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[ControlDef("EmbeddedPage", ControlType_Enum.LabelField, ControlVisibilityType_Enum.NoChange, "{InternalName}", false)]
	public class EmbeddedPageNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator
	{
		/// <summary>
		/// A null or empty internal name counts as unset and falls back to the base caption;
		/// otherwise the control is shown by its internal name.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(InternalName))
				{
					return base.InternalCaption;
				}
				return InternalName;
			}
		}

		[NodePropertyDefinition(Values = "{Right;Left;Center}")]
		[DefaultValue("Center")]
		public string Align
		{
			get
			{
				return GetPropertyValue<string>("Align");
			}
			set
			{
				SetPropertyValue("Align", value);
			}
		}

		[DefaultValue("Automatic")]
		[NodePropertyDefinition(Values = "{Automatic;Yes;No}")]
		public string ScrollBars
		{
			get
			{
				return GetPropertyValue<string>("ScrollBars");
			}
			set
			{
				SetPropertyValue("ScrollBars", value);
			}
		}

		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("")]
		public string Width
		{
			get
			{
				return GetPropertyValue<string>("Width");
			}
			set
			{
				SetPropertyValue("Width", value);
			}
		}

		[DefaultValue("")]
		[NodePropertyDefinition]
		public string Height
		{
			get
			{
				return GetPropertyValue<string>("Height");
			}
			set
			{
				SetPropertyValue("Height", value);
			}
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			// Arguments fill the placeholders by position: align, control name, scrolling, height,
			// width. Height is slot 3 and width slot 4, so reordering the arguments would swap the
			// GxHeight and GxWidth attributes.
			return string.Format("<gxEmbeddedPage align=\"{0}\" ControlName=\"{1}\" PROP_EMBPAGE_scrolling=\"{2}\" GxHeight=\"{3}\" GxWidth=\"{4}\" />", Align, GetControlNameFromId("EmbeddedPage"), ScrollBars, Height, Width);
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// The keys match the attribute names in GetWebForm's literal tag, so both renderings
			// carry the same property set. Dictionary.Add throws on a duplicate key, so each key
			// may appear only once.
			Dictionary<string, object> embeddedPageProperties = new Dictionary<string, object>();
			embeddedPageProperties.Add("align", Align);
			embeddedPageProperties.Add("PROP_EMBPAGE_scrolling", ScrollBars);
			embeddedPageProperties.Add("GxWidth", Width);
			embeddedPageProperties.Add("GxHeight", Height);
			return WebLayoutHelper.EmbeddedPage(GetControlNameFromId("EmbeddedPage"), null, embeddedPageProperties);
		}

		public override int GetHelpPageId()
		{
			return 19927;
		}
	}
}
