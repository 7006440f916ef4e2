/*
 * Rebuilds a layout content node's children from a layout definition's UI elements. Image children
 * are matched against image definitions by name; attribute and action sections are added as new
 * nodes. Attribute sections are filled from the candidate attributes of a base object, which comes
 * from the parent grid when there is one and otherwise from the node's own settings. Variables
 * with a definition are dropped when no variable definition in the layout shares their BasedOn
 * key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Jalnora.Architecture.Common.Definitions;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Collections;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers.Errors;
using Jalnora.Common.Helpers.Types;
using Jalnora.Core.UI.Services;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.Interfaces;
using Jalnora.SELDAZO.Common.SdtModel;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Data;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Method;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Variable;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Language.Services.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Library.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Search;
using Jalnora.SELDAZO.ObjectDesigner.Services;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using Jalnora.SELDAZO.ObjectDesigner.UI.Controls;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.ViewModel;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.References;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("InvisibleControlsSection", ControlType_Enum.Group, ControlVisibilityType_Enum.AlwaysInvisible, "{InternalName}_InvisibleControlsSection", true)]	
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Never, "{InternalName}_SDT", true)]
	[CustomCreationProcess(typeof(LayoutContentNodeCreationProcess))]
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent",
					typeof(Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout",
					ManagesChildrenSet = true)]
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
		/// Compares names after turning a null definition into an empty string and spaces into
		/// underscores, so a definition "Main Image" matches a child named "Main_Image"; unmatched
		/// image children are removed first, then missing ones are added.
		/// </summary>
		private void UpdateImageSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			IEnumerable<LayoutDefinitionImageNode> layoutImageDefinitions = layoutElements.Children.OfType<LayoutDefinitionImageNode>();
			// The list copy evaluates the query completely before RemoveAll changes Children, so
			// the filter never runs over a collection that is being modified.
			Children.RemoveAll(new List<BaseDesignerNode>(GetChildrenByType<ImageNode>().Where(i => !layoutImageDefinitions.OfType<LayoutDefinitionImageNode>().Any(r => General.Equals(i.Name, (r.Definition + "").Replace(" ", "_"))))));
			foreach (LayoutDefinitionImageNode definitionNode in layoutElements.GetChildrenByType<LayoutDefinitionImageNode>())
			{
				// True only when no ImageNode child has the normalized name; children of other
				// types never block creation.
				if (Children.All(v => !(v is ImageNode) || !General.Equals(v.Name, (definitionNode.Definition + "").Replace(" ", "_"))))
				{							
					ImageNode newImage = new ImageNode(this, FormDesigner);
					newImage.Definition = definitionNode.Definition;
					newImage.Name = definitionNode.Definition;
					this.Add(newImage);
				}
			}
		}

		/// <summary>
		/// When no base object or structure inference exists, the candidate list becomes empty
		/// rather than null; the sections are still created, only without members.
		/// </summary>
		private void UpdateAttributesSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<AbstractAttribute> candidateAtts = null;
			KBObject baseKBO = GetBaseKBObjectFromParent();
			object obj = baseKBO == null ? null : baseKBO.GetStructureInference();
			if (obj != null)
				candidateAtts = ((IStructureInference)obj).GetCandidateAttributes();
			if (candidateAtts == null)
				candidateAtts = new List<AbstractAttribute>();

			foreach (LayoutDefinitionAttributesNode attsNodes in layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>())
			{
				// A new section is added for every attributes definition on each call; existing
				// sections are not looked up or reused.
				AttributesNode attsNode = new AttributesNode(this, FormDesigner);
				attsNode.Definition = attsNodes.Definition;
				this.Add(attsNode);
				IEnumerable<AbstractAttribute> attsToExtract = ExtractAttributesToInclude(candidateAtts, attsNodes);

				// The source depends only on the data source settings, so every section gets the
				// same kind of member node.
				DynamicLayoutVariableSourceEnum source = GetLayoutVariableSourceFromDataSource();

				foreach (AbstractAttribute att in attsToExtract)
				{
					switch(source)
					{
						// Any source other than Attribute, Variable or SDT adds nothing for that
						// attribute.
						default:
							continue;

						case DynamicLayoutVariableSourceEnum.Attribute:
							AttributeNode attNode = new AttributeNode(attsNode, FormDesigner);
							// Attribute and Variable members reference the attribute by its key,
							// while the SDT case below uses the attribute's EntityKey directly as
							// BasedOn.
							attNode.Attribute = new KBObjectReference(att.Attribute.Key);
							attNode.InitialValue = att.FullName;
							attsNode.Add(attNode);					
							break;

						case DynamicLayoutVariableSourceEnum.Variable:
							VariableNode varNode = new VariableNode(attsNode, FormDesigner);
							varNode.BasedOn = new BasedOnReference(att.Attribute.Key);
							varNode.Name = att.FullName;
							attsNode.Add(varNode);
							break;

						case DynamicLayoutVariableSourceEnum.SDT:
							SDTVariableNode sdtNode = new SDTVariableNode(attsNode, FormDesigner);
							sdtNode.BasedOn = att.EntityKey;
							sdtNode.Name = att.FullName;
							attsNode.Add(sdtNode);
							break;
					}
				}
			}
		}

		/// <summary>
		/// Each actions definition yields one ActionsNode whose Name and Definition are both copied
		/// from the definition text.
		/// </summary>
		private void UpdateActionsSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			foreach (LayoutDefinitionActionsNode actsNodes in layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>())
			{
				ActionsNode actsNode = new ActionsNode(this, FormDesigner);
				actsNode.Name = actsNodes.Definition;
				actsNode.Definition = actsNodes.Definition;
				this.Add(actsNode);
			}
		}

		/// <summary>
		/// All returns the candidate list itself, Unused returns the candidates that no layout
		/// variable already references, and any other inference value returns nothing.
		/// </summary>
		private IEnumerable<AbstractAttribute> ExtractAttributesToInclude(List<AbstractAttribute> candidateAtts, LayoutDefinitionAttributesNode attsNodes)
		{
			IEnumerable<AbstractAttribute> attsToExtract;
			switch (attsNodes.AttributeImportInference)
			{
				default:
					attsToExtract = Enumerable.Empty<AbstractAttribute>();						
					break;

				case AttributeImportInferenceEnum.All:
					attsToExtract = candidateAtts;
					break;

				case AttributeImportInferenceEnum.Unused:		
					BaseCollection<EntityKey> usedAttsKeys = new BaseCollection<EntityKey>();
					// An attribute counts as used when a layout variable points at it directly or
					// is based on it through an attribute-type BasedOn.
					foreach (LayoutVariableNode varNode in GetChildrenByType<LayoutVariableNode>())
					{
						if (varNode.Attribute != null)
							usedAttsKeys.Add(varNode.Attribute.EntityKey);
						if (varNode.BasedOn != null && varNode.BasedOn.BasedOn == BasedOnType.Attribute)
							usedAttsKeys.Add(varNode.BasedOn.ObjKey);
					}

					// The filter is lazy and runs only when the caller enumerates it, by which
					// point the key set is already complete.
					attsToExtract = candidateAtts.Where(att => !usedAttsKeys.Contains(att.EntityKey));
					break;
			}

			return attsToExtract;
		}

		/// <summary>
		/// Tries transaction, then data provider, then SDT. When the parent is a grid, only the
		/// grid's settings are consulted, so a grid with none of them gives null even if this node
		/// has its own.
		/// </summary>
		private KBObject GetBaseKBObjectFromParent()
		{
			BaseGridNode grid = this.Parent as BaseGridNode;
			if (grid != null)
			{
				if (grid.BaseTrn != null)
					return grid.BaseTrn.ObjectRef(FormDesigner.Model);

				if (grid.DataProvider != null)
					return grid.DataProvider.ObjectRef(FormDesigner.Model);

				if (grid.BasedOnSDT != null)
					return grid.BasedOnSDT.ObjectRef(FormDesigner.Model);
			}
			else
			{
				if (BaseTrn != null)
					return BaseTrn.ObjectRef(FormDesigner.Model);

				if (DataProvider != null)
					return DataProvider.ObjectRef(FormDesigner.Model);

				if (BasedOnSDT != null)
					return BasedOnSDT.ObjectRef(FormDesigner.Model);
			}

			return null;
		}

		/// <summary>
		/// Uses the same precedence and grid-versus-own choice as GetBaseKBObjectFromParent, so the
		/// reported source matches the object that method resolves.
		/// </summary>
		private Datasource_Enum GetSelectedSourceFromParent()
		{
			BaseGridNode grid = this.Parent as BaseGridNode;
			if (grid != null)
			{
				if (grid.BaseTrn != null)
					return Datasource_Enum.Transaction;

				if (grid.DataProvider != null)
					return Datasource_Enum.DataProvider;

				if (grid.BasedOnSDT != null)
					return Datasource_Enum.SDT;
			}
			else
			{
				if (BaseTrn != null)
					return Datasource_Enum.Transaction;

				if (DataProvider != null)
					return Datasource_Enum.DataProvider;

				if (BasedOnSDT != null)
					return Datasource_Enum.SDT;
			}

			// Falls back to Transaction when nothing is set, although the object lookup returns
			// null in that case.
			return Datasource_Enum.Transaction;
		}

		private void RemoveInvalidVariableNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> variablesToRemove = new List<BaseDesignerNode>();
			// The lazy query is re-evaluated for each variable checked below.
			IEnumerable<LayoutDefinitionVariableNode> varsDefinitions = layoutElements.Children.Where(v => v is LayoutDefinitionVariableNode).Select(v => (v as LayoutDefinitionVariableNode));
			foreach (LayoutVariableNode varNode in GetChildrenByType<LayoutVariableNode>())
			{
				// Variables without a definition are never removed here.
				if (string.IsNullOrEmpty(varNode.Definition))
					continue;
				// Keeps a defined variable only while some layout variable definition has the same
				// BasedOn key string; a variable with no BasedOn compares as a null key.
				if (!varsDefinitions.Any(vd => General.Equals(varNode.BasedOn?.ObjKeyStr, vd.BasedOn)))
				{
					variablesToRemove.Add(varNode);
				}
			}
			// Removal waits until after the loop so that Children is not changed while
			// GetChildrenByType is being enumerated.
			Children.RemoveAll(variablesToRemove);
		}
	}
}
