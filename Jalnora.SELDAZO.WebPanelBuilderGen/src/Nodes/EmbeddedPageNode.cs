/*
 * Describes an embedded page control for the form designer and turns its settings into web form
 * output in two forms. GetWebForm builds a literal gxEmbeddedPage element string, and
 * GetAbstractWebForm passes a property dictionary to WebLayoutHelper.EmbeddedPage. Both read the
 * same four settings (Align, ScrollBars, Width, Height), which the base node stores by name
 * through GetPropertyValue and SetPropertyValue. Both take the control name from the
 * ControlsId.EmbeddedPage identifier.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef( Nodes.EmbeddedPageNode.ControlsId.EmbeddedPage, ControlType_Enum.Control, ControlVisibilityType_Enum.Generated, "{InternalName}", false)]
	[NodeDefinition(Nodes.EmbeddedPageNode.ControlsId.EmbeddedPage, false, "EmbeddedPage", InternalNameVisible=true, InternalNameDescription="ControlName", CaptionProperties="InternalName")]
	public class EmbeddedPageNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator
	{
		internal static class ControlsId
		{
			public const string EmbeddedPage = "EmbeddedPage";
		}

		public EmbeddedPageNode (BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
		{
		}

		/// <summary>
		/// Shows InternalName when it is set, and falls back to the base caption when it is null or
		/// empty.
		/// </summary>
		public override string InternalCaption{get{ return string.IsNullOrEmpty(InternalName)? base.InternalCaption: InternalName; }}
		
		public string GetWebForm(WebFormPart webFormPart)
		{
			// ScrollBars goes out as PROP_EMBPAGE_scrolling, and Height and Width go out as
			// GxHeight and GxWidth, without further formatting.
			return $@"<gxEmbeddedPage align=""{this.Align}"" ControlName=""{GetControlNameFromId(ControlsId.EmbeddedPage)}"" PROP_EMBPAGE_scrolling=""{this.ScrollBars}"" GxHeight=""{Height}"" GxWidth=""{Width}"" />";
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// The keys match the attribute names in GetWebForm, so both outputs carry the same
			// settings.
			Dictionary<string, object> properties = new Dictionary<string, object>();
			properties.Add("align", Align);
			properties.Add("PROP_EMBPAGE_scrolling", ScrollBars);
			properties.Add("GxWidth", Width);
			properties.Add("GxHeight", Height);
			return WebLayoutHelper.EmbeddedPage(GetControlNameFromId(ControlsId.EmbeddedPage), null, properties);
		}

		[DefaultValue("Center")]
		[NodePropertyDefinition(Values="{Right;Left;Center}")]
		public String Align
		{
			get{ return GetPropertyValue<String>("Align"); }
			set{ SetPropertyValue("Align", value); }
		}

		[DefaultValue("Automatic")]
		[NodePropertyDefinition(Values="{Automatic;Yes;No}")]
		public String ScrollBars
		{
			get{ return GetPropertyValue<String>("ScrollBars"); }
			set{ SetPropertyValue("ScrollBars", value); }
		}
		
		/// <summary>
		/// Width is checked by MeasureValidResolver, while Height declares no resolver.
		/// </summary>
		[DefaultValue("")]
		[NodePropertyDefinition(ValidResolverType=typeof(MeasureValidResolver))]
		public String Width
		{
			get{ return GetPropertyValue<String>("Width"); }
			set{ SetPropertyValue("Width", value); }
		}
		
		[DefaultValue("")]
		[NodePropertyDefinition]
		public String Height
		{
			get{ return GetPropertyValue<String>("Height"); }
			set{ SetPropertyValue("Height", value); }
		}

		public override int GetHelpPageId()
		{
			return 19927;
		}
	}
}
