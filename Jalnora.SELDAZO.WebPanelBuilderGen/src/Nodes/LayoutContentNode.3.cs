/*
 * Keeps the child slots of a layout content node in step with the UI elements of a layout
 * definition. Textblock and image slots are reconciled by name: missing ones are added and ones
 * with no definition are removed. Attribute and action sections are created once per definition.
 * Each attribute section is filled from candidate attributes of a base object, which is resolved
 * from the parent grid or from this node. Those candidates are filtered by the definition's import
 * inference and turned into attribute, variable or SDT variable nodes, depending on the data
 * source kind.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Interfaces;
using Artech.Genexus.Common.Nodes;
using Artech.Common;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.NodeGenLevels;
using Artech.Architecture.Common.Objects.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Layout;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Common.Collections;
using Artech.Architecture.Common.Collections;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.GXplorer.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutContent", false, "LayoutContent", CaptionProperties = "DynamicLayout", ManagesChildrenSet = true, InternalNameVisible = false)]
	[ControlDefAttribute("InvisibleControlsSection", ControlType_Enum.GXUserControl, ControlVisibilityType_Enum.Yes, "{InternalName}_InvisibleControlsSection", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Yes, "{InternalName}_SDT", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Procedure, MethodVisibilityType_Enum.YesEvent, "'ToggleContentView_{InternalName}'", true)]
	public partial class LayoutContentNode : BaseDesignerNode, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties, IGridElementContent
	{
		/// <summary>
		/// Adds a textblock for each definition name that no child of any type already has, then
		/// removes textblocks whose names match no definition. For example, definitions Title and
		/// Footer against textblock children Title and Old add Footer and remove Old. The new nodes
		/// match definitions, so the removal pass never drops them.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			foreach(LayoutDefinitionTextblockNode txtDefinition in layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>())
			{
				// The name check covers every child, so a child of another type with the same name
				// also stops a textblock from being created.
				if (!Children.All((BaseDesignerNode x) => x.Name != txtDefinition.Name))
				{
					continue;
				}
				TextBlockNode textBlock = new TextBlockNode(this, (Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)base.Part);
				textBlock.Name = txtDefinition.Name;
				textBlock.Caption = txtDefinition.Name;
				AddChild(textBlock);
			}
			// Removal goes through a separate list so the children are not changed while
			// GetChildrenByType is being enumerated.
			List<BaseDesignerNode> list = new List<BaseDesignerNode>();
			IEnumerable<LayoutDefinitionTextblockNode> definitions = layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>().OfType<LayoutDefinitionTextblockNode>();
			foreach(TextBlockNode txt in GetChildrenByType<TextBlockNode>())
			{
				if (definitions.Where((LayoutDefinitionTextblockNode y) => y.Name == txt.Name).Count() == 0)
				{
					list.Add(txt);
				}
			}
			Children.RemoveAll(list);
		}

		/// <summary>
		/// Reconciles image slots like textblocks, but removes stale images before adding missing
		/// ones.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateImageSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			IEnumerable<LayoutDefinitionImageNode> layoutImageDefinitions = layoutElements.GetChildrenByType<LayoutDefinitionImageNode>().OfType<LayoutDefinitionImageNode>();
			Children.RemoveAll(new List<BaseDesignerNode>(GetChildrenByType<ImageNode>().Where((ImageNode x) => layoutImageDefinitions.Count((LayoutDefinitionImageNode y) => y.Name == x.Name) == 0)));
			foreach(LayoutDefinitionImageNode txtDefinition in layoutElements.GetChildrenByType<LayoutDefinitionImageNode>())
			{
				// The name check covers children of every type, as with textblocks.
				if (!Children.All((BaseDesignerNode x) => x.Name != txtDefinition.Name))
				{
					continue;
				}
				ImageNode imageNode = new ImageNode(this, (Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)base.Part);
				imageNode.Name = txtDefinition.Name;
				imageNode.Caption = txtDefinition.Name;
				AddChild(imageNode);
			}
		}

		/// <summary>
		/// Creates one attributes section per attributes definition, with no check for an existing
		/// section of that name, and fills it with the filtered candidate attributes. With no base
		/// object, or one that is not an IStructureInference, the candidate list is empty and each
		/// section stays empty.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateAttributesSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<AbstractAttribute> list = ((!(GetBaseKBObjectFromParent() is IStructureInference structureInference)) ? null : structureInference.GetCandidateAttributes()) ?? new List<AbstractAttribute>();
			List<AbstractAttribute> candidateAtts = list;
			foreach(LayoutDefinitionAttributesNode attsNodes in layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>())
			{
				AttributesNode attributesNode = new AttributesNode(this, (Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)base.Part);
				attributesNode.Name = attsNodes.Name;
				AddChild(attributesNode);
				IEnumerable<AbstractAttribute> enumerable = ExtractAttributesToInclude(candidateAtts, attsNodes);
				// The source kind is read once per definition and decides which node type every
				// attribute in the section becomes.
				DynamicLayoutVariableSourceEnum layoutVariableSourceFromDataSource = GetLayoutVariableSourceFromDataSource();
				foreach(AbstractAttribute item in enumerable)
				{
					// Any source kind other than these three adds no node for the attribute.
					switch(layoutVariableSourceFromDataSource)
					{
					case DynamicLayoutVariableSourceEnum.Attribute:
					{
						AttributeNode attributeNode = new AttributeNode(attributesNode, (Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)base.Part);
						// Both attribute and variable nodes take the object key from the
						// candidate's Basedon, which is cast to BasedOnReference.
						attributeNode.Attribute = new KBObjectReference(((BasedOnReference)item.Basedon).ObjKey);
						attributeNode.Name = item.Name;
						attributesNode.AddChild(attributeNode);
						break;
					}
					case DynamicLayoutVariableSourceEnum.Variable:
					{
						VariableNode variableNode = new VariableNode(attributesNode, (Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)base.Part);
						variableNode.BasedOn = new BasedOnReference(((BasedOnReference)item.Basedon).ObjKey);
						variableNode.Name = item.Name;
						attributesNode.AddChild(variableNode);
						break;
					}
					case DynamicLayoutVariableSourceEnum.SDT:
					{
						SDTVariableNode sDTVariableNode = new SDTVariableNode(attributesNode, (Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)base.Part);
						// SDT variables keep the candidate's Basedon reference itself instead of a
						// new one built from its key.
						sDTVariableNode.Basedon = item.Basedon;
						sDTVariableNode.Name = item.Name;
						attributesNode.AddChild(sDTVariableNode);
						break;
					}
					}
				}
			}
		}

		/// <summary>
		/// Adds one actions section per actions definition, using the definition name as both name
		/// and caption.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateActionsSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			foreach(LayoutDefinitionActionsNode item in layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>())
			{
				ActionsNode actionsNode = new ActionsNode(this, (Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)base.Part);
				actionsNode.Name = item.Name;
				actionsNode.Caption = item.Name;
				AddChild(actionsNode);
			}
		}

		/// <summary>
		/// Chooses which candidates a section imports. All returns the list as given, Unused drops
		/// attributes already bound by a layout variable child, and any other setting yields
		/// nothing. For example, candidates A, B and C with a variable bound to A give B and C
		/// under Unused.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private IEnumerable<AbstractAttribute> ExtractAttributesToInclude(List<AbstractAttribute> candidateAtts, LayoutDefinitionAttributesNode attsNodes)
		{
			AttributeImportInferenceEnum attributeImportInference = attsNodes.AttributeImportInference;
			IEnumerable<AbstractAttribute> result;
			switch(attributeImportInference)
			{
			case AttributeImportInferenceEnum.All:
				result = candidateAtts;
				break;
			case AttributeImportInferenceEnum.Unused:
			{
				// The used keys are collected now, before the lazy Where runs, so nodes the caller
				// adds while enumerating the result do not change the filter.
				BaseCollection<EntityKey> usedAttsKeys = new BaseCollection<EntityKey>();
				foreach(LayoutVariableNode variable in GetChildrenByType<LayoutVariableNode>())
				{
					// A variable counts as using an attribute either through its Attribute
					// reference or through a BasedOn of attribute type, so both keys are
					// collected.
					if (variable.Attribute != null)
					{
						usedAttsKeys.Add(variable.Attribute.EntityKey);
					}
					if (variable.BasedOn != null && variable.BasedOn.BasedOn == BasedOnType.Attribute)
					{
						usedAttsKeys.Add(variable.BasedOn.ObjKey);
					}
				}
				result = candidateAtts.Where(delegate(AbstractAttribute x)
				{
					// A non-null candidate key is copied into a new EntityKey before the lookup; a
					// null key is passed to Contains unchanged.
					EntityKey value = ((BasedOnReference)x.Basedon).ObjKey;
					if (value != null)
					{
						value = new EntityKey(value);
					}
					return !usedAttsKeys.Contains(value);
				});
				break;
			}
			default:
				result = Enumerable.Empty<AbstractAttribute>();
				break;
			}
			return result;
		}

		/// <summary>
		/// Returns the first non-null source in the order transaction, data provider, SDT. When the
		/// parent is a grid, only the grid's sources are checked and this node's own are ignored.
		/// It returns null if none is set. Each source is resolved through the model database for
		/// the target KB version.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private KBObject GetBaseKBObjectFromParent()
		{
			if (Parent is BaseGridNode)
			{
				BaseGridNode baseGridNode = Parent as BaseGridNode;
				if (baseGridNode.BaseTrn != null)
				{
					return (KBObject)base.Part.KBModel.DB.GetGenXObject(baseGridNode.BaseTrn, base.Part.KB.DesignModel.Environment.TargetKBVersion);
				}
				if (baseGridNode.DataProvider != null)
				{
					return (KBObject)base.Part.KBModel.DB.GetGenXObject(baseGridNode.DataProvider, base.Part.KB.DesignModel.Environment.TargetKBVersion);
				}
				if (baseGridNode.BasedOnSDT != null)
				{
					return (KBObject)base.Part.KBModel.DB.GetGenXObject(baseGridNode.BasedOnSDT, base.Part.KB.DesignModel.Environment.TargetKBVersion);
				}
				return null;
			}
			if (BaseTrn != null)
			{
				return (KBObject)base.Part.KBModel.DB.GetGenXObject(BaseTrn, base.Part.KB.DesignModel.Environment.TargetKBVersion);
			}
			if (DataProvider != null)
			{
				return (KBObject)base.Part.KBModel.DB.GetGenXObject(DataProvider, base.Part.KB.DesignModel.Environment.TargetKBVersion);
			}
			if (BasedOnSDT != null)
			{
				return (KBObject)base.Part.KBModel.DB.GetGenXObject(BasedOnSDT, base.Part.KB.DesignModel.Environment.TargetKBVersion);
			}
			return null;
		}
	}
}
