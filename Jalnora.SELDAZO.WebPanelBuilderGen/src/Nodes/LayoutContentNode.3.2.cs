/*
 * Brings this layout content node's children in line with a layout definition's UI elements. Text
 * block and image slots are added for definitions that lack one and dropped when no definition
 * names them; gallery and user images are kept. Each attributes definition gets a new section
 * filled with SDT variables, variables or attribute nodes, depending on the data source, and each
 * actions definition gets a new actions section. Candidate attributes come from structure
 * inference on a base KB object, which is read from the parent grid when there is one and from
 * this node otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Context;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Dependencies;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.SubTypedProperties;
using Artech.Common.Properties;
using Artech.Common.Services;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Bindings.HyperLinks;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.HyperLinks;
using Jalnora.SELDAZO.Common.Services;
using Jalnora.SELDAZO.Common.Services.Alignment;
using Jalnora.SELDAZO.Common.Services.Attributes;
using Jalnora.SELDAZO.Common.Services.Dependencies;
using Jalnora.SELDAZO.Common.Services.Genexus;
using Jalnora.SELDAZO.Common.Services.InlineContentValidation;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Types.Attributes;
using Jalnora.SELDAZO.Common.Types.Controls.Forms;
using Jalnora.SELDAZO.Common.Types.DatabaseHelpers;
using Jalnora.SELDAZO.Common.Types.Layout;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Internals;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils.Common.MasterPage;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutContent", false, "LayoutContent", CaptionProperties = "DynamicLayout", ManagesChildrenSet = true, InternalNameVisible = false)]
	[ControlDef("InvisibleControlsSection", ControlType_Enum.Container, ControlVisibilityType_Enum.Anywhere, "{InternalName}_InvisibleControlsSection", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Anywhere, "{InternalName}_SDT", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Face, MethodVisibilityType_Enum.DefaultAndConfigurations, "'ToggleContentView_{InternalName}'", true)]
	public partial class LayoutContentNode : BaseDesignerNode, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties, IGridElementContent
	{
		/// <summary>
		/// Adds missing text block slots first, then removes text blocks whose Name matches no
		/// definition, so a child is judged on the definition list as it stands.
		/// </summary>
		private void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			foreach (LayoutDefinitionTextblockNode txtDefinition in layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>())
			{
				// A slot is created only when no child text block reports editor mode for this
				// definition name; with definitions "Title" and "Body" and a child only for
				// "Title", one TextBlockNode named "Body" is added.
				if (Children.All((BaseDesignerNode node) => !(node is AbstractTextBlockNode textNode && textNode.IsEditorMode(txtDefinition.Name))))
				{
					TextBlockNode txt2 = new TextBlockNode(this, base.FormDesigner);
					txt2.TextType = txtDefinition.Name;
					txt2.Name = txtDefinition.Name;
					txt2.InternalName = txtDefinition.Name;
					AddChild(txt2);
				}
			}
			// Text blocks to drop are gathered here and removed in one call after the loop, so
			// Children is not changed while its text blocks are being enumerated.
			List<BaseDesignerNode> toRemove = new List<BaseDesignerNode>();
			IEnumerable<LayoutDefinitionTextblockNode> layoutTextblockDefinitions = layoutElements.Children.OfType<LayoutDefinitionTextblockNode>();
			foreach (TextBlockNode txt in base.GetChildrenByType<TextBlockNode>())
			{
				// A text block survives when at least one definition has exactly the same Name,
				// using ordinal string equality.
				if (layoutTextblockDefinitions.Where((LayoutDefinitionTextblockNode txtElement) => txtElement.Name == txt.Name).Count() == 0)
				{
					toRemove.Add(txt);
				}
			}
			Children.RemoveAll(toRemove);
		}

		/// <summary>
		/// Works in the reverse order of the text block update: stale images are removed first,
		/// then missing slots are added.
		/// </summary>
		private void UpdateImageSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			IEnumerable<LayoutDefinitionImageNode> layoutImageDefinitions = layoutElements.Children.OfType<LayoutDefinitionImageNode>();
			// Gallery and user images are never removed; any other image goes when no image
			// definition shares its Name.
			Children.RemoveAll(new List<BaseDesignerNode>(from node in base.GetChildrenByType<ImageNode>()
				where node.ImageType != ContentPageImageType.GalleryImage && node.ImageType != ContentPageImageType.User && !layoutImageDefinitions.Any((LayoutDefinitionImageNode imageDefinition) => imageDefinition.Name == node.Name)
				select node));
			foreach (LayoutDefinitionImageNode txtDefinition in layoutElements.GetChildrenByType<LayoutDefinitionImageNode>())
			{
				// As with text blocks, a new image is added only when no child image reports
				// editor mode for the definition name.
				if (Children.All((BaseDesignerNode node) => !(node is AbstractImageNode imageNode && imageNode.IsEditorMode(txtDefinition.Name))))
				{
					ImageNode img2 = new ImageNode(this, base.FormDesigner);
					img2.Name = txtDefinition.Name;
					img2.InternalName = txtDefinition.Name;
					AddChild(img2);
				}
			}
		}

		/// <summary>
		/// Adds one new attributes section per attributes definition on each call, without looking
		/// for sections already present.
		/// </summary>
		private void UpdateAttributesSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			KBObject baseKBObject = GetBaseKBObjectFromParent();
			// Inference is skipped when no base KB object is found, and the candidate list is null
			// when there is no inference.
			object structureInference = ((baseKBObject == null) ? null : StructureInferenceHelper.GetStructureInference(baseKBObject));
			List<AbstractAttribute> attributes = ((structureInference != null) ? ((IStructureInference)structureInference).GetCandidateAttributes() : null);
			// An empty candidate list still lets each section be created; it simply gets no child
			// nodes.
			if (attributes == null)
			{
				attributes = new List<AbstractAttribute>();
			}
			List<AbstractAttribute> candidateAtts = attributes;
			foreach (LayoutDefinitionAttributesNode attNodes in layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>())
			{
				AttributesNode attributesSection = new AttributesNode(this, base.FormDesigner);
				attributesSection.Name = attNodes.Name;
				AddChild(attributesSection);
				IEnumerable<AbstractAttribute> attributesToInclude = ExtractAttributesToInclude(candidateAtts, attNodes);
				DynamicLayoutVariableSourceEnum varSource = GetLayoutVariableSourceFromDataSource();
				foreach (AbstractAttribute att in attributesToInclude)
				{
					// Value sources other than these three add no child for the attribute.
					switch (varSource)
					{
					case DynamicLayoutVariableSourceEnum.SDT:
					{
						SDTVariableNode sdtVar2 = new SDTVariableNode(attributesSection, base.FormDesigner);
						sdtVar2.Description = att.Description;
						sdtVar2.Name = att.Name;
						attributesSection.AddChild(sdtVar2);
						break;
					}
					case DynamicLayoutVariableSourceEnum.Variable:
					{
						VariableNode variableNode = new VariableNode(attributesSection, base.FormDesigner);
						// The variable is based on the same object key as the candidate
						// attribute's BasedOn, which is cast to BasedOnReference.
						variableNode.BasedOn = new BasedOnReference(((BasedOnReference)att.BasedOn).ObjKey);
						variableNode.Name = att.Name;
						attributesSection.AddChild(variableNode);
						break;
					}
					case DynamicLayoutVariableSourceEnum.Attribute:
					{
						AttributeNode attNode = new AttributeNode(attributesSection, base.FormDesigner);
						attNode.Attribute = new KBObjectReference(((BasedOnReference)att.BasedOn).ObjKey);
						attNode.Name = att.Name;
						attributesSection.AddChild(attNode);
						break;
					}
					}
				}
			}
		}

		/// <summary>
		/// Adds one actions section per actions definition, named and internally named after it,
		/// with no children.
		/// </summary>
		private void UpdateActionsSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			foreach (LayoutDefinitionActionsNode attNodes in layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>())
			{
				ActionsNode actionsSection = new ActionsNode(this, base.FormDesigner);
				actionsSection.InternalName = attNodes.Name;
				actionsSection.Name = attNodes.Name;
				AddChild(actionsSection);
			}
		}

		/// <summary>
		/// Chooses which candidate attributes a section receives, based on the definition's import
		/// inference setting.
		/// </summary>
		private IEnumerable<AbstractAttribute> ExtractAttributesToInclude(List<AbstractAttribute> candidateAtts, LayoutDefinitionAttributesNode attsNodes)
		{
			IEnumerable<AbstractAttribute> result;
			switch (attsNodes.AttributeImportInference)
			{
			case AttributeImportInferenceEnum.All:
				result = candidateAtts;
				break;
			case AttributeImportInferenceEnum.Unused:
			{
				// Keys of attributes already in use, taken from layout variable children that
				// either point at an attribute directly or are based on one.
				BaseCollection<EntityKey> usedAttsKeys = new BaseCollection<EntityKey>();
				foreach (LayoutVariableNode var in GetChildrenByType<LayoutVariableNode>())
				{
					if (var.Attribute != null)
					{
						usedAttsKeys.Add(var.Attribute.EntityKey);
					}
					if (var.BasedOn != null && var.BasedOn.BasedOn == BasedOnType.Attribute)
					{
						usedAttsKeys.Add(var.BasedOn.ObjKey);
					}
				}
				// The filter is lazy and runs when the caller enumerates it; candidates with a
				// null BasedOn are left out here, unlike the All case. With candidates A, B and C
				// where B is already used, A and C remain.
				result = candidateAtts.Where((AbstractAttribute att) => att.BasedOn != null && !usedAttsKeys.Contains(att.BasedOn.ObjKey));
				break;
			}
			default:
				// Any other inference value yields no attributes, so the section stays empty.
				result = Enumerable.Empty<AbstractAttribute>();
				break;
			}
			return result;
		}

		/// <summary>
		/// A parent grid takes precedence: when the parent is a BaseGridNode, only the grid's
		/// sources are checked, even if all of them are null. Within either branch the order is
		/// BaseTrn, then DataProvider, then BasedOnSDT.
		/// </summary>
		private KBObject GetBaseKBObjectFromParent()
		{
			KBObject result = null;
			if (base.Parent is BaseGridNode)
			{
				BaseGridNode grid = base.Parent as BaseGridNode;
				if (grid.BaseTrn != null)
				{
					result = (KBObject)grid.BaseTrn.GetBaseKBObject(base.FormDesigner.UDMInstance);
				}
				else if (grid.DataProvider != null)
				{
					result = (KBObject)grid.DataProvider.GetBaseKBObject(base.FormDesigner.UDMInstance);
				}
				else if (grid.BasedOnSDT != null)
				{
					result = (KBObject)grid.BasedOnSDT.GetBaseKBObject(base.FormDesigner.UDMInstance);
				}
			}
			else if (BaseTrn != null)
			{
				result = (KBObject)BaseTrn.GetBaseKBObject(base.FormDesigner.UDMInstance);
			}
			else if (DataProvider != null)
			{
				result = (KBObject)DataProvider.GetBaseKBObject(base.FormDesigner.UDMInstance);
			}
			else if (BasedOnSDT != null)
			{
				result = (KBObject)BasedOnSDT.GetBaseKBObject(base.FormDesigner.UDMInstance);
			}
			// Null when no source is set, which leads the attribute update to an empty candidate
			// list.
			return result;
		}
	}
}
