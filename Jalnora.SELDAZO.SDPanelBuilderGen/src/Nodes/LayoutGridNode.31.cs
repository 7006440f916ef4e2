/*
 * Models a designer grid node whose content comes from a dynamic layout held in a single
 * LayoutContentNode child. That child supplies the grid's layout text, the variables, attributes
 * and SDTs used for grid navigation, and any Load code to merge into generated code. When the
 * content node is absent, layout generation throws, the navigation collections come back empty and
 * no load code is appended. Orders children are offered only when the grid has a base table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("LayoutGrid", false, "LanviRa.Resources.Icons, LayoutGrid", typeof(Icons), 
        InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    internal class LayoutGridNode : BaseGridNode
    {
        /// <summary>
        /// Falls back to the base caption when InternalName is null or empty, so an unnamed grid
        /// still shows a caption.
        /// </summary>
        public override string InternalCaption
        {
            get { return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName; }
        }

        public LayoutGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart) { }

        /// <summary>
        /// The Orders node is only supported when the grid has a base table
        /// </summary>
        /// <returns></returns>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            //if the layout grid is with base table is enough
            if (GridType == GridType_Enum.WithBaseTable)
            {
                return base.GetSupportChildsTypes();
            }
            // For any grid type other than WithBaseTable, OrdersNode is filtered out of the
            // inherited supported types, so the designer cannot add an Orders child.
            return base.GetSupportChildsTypes().Where(t => t != typeof(OrdersNode));
        }

        protected override string GetGridContentLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
        {
            var contentNode = GetChildByType<LayoutContentNode>();
            // The content node is mandatory for layout output. The error message names the grid
            // through InternalCaption, which is the base caption if the grid has no name.
            if (contentNode == null)
            {
                throw new SDPanelDesignerException(string.Format(Messages.PELRETECLayoutGridMustIncludeContentNode, InternalCaption));
            }
            return contentNode.GetGridLayout(s, layoutRoot);
        }

        /// <summary>
        /// Lazily yields layout variables whose Source is Variable. It keeps only those whose
        /// LayoutSlotName matches the InternalName of a layout definition UI element flagged
        /// UseInGridNavigation. Slots with no matching definition are skipped, and the first match
        /// by name must be a LayoutDefinitionVariableNode for the cast to succeed.
        /// </summary>
        internal override IEnumerable<IGridVariableNode> GridVariables
        {
            get
            {
                var contentNode = GetChildByType<LayoutContentNode>();
                if (contentNode != null)
                {
                    var uiElementsNode = contentNode.GetLayoutDefinitionUIElements();
                    foreach (var child in contentNode.GetChildrenByType<LayoutVariableNode>())
                    {
                        if (child.Source == DynamicLayoutVariableSourceEnum.Variable)
                        {
                            var definitionVar = (LayoutDefinitionVariableNode)uiElementsNode.Children.FirstOrDefault(n => n.InternalName == child.LayoutSlotName);
                            if (definitionVar != null && definitionVar.UseInGridNavigation)
                            {
                                yield return child;    
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same filtering as GridVariables but for Attribute sources. Because it yields, the
        /// children are read again on every enumeration.
        /// </summary>
        internal override IEnumerable<IGridAttributeNode> GridAttributes
        {
            get
            {
                var contentNode = GetChildByType<LayoutContentNode>();
                if (contentNode != null)
                {
                    var uiElementsNode = contentNode.GetLayoutDefinitionUIElements();

                    foreach (var child in contentNode.GetChildrenByType<LayoutVariableNode>())
                    {
                        if (child.Source == DynamicLayoutVariableSourceEnum.Attribute)
                        {
                            var definitionVar = (LayoutDefinitionVariableNode)uiElementsNode.Children.FirstOrDefault(n => n.InternalName == child.LayoutSlotName);
                            if (definitionVar != null && definitionVar.UseInGridNavigation)
                            {
                                yield return child;
                            }
                        }
                    }                    
                }
            }
        }

        internal override IEnumerable<IGridSDTVariableNode> GridSDTVariables
        {
            get
            {
                // Unlike the two members above, this collects matches eagerly into a new
                // collection. It returns an empty collection when there is no content node.
                BaseCollection<IGridSDTVariableNode> sdts = new BaseCollection<IGridSDTVariableNode>();

                var contentNode = GetChildByType<LayoutContentNode>();
                if (contentNode != null)
                {
                    var uiElementsNode = contentNode.GetLayoutDefinitionUIElements();

                    foreach (var child in contentNode.GetChildrenByType<LayoutVariableNode>())
                    {
                        if (child.Source == DynamicLayoutVariableSourceEnum.SDT)
                        {
                            var definitionVar = (LayoutDefinitionVariableNode)uiElementsNode.Children.FirstOrDefault(n => n.InternalName == child.LayoutSlotName);
                            if (definitionVar != null && definitionVar.UseInGridNavigation)
                            {
                                sdts.Add(child);
                            }
                        }
                    }
                }

                return sdts;
            }
        }

        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {
            LayoutContentNode contentNode = GetChildByType<LayoutContentNode>();
            
            // Starts as an empty string so the local has a value when no content node exists;
            // nothing is appended in that case.
            var loadSourceCode = "";

            if (contentNode != null)
            {
                loadSourceCode = (string)contentNode.GetStandardMethodSource("Load");
                // Source that is empty or only whitespace is skipped, so no empty marker block is
                // emitted.
                if (!string.IsNullOrEmpty(loadSourceCode.Trim()))
                {
                    sb.AppendLine();
                    // The "//+" and "//-" marker lines bracket the layout's Load source and name
                    // the dynamic layout it came from, resolved against the designer's model.
                    sb.AppendLine($"//+ Code inherited form layout {contentNode.DynamicLayout.GetName(FormDesignerPart.Model)} start");
                    sb.AppendLine(loadSourceCode);
                    sb.AppendLine($"//- Code inherited form layout {contentNode.DynamicLayout.GetName(FormDesignerPart.Model)} end");
                }                
            }            
        }

        protected override bool ContainsSelectionVariableInLayout()
        {
            // A layout grid always reports that its layout holds no selection variable.
            return false;
        }
    }
}
