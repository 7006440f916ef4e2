/*
 * Brings this layout content node's child nodes into line with the UI elements of a layout
 * definition. Text block children are added for definition slots that lack one and removed when
 * their slot is no longer defined. Attribute and action sections are appended for each definition
 * entry, and slotted variable children with no matching definition are dropped. Attribute sections
 * are filled from the candidate attributes of a base object, which comes from the parent grid's
 * data source or else this node's own, and the node type used depends on the layout variable
 * source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Util;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.Udm.Framework;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region [NodeDefinition]

	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]

	#endregion

	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Protected, "{InternalName}_SDT", visibleInDesigner: true)]
	[ControlDef("InvisibleControlsSection", ControlType_Enum.Box, ControlVisibilityType_Enum.Invisible, "{InternalName}_InvisibleControlsSection", visibleInDesigner: true)]
	internal partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{
		private void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			// Deferred query: it is re-run against layoutElements.Children on every Count call in
			// the removal loop below.
			IEnumerable<LayoutDefinitionTextblockNode> texblockSlots = from v in layoutElements.Children where v is LayoutDefinitionTextblockNode select v as LayoutDefinitionTextblockNode;
			foreach (LayoutDefinitionTextblockNode layoutDefinitionTexblockNode in layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>())
			{
				// Skips the slot when any existing TextBlockNode already uses it, so existing text
				// blocks are kept and only missing ones are created, named after their slot.
				if (!Children.All((BaseDesignerNode v) => !(v is TextBlockNode) || (v as TextBlockNode).Slot != layoutDefinitionTexblockNode.Slot))
				{
					continue;
				}
				TextBlockNode textBlockNode = new TextBlockNode(this, ParentPart);
				textBlockNode.Slot = layoutDefinitionTexblockNode.Slot;
				textBlockNode.Name = layoutDefinitionTexblockNode.Slot;
				AddChild(textBlockNode);
			}
			// Text blocks whose slot matches no textblock definition are collected here and
			// removed in a single call after the loop rather than during it.
			List<BaseDesignerNode> list = new List<BaseDesignerNode>();
			foreach (TextBlockNode item in GetChildrenByType<TextBlockNode>())
			{
				if (texblockSlots.Count((LayoutDefinitionTextblockNode txt) => txt.Slot == item.Slot) == 0)
				{
					list.Add(item);
				}
			}
			Children.RemoveAll(list);
		}

		private void UpdateAttributesSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			KBObject baseKBObjectFromParent = GetBaseKBObjectFromParent();
			// With no base object there are no candidate attributes, so no attribute sections are
			// added at all.
			if (baseKBObjectFromParent == null)
			{
				return;
			}
			List<AbstractAttribute> candidateAtts = ((IStructureInference)baseKBObjectFromParent).GetCandidateAttributes();
			// A new AttributesNode is appended for every attributes definition each time this
			// runs; existing sections are not looked up or reused.
			foreach (LayoutDefinitionAttributesNode attsDef in layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>())
			{
				AttributesNode attributesNode = new AttributesNode(this, ParentPart);
				attributesNode.Slot = attsDef.Slot;
				AddChild(attributesNode);
				// For the Unused mode this is a lazy filter, evaluated in the loop below against
				// this node's variable children as they stand then.
				IEnumerable<AbstractAttribute> enumerable = ExtractAttributesToInclude(candidateAtts, attsDef);
				DynamicLayoutVariableSourceEnum layoutVariableSourceFromDataSource = GetLayoutVariableSourceFromDataSource();
				foreach (AbstractAttribute abstractAttribute in enumerable)
				{
					switch (layoutVariableSourceFromDataSource)
					{
					case DynamicLayoutVariableSourceEnum.SDT:
					{
						SDTVariableNode sdtVariableNode = new SDTVariableNode(attributesNode, ParentPart);
						sdtVariableNode.StructureUri = abstractAttribute.ToString();
						sdtVariableNode.Name = abstractAttribute.Name;
						attributesNode.AddChild(sdtVariableNode);
						break;
					}
					case DynamicLayoutVariableSourceEnum.Attribute:
					{
						AttributeNode attributeNode = new AttributeNode(attributesNode, ParentPart);
						attributeNode.Attribute = new KBObjectReference(((IEntity)abstractAttribute).EntityKey);
						attributeNode.Name = abstractAttribute.Name;
						attributesNode.AddChild(attributeNode);
						break;
					}
					case DynamicLayoutVariableSourceEnum.Variable:
					{
						VariableNode variableNode = new VariableNode(attributesNode, ParentPart);
						variableNode.BasedOn = new BasedOnReference(((IEntity)abstractAttribute).EntityKey);
						variableNode.Name = abstractAttribute.Name;
						attributesNode.AddChild(variableNode);
						break;
					}
					// Any other source adds nothing for the attribute, so the section can end up
					// with no children.
					default:
						continue;
					}
				}
			}
		}

		/// <summary>
		/// One ActionsNode per actions definition, with both name and slot taken from the
		/// definition's slot; nothing checks for an existing section.
		/// </summary>
		private void UpdateActionsSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			foreach (LayoutDefinitionActionsNode actionsDef in layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>())
			{
				ActionsNode actionsNode = new ActionsNode(this, ParentPart);
				actionsNode.Name = actionsDef.Slot;
				actionsNode.Slot = actionsDef.Slot;
				AddChild(actionsNode);
			}
		}

		/// <summary>
		/// All returns the candidate list itself, Unused leaves out attributes already referenced
		/// by a child variable, and any other mode gives an empty sequence. Example: candidates A,
		/// B, C and one LayoutVariableNode whose Attribute key is B's give A and C.
		/// </summary>
		private IEnumerable<AbstractAttribute> ExtractAttributesToInclude(List<AbstractAttribute> candidateAtts, LayoutDefinitionAttributesNode attsNodes)
		{
			IEnumerable<AbstractAttribute> result;
			switch (attsNodes.AttributeImportInference)
			{
			default:
				result = Enumerable.Empty<AbstractAttribute>();
				break;
			case AttributeImportInferenceEnum.All:
				result = candidateAtts;
				break;
			case AttributeImportInferenceEnum.Unused:
			{
				BaseCollection<EntityKey> usedAttsKeys = new BaseCollection<EntityKey>();
				foreach (LayoutVariableNode child in GetChildrenByType<LayoutVariableNode>())
				{
					if (child.Attribute != null)
					{
						usedAttsKeys.Add(child.Attribute.EntityKey);
					}
					// A variable counts as using an attribute only when it is based on an
					// attribute; other BasedOn kinds are ignored.
					if (child.BasedOn != null && child.BasedOn.BasedOn == BasedOnType.Attribute)
					{
						usedAttsKeys.Add(child.BasedOn.ObjKey);
					}
				}
				result = from v in candidateAtts
					where !usedAttsKeys.Contains(v.EntityKey)
					select v;
				break;
			}
			}
			return result;
		}

		/// <summary>
		/// A parent grid takes precedence, and once the parent is a grid this node's own sources
		/// are never consulted, even when the grid has none. In both cases the order is BaseTrn,
		/// then DataProvider, then BasedOnSDT.
		/// </summary>
		private KBObject GetBaseKBObjectFromParent()
		{
			if (Parent is BaseGridNode)
			{
				BaseGridNode baseGridNode = Parent as BaseGridNode;
				if (baseGridNode.BaseTrn != null)
				{
					return (KBObject)baseGridNode.BaseTrn.Instance;
				}
				if (baseGridNode.DataProvider != null)
				{
					return (KBObject)baseGridNode.DataProvider.Instance;
				}
				if (baseGridNode.BasedOnSDT != null)
				{
					return (KBObject)baseGridNode.BasedOnSDT.Instance;
				}
				return null;
			}
			if (BaseTrn != null)
			{
				return (KBObject)BaseTrn.Instance;
			}
			if (DataProvider != null)
			{
				return (KBObject)DataProvider.Instance;
			}
			if (BasedOnSDT != null)
			{
				return (KBObject)BasedOnSDT.Instance;
			}
			return null;
		}

		/// <summary>
		/// Follows the same precedence as GetBaseKBObjectFromParent but falls back to BaseTrn when
		/// no source is set, so a BaseTrn result does not prove a transaction is present.
		/// </summary>
		private Datasource_Enum GetSelectedSourceFromParent()
		{
			if (Parent is BaseGridNode)
			{
				BaseGridNode baseGridNode = Parent as BaseGridNode;
				if (baseGridNode.BaseTrn != null)
				{
					return Datasource_Enum.BaseTrn;
				}
				if (baseGridNode.DataProvider != null)
				{
					return Datasource_Enum.DataProvider;
				}
				if (baseGridNode.BasedOnSDT != null)
				{
					return Datasource_Enum.BasedOnSDT;
				}
				return Datasource_Enum.BaseTrn;
			}
			if (BaseTrn != null)
			{
				return Datasource_Enum.BaseTrn;
			}
			if (DataProvider != null)
			{
				return Datasource_Enum.DataProvider;
			}
			if (BasedOnSDT != null)
			{
				return Datasource_Enum.BasedOnSDT;
			}
			return Datasource_Enum.BaseTrn;
		}

		private void RemoveInvalidVariableNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			IEnumerable<LayoutDefinitionVariableNode> variablesDefs = from v in layoutElements.Children
				where v is LayoutDefinitionVariableNode
				select v as LayoutDefinitionVariableNode;
			List<BaseDesignerNode> list = new List<BaseDesignerNode>();
			foreach (LayoutVariableNode child in GetChildrenByType<LayoutVariableNode>())
			{
				// Variables without a slot are never removed here.
				if (string.IsNullOrEmpty(child.Slot))
				{
					continue;
				}
				// A slotted variable is kept only if some variable definition reports IsEqual with
				// it; otherwise it is queued for removal after the loop.
				if (variablesDefs.Count((LayoutDefinitionVariableNode v) => v.IsEqual(child)) == 0)
				{
					list.Add((BaseDesignerNode)child);
				}
			}
			Children.RemoveAll(list);
		}
	}
}
