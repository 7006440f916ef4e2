/*
 * Brings this layout content node's children into line with a layout definition's UI elements. It
 * adds text blocks that are missing and removes ones the definition lacks. It creates attribute
 * sections filled from the candidate attributes of the object this node, or its parent grid, is
 * based on, and appends one action section per definition. The base object and the data source are
 * both resolved from the parent grid when there is one, otherwise from this node's own BaseTrn,
 * DataProvider and BasedOnSDT, in that order. Variable nodes whose names the definition lacks are
 * pruned unless the variable source is SDT.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Rules;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.Udm.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinitionAttribute("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
	[ControlDefAttribute("InvisibleControlsSection", ControlType_Enum.DataBlock, ControlVisibilityType_Enum.OnlyTypeCode, "{InternalName}_InvisibleControlsSection", true)]
	[VariableDefAttribute("SDTVariable", VariableVisibilityType_Enum.OnlyTypeCode, "{InternalName}_SDT", true)]
	partial class LayoutContentNode : BaseDesignerNode,
		IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator,
		INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{
		#region Update layout methods
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			IEnumerable<LayoutDefinitionTextblockNode> existingTexts = layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>();

			foreach (var action in existingTexts)
			{
				// A text block is added only when no existing TextBlockNode child refers to the
				// same TextBlock, so calling this again does not duplicate it.
				if (base.GetChildrenByType<TextBlockNode>().All(t => t.TextBlock != action.TextBlock))
				{
					TextBlockNode text = new TextBlockNode(this, (FormDesignerPart)FormDesignerPart);

					text.SetTextBlockNode(action.TextBlock);
					text.DataItemName = action.DataItemName;
					this.Nodes.Add(text);
				}
			}

			// The removal pass runs after the additions, so the nodes just added always match a
			// definition and are kept.
			List<BaseDesignerNode> toRemove = new List<BaseDesignerNode>();
			// This query is lazy and is re-evaluated for every child checked below; a
			// TextBlockNode with no definition sharing its TextBlock is removed.
			var texts = layoutElements.Nodes.Where(v => v is LayoutDefinitionTextblockNode).Select(v => (v as LayoutDefinitionTextblockNode));
			foreach (TextBlockNode txt in GetChildrenByType<TextBlockNode>())
			{
				if (texts.Count(t => t.TextBlock == txt.TextBlock) == 0)
					toRemove.Add(txt);
			}

			(Nodes as BaseCollection<BaseDesignerNode>).RemoveAll(toRemove);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateAttributesSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			KBObject baseKBObject = null;

			List<AbstractAttribute> candidateAtts = null;
			baseKBObject = GetBaseKBObjectFromParent();
			// Without a base object no attribute section is created at all, not even an empty one.
			if (baseKBObject == null)
			{
				return;
			}
			candidateAtts = (baseKBObject as IStructureInference).GetCandidateAttributes();

			IEnumerable<LayoutDefinitionAttributesNode> attributesSections = layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>();
			// A new AttributesNode is added only when no section with the same DataItemName
			// exists, so repeated calls on the same layout do not duplicate sections.
			foreach (LayoutDefinitionAttributesNode item in attributesSections)
			{
				if (base.GetChildrenByType<AttributesNode>().Any(a => a.DataItemName == item.DataItemName))
					continue;
				AttributesNode attributesNode = new AttributesNode(this, (FormDesignerPart)FormDesignerPart);
				attributesNode.DataItemName = item.DataItemName;
				this.Nodes.Add(attributesNode);
				// The section node is added before its attributes are chosen, but the Unused
				// filter only looks at LayoutVariableNode children, so the new AttributesNode does
				// not affect that choice.
				IEnumerable<AbstractAttribute> attsToAdd = ExtractAttributesToInclude(candidateAtts, item);

				var varsSource = GetLayoutVariableSourceFromDataSource();
				foreach (AbstractAttribute att in attsToAdd)
				{
					VariableNode varnode = null;
					// Attribute and SDT nodes are added inside their cases, while the Variable
					// case only creates the node and leaves naming, adding and binding to the
					// block below. Any other source value adds nothing.
					switch (varsSource)
					{
						case DynamicLayoutVariableSourceEnum.Variable:
							varnode = new VariableNode(attributesNode, (FormDesignerPart)FormDesignerPart);
							break;
						case DynamicLayoutVariableSourceEnum.Attribute:
						{
							AttributeNode attNode = new AttributeNode(attributesNode, (FormDesignerPart)FormDesignerPart);
							attNode.Name = att.Name;
							attributesNode.Nodes.Add(attNode);
							attNode.Attribute = new KBObjectReference(att.EntityKey);
							break;
						}
						case DynamicLayoutVariableSourceEnum.SDT:
						{
							SDTVariableNode sdtNode = new SDTVariableNode(attributesNode, (FormDesignerPart)FormDesignerPart);
							sdtNode.Name = att.Name;
							attributesNode.Nodes.Add(sdtNode);
							// The SDT node gets only the attribute's name and no reference to the
							// attribute.
							break;
						}
					}

					// Only the Variable case sets varnode; its BasedOn is set after the node is
					// added to the section.
					if (varnode != null)
					{
						varnode.Name = att.Name;
						attributesNode.Nodes.Add(varnode);
						varnode.BasedOn = new BasedOnReference(att.EntityKey);
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateActionsSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			IEnumerable<LayoutDefinitionActionsNode> actions = layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>();

			// Unlike text blocks and attribute sections, existing ActionsNode children are not
			// checked here, so each call adds one new ActionsNode for every action definition.
			foreach (LayoutDefinitionActionsNode layoutActionDef in actions)
			{
				ActionsNode actionNode = new ActionsNode(this, (FormDesignerPart)FormDesignerPart);
				actionNode.ActionDefinition = layoutActionDef.ActionDefinition;
				actionNode.DataItemName = layoutActionDef.DataItemName;
				Nodes.Add(actionNode);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private IEnumerable<AbstractAttribute> ExtractAttributesToInclude(List<AbstractAttribute> candidateAtts, LayoutDefinitionAttributesNode attsNodes)
		{
			IEnumerable<AbstractAttribute> attributesToAdd;
			switch (attsNodes.AttributeImportInference)
			{
				case AttributeImportInferenceEnum.All:
					// All returns the candidate list itself rather than a copy.
					attributesToAdd = candidateAtts;
					break;
				case AttributeImportInferenceEnum.Unused:
					var usedAttsKeys = new BaseCollection<EntityKey>();
					// Keys come from both direct attribute references and variables based on an
					// attribute. For example, with candidates A, B and C, one variable bound to B
					// and another based on attribute C, only A is returned.
					foreach (LayoutVariableNode vNode in GetChildrenByType<LayoutVariableNode>())
					{
						if (vNode.Attribute != null)
						{
							usedAttsKeys.Add(vNode.Attribute.EntityKey);
						}

						if (vNode.BasedOn != null && vNode.BasedOn.BasedOn == BasedOnType.Attribute)
						{
							usedAttsKeys.Add(vNode.BasedOn.ObjKey);
						}
					}

					// Where is deferred, so the filter runs when the caller enumerates the result;
					// by then usedAttsKeys is already complete.
					attributesToAdd = candidateAtts.Where(a => !usedAttsKeys.Contains(a.EntityKey));
					break;
				// None and any unrecognized value give an empty sequence, so the section is
				// created with no children.
				case AttributeImportInferenceEnum.None:
				default:
					attributesToAdd = Enumerable.Empty<AbstractAttribute>();
					break;
			}
			return attributesToAdd;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private KBObject GetBaseKBObjectFromParent()
		{
			// When the parent is a grid, only the grid's sources are used; a grid with none of
			// them returns null even if this node has its own BaseTrn, DataProvider or BasedOnSDT.
			if (this.Parent is BaseGridNode)
			{
				BaseGridNode grid = this.Parent as BaseGridNode;
				if (grid.BaseTrn != null)
				{
					return (KBObject)grid.BaseTrn.GetReferenceNode(FormDesignerPart.Repository);
				}
				else if (grid.DataProvider != null)
				{
					return (KBObject)grid.DataProvider.GetReferenceNode(FormDesignerPart.Repository);
				}
				else if (grid.BasedOnSDT != null)
				{
					return (KBObject)grid.BasedOnSDT.GetReferenceNode(FormDesignerPart.Repository);
				}
				return null;
			}
			if (BaseTrn != null)
			{
				return (KBObject)BaseTrn.GetReferenceNode(FormDesignerPart.Repository);
			}
			else if (DataProvider != null)
			{
				return (KBObject)DataProvider.GetReferenceNode(FormDesignerPart.Repository);
			}
			else if (BasedOnSDT != null)
			{
				return (KBObject)BasedOnSDT.GetReferenceNode(FormDesignerPart.Repository);
			}
			return null;
		}

		/// <summary>
		/// The precedence matches GetBaseKBObjectFromParent: transaction, then data provider, then
		/// SDT. When nothing is set, Transaction is reported, both for a grid parent and for this
		/// node.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Datasource_Enum GetSelectedSourceFromParent()
		{
			if (this.Parent is BaseGridNode)
			{
				BaseGridNode grid = this.Parent as BaseGridNode;
				if (grid.BaseTrn != null)
				{
					return Datasource_Enum.Transaction;
				}
				else if (grid.DataProvider != null)
				{
					return Datasource_Enum.Procedure;
				}
				else if (grid.BasedOnSDT != null)
				{
					return Datasource_Enum.StructuredDataType_SDT;
				}
				return Datasource_Enum.Transaction;
			}
			if (BaseTrn != null)
			{
				return Datasource_Enum.Transaction;
			}
			else if (DataProvider != null)
			{
				return Datasource_Enum.Procedure;
			}
			else if (BasedOnSDT != null)
			{
				return Datasource_Enum.StructuredDataType_SDT;
			}
			return Datasource_Enum.Transaction;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RemoveInvalidVariableNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			// With an SDT variable source no variable nodes are pruned.
			if (LayoutVariableSource == DynamicLayoutVariableSourceEnum.SDT)
			{
				return;
			}
			List<BaseDesignerNode> toRemove = new List<BaseDesignerNode>();
			var variableDefs = layoutElements.Nodes.Where(v => v is LayoutDefinitionVariableNode).Select(v => (v as LayoutDefinitionVariableNode));
			foreach (LayoutVariableNode var in GetChildrenByType<LayoutVariableNode>())
			{
				// Matching is by Name only. For example, a child variable named X is removed when
				// no LayoutDefinitionVariableNode is named X, even if a definition refers to the
				// same attribute under another name.
				if (variableDefs.Where(s => s.Name == var.Name).Count() == 0)
				{
					toRemove.Add(var);
				}
			}

			(Nodes as BaseCollection<BaseDesignerNode>).RemoveAll(toRemove);
		}
		#endregion
	}
}
