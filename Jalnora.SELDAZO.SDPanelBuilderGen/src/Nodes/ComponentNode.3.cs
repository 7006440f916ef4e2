/*
 * Designer node for an embedded component control. In the designer, its caption shows the internal
 * name when that name is set and otherwise falls back to the base caption. Its layout output is
 * built by SDLayoutHelper.Component from the control name resolved for the id Component.
 */
using Artech.Architecture.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System;
using System.ComponentModel;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [ControlDef("Component", ControlType_Enum.NonRenderableControl, ControlVisibilityType_Enum.Both, "{InternalName}")]
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("Component", false, "WebComponentControl", InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    public class ComponentNode : BaseDesignerNode, Jalnora.SELDAZO.ObjectDesigner.Interop.ISDLayoutGenerator
    {
        public override string InternalCaption
        {
            get
            {
                // A null or empty name falls through to the base caption.
                if (!String.IsNullOrEmpty(this.InternalName))
                    return this.InternalName;
                return base.InternalCaption;
            }
        }

        /// <summary>
        /// Both the size and the layout root are ignored, so every layout size receives the same
        /// markup.
        /// </summary>
        public string GetLayout(Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s, System.Xml.XmlNode layoutRoot)
        {
            return SDLayoutHelper.Component(this.GetControlNameFromId("Component"));
        }

        public override int GetHelpPageId()
        {
            return 19926;
        }
    }
}
