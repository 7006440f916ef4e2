/*
 * Keeps the children of a layout-content node in step with the slots declared in a layout
 * definition. Textblock and image children are added for definition entries that no child matches,
 * and are removed when no entry matches them. Attributes and actions entries each add a new
 * section node. Attribute sections are filled with candidate attributes inferred from the base
 * object found on the parent grid or on this node. Children and definitions are matched by
 * comparing the child's Description with the entry's DefinitionText.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Erm;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Html;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Types;
using Jalnora.SELDAZO.ObjectDesigner.Variables;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Udm.Framework;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("InvisibleControlsSection", ControlType_Enum.PlaceHolder, ControlVisibilityType_Enum.NotVisible, "{InternalName}_InvisibleControlsSection", true)]
	[VariableDef("SDTVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.NotVisible, "{InternalName}_SDT", true)]
	[CustomCreationProcess(typeof(LayoutContentNodeCreationProcess))]
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
	internal partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			// Textblocks to drop are gathered here and removed together by one RemoveAll after the
			// second loop.
			List<BaseDesignerNode> list = new List<BaseDesignerNode>();
			// OfType is lazy, so this sequence is re-read from Items on every Any call in the
			// second loop.
			IEnumerable<LayoutDefinitionTextblockNode> source = layoutElements.Items.OfType<LayoutDefinitionTextblockNode>();
			foreach (LayoutDefinitionTextblockNode item in layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>())
			{
				// A textblock is added only when no TextBlockNode child has a Description equal to
				// the definition text, ignoring case; children of other types never block the add.
				// For example, an entry "Title" with an existing textblock "TITLE" adds nothing.
				if (((IEnumerable<BaseDesignerNode>)base.Items).All((BaseDesignerNode x) => !(x is TextBlockNode textBlockNode) || !string.Equals(x.Description, item.DefinitionText, StringComparison.OrdinalIgnoreCase)))
				{
					TextBlockNode txt = new TextBlockNode(this, base.ProcessedPart)
					{
						Caption = item.DefinitionText,
						Description = item.DefinitionText
					};
					// Caption and Description both take the definition text, so the removal pass
					// below and later runs match this node to its entry.
					this.AddNewNode(txt);
				}
			}
			// This pass runs after the additions, so textblocks just created match their entries
			// and are kept.
			foreach (TextBlockNode item2 in GetChildrenByType<TextBlockNode>())
			{
				if (!source.Where((LayoutDefinitionTextblockNode l) => string.Equals(item2.Description, l.DefinitionText, StringComparison.OrdinalIgnoreCase)).Any())
				{
					list.Add(item2);
				}
			}
			((BaseCollection<BaseDesignerNode>)base.Items).RemoveAll(list);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateImageSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			// Removal comes first here, the reverse of the textblock method; the matching child
			// images are copied into a new list before RemoveAll runs.
			IEnumerable<LayoutDefinitionImageNode> layoutImageDefinitions = layoutElements.Items.OfType<LayoutDefinitionImageNode>();
			((BaseCollection<BaseDesignerNode>)base.Items).RemoveAll(new List<BaseDesignerNode>(from c in GetChildrenByType<ImageNode>()
				where !layoutImageDefinitions.Where((LayoutDefinitionImageNode l) => string.Equals(c.Description, l.DefinitionText, StringComparison.OrdinalIgnoreCase)).Any()
				select c));
			foreach (LayoutDefinitionImageNode current in layoutElements.GetChildrenByType<LayoutDefinitionImageNode>())
			{
				// The add test compares the entry with children of every type, case-sensitively.
				// For example, an existing textblock described "Logo" stops an image entry "Logo"
				// from creating an image.
				if (base.Items.All((BaseDesignerNode d) => current.DefinitionText != d.Description))
				{
					ImageNode imageNode = new ImageNode(this, base.ProcessedPart);
					imageNode.Caption = current.DefinitionText;
					imageNode.Description = current.DefinitionText;
					AddNewNode(imageNode);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateAttributesSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			// If no base object resolves, or inference yields no list, the candidates are empty;
			// sections are still created, but they have no attribute children.
			KBObject baseKBObjectFromParent = GetBaseKBObjectFromParent();
			List<AbstractAttribute> list = null;
			if (baseKBObjectFromParent != null)
			{
				// A result that is not an IStructureInference leaves the list null and so empty.
				list = (BaseStructureInference.CreateStructureInferenceFromGXModel(baseKBObjectFromParent) as IStructureInference)?.GetCandidateAttributes();
			}
			if (list == null)
			{
				list = new List<AbstractAttribute>();
			}
			// Every attributes entry adds a new AttributesNode on each call; existing sections are
			// not looked up.
			foreach (LayoutDefinitionAttributesNode current in layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>())
			{
				AttributesNode attributesNode = new AttributesNode(this, base.ProcessedPart);
				attributesNode.DefinitionText = current.DefinitionText;
				AddNewNode(attributesNode);
				IEnumerable<AbstractAttribute> enumerable = ExtractAttributesToInclude(list, current);
				// The source setting is read once per entry and applies to all of that entry's
				// attributes.
				DynamicLayoutVariableSourceEnum layoutVariableSourceFromDataSource = GetLayoutVariableSourceFromDataSource();
				foreach (AbstractAttribute attribute in enumerable)
				{
					// A source value other than the three handled cases adds no child for that
					// attribute.
					switch (layoutVariableSourceFromDataSource)
					{
					case DynamicLayoutVariableSourceEnum.Attribute:
					{
						AttributeNode attributeNode = new AttributeNode(attributesNode, base.ProcessedPart);
						// The attribute child references the attribute by key, while the variable
						// child below is based on the same key.
						attributeNode.Attribute = new KBObjectReference(attribute.Attribute.Key);
						attributeNode.Name = attribute.Name;
						attributesNode.AddChildNode(attributeNode);
						break;
					}
					case DynamicLayoutVariableSourceEnum.Variable:
					{
						VariableNode variableNode = new VariableNode(attributesNode, base.ProcessedPart);
						variableNode.BasedOn = new BasedOnReference(attribute.Attribute.Key);
						variableNode.Name = attribute.Name;
						attributesNode.AddChildNode(variableNode);
						break;
					}
					case DynamicLayoutVariableSourceEnum.SDT:
					{
						SDTVariableNode sDTVariableNode = new SDTVariableNode(attributesNode, base.ProcessedPart);
						sDTVariableNode.Type = attribute.Type;
						sDTVariableNode.Name = attribute.Name;
						attributesNode.AddChildNode(sDTVariableNode);
						break;
					}
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateActionsSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			// Each actions entry becomes one ActionsNode whose Description and DefinitionText both
			// copy the entry text.
			foreach (LayoutDefinitionActionsNode current in layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>())
			{
				ActionsNode actionsNode = new ActionsNode(this, base.ProcessedPart);
				actionsNode.Description = current.DefinitionText;
				actionsNode.DefinitionText = current.DefinitionText;
				AddNewNode(actionsNode);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private IEnumerable<AbstractAttribute> ExtractAttributesToInclude(List<AbstractAttribute> candidateAtts, LayoutDefinitionAttributesNode attsNodes)
		{
			// All returns the candidate list itself, Unused returns a filtered view of it, and any
			// other setting returns nothing.
			switch (attsNodes.AttributeImportInference)
			{
			case AttributeImportInferenceEnum.All:
				return candidateAtts;
			case AttributeImportInferenceEnum.Unused:
			{
				// Used keys are taken from direct attribute references and from based-on
				// references whose kind is Attribute.
				BaseCollection<EntityKey> usedAttsKeys = new BaseCollection<EntityKey>();
				foreach (LayoutVariableNode childrenByType in GetChildrenByType<LayoutVariableNode>())
				{
					if (childrenByType.Attribute != null)
					{
						usedAttsKeys.Add(childrenByType.Attribute.EntityKey);
					}
					if (childrenByType.BasedOn != null && childrenByType.BasedOn.BasedOn == BasedOnType.Attribute)
					{
						usedAttsKeys.Add(childrenByType.BasedOn.ObjKey);
					}
				}
				// The filter is lazy and runs when the caller enumerates it; each candidate is
				// cast to GXAttribute at that point, so any other type throws
				// InvalidCastException.
				return candidateAtts.Where((AbstractAttribute c) => !usedAttsKeys.Contains(((GXAttribute)c).EntityKey));
			}
			default:
				return Enumerable.Empty<AbstractAttribute>();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private KBObject GetBaseKBObjectFromParent()
		{
			// Under a grid, only the grid's sources are tried, in the order transaction, data
			// provider, SDT. This node's own settings are ignored, and null is returned if the
			// grid has none of them.
			if (Parent is BaseGridNode baseGridNode)
			{
				if (baseGridNode.BaseTrn != null)
				{
					return baseGridNode.BaseTrn.Resolve(base.ProcessedPart.Model);
				}
				if (baseGridNode.DataProvider != null)
				{
					return baseGridNode.DataProvider.Resolve(base.ProcessedPart.Model);
				}
				if (baseGridNode.BasedOnSDT != null)
				{
					return baseGridNode.BasedOnSDT.Resolve(base.ProcessedPart.Model);
				}
				return null;
			}
			// Without a grid parent, this node's own sources are tried in the same order.
			if (BaseTrn != null)
			{
				return BaseTrn.Resolve(base.ProcessedPart.Model);
			}
			if (DataProvider != null)
			{
				return DataProvider.Resolve(base.ProcessedPart.Model);
			}
			if (BasedOnSDT != null)
			{
				return BasedOnSDT.Resolve(base.ProcessedPart.Model);
			}
			return null;
		}
	}
}
