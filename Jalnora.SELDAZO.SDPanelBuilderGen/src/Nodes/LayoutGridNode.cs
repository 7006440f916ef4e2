/*
 * Renders and describes a grid whose content is defined by a single layout content child node. The
 * grid layout is delegated to that child, and the grid variables, attributes and SDT variables
 * exposed are only those layout variables whose same-named layout definition element is flagged
 * for grid navigation. Orders children are allowed only when the grid has a base table. The
 * layout's Load method source is copied into the generated load code between start and end
 * markers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.BL.Framework.Services;
using Artech.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Utils;
using LanviRa.Resources;
using Messages = LanviRa.Resources.Messages;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common.Interop;
using Artech.Architecture.Common;
using Artech.Packages.Patterns.WorkWithDevices;
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ChildDefinition(typeof(FiltersNode), false, true)]
	[ChildDefinition(typeof(OrdersNode), false, true)]
    [ChildDefinition(typeof(ActionsNode), false, true)]
	[ChildDefinition(typeof(AttributesNode), false, true)]
    [ChildDefinition(typeof(LayoutContentNode), false, false)]
    [NodeDefinition("LayoutGrid", false, "LayoutGrid", InternalNameVisible=true, InternalNameDescription = "Name", CaptionProperties="InternalName")]
    internal class LayoutGridNode : BaseGridNode
	{
		public LayoutGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
		{
		}

        /// <summary>
        /// Uses the node's own name as its caption when one is set; an empty or null name falls
        /// back to the base caption.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (!string.IsNullOrEmpty(this.InternalName))
                    return this.InternalName;
                return base.InternalCaption;
            }
        }

        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // A grid with a base table keeps every supported child type the base class allows,
            // including orders.
            if (this.GridType == GridType_Enum.WithBaseTable)
                return base.GetSupportChildsTypes();

            // For any other grid type the same list is returned without OrdersNode, so orders
            // cannot be added to such a grid.
            return base.GetSupportChildsTypes().Where<Type>(t =>
            {
                return t != typeof(OrdersNode);
            });
        }

		protected override string GetGridContentLayout(LayoutSize s, XmlNode layoutRoot)
		{
            LayoutContentNode content = this.GetChildByType<LayoutContentNode>();
			if (content != null)
				return content.GetGridLayout(s, layoutRoot);
            // A layout grid cannot render without its content child, so a missing child raises a
            // designer error naming this grid by its caption.
            throw new SDPanelDesignerException(string.Format(Messages.PELRETECLayoutGridMustIncludeContentNode, this.InternalCaption));
        }

        /// <summary>
        /// Lazily yields layout variables sourced from a variable. For example, a variable with
        /// slot name "Code" is yielded only if the layout definition elements have a child whose
        /// InternalName is "Code" and whose UseInGridNavigation is true; with no such child it is
        /// skipped silently.
        /// </summary>
        internal override IEnumerable<IGridVariableNode> GridVariables
        {
            get
            {
                LayoutContentNode content = this.GetChildByType<LayoutContentNode>();
                if (content != null)
                {
                    LayoutDefinitionUIElementsNode elements = content.GetLayoutDefinitionUIElements();
                    foreach (LayoutVariableNode v in content.GetChildrenByType<LayoutVariableNode>())
                    {
                        if (v.Source == DynamicLayoutVariableSourceEnum.Variable)
                        {
                            // Only the first element whose InternalName matches the slot name is
                            // considered.
                            LayoutDefinitionVariableNode lv = (LayoutDefinitionVariableNode)elements.Children.FirstOrDefault<BaseDesignerNode>(n => n.InternalName == v.LayoutSlotName);
                            if (lv != null)
                                if (lv.UseInGridNavigation)
                                    yield return v;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same filter as GridVariables, applied to layout variables sourced from an attribute.
        /// </summary>
        internal override IEnumerable<IGridAttributeNode> GridAttributes
        {
            get
            {
                LayoutContentNode content = this.GetChildByType<LayoutContentNode>();
                if (content != null)
                {
                    LayoutDefinitionUIElementsNode elements = content.GetLayoutDefinitionUIElements();
                    foreach (LayoutVariableNode v in content.GetChildrenByType<LayoutVariableNode>())
                    {
                        if (v.Source == DynamicLayoutVariableSourceEnum.Attribute)
                        {
                            LayoutDefinitionVariableNode lv = (LayoutDefinitionVariableNode)elements.Children.FirstOrDefault<BaseDesignerNode>(n => n.InternalName == v.LayoutSlotName);
                            if (lv != null)
                                if (lv.UseInGridNavigation)
                                    yield return v;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same filter for SDT-sourced variables, but built eagerly into a new collection on each
        /// read; with no content child an empty collection is returned.
        /// </summary>
        internal override IEnumerable<IGridSDTVariableNode> GridSDTVariables
        {
            get
            {
                BaseCollection<IGridSDTVariableNode> variables = new BaseCollection<IGridSDTVariableNode>();
                LayoutContentNode content = this.GetChildByType<LayoutContentNode>();
                if (content != null)
                {
                    LayoutDefinitionUIElementsNode elements = content.GetLayoutDefinitionUIElements();
                    foreach (LayoutVariableNode v in content.GetChildrenByType<LayoutVariableNode>())
                    {
                        if (v.Source == DynamicLayoutVariableSourceEnum.SDT)
                        {
                            LayoutDefinitionVariableNode lv = (LayoutDefinitionVariableNode)elements.Children.FirstOrDefault<BaseDesignerNode>(n => n.InternalName == v.LayoutSlotName);
                            if (lv != null)
                                if (lv.UseInGridNavigation)
                                    variables.Add(v);
                        }
                    }
                }
                return variables;
            }
        }

        /// <summary>
        /// Adds nothing when there is no content child or when the layout's Load source is empty or
        /// whitespace.
        /// </summary>
        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {
            LayoutContentNode content = this.GetChildByType<LayoutContentNode>();
            if (content != null)
            {
                string generatedCode = content.GetStandardMethodSource("Load");
                // Trimming makes whitespace-only source count as empty, so no empty marker block
                // is emitted.
                if (!string.IsNullOrEmpty(generatedCode.Trim()))
                {
                    sb.AppendLine();
                    // The start and end markers both carry the layout's name from the model, so
                    // the inherited block can be located in the generated load code.
                    sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", content.DynamicLayout.GetName(FormDesignerPart.Model)));
                    sb.AppendLine(generatedCode);
                    sb.AppendLine(string.Format("//- Code inherited form layout {0} end", content.DynamicLayout.GetName(FormDesignerPart.Model)));
                }
            }
        }

        /// <summary>
        /// Always reports that the layout contains no selection variable.
        /// </summary>
        protected override bool ContainsSelectionVariableInLayout()
        {
            return false;
        }
	}
}
