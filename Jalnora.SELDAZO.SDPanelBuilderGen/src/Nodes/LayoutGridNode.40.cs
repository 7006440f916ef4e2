/*
 * Builds a layout grid node for the panel designer that takes its layout, navigable members and
 * load code from its LayoutContentNode child. Each member query finds that child and walks its
 * LayoutVariableNode children. It keeps those whose source matches the requested kind and whose
 * slot in the layout definition's UI elements has UseInGridNavigation set. If there is no content
 * child, layout generation throws, the member queries return nothing and no load code is added.
 */
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutGrid", false, "LanviRa.Resources.Icons, LayoutGrid", typeof(Icons), InternalNameVisible = true, InternalNameDescription="Name", CaptionProperties="InternalName")]
    internal class LayoutGridNode : BaseGridNode
    {
        public LayoutGridNode(Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode parent, Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }

        public override string InternalCaption
        {
            get
			{
                //if there is no internal name, we prefer using the caption.
                if (string.IsNullOrEmpty(InternalName))
                    return base.InternalCaption;

                //we still prefer to use the internal name if it exists
                return InternalName;
            }
		}

        /// <summary>
        /// The layout comes from the content child's GetGridLayout with the same size and root, so
        /// this node adds no layout markup of its own.
        /// </summary>
        protected override string GetGridContentLayout(LayoutSize s, XmlNode layoutRoot)
        {
            LayoutContentNode layoutContentNode = GetChildByType<LayoutContentNode>();
            if (layoutContentNode != null)
                return layoutContentNode.GetGridLayout(s, layoutRoot);

            // The error names the node by InternalCaption, which falls back to the base caption
            // when InternalName is empty.
            throw new SDPanelDesignerException(string.Format(Messages.PELRETECLayoutGridMustIncludeContentNode, this.InternalCaption));
        }

        /// <summary>
        /// Built with yield, so the content child and its variables are looked up again each time
        /// the sequence is enumerated, not when the property is read.
        /// </summary>
        internal override IEnumerable<IGridVariableNode> GridVariables
        {
            get
            {
                LayoutContentNode layoutContentNode = GetChildByType<LayoutContentNode>();
                if (layoutContentNode != null)
                {
                    LayoutDefinitionUIElementsNode layoutDefinitionUIElementsNode = layoutContentNode.GetLayoutDefinitionUIElements();

                    foreach (LayoutVariableNode node in layoutContentNode.GetChildrenByType<LayoutVariableNode>())
                    {
                        if (node.Source == DynamicLayoutVariableSourceEnum.Variable)
                        {
                            // A variable is matched to the first definition element whose
                            // InternalName equals its LayoutSlotName. For example, slot "Title"
                            // matches the element named "Title". A variable whose slot matches no
                            // element is skipped rather than reported.
                            LayoutDefinitionVariableNode layoutDefinitionNode = (LayoutDefinitionVariableNode)layoutDefinitionUIElementsNode.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
                            if (layoutDefinitionNode != null && layoutDefinitionNode.UseInGridNavigation)
                                yield return (IGridVariableNode)node;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same slot lookup and UseInGridNavigation filter as GridVariables, but keeps
        /// only variables whose source is Attribute.
        /// </summary>
        internal override IEnumerable<IGridAttributeNode> GridAttributes
        {
            get
            {
                LayoutContentNode layoutContentNode = GetChildByType<LayoutContentNode>();
                if (layoutContentNode != null)
                {
                    LayoutDefinitionUIElementsNode layoutDefinitionUIElementsNode = layoutContentNode.GetLayoutDefinitionUIElements();

                    foreach (LayoutVariableNode node in layoutContentNode.GetChildrenByType<LayoutVariableNode>())
                    {
                        if (node.Source == DynamicLayoutVariableSourceEnum.Attribute)
                        {
                            LayoutDefinitionVariableNode layoutDefinitionNode = (LayoutDefinitionVariableNode)layoutDefinitionUIElementsNode.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
                            if (layoutDefinitionNode != null && layoutDefinitionNode.UseInGridNavigation)
                                yield return (IGridAttributeNode)node;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the two properties above, this one fills a collection eagerly. The result is a
        /// snapshot taken when the property is read, and it is empty when there is no content
        /// child.
        /// </summary>
        internal override IEnumerable<IGridSDTVariableNode> GridSDTVariables
        {
            get
            {
                BaseCollection<IGridSDTVariableNode> attributes = new BaseCollection<IGridSDTVariableNode>();

                LayoutContentNode layoutContentNode = GetChildByType<LayoutContentNode>();
                if (layoutContentNode != null)
                {
                    LayoutDefinitionUIElementsNode layoutDefinitionUIElementsNode = layoutContentNode.GetLayoutDefinitionUIElements();

                    foreach (LayoutVariableNode node in layoutContentNode.GetChildrenByType<LayoutVariableNode>())
                    {
                        if (node.Source == DynamicLayoutVariableSourceEnum.SDT)
                        {
                            LayoutDefinitionVariableNode layoutDefinitionNode = (LayoutDefinitionVariableNode)layoutDefinitionUIElementsNode.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
                            if (layoutDefinitionNode != null && layoutDefinitionNode.UseInGridNavigation)
                                attributes.Add((IGridSDTVariableNode)node);
                        }
                    }
                }

                return attributes;
            }
        }
		
		/// <summary>
		/// Copies the layout's "Load" standard method source into the generated load code. Nothing
		/// is appended when the grid has no content child.
		/// </summary>
		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			LayoutContentNode layoutContentNode = GetChildByType<LayoutContentNode>();
            if (layoutContentNode == null)
                return;

			string codeToAppend = layoutContentNode.GetStandardMethodSource("Load");
			
			// Trimming first means a source that is only whitespace adds no block and no markers.
			if (!string.IsNullOrEmpty(codeToAppend.Trim()))
			{
				// The blank line keeps the inherited block separate from whatever sb already
				// holds.
				sb.AppendLine();
				// The layout name is resolved through the designer model, and the same name goes
				// into the "//+" start and "//-" end lines so the pair brackets the inherited
				// code.
				sb.AppendLine("//+ Code inherited form layout " + layoutContentNode.DynamicLayout.GetName(this.FormDesignerPart.Model) + " start");
				sb.AppendLine(codeToAppend);
				sb.AppendLine("//- Code inherited form layout " + layoutContentNode.DynamicLayout.GetName(this.FormDesignerPart.Model) + " end");
			}
		}

        /// <summary>
        /// A layout grid always reports that its layout has no selection variable, whatever its
        /// children contain.
        /// </summary>
        protected override bool ContainsSelectionVariableInLayout()
        {
            return false;
        }
    }
}
