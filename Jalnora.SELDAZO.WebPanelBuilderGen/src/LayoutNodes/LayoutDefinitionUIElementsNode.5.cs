/*
 * Defines the root node of a layout definition, whose children are the variable slots, rows and
 * columns the layout offers. Layout content nodes look up a slot definition by matching a slot
 * name against the internal names of this node's direct children, and the transformation methods
 * receive this node for the same purpose.
 */
using Artech.Common.Properties;
using LanviRa.Resources;

using System.Windows.Forms;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Architecture.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Framework.Commands;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
	[NodeDefinition("LayoutDefinitionUIElementsNode", false, "LanviRa.Resources.Icons, TemplateUI", typeof(LanviRa.Resources.Icons), CaptionProperties = "Caption")]
	[ChildNode("LayoutDefinitionVariableNode")]
	[ChildNode("LayoutDefinitionRowNode")]
	[ChildNode("LayoutDefinitionColumnNode")]
	[IconDefAttribute(CommonDesktopIconsNames.TemplateUI)] 
    class LayoutDefinitionUIElementsNode : BaseDesignerNode, ITransaction
    {
		/// <summary>
		/// Returns the same resource text for every instance, unlike the slot nodes, whose captions
		/// embed their internal names.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				return LanviRa.Resources.Messages.LayoutDefinitionUITitle;
			}
		}
    }
}
