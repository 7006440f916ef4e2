/*
 * Brings this layout content node's children into line with a layout definition's UI elements.
 * Text block and actions definitions become child nodes named after the definition. Each
 * attributes definition becomes a group filled with one variable-like node per selected attribute.
 * The attributes come from the base object found through the parent grid or this node's own
 * sources, and the node kind follows the layout variable source. Text blocks and variables that no
 * longer match a definition are first collected and then removed from the children, compared by
 * caption.
 */
using System.Linq;
using System.Collections.Generic;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using System;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.Common.Types;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
	[ControlDef("InvisibleControlsSection", ControlType_Enum.VisibleControlsSection, ControlVisibilityType_Enum.Normal, "{InternalName}_InvisibleControlsSection", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Normal, "{InternalName}_SDT", true)]
	partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{
		#region Auto layout
		///<summary>Update table layout for textblocks</summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			// Add new textBlocks. This should be updated every time the layout is updated.
			foreach (LayoutDefinitionTextblockNode actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>())
			{
				// A text block is added only when no child already has its name as InternalName,
				// so repeated updates do not duplicate it.
				if (GetChildren().All(child => child.InternalName != actionDefinition.Textblock))
				{
					// The new node takes the definition's Textblock as both Caption and
					// InternalName, so the add check here and the caption-based removal check
					// below both recognise it.
					TextBlockNode textBlock = new TextBlockNode(this, Part);
					textBlock.Caption = actionDefinition.Textblock;
					textBlock.InternalName = actionDefinition.Textblock;

					AddChildNode(textBlock);
				}
			}

			List<BaseDesignerNode> removeCandidates = new List<BaseDesignerNode>();
			// This query is deferred, so it is evaluated again for every text block child checked
			// below.
			IEnumerable<LayoutDefinitionTextblockNode> textBlockLayoutElements = layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>().Select(v => v as LayoutDefinitionTextblockNode);
			// Remove textBlocks that no longer exist in the layout.
			foreach (TextBlockNode txt in GetChildrenByType<TextBlockNode>())
			{
				// A text block is dropped when no definition's Textblock equals its Caption; for
				// example, after "Header" is removed from the definition, the "Header" text block
				// is collected.
				if (textBlockLayoutElements.Where(layoutDefinition => layoutDefinition.Textblock == txt.Caption).Count() == 0)
					removeCandidates.Add(txt);
			}
			// Removals wait until the scan ends, so the children are not altered while they are
			// being iterated.
			GetChildren().RemoveAll(removeCandidates);
		}
		#region Attributes

		///<summary>Update table layout for attributes sections</summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void UpdateAttributesSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			KBObject RelatedTable = GetBaseKBObjectFromParent();
			// Without a base object there are no candidate attributes, so no attributes groups are
			// created at all.
			if (RelatedTable == null)
				return;

			// Candidate attributes are inferred from the base object's structure and shared by
			// every attributes section in this call.
			List<AbstractAttribute> candidateAtts = (RelatedTable as ObjectDesigner.IStructureInference).GetCandidateAttributes();

			foreach (LayoutDefinitionAttributesNode attsNodes in layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>())
			{
				// Create new Attributes subGroup with the information fromLayout.
				AttributesNode attsGroup = new AttributesNode(this, Part);
				// A new group is created for each attributes definition, captioned with its
				// Attributes value and added before it is filled.
				attsGroup.Caption = attsNodes.Attributes;
				AddChildNode(attsGroup);

				IEnumerable<AbstractAttribute> atts = ExtractAttributesToInclude(candidateAtts, attsNodes);

				// The node kind depends on the layout's data source, so the same attribute can
				// become an attribute, SDT or variable node.
				DynamicLayoutVariableSourceEnum layoutVariableSource = GetLayoutVariableSourceFromDataSource();
				// Iterate over each attribute and add the corresponding nodes.
				foreach (AbstractAttribute att in atts)
				{
					LayoutVariableNode theVar;
					switch (layoutVariableSource)
					{
						case DynamicLayoutVariableSourceEnum.Attribute:
							AttributeNode attNode = new AttributeNode(attsGroup, Part);
							attNode.Attribute = new KBObjectReference(att.EntityKey);
							attNode.Caption = att.Name;
							theVar = attNode;
							break;
						case DynamicLayoutVariableSourceEnum.SDT:
							SDTVariableNode sdtNode = new SDTVariableNode(attsGroup, Part);
							sdtNode.SDT = new BasedOnReference(att.EntityKey);
							sdtNode.Caption = att.Name;
							theVar = sdtNode;
							break;
						case DynamicLayoutVariableSourceEnum.Variable:
							VariableNode varNode = new VariableNode(attsGroup, Part);
							BasedOnReference basedOn = new BasedOnReference(att.EntityKey);
							varNode.BasedOn = basedOn;
							varNode.Caption = att.Name;
							theVar = varNode;
							break;
						default:
							// An unknown source skips the attribute, because this continue applies
							// to the enclosing foreach.
							continue;
					}
					attsGroup.AddChildNode(theVar);
				}
			}
		}
		#endregion
		#region Actions
		///<summary>Update table layout for actions</summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void UpdateActionsSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			// Each actions definition yields one ActionsNode, whose InternalName and Caption are
			// both taken from the definition's Actions value.
			foreach (LayoutDefinitionActionsNode actionsNode in layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>())
			{
				ActionsNode actions = new ActionsNode(this, Part);

				actions.InternalName = actionsNode.Actions;
				actions.Caption = actionsNode.Actions;
				AddChildNode(actions);
			}
		}

		/// <summary>
		/// Determines which attributes will be included in the layout based on the attribute import inference of the layout section
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private IEnumerable<AbstractAttribute> ExtractAttributesToInclude(List<AbstractAttribute> candidateAtts, LayoutDefinitionAttributesNode attsNodes)
		{
			IEnumerable<AbstractAttribute> atts;
			switch (attsNodes.AttributeImportInference)
			{
				// All takes every candidate; the list itself is returned, not a copy.
				case AttributeImportInferenceEnum.All:
					atts = candidateAtts;
					break;
				case AttributeImportInferenceEnum.Unused:
					// Unused collects the keys that existing variable nodes already point to,
					// either directly through Attribute or through a BasedOn of attribute type.
					BaseCollection<EntityKey> usedAttsKeys = new BaseCollection<EntityKey>();
					var vars = base.GetChildrenByType<LayoutVariableNode>();
					foreach (LayoutVariableNode varNode in vars)
					{
						if (varNode.Attribute != null)
							usedAttsKeys.Add(varNode.Attribute.EntityKey);
						if (varNode.BasedOn != null && varNode.BasedOn.BasedOn == BasedOnType.Attribute)
							usedAttsKeys.Add(varNode.BasedOn.ObjKey);
					}
					// The filter is deferred, but the key set is filled by now; for example, with
					// candidates A, B and C and a variable referencing B, the result is A and C.
					atts = candidateAtts.Where(v => !usedAttsKeys.Contains(v.EntityKey));
					break;
				case AttributeImportInferenceEnum.None:
				// None and any unlisted value give an empty sequence, so the section receives no
				// attributes.
				default:
					atts = Enumerable.Empty<AbstractAttribute>();
					break;
			}
			return atts;
		}

		/// <summary>
		/// Returns the Object that is the base for this Layout
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private KBObject GetBaseKBObjectFromParent()
		{
			// First I must try with the DataSelector or Data Table
			BaseGridNode data = Parent as BaseGridNode;
			// When the parent is not a grid, this node's own sources are tried in the order
			// transaction, data provider, SDT.
			if (data == null)
			{
				if (BaseTrn != null)
					return BaseTrn.GetDefinition(Part);
				else if (DataProvider != null)
					return DataProvider.GetDefinition(Part);
				else if (BasedOnSDT != null)
					return BasedOnSDT.GetDefinition(Part);
				else
					return null;
			}
			else if (data.DataSelector != null)
				return data.DataSelector.GetDefinition(Part);
			else if (data.DataProvider != null)
				return data.DataProvider.GetDefinition(Part);
			else if (data.BasedOnSDT != null)
				return data.BasedOnSDT.GetDefinition(Part);
			else
				return null;
		}

		/// <summary>
		/// Returns the DataSource associated with the current layout. 
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private ObjectDesigner.Datasource_Enum GetSelectedSourceFromParent()
		{
			// The checks follow the same order as GetBaseKBObjectFromParent, so the reported
			// source kind matches the object chosen there.
			BaseGridNode data = Parent as BaseGridNode;
			if (data == null)
			{
				if (BaseTrn != null)
					return ObjectDesigner.Datasource_Enum.Trn;
				else if (DataProvider != null)
					return ObjectDesigner.Datasource_Enum.DataProvider;
				else if (BasedOnSDT != null)
					return ObjectDesigner.Datasource_Enum.SDT;
				else
					return ObjectDesigner.Datasource_Enum.Trn;
			}
			else if (data.DataSelector != null)
				return ObjectDesigner.Datasource_Enum.Trn;
			else if (data.DataProvider != null)
				return ObjectDesigner.Datasource_Enum.DataProvider;
			else if (data.BasedOnSDT != null)
				return ObjectDesigner.Datasource_Enum.SDT;
			else
				return ObjectDesigner.Datasource_Enum.Trn;
		}
		#endregion

		/// <summary>
		/// Removes variable and attribute nodes that are no longer present in the layout definition.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void RemoveInvalidVariableNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> removeCandidates = new List<BaseDesignerNode>();
			IEnumerable<LayoutDefinitionVariableNode> variablesLayoutElements = layoutElements.GetChildrenByType<LayoutDefinitionVariableNode>().Select(v => v as LayoutDefinitionVariableNode);
			foreach (LayoutVariableNode var in GetChildrenByType<LayoutVariableNode>())
			{
				// Replaced nodes are kept whatever their caption is.
				if (var.IsReplaced(Part))
					continue;
				// A variable survives only if some definition's Variable equals its Caption; all
				// other variables are collected for removal.
				if (variablesLayoutElements.Any(layoutDefinition => layoutDefinition.Variable == var.Caption))
					continue;
				removeCandidates.Add(var);
			}
			// As with text blocks, the nodes are removed only after the scan has finished.
			GetChildren().RemoveAll(removeCandidates);
		}
		#endregion
	}
}
