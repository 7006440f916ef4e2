/*
 * Defines a designer node for an embedded page and turns its settings into web form output in two
 * forms: a literal gxEmbeddedPage tag string, and an abstract layout built by
 * WebLayoutHelper.EmbeddedPage. Both paths read the same four properties (Align, ScrollBars,
 * Width, Height) through the base node's property store, plus a control name derived from the
 * "EmbeddedPage" id. The class attributes register the node with its icon, show its internal name
 * as ControlName, and take its caption from InternalName.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Artech.Common.Generators;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM.OO;
using Jalnora.SELDAZO.ObjectDesigner.UDM.OO.Splitting;

using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Objects.Properties.Validation.ValidEntities;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("EmbeddedPage", false, "LanviRa.Resources.Icons, EmbeddedPage", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    [ControlDef("EmbeddedPage", ControlType_Enum.Standard, ControlVisibilityType_Enum.Design, "{InternalName}", false)]
	public class EmbeddedPageNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator
    {
        public override string InternalCaption
        {
            // Falls back to the base caption when InternalName is null or empty, so an unnamed
            // node still shows a caption.
            get { return String.IsNullOrEmpty(this.InternalName) ? base.InternalCaption : this.InternalName; }
        }

        #region IWebFormGenerator Members
        public string GetWebForm(WebFormPart webFormPart)
        {
            // Placeholder order differs from attribute order: {3} is Height and {4} is Width; e.g.
            // Align "Center", ScrollBars "No", Height "200px" and Width "" give align="Center"
            // PROP_EMBPAGE_scrolling="No" GxHeight="200px" GxWidth="".
            return string.Format("<gxEmbeddedPage align=\"{0}\" ControlName=\"{1}\" PROP_EMBPAGE_scrolling=\"{2}\" GxHeight=\"{3}\" GxWidth=\"{4}\" />",
                Align,
                GetControlNameFromId("EmbeddedPage"),
                ScrollBars,
				Height,
				Width);
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            // The keys repeat the attribute names of the literal tag in GetWebForm, so both
            // generation paths emit the same property names and must be changed together.
            Dictionary<string, object> properties = new Dictionary<string, object>()
            {
				{"align", Align},
				{"PROP_EMBPAGE_scrolling", ScrollBars},
				{"GxWidth", Width},
				{"GxHeight", Height},
            };
            return WebLayoutHelper.EmbeddedPage(GetControlNameFromId("EmbeddedPage"), null, properties);
        }
        #endregion

        #region Properties
		[DefaultValue("Center")]
        [NodePropertyDefinition(Values = "{Right;Left;Center}")]
		public string Align
        {
			// The string key passed here must match the one in the setter, or reads will not see
			// written values; the same holds for the other three properties.
			get { return GetPropertyValue<string>("Align"); }
            set { this.SetPropertyValue("Align", value); }
        }

		[DefaultValue("Automatic")]
        [NodePropertyDefinition(Values = "{Automatic;Yes;No}")]
		public string ScrollBars
        {
			get { return GetPropertyValue<string>("ScrollBars"); }
            set { this.SetPropertyValue("ScrollBars", value); }
        }

        /// <summary>
        /// Only Width is checked by MeasureValidResolver; Height is declared without a validation
        /// resolver.
        /// </summary>
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("")]
		public string Width
        {
			get { return GetPropertyValue<string>("Width"); }
            set { this.SetPropertyValue("Width", value); }
        }

        [NodePropertyDefinition]
		[DefaultValue("")]
		public string Height
        {
			get { return GetPropertyValue<string>("Height"); }
            set { this.SetPropertyValue("Height", value); }
        }
        #endregion
        #region HelpPage

        public override int GetHelpPageId()
        {
            return 19927;
        }


        #endregion //HelpPage
    }
}
