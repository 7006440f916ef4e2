/*
 * Represents a textblock placed in a dynamic layout, with one control whose generated name comes
 * from the ControlDef pattern. When the root node builds the unused-items section, this node adds
 * a cell with a textblock showing its InternalName. It does so only if the user region does not
 * already contain a textblock with that control name, or if there is no user region at all.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;

using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Packages.Patterns.WorkWithDevices.Objects;

using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
    #region NodeDefinition
    [NodeDefinition("LayoutDefinitionTextblock", false, "Textblock", InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", Description = "Textblock")]
    [ControlDef(LayoutDefinitionTextblockNode.ControlsId.Textblock, ControlType_Enum.Any, ControlVisibilityType_Enum.GenerateAndClean, "Textblock_{InternalName}", true)]
    #endregion
    public class LayoutDefinitionTextblockNode : BaseDesignerNode, IDynamicLayoutDefinitionNode, INodeIsVisibleProperty
    {
        public static class ControlsId
        {
            public const string Textblock = "Textblock";
        }

        public LayoutDefinitionTextblockNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }
        
        /// <summary>
        /// The caption is the InternalName, which the user edits under the label "Name".
        /// </summary>
        public override string InternalCaption { get { return this.InternalName; } }

        /// <summary>
        /// All properties are visible in every case.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return true;
        }

        /// <summary>
        /// Relative XPath for a textblock carrying this node's current control name;
        /// UpdateLayoutNames on the root has already mapped old names to current ones, so an edited
        /// layout still matches.
        /// </summary>
        public String TextblockXpathSearchExpression
        {
            get
            {
                return String.Format(".//textblock[@controlName=\"{0}\"]", GetControlNameFromId(LayoutDefinitionTextblockNode.ControlsId.Textblock));
            }
        }

        #region IDynamicLayoutDefinitionNode Members

        /// <summary>
        /// A null container means the layout had no user region, so the textblock always goes to
        /// the unused section.
        /// </summary>
        public void AppendUnusedControlsAbtractLayoutContent(StringBuilder sb, XmlNode contentContainer)
        {
            if (contentContainer == null || contentContainer.SelectSingleNode(TextblockXpathSearchExpression) == null)
            {
                sb.Append(SDLayoutHelper.BeginTableCell());
                sb.Append(SDLayoutHelper.TextBlock(GetControlNameFromId(LayoutDefinitionTextblockNode.ControlsId.Textblock), InternalName));
                sb.Append(SDLayoutHelper.EndTableCell());
            }
        }
        #endregion

		public override int GetHelpPageId()
		{
			return 20795;
		}
	}
}
