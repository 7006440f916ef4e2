/*
 * Defines a designer node for an embedded page control whose Align, ScrollBars, Width and Height
 * values are kept in the node's property bag. Markup is generated from these values. GetWebForm
 * formats them into a single gxEmbeddedPage element string. GetAbstractWebForm passes the same
 * four values as a dictionary to WebLayoutHelper.EmbeddedPage, together with the control name
 * obtained from GetControlNameFromId.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Represents Embedded Page Node
	/// </summary>
	[NodeDefinition("EmbeddedPage", false, "LanviRa.Resources.Icons, EmbeddedPage", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[ControlDef("EmbeddedPage", ControlType_Enum.Input, ControlVisibilityType_Enum.Full, "{InternalName}", false)]
	public class EmbeddedPageNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator
	{
		/// <summary>
		/// Gets the internal caption.
		/// </summary>
		/// <value>
		/// The internal caption.
		/// </value>
		public override string InternalCaption
		{
			get
			{
				// A non-empty internal name takes precedence as the caption; when it is null or
				// empty the base class caption is used instead.
				if (!string.IsNullOrEmpty(this.InternalName)) { return this.InternalName; }
				return base.InternalCaption;
			}
		}

		/// <summary>
		/// Gets the web form.
		/// </summary>
		/// <param name="webFormPart">The web form part.</param>
		/// <returns></returns>
		public string GetWebForm(WebFormPart webFormPart)
		{
			// Placeholders are filled in the order align, control name, scrolling, height, width,
			// so {3} receives Height and {4} receives Width even though the attributes are written
			// GxHeight before GxWidth.
			return string.Format("<gxEmbeddedPage align=\"{0}\" ControlName=\"{1}\" PROP_EMBPAGE_scrolling=\"{2}\" GxHeight=\"{3}\" GxWidth=\"{4}\" />", this.Align, GetControlNameFromId("EmbeddedPage"), this.ScrollBars, this.Height, this.Width);
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// Unlike GetWebForm, the abstract form keys each value by its attribute name and
			// leaves the markup to the helper; the second argument to the helper is passed as
			// null.
			Dictionary<string, object> properties = new Dictionary<string, object>();
			properties.Add("align", this.Align);
			properties.Add("PROP_EMBPAGE_scrolling", this.ScrollBars);
			properties.Add("GxWidth", this.Width);
			properties.Add("GxHeight", this.Height);
			return WebLayoutHelper.EmbeddedPage(GetControlNameFromId("EmbeddedPage"), null, properties);
		}

		/// <summary>
		/// Embedded Page Align
		/// </summary>
		[NodePropertyDefinition(Values = "{Right;Left;Center}")]
		[DefaultValue("Center")]
		public string Align
		{
			get { return this.GetPropertyValue<string>("Align"); }
			set { this.SetPropertyValue<string>("Align", value); }
		}

		/// <summary>
		/// Embedded Page ScrollBars
		/// </summary>
		[NodePropertyDefinition(Values = "{Automatic;Yes;No}")]
		[DefaultValue("Automatic")]
		public string ScrollBars
		{
			get { return this.GetPropertyValue<string>("ScrollBars"); }
			set { this.SetPropertyValue<string>("ScrollBars", value); }
		}

		/// <summary>
		/// Embedded Page Width
		/// </summary>
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("")]
		public string Width
		{
			get { return this.GetPropertyValue<string>("Width"); }
			set { this.SetPropertyValue<string>("Width", value); }
		}
		
		/// <summary>
		/// Embedded Page Height
		/// </summary>
		[NodePropertyDefinition()]
		[DefaultValue("")]
		public string Height
		{
			get { return this.GetPropertyValue<string>("Height"); }
			set { this.SetPropertyValue<string>("Height", value); }
		}

        public override int GetHelpPageId()
        {
            // Fixed help page identifier returned for this node type.
            return 19927;
        }
	}
}
