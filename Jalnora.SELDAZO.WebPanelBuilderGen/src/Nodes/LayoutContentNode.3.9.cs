/*
 * Keeps a layout content node's children in step with a layout definition's UI elements. Text
 * blocks, attribute sections, action sections and slotted variables are added or removed by
 * matching each child's LayoutSlot against definition names. Attribute sections are filled from
 * the candidate attributes of a base object, found through the parent grid or through this node by
 * checking BaseTrn, DataProvider and BasedOnSDT in that order. Removals are gathered first and
 * applied with a single RemoveAll after each scan.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.Classes;
using Jalnora.SELDAZO.Common.Texts;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
	[ControlDefAttribute("InvisibleControlsSection", ControlType_Enum.Normal, ControlVisibilityType_Enum.Promptable, "{InternalName}_InvisibleControlsSection", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Promptable, "{InternalName}_SDT", true)]
	internal partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{
		/// <summary>
		/// Adds a text block for every textblock definition that no child covers yet, then drops
		/// text blocks whose slot no longer names a definition, so repeated calls do not duplicate
		/// slots.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			foreach (LayoutDefinitionTextblockNode actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>())
			{
				// The All over the negated test is true only when no TextBlockNode child holds
				// this definition's name as its LayoutSlot, so the definition is skipped when such
				// a child already exists.
				if (!((IEnumerable<BaseDesignerNode>)Children).All(n => !(n is TextBlockNode) || ((TextBlockNode)n).LayoutSlot != actionDefinition.Name))
				{
					continue;
				}
				TextBlockNode layoutTextBlock = new TextBlockNode(this, (FormDesignerPart)FormDesignerPart);
				layoutTextBlock.LayoutSlot = actionDefinition.Name;
				layoutTextBlock.Name = actionDefinition.Name;
				AddChild(layoutTextBlock);
			}
			{
				// Stale text blocks are collected here and removed after the loop, instead of
				// being removed from Children while the loop enumerates it.
				List<BaseDesignerNode> toRemove = new List<BaseDesignerNode>();
				IEnumerable<LayoutDefinitionTextblockNode> elementAttributesNodes = ((IEnumerable<BaseDesignerNode>)layoutElements.Children).Where(v => v is LayoutDefinitionTextblockNode).Select(v => v as LayoutDefinitionTextblockNode);
				foreach (TextBlockNode txt in GetChildrenByType<TextBlockNode>())
				{
					// A count of zero means no textblock definition carries this block's slot, so
					// the block is stale.
					if (elementAttributesNodes.Where(e => e.Name == txt.LayoutSlot).Count() == 0)
					{
						toRemove.Add(txt);
					}
				}
				((BaseCollection<BaseDesignerNode>)Children).RemoveAll(toRemove);
			}
		}
		/// <summary>
		/// Builds one AttributesNode per attributes definition and fills it with nodes drawn from
		/// the base object's candidate attributes. Nothing is added when no base object is found.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateAttributesSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			KBObject baseObject = GetBaseKBObjectFromParent();
			if (baseObject != null)
			{
				// The base object is used through IStructureInference to list the attributes a
				// section may import.
				List<AbstractAttribute> candidateAtts = (baseObject as IStructureInference).GetCandidateAttributes();
				foreach (LayoutDefinitionAttributesNode attsNodes in layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>())
				{
					// A new section is added for every definition without first looking for one
					// with the same slot, unlike the text block update.
					AttributesNode attsNode = new AttributesNode(this, (FormDesignerPart)FormDesignerPart);
					attsNode.LayoutSlot = attsNodes.Name;
					AddChild(attsNode);
					IEnumerable<AbstractAttribute> attsToInclude = ExtractAttributesToInclude(candidateAtts, attsNodes);
					// The child kind follows this source: Attribute references the attribute key,
					// Variable bases a variable on it, and SDT uses the SDT item. Any other value
					// adds no child for that attribute.
					DynamicLayoutVariableSourceEnum columnsSource = GetLayoutVariableSourceFromDataSource();
					foreach (AbstractAttribute currAtt in attsToInclude)
					{
						AttributeNode att = null;
						VariableNode varOrSdt = null;
						SDTVariableNode sdt = null;
						switch (columnsSource)
						{
							case DynamicLayoutVariableSourceEnum.Attribute:
								att = new AttributeNode(attsNode, (FormDesignerPart)FormDesignerPart);
								att.Attribute = new KBObjectReference(currAtt.Attribute.Key);
								att.Description = currAtt.Description;
								attsNode.AddChild(att);
								break;
							case DynamicLayoutVariableSourceEnum.Variable:
								varOrSdt = new VariableNode(attsNode, (FormDesignerPart)FormDesignerPart);
								varOrSdt.BasedOn = new BasedOnReference(currAtt.Attribute.Key);
								varOrSdt.Description = currAtt.Description;
								attsNode.AddChild(varOrSdt);
								break;
							case DynamicLayoutVariableSourceEnum.SDT:
								sdt = new SDTVariableNode(attsNode, (FormDesignerPart)FormDesignerPart);
								sdt.SDTItem = currAtt.SDTItem;
								sdt.Description = currAtt.Description;
								attsNode.AddChild(sdt);
								break;
						}
					}
				}
			}
		}
		/// <summary>
		/// Adds one ActionsNode per actions definition and gives it the definition's name as both
		/// Name and LayoutSlot. Existing sections are not checked.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateActionsSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			foreach (LayoutDefinitionActionsNode actsNodes in layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>())
			{
				ActionsNode actsNode = new ActionsNode(this, (FormDesignerPart)FormDesignerPart);
				actsNode.Name = actsNodes.Name;
				actsNode.LayoutSlot = actsNodes.Name;
				AddChild(actsNode);
			}
		}
		/// <summary>
		/// Chooses which candidate attributes a section imports. All returns the list as given, and
		/// Unused drops attributes already referenced by a LayoutVariableNode child. None, or any
		/// other value, returns an empty sequence.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private IEnumerable<AbstractAttribute> ExtractAttributesToInclude(List<AbstractAttribute> candidateAtts, LayoutDefinitionAttributesNode attsNodes)
		{
			IEnumerable<AbstractAttribute> atts;
			switch (attsNodes.AttributeImportInference)
			{
				case AttributeImportInferenceEnum.All:
					atts = candidateAtts;
					break;
				case AttributeImportInferenceEnum.Unused:
					// Keys come both from a direct attribute reference and from a variable based
					// on an attribute, so either one marks the attribute as used.
					BaseCollection<EntityKey> usedAttsKeys = new BaseCollection<EntityKey>();
					foreach (LayoutVariableNode layoutVar in GetChildrenByType<LayoutVariableNode>())
					{
						if (layoutVar.Attribute != null)
						{
							usedAttsKeys.Add(layoutVar.Attribute.EntityKey);
						}
						if (layoutVar.BasedOn != null && layoutVar.BasedOn.BasedOn == BasedOnType.Attribute)
						{
							usedAttsKeys.Add(layoutVar.BasedOn.ObjKey);
						}
					}
					// The Where is evaluated lazily, but usedAttsKeys is already filled before
					// returning. Nodes added while the caller enumerates the result therefore do
					// not change which attributes pass.
					atts = candidateAtts.Where(v => !usedAttsKeys.Contains(v.EntityKey));
					break;
				case AttributeImportInferenceEnum.None:
				default:
					atts = Enumerable.Empty<AbstractAttribute>();
					break;
			}
			return atts;
		}
		/// <summary>
		/// When the parent is a grid, the grid's BaseTrn, DataProvider and BasedOnSDT are checked
		/// in that order and this node's own settings are ignored; otherwise this node's settings
		/// are used. For example, a grid with only BasedOnSDT set yields that SDT object, and with
		/// none set the method returns null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private KBObject GetBaseKBObjectFromParent()
		{
			if (Parent is BaseGridNode)
			{
				BaseGridNode grid = Parent as BaseGridNode;
				if (grid.BaseTrn != null)
					return (KBObject)KBObject.Get(Model, grid.BaseTrn);
				if (grid.DataProvider != null)
					return (KBObject)KBObject.Get(Model, grid.DataProvider);
				if (grid.BasedOnSDT != null)
					return (KBObject)KBObject.Get(Model, grid.BasedOnSDT);
				return null;
			}
			if (BaseTrn != null)
				return (KBObject)KBObject.Get(Model, BaseTrn);
			if (DataProvider != null)
				return (KBObject)KBObject.Get(Model, DataProvider);
			if (BasedOnSDT != null)
				return (KBObject)KBObject.Get(Model, BasedOnSDT);
			return null;
		}
		/// <summary>
		/// Reports which kind of source was chosen, using the same parent-grid rule and precedence
		/// as GetBaseKBObjectFromParent. When nothing is set it falls back to Transaction instead
		/// of null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Datasource_Enum GetSelectedSourceFromParent()
		{
			if (Parent is BaseGridNode)
			{
				BaseGridNode grid = Parent as BaseGridNode;
				if (grid.BaseTrn != null)
					return Datasource_Enum.Transaction;
				if (grid.DataProvider != null)
					return Datasource_Enum.DataProvider;
				if (grid.BasedOnSDT != null)
					return Datasource_Enum.SDT;
				return Datasource_Enum.Transaction;
			}
			if (BaseTrn != null)
				return Datasource_Enum.Transaction;
			if (DataProvider != null)
				return Datasource_Enum.DataProvider;
			if (BasedOnSDT != null)
				return Datasource_Enum.SDT;
			return Datasource_Enum.Transaction;
		}
		/// <summary>
		/// Removes LayoutVariableNode children bound to a slot that no variable definition names.
		/// Variables with a null or empty LayoutSlot are not tied to the layout and are kept.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RemoveInvalidVariableNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			{
				List<BaseDesignerNode> toRemove = new List<BaseDesignerNode>();
				IEnumerable<LayoutDefinitionVariableNode> layoutVars = ((IEnumerable<BaseDesignerNode>)layoutElements.Children).Where(v => v is LayoutDefinitionVariableNode).Select(v => v as LayoutDefinitionVariableNode);
				foreach (LayoutVariableNode var in GetChildrenByType<LayoutVariableNode>())
				{
					if (string.IsNullOrEmpty(var.LayoutSlot))
						continue;
					if (layoutVars.Any(e => e.Name == var.LayoutSlot))
						continue;
					toRemove.Add(var);
				}
				((BaseCollection<BaseDesignerNode>)Children).RemoveAll(toRemove);
			}
		}
	}
}
