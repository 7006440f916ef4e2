/*
 * Brings the children of a layout content node into line with a layout definition. Image and
 * variable children whose names no longer appear in the definition are dropped, image nodes are
 * added for new image slots, and an attributes section and an actions section are appended for
 * each matching definition child. Attribute sections are filled with candidate attributes inferred
 * from the KB object that the parent grid, or else this node, is based on. Each section's
 * import-inference setting filters those candidates. Each kept attribute becomes an SDT variable,
 * attribute or variable node, depending on the layout variable source.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Always, "{InternalName}_SDT", true)]
	[ControlDef("InvisibleControlsSection", ControlType_Enum.Table, ControlVisibilityType_Enum.Always, "{InternalName}_InvisibleControlsSection", true)]
	[CustomCreationProcess(typeof (LayoutContentNodeCreationProcess))]
	internal partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateImageSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			// Removal checks against definitions returned by GetAllNodes, while additions below
			// iterate only GetChildrenByType on the definition. The query is lazy and is re-run
			// inside the lambda for each image child.
			IEnumerable<Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionImageNode> layoutImageDefinitions = layoutElements.GetAllNodes<Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode>().OfType<Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionImageNode>();
			// The doomed image nodes are copied into a list before RemoveAll, so the query is
			// finished before Nodes changes. For example, with definitions {Logo} and image
			// children {Logo, Banner}, only Banner is removed.
			base.Nodes.RemoveAll(new List<Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode>(this.GetChildrenByType<ImageNode>().Where((ImageNode n) => !layoutImageDefinitions.Any(d => d.Name == n.Name))));
			foreach (Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionImageNode imageDefinition in layoutElements.GetChildrenByType<Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionImageNode>())
			{
				// A definition is skipped when any existing child, of any node type, already has
				// its name. Repeated runs therefore never add a second image node for the same
				// slot.
				if (!base.Nodes.All(node => node.Name != imageDefinition.Name))
				{
					continue;
				}
				// The definition name serves as both the image file and the node name.
				ImageNode imageNode = new ImageNode(this, (FormDesignerPart)this.OwnerPart);
				imageNode.ImageFile = imageDefinition.Name;
				imageNode.Name = imageDefinition.Name;
				base.Nodes.Add(imageNode);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateAttributesSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			// A null KB object means there is nothing to infer from, so the candidate list ends up
			// empty.
			Jalnora.Architecture.Common.Objects.KBObject baseKBObjectFromParent = this.GetBaseKBObjectFromParent();
			object structureInference = baseKBObjectFromParent == null ? null : GetStructureInference(baseKBObjectFromParent);
			List<Jalnora.SELDAZO.ObjectDesigner.AbstractAttribute> rawAttributesCollection = structureInference != null ? ((IStructureInference)structureInference).GetCandidateAttributes() : null;
			// Candidates are kept non-null because the All case of ExtractAttributesToInclude
			// returns this list itself for enumeration.
			if (rawAttributesCollection == null)
			{
				rawAttributesCollection = new List<Jalnora.SELDAZO.ObjectDesigner.AbstractAttribute>();
			}
			foreach (Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionAttributesNode current in layoutElements.GetChildrenByType<Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionAttributesNode>())
			{
				// Unlike images, no check is made for an existing section with the same slot, so
				// every call appends one section per attributes definition.
				AttributesNode attributesNode = new AttributesNode(this, (FormDesignerPart)this.OwnerPart);
				attributesNode.Slot = current.Name;
				base.Nodes.Add(attributesNode);
				IEnumerable<Jalnora.SELDAZO.ObjectDesigner.AbstractAttribute> enumerable = this.ExtractAttributesToInclude(rawAttributesCollection, current);
				DynamicLayoutVariableSourceEnum layoutVariableSourceFromDataSource = this.GetLayoutVariableSourceFromDataSource();
				foreach (Jalnora.SELDAZO.ObjectDesigner.AbstractAttribute attribute in enumerable)
				{
					// The variable source picks the child node type. For any value not listed, the
					// attribute is skipped and the section stays without it.
					switch (layoutVariableSourceFromDataSource)
					{
					case DynamicLayoutVariableSourceEnum.SDT:
					{
						SDTVariableNode sdtVariableNode = new SDTVariableNode(attributesNode, (FormDesignerPart)this.OwnerPart);
						sdtVariableNode.VarSDT = attribute.VarSDT;
						sdtVariableNode.Name = attribute.Name;
						attributesNode.Nodes.Add(sdtVariableNode);
						break;
					}
					case DynamicLayoutVariableSourceEnum.Attribute:
					{
						AttributeNode attributeNode = new AttributeNode(attributesNode, (FormDesignerPart)this.OwnerPart);
						// The attribute node refers to the attribute by its key. The Variable case
						// below uses that same key as a based-on reference instead.
						attributeNode.Attribute = new KBObjectReference(attribute.Attribute.Key);
						attributeNode.Name = attribute.Name;
						attributesNode.Nodes.Add(attributeNode);
						break;
					}
					case DynamicLayoutVariableSourceEnum.Variable:
					{
						VariableNode variableNode = new VariableNode(attributesNode, (FormDesignerPart)this.OwnerPart);
						variableNode.BasedOn = new BasedOnReference(attribute.Attribute.Key);
						variableNode.Name = attribute.Name;
						attributesNode.Nodes.Add(variableNode);
						break;
					}
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateActionsSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			foreach (Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionActionsNode current in layoutElements.GetChildrenByType<Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionActionsNode>())
			{
				// Each actions definition produces an empty actions section whose name and slot
				// both equal the definition's name.
				ActionsNode actionsNode = new ActionsNode(this, (FormDesignerPart)this.OwnerPart);
				actionsNode.Name = current.Name;
				actionsNode.Slot = current.Name;
				base.Nodes.Add(actionsNode);
			}
		}

		/// <summary>
		/// Picks the candidates to place in one attributes section. None and unknown settings give
		/// an empty sequence, All gives the candidate list unchanged, and Unused drops candidates
		/// already referenced by this node's layout variable children.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private IEnumerable<Jalnora.SELDAZO.ObjectDesigner.AbstractAttribute> ExtractAttributesToInclude(List<Jalnora.SELDAZO.ObjectDesigner.AbstractAttribute> candidateAtts, Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionAttributesNode attsNodes)
		{
			IEnumerable<Jalnora.SELDAZO.ObjectDesigner.AbstractAttribute> result;
			switch (attsNodes.AttributeImportInference)
			{
			case Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.AttributeImportInferenceEnum.None:
				result = Enumerable.Empty<Jalnora.SELDAZO.ObjectDesigner.AbstractAttribute>();
				break;
			case Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.AttributeImportInferenceEnum.All:
				result = candidateAtts;
				break;
			case Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.AttributeImportInferenceEnum.Unused:
			{
				// Keys are gathered eagerly here, so the set is fixed by the time the lazy query
				// below is enumerated.
				BaseCollection<EntityKey> usedAttsKeys = new BaseCollection<EntityKey>();
				// A child counts as using an attribute if it refers to the attribute directly or
				// is based on it. Variables based on other kinds of objects add no key.
				foreach (LayoutVariableNode layoutVariableNode in this.GetChildrenByType<LayoutVariableNode>())
				{
					if (layoutVariableNode.Attribute != null)
					{
						usedAttsKeys.Add(layoutVariableNode.Attribute.EntityKey);
					}
					if (layoutVariableNode.BasedOn != null && layoutVariableNode.BasedOn.BasedOn == BasedOnType.Attribute)
					{
						usedAttsKeys.Add(layoutVariableNode.BasedOn.ObjKey);
					}
				}
				// For example, with candidates A, B and C and one child variable based on B, the
				// query yields A and C.
				result = from ca in candidateAtts
				where !usedAttsKeys.Contains(ca.EntityKey)
				select ca;
				break;
			}
			default:
				result = Enumerable.Empty<Jalnora.SELDAZO.ObjectDesigner.AbstractAttribute>();
				break;
			}
			return result;
		}

		/// <summary>
		/// When the parent is a grid, only the grid's settings are consulted: transaction first,
		/// then data provider, then SDT. If the grid has none of these, the result is null and this
		/// node's own settings are not checked. Otherwise the same order applies to this node.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private KBObject GetBaseKBObjectFromParent()
		{
			if (this.Parent is BaseGridNode)
			{
				BaseGridNode baseGridNode = this.Parent as BaseGridNode;
				if (baseGridNode.BaseTrn != null)
				{
					return baseGridNode.BaseTrn.GetKBObject(this.OwnerPart.Model);
				}
				if (baseGridNode.DataProvider != null)
				{
					return baseGridNode.DataProvider.GetKBObject(this.OwnerPart.Model);
				}
				if (baseGridNode.BasedOnSDT != null)
				{
					return baseGridNode.BasedOnSDT.GetKBObject(this.OwnerPart.Model);
				}
				return null;
			}
			if (this.BaseTrn != null)
			{
				return this.BaseTrn.GetKBObject(this.OwnerPart.Model);
			}
			if (this.DataProvider != null)
			{
				return this.DataProvider.GetKBObject(this.OwnerPart.Model);
			}
			if (this.BasedOnSDT != null)
			{
				return this.BasedOnSDT.GetKBObject(this.OwnerPart.Model);
			}
			return null;
		}

		/// <summary>
		/// Follows the same precedence as GetBaseKBObjectFromParent but returns the kind of source.
		/// It falls back to Transaction when no source is set, so that result also stands for
		/// "none".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Datasource_Enum GetSelectedSourceFromParent()
		{
			if (this.Parent is BaseGridNode)
			{
				BaseGridNode baseGridNode = this.Parent as BaseGridNode;
				if (baseGridNode.BaseTrn != null)
				{
					return Datasource_Enum.Transaction;
				}
				if (baseGridNode.DataProvider != null)
				{
					return Datasource_Enum.DataProvider;
				}
				if (baseGridNode.BasedOnSDT != null)
				{
					return Datasource_Enum.SDT;
				}
				return Datasource_Enum.Transaction;
			}
			if (this.BaseTrn != null)
			{
				return Datasource_Enum.Transaction;
			}
			if (this.DataProvider != null)
			{
				return Datasource_Enum.DataProvider;
			}
			if (this.BasedOnSDT != null)
			{
				return Datasource_Enum.SDT;
			}
			return Datasource_Enum.Transaction;
		}

		/// <summary>
		/// Removes layout variable children whose name matches no variable definition anywhere in
		/// the list GetAllNodes returns. Children with a null or empty name are always kept.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RemoveInvalidVariableNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode> varsToRemove = new List<Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode>();
			// The query is lazy and is re-evaluated by each Any call in the loop below.
			IEnumerable<Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionVariableNode> layoutVariablesDefinitions = from v in layoutElements.GetAllNodes<Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode>()
			where v is Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionVariableNode
			select v as Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionVariableNode;
			foreach (LayoutVariableNode var in this.GetChildrenByType<LayoutVariableNode>())
			{
				if (string.IsNullOrEmpty(var.Name))
				{
					continue;
				}
				if (!layoutVariablesDefinitions.Any(definition => definition.Name == var.Name))
				{
					varsToRemove.Add(var);
				}
			}
			// Removal happens after the loop, so the children being enumerated are not modified
			// mid-iteration.
			base.Nodes.RemoveAll(varsToRemove);
		}
	}
}
