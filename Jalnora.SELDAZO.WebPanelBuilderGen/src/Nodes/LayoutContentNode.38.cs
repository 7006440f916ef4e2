/*
 * Rebuilds the child nodes of a layout content node so they match a layout definition's UI
 * elements: textblocks, attribute sections and action sections. Textblocks are matched by Level:
 * missing ones are added and ones no longer in the layout are removed. Attribute sections are
 * filled from the candidate attributes of the base object, which is found on the parent grid or on
 * this node. Each attribute becomes an attribute, variable or SDT item node, depending on the
 * layout's variable source. Variable nodes whose attribute no longer matches a layout variable are
 * removed.
 */
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.MasterSections;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.VisualRulesHelpers;
using Jalnora.SELDAZO.ObjectDesigner.WriteToClient;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Types;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Common.Helpers.SDTUtil;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Xml.Schema;
using Artech.Common.Framework.Writers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.WinForm;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Architecture.Common.Helpers;
using Artech.Common;
using Artech.Genexus.Common.Parts.Web;
using LanviRa.Identifiers;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interop.MultiSelection;
using System.Xml.Serialization;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons), InternalNameVisible=false, CaptionProperties="DynamicLayout", ManagesChildrenSet = true)]
	[ControlDefAttribute("InvisibleControlsSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "{InternalName}_InvisibleControlsSection", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Visible, "{InternalName}_SDT", true)]
	internal partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode,
			INodeGetDefaultValue, IContentPageProperties
	{

		#region Regeneration

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			// Each textblock definition is matched to an existing TextBlockNode child by Level
			// alone; Caption is copied only when a new node is created, so existing nodes keep
			// their captions.
			foreach (LayoutDefinitionTextblockNode actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>())
			{
				// Adds a node only when no TextBlockNode child has this Level; for example, with
				// layout levels A and B and an existing child at A, only B is added.
				if (Children.All(v => !(v is TextBlockNode) || ((TextBlockNode)v).Level != actionDefinition.Level))
				{
					TextBlockNode actionNode = new TextBlockNode(this, DefaultPart);
					actionNode.Caption = actionDefinition.Caption;
					actionNode.Level = actionDefinition.Level;
					this.Add(actionNode);
				}
			}

			// Remove textblock nodes that do not exist in the design layout (may be has been deleted).
			List<BaseDesignerNode> toDelete = new List<BaseDesignerNode>();
			// Lazy query that is evaluated again for every node checked below, against the
			// layout's direct children only.
			var layoutTexts = layoutElements.Children.Where(v => v is LayoutDefinitionTextblockNode).Select(v => v as LayoutDefinitionTextblockNode);
			foreach (TextBlockNode node in this.GetChildrenByType<TextBlockNode>())
			{
				if (layoutTexts.Where(v => v.Level == node.Level).Count() == 0)
					toDelete.Add(node);
			}
			// Deletions are gathered during the scan and applied afterwards in a single RemoveAll.
			Children.RemoveAll(toDelete);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateAttributesSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			// Null when neither the parent grid nor this node has a base transaction, data
			// provider or SDT; in that case no attribute sections are added at all.
			KBObject ds = GetBaseKBObjectFromParent();
			if (ds != null)
			{
				// Requires the base object to implement IStructureInference; the cast throws
				// otherwise.
				var candidateAtts = ((IStructureInference)ds).GetCandidateAttributes();
				foreach (LayoutDefinitionAttributesNode attsNodes in layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>())
				{
					// A new AttributesNode is appended for every attributes definition, without
					// checking for an existing one.
					AttributesNode attsNode = new AttributesNode(this, DefaultPart);
					attsNode.IsReadOnly = attsNodes.IsReadOnly;
					Add(attsNode);

					IEnumerable<AbstractAttribute> attsInclude = ExtractAttributesToInclude(candidateAtts, attsNodes);
					// The source depends only on this node, so every attribute in a section gets
					// the same kind of child node.
					DynamicLayoutVariableSourceEnum varSource = GetLayoutVariableSourceFromDataSource();
					SDTVariableNode sdtNode = null;
					AttributeNode attributeNode = null;
					VariableNode varNode = null;

					foreach (AbstractAttribute att in attsInclude)
					{
						// A source value not listed below matches no case, so nothing is added for
						// that attribute.
						switch (varSource)
						{
							case DynamicLayoutVariableSourceEnum.Attribute:
								attributeNode = new AttributeNode(attsNode, DefaultPart);
								attributeNode.Attribute = new KBObjectReference(att.EntityKey);
								attributeNode.Description = att.Description;
								attsNode.Add(attributeNode);
								break;
							case DynamicLayoutVariableSourceEnum.Variable:
								varNode = new VariableNode(attsNode, DefaultPart);
								varNode.BasedOn = new BasedOnReference(att.EntityKey);
								varNode.Description = att.Description;
								attsNode.Add(varNode);
								break;
                            case DynamicLayoutVariableSourceEnum.SDT:
                                sdtNode = new SDTVariableNode(attsNode, DefaultPart);
                                // SDT items are linked by attribute name, while the other two
                                // kinds keep the attribute's entity key.
                                sdtNode.SDTItemName = att.Name;
                                sdtNode.Description = att.Description;
                                attsNode.Add(sdtNode);
                                break;
						}
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateActionsSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			foreach (LayoutDefinitionActionsNode actionsNodes in layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>())
			{
				ActionsNode actionsNode = new ActionsNode(this, DefaultPart);
				actionsNode.Level = actionsNodes.ActionLevel;
				// Level and ActionLevel are both taken from the definition's ActionLevel.
				actionsNode.ActionLevel = actionsNodes.ActionLevel;
				Add(actionsNode);
			}
		}

		/// <summary>
		/// Returns the candidate attributes to include according to the import inference of the attributes section.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private IEnumerable<AbstractAttribute> ExtractAttributesToInclude(List<AbstractAttribute> candidateAtts, LayoutDefinitionAttributesNode attsNodes)
		{
			switch (attsNodes.AttributeImportInference)
			{
				case AttributeImportInferenceEnum.All:
					return candidateAtts;

				case AttributeImportInferenceEnum.Unused:
					
					// Holds the keys of attributes already used by this node's LayoutVariableNode
					// children, either referenced directly or through an attribute-based BasedOn.
					BaseCollection<EntityKey> usedAttsKeys = new BaseCollection<EntityKey>();
					foreach (LayoutVariableNode var in GetChildrenByType<LayoutVariableNode>())
					{
						if (var.Attribute != null)
							usedAttsKeys.Add(var.Attribute.EntityKey);
						if (var.BasedOn != null && var.BasedOn.BasedOn == BasedOnType.Attribute)
							usedAttsKeys.Add(var.BasedOn.ObjKey);
					}

					// Lazy filter, so it uses usedAttsKeys as it stands when the caller enumerates
					// the result.
					return candidateAtts.Where(v => !usedAttsKeys.Contains(v.EntityKey));

				default:
				// Unrecognized inference values fall through to None and include nothing.
				case AttributeImportInferenceEnum.None:
					return Enumerable.Empty<AbstractAttribute>();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private KBObject GetBaseKBObjectFromParent()
		{
			// When the parent is a grid, only the grid's sources are checked, even if this node
			// sets its own.
			BaseGridNode gridNode = this.Parent as BaseGridNode;
			if (gridNode is BaseGridNode)
			{
				// Priority is base transaction, then data provider, then SDT; the first one set
				// wins.
				if (gridNode.BaseTrn != null)
					return gridNode.BaseTrn.GetKBObject(DefaultPart.Model);
				if (gridNode.DataProvider != null)
					return gridNode.DataProvider.GetKBObject(DefaultPart.Model);
				if (gridNode.BasedOnSDT != null)
					return gridNode.BasedOnSDT.GetKBObject(DefaultPart.Model);
			}
			else
			{
				if (BaseTrn != null)
					return BaseTrn.GetKBObject(DefaultPart.Model);
				if (DataProvider != null)
					return DataProvider.GetKBObject(DefaultPart.Model);
				if (BasedOnSDT != null)
					return BasedOnSDT.GetKBObject(DefaultPart.Model);
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private Datasource_Enum GetSelectedSourceFromParent()
		{
			BaseGridNode gridNode = this.Parent as BaseGridNode;
			if (gridNode is BaseGridNode)
			{
				if (gridNode.BaseTrn != null)
					return Datasource_Enum.BusinessComponent;
				else if (gridNode.DataProvider != null)
					return Datasource_Enum.DataProvider;
				else if (gridNode.BasedOnSDT != null)
					return Datasource_Enum.SDT;
				// With no source set, BusinessComponent is returned, so callers cannot tell it
				// apart from a real base transaction.
				return Datasource_Enum.BusinessComponent;
			}
			else
			{
				if (BaseTrn != null)
					return Datasource_Enum.BusinessComponent;
				else if (DataProvider != null)
					return Datasource_Enum.DataProvider;
				else if (BasedOnSDT != null)
					return Datasource_Enum.SDT;
				return Datasource_Enum.BusinessComponent;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RemoveInvalidVariableNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> toDelete = new List<BaseDesignerNode>();
			var list = layoutElements.Children.Where(v => v is LayoutDefinitionVariableNode).Select(v => v as LayoutDefinitionVariableNode);
			foreach (LayoutVariableNode var in GetChildrenByType<LayoutVariableNode>())
			{
				// Nodes without a name are also kept, whatever their attribute.
				if (string.IsNullOrEmpty(var.Name) || var.Attribute == null)
					continue;
				// Named nodes without an attribute reference are kept, as they have no attribute
				// GUID to compare.
				if (list.Where(v => v.Variable.Id == var.Attribute.KBObject.Guid).Count() == 0)
				{
					// Removed because no layout variable definition has an Id equal to this node's
					// attribute GUID.
					toDelete.Add(var);
				}
			}
			Children.RemoveAll(toDelete);
		}

		#endregion

	}
}
