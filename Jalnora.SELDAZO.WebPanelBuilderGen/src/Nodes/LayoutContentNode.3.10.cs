/*
 * Keeps a layout content node's children in step with a layout definition's UI elements. It adds a
 * text block for each declared slot and prunes text blocks whose type no definition shares,
 * creates attribute and action sections for each definition, and drops variables whose layout id
 * is no longer declared. Attribute sections are filled from the candidate attributes of a base
 * object, which is found through the parent grid or through this node's own transaction, data
 * provider or SDT. GetSelectedSourceFromParent follows the same lookup order but returns only
 * which kind of source was found.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Udm.Framework;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
	[ControlDef("InvisibleControlsSection", ControlType_Enum.WCGeneration_Section, ControlVisibilityType_Enum.Always, "{InternalName}_InvisibleControlsSection", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Always, "{InternalName}_SDT", true)]
	internal partial class LayoutContentNode : BaseDesignerNode,
					IGetCommands,
					IDynamicMethodsGenerator,
					IMethodsGenerator,
					IVariablesGenerator,
					IDynamicVariablesGenerator,
					INodeIsVisibleProperty,
					IAbstractWebFormGenerator,
					ILayoutContent,
					ICanDeleteChildNode,
					INodeGetDefaultValue,
					IContentPageProperties
	{
		/// <summary>
		/// Adding and removing use different keys: a block is added when no child's
		/// LayoutContentSlot equals a definition's Name, but it is removed when no definition has
		/// its TextblockType. For example, a definition named Title with no child in slot Title
		/// gets a new TextBlockNode named Title.
		/// </summary>
		private void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			IEnumerable<LayoutDefinitionTextblockNode> textBlockSlots = null;
			IEnumerator<LayoutDefinitionTextblockNode> declaredTextBlocks = null;
			TextBlockNode textBlock = null;
			List<BaseDesignerNode> txtsToRemove = null;
			IEnumerator<TextBlockNode> existingTextBlocks = null;

			declaredTextBlocks = layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>().GetEnumerator();
			while (declaredTextBlocks.MoveNext())
			{
				LayoutDefinitionTextblockNode actionDefinition = declaredTextBlocks.Current;

				// Slot matching compares a child's LayoutContentSlot value with the definition's
				// Name, which is also the slot a new block takes.
				bool isAlreadyAdded = (from n in this.ChildNodes where (n.GetPropertyValue(Properties.LayoutContentSlot.Name) as string == actionDefinition.Name) select n).Count() > 0;

				if (isAlreadyAdded)
					continue;

				// Part is cast to FormDesignerPart here and throughout, so this node must belong
				// to a form designer part.
				textBlock = new TextBlockNode(this, (FormDesignerPart)Part);
				textBlock.LayoutContentSlot = actionDefinition.Name;
				textBlock.Name = actionDefinition.Name;
				AddChild(textBlock);
			}

			// Remove not used textblocks in layout
			txtsToRemove = new List<BaseDesignerNode>();
			// The query is deferred, so layoutElements' children are scanned again for each
			// existing text block in the loop below.
			textBlockSlots = from v in layoutElements.ChildNodes where v is LayoutDefinitionTextblockNode select v as LayoutDefinitionTextblockNode;
			existingTextBlocks = this.GetChildrenByType<TextBlockNode>().GetEnumerator();
			while (existingTextBlocks.MoveNext())
			{
				TextBlockNode txt = existingTextBlocks.Current;

				if ((from n in textBlockSlots where (n.TextblockType == txt.TextblockType) select n).Count() == 0)
				{
					txtsToRemove.Add(txt);
				}
			}
			// Removal waits until after the loop so the children are not changed while they are
			// being enumerated.
			this.ChildNodes.RemoveAll(txtsToRemove);
		}

		/// <summary>
		/// On every call, this creates a new AttributesNode for each attributes definition and
		/// fills it with one child per included attribute. The kind of child depends on the layout
		/// variable source.
		/// </summary>
		private void UpdateAttributesSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			KBObject baseObject = GetBaseKBObjectFromParent();

			List<AbstractAttribute> candidateAtts = new List<AbstractAttribute>();
			// With no base object, candidateAtts stays empty.
			if (baseObject != null)
				candidateAtts = (baseObject as IStructureInference).GetCandidateAttributes();

			foreach (LayoutDefinitionAttributesNode attsNodes in layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>())
			{
				AttributesNode attsNode = new AttributesNode(this, (FormDesignerPart)Part);
				attsNode.LayoutContentSlot = attsNodes.Name;
				AddChild(attsNode);

				// In Unused mode, the used keys come from this node's LayoutVariableNode children
				// as they stand when this call runs.
				IEnumerable<AbstractAttribute> attsToInclude = ExtractAttributesToInclude(candidateAtts, attsNodes);

				DynamicLayoutVariableSourceEnum sourceVariables = GetLayoutVariableSourceFromDataSource();

				foreach (AbstractAttribute att in attsToInclude)
				{
					AttributeNode attNode = null;
					VariableNode varNode = null;
					SDTVariableNode sdtVarNode = null;

					// A Variable source gives a VariableNode based on the attribute key, an
					// Attribute source gives an AttributeNode that references it, and an SDT
					// source gives an SDTVariableNode located by the attribute's relative path.
					// Any other value adds nothing to the section.
					switch (sourceVariables)
					{
						case DynamicLayoutVariableSourceEnum.Variable:
							varNode = new VariableNode(attsNode, (FormDesignerPart)Part);
							varNode.BasedOn = new BasedOnReference((EntityKey)att.Attribute.Key);
							varNode.Description = att.Description;
							attsNode.AddChild(varNode);
							break;
						case DynamicLayoutVariableSourceEnum.Attribute:
							attNode = new AttributeNode(attsNode, (FormDesignerPart)Part);
							attNode.Attribute = new KBObjectReference((EntityKey)att.Attribute.Key);
							attNode.Description = att.Description;
							attsNode.AddChild(attNode);
							break;
						case DynamicLayoutVariableSourceEnum.SDT:
							sdtVarNode = new SDTVariableNode(attsNode, (FormDesignerPart)Part);
							sdtVarNode.RelativePath = att.RelativePath;
							sdtVarNode.Description = att.Description;
							attsNode.AddChild(sdtVarNode);
							break;
					}
				}
			}
		}

		/// <summary>
		/// Adds one ActionsNode per actions definition, using the definition's name as both the
		/// node name and its layout slot.
		/// </summary>
		private void UpdateActionsSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			foreach (LayoutDefinitionActionsNode actsNodes in layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>())
			{
				ActionsNode actsNode = new ActionsNode(this, (FormDesignerPart)Part);
				actsNode.Name = actsNodes.Name;
				actsNode.LayoutContentSlot = actsNodes.Name;
				AddChild(actsNode);
			}
		}

		/// <summary>
		/// All returns the candidate list itself. None, and any value not handled here, return an
		/// empty sequence.
		/// </summary>
		private IEnumerable<AbstractAttribute> ExtractAttributesToInclude(List<AbstractAttribute> candidateAtts, LayoutDefinitionAttributesNode attsNodes)
		{
			IEnumerable<AbstractAttribute> attsToInclude;
			switch (attsNodes.AttributeImportInference)
			{
				case AttributeImportInferenceEnum.All:
					attsToInclude = candidateAtts;
					break;
				case AttributeImportInferenceEnum.Unused:
					BaseCollection<EntityKey> usedAttsKeys = new BaseCollection<EntityKey>();
					// An attribute counts as used if a layout variable references it directly, or
					// through a BasedOn of attribute type.
					foreach (LayoutVariableNode varNode in GetChildrenByType<LayoutVariableNode>())
					{
						if (varNode.Attribute != null)
							usedAttsKeys.Add(varNode.Attribute.EntityKey);

						if (varNode.BasedOn != null && varNode.BasedOn.BasedOn == Common.Types.BasedOnType.Attribute)
						{
							usedAttsKeys.Add(varNode.BasedOn.ObjKey);
						}
					}
					// Example: with candidates A, B and C and a child variable based on B, the
					// query yields A and C. It is evaluated lazily over candidateAtts.
					attsToInclude = from att in candidateAtts where !usedAttsKeys.Contains(att.AttributeKey) select (att);
					break;
				default:
				case AttributeImportInferenceEnum.None:
					attsToInclude = Enumerable.Empty<AbstractAttribute>();
					break;
			}
			return attsToInclude;
		}
		
		/// <summary>
		/// If the parent is a grid, only the grid's transaction, data provider and SDT are tried,
		/// in that order, and this node's own sources are ignored even when the grid has none.
		/// Otherwise this node's BaseTrn, DataProvider and BasedOnSDT are tried in that order. The
		/// first one set is resolved against the part's model; if none is set, the result is null.
		/// </summary>
		private KBObject GetBaseKBObjectFromParent()
		{
			if (Parent is BaseGridNode)
			{
				BaseGridNode gridNode = Parent as BaseGridNode;
				if (gridNode.Transaction != null)
				{
					return gridNode.Transaction.GetReferencedKBObject(((FormDesignerPart)Part).Model);
				}
				if (gridNode.DataProvider != null)
				{
					return gridNode.DataProvider.GetReferencedKBObject(((FormDesignerPart)Part).Model);
				}
				if (gridNode.BasedOnSDT != null)
				{
					return gridNode.BasedOnSDT.GetReferencedKBObject(((FormDesignerPart)Part).Model);
				}
				return null;
			}
			if (BaseTrn != null)
			{
				return BaseTrn.GetReferencedKBObject(((FormDesignerPart)Part).Model);
			}
			if (DataProvider != null)
			{
				return DataProvider.GetReferencedKBObject(((FormDesignerPart)Part).Model);
			}
			if (BasedOnSDT != null)
			{
				return BasedOnSDT.GetReferencedKBObject(((FormDesignerPart)Part).Model);
			}
			return null;
		}

		/// <summary>
		/// Uses the same order as GetBaseKBObjectFromParent but returns only the source kind. When
		/// no source is set, it still returns Transaction, so that value alone does not show
		/// whether a transaction exists.
		/// </summary>
		private Jalnora.SELDAZO.ObjectDesigner.Datasource_Enum GetSelectedSourceFromParent()
		{
			if (Parent is BaseGridNode)
			{
				BaseGridNode gridNode = Parent as BaseGridNode;
				if (gridNode.Transaction != null)
				{
					return Jalnora.SELDAZO.ObjectDesigner.Datasource_Enum.Transaction;
				}
				else if (gridNode.DataProvider != null)
				{
					return Jalnora.SELDAZO.ObjectDesigner.Datasource_Enum.DataProvider;
				}
				else if (gridNode.BasedOnSDT != null)
				{
					return Jalnora.SELDAZO.ObjectDesigner.Datasource_Enum.BasedOnSDT;
				}
				return Jalnora.SELDAZO.ObjectDesigner.Datasource_Enum.Transaction;
			}
			if (BaseTrn != null)
			{
				return Jalnora.SELDAZO.ObjectDesigner.Datasource_Enum.Transaction;
			}
			if (DataProvider != null)
			{
				return Jalnora.SELDAZO.ObjectDesigner.Datasource_Enum.DataProvider;
			}
			else if (BasedOnSDT != null)
			{
				return Jalnora.SELDAZO.ObjectDesigner.Datasource_Enum.BasedOnSDT;
			}
			return Jalnora.SELDAZO.ObjectDesigner.Datasource_Enum.Transaction;
		}

		/// <summary>
		/// Removes LayoutVariableNode children whose LayoutVariableId matches no
		/// LayoutDefinitionVariableNode in the layout.
		/// </summary>
		private void RemoveInvalidVariableNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> varsToRemove = new List<BaseDesignerNode>();

			// Retrive the variables that is declared anymore in the layout
			IEnumerable<LayoutDefinitionVariableNode> declaredVariables = (from v in layoutElements.ChildNodes where v is LayoutDefinitionVariableNode select v as LayoutDefinitionVariableNode);

			// Search for the variables not declared. Explore Attributes and Variables since it can be one of the three types
			IEnumerator<LayoutVariableNode> existingVariables = GetChildrenByType<LayoutVariableNode>().GetEnumerator();
			while (existingVariables.MoveNext())
			{
				LayoutVariableNode var = existingVariables.Current;

				// Variables without a layout id never came from a layout declaration, so they are
				// always kept.
				if (string.IsNullOrEmpty(var.LayoutVariableId))
					continue;

				// declaredVariables is a deferred query, so the layout's children are filtered
				// again for each existing variable.
				if ((from n in declaredVariables where (n.LayoutVariableId == var.LayoutVariableId) select n).Any())
					continue;

				// Add the node to the remove list
				varsToRemove.Add(var);
			}

			// Remove not declared variables in layout
			ChildNodes.RemoveAll(varsToRemove);
		}
	}
}
