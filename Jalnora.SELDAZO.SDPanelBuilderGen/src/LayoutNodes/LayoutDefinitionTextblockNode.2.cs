/*
 * Describes a text block in a panel layout definition and adds it, inside a table cell, to a
 * layout's content when that content does not already hold it. The control name is resolved from
 * the "Textblock" id declared by the ControlDef attribute. It is used both in the XPath lookup and
 * in the emitted text block, which also receives the node's internal name.
 */
using System.ComponentModel;
using System.Text;
using System.Xml;

using Jalnora.Genexus.Common.Interfaces;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Types;
using Jalnora.Packages.Patterns;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Architecture.Common.Collections;
using Jalnora.SELDAZO.Common.Interfaces;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

using LanviRa.Utils;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Interfaces;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
	[NodeDefinition("LayoutDefinitionTextblock", 
					false, 
					"Textblock", InternalNameVisible = true,
					InternalNameDescription = "Name",
					CaptionProperties = "InternalName",
					Description = "Textblock")]
    [ControlDef("Textblock", ControlType_Enum.NotSet, ControlVisibilityType_Enum.NotSet, "Textblock_{InternalName}", true)]
	public class LayoutDefinitionTextblockNode : BaseDesignerNode, IDynamicLayoutDefinitionNode, INodeIsVisibleProperty
	{
		#region ILayoutDefinitionNode implementation        
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			// Returns true for every property name and bag, so this check hides no property of the
			// node.
			return true;
		}

		/// <summary>
		/// Retrieves the caption for this node (by default, I am returning the internal name).
		/// </summary>
		public override string InternalCaption
		{
			// The caption is the plain internal name, with nothing added.
			get { return this.InternalName; }
		}
		#endregion

		#region IDynamicLayoutDefinitionNode implementation
        public string TextblockXpathSearchExpression
        {
            get
            {
                // Matches a textblock element at any depth whose controlName equals this node's
                // control name, so a text block placed earlier is found again.
                return string.Format(".//textblock[@controlName=\"{0}\"]", this.GetControlNameFromId("Textblock") );
            }
        }
        
        public void AppendUnusedControlsAbtractLayoutContent(StringBuilder sb, XmlNode contentContainer)
        {
            // If the container is null, or it holds no textblock with this control name, the block
            // is appended. If a match is found, nothing is appended.
            if ( contentContainer == null || contentContainer.SelectSingleNode(this.TextblockXpathSearchExpression) == null)
            {
                sb.Append(SDLayoutHelper.BeginTableCell());
                // The internal name is passed as a second argument next to the control name, so
                // the node's name also reaches the generated text block.
                sb.Append(SDLayoutHelper.TextBlock( this.GetControlNameFromId("Textblock"), this.InternalName));
                sb.Append(SDLayoutHelper.EndTableCell());
            }
        }
		#endregion
        
		#region IGenerator implementation
        /// <summary>
        /// The getHelpPageId function returns the topic id for the web help
        /// </summary>
        /// <returns>The topic id in the help</returns>
        public override int GetHelpPageId()
        {
            // Fixed help topic id for this node type, returned unchanged on every call.
            return 20795;
        }
		#endregion
	}
}
