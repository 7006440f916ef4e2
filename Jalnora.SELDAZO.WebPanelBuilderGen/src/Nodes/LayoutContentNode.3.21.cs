/*
 * Builds and refreshes the child nodes of a layout-content designer node from a layout definition.
 * The base knowledge-base object is taken from the parent grid when there is one, otherwise from
 * this node's own transaction, data provider or SDT, checked in that order. The same order decides
 * the data source kind, which picks whether new entries become attribute, variable or SDT-variable
 * nodes. Attribute slots are filled from the base object's candidate attributes, filtered by each
 * slot's import setting, and action slots get empty action nodes, while variable slots are pruned,
 * added when missing and topped up with primary-key variables.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

using Jalnora.Udm.Framework;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Architecture.Common.Collections;

using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.Architecture.Common.Types;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Legacy;
using Jalnora.SELDAZO.ObjectDesigner.Validation;
using Jalnora.SELDAZO.WebPanelBuilderGen;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinitionAttribute("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = false,
		CaptionProperties = "DynamicLayout",
		ManagesChildrenSet = true)]

	[ControlDef("InvisibleControlsSection",
		ControlType_Enum.Section,
		ControlVisibilityType_Enum.Hidden,
		"{InternalName}_InvisibleControlsSection",
		true)]

	[VariableDefAttribute("SDTVariable",
		VariableVisibilityType_Enum.Private,
		"{InternalName}_SDT",
		true)]
	internal partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{
		/// <summary>
		/// Adds one AttributesNode per attributes definition, carrying its slot name, and fills it
		/// with one child per attribute chosen by ExtractAttributesToInclude. The child type
		/// follows GetLayoutVariableSourceFromDataSource. Without a base object the method returns
		/// before adding anything, so not even empty sections are created.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateAttributesSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			KBObject baseObject = this.GetBaseKBObjectFromParent();
			if (baseObject == null)
			{
				return;
			}
			// The candidate list is computed once and reused for every attributes slot.
			List<AbstractAttribute> candidateAttributes = ((IStructureInference)StructureInferenceHelper.GetStructureInference(baseObject)).GetCandidateAttributes();
			foreach (LayoutDefinitionAttributesNode attsDefinition in layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>())
			{
				AttributesNode attsNode = new AttributesNode(this, this.FormDesignerPart)
				{
					LayoutSlotName = attsDefinition.LayoutSlotName
				};
				// The section is attached before its children are known, so a slot whose filter
				// yields nothing still leaves an empty AttributesNode.
				this.AddNewChild(attsNode);
				IEnumerable<AbstractAttribute> attsToInclude = this.ExtractAttributesToInclude(candidateAttributes, attsDefinition);
				// The source depends only on the parent and this node, so every attribute in a
				// slot gets the same node type.
				DynamicLayoutVariableSourceEnum source = this.GetLayoutVariableSourceFromDataSource();
				foreach (AbstractAttribute att in attsToInclude)
				{
					// A source value outside these three cases adds no child for that attribute.
					switch (source)
					{
						case DynamicLayoutVariableSourceEnum.Attribute:
							AttributeNode attNode = new AttributeNode(attsNode, this.FormDesignerPart);
							attNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
							attNode.Description = att.Description;
							attsNode.AddNewChild(attNode);
							break;
						case DynamicLayoutVariableSourceEnum.Variable:
							VariableNode varNode = new VariableNode(attsNode, this.FormDesignerPart);
							varNode.BasedOn = new BasedOnReference(att.BasedOn.ObjKey);
							varNode.Description = att.Description;
							attsNode.AddNewChild(varNode);
							break;
						case DynamicLayoutVariableSourceEnum.SDT:
							SDTVariableNode sdtNode = new SDTVariableNode(attsNode, this.FormDesignerPart);
							// The SDT case copies only the name and description and keeps no key
							// reference to the attribute.
							sdtNode.Name = att.Name;
							sdtNode.Description = att.Description;
							attsNode.AddNewChild(sdtNode);
							break;
					}
				}
			}
		}
		/// <summary>
		/// Creates one ActionsNode per actions definition and uses the slot name as both its
		/// internal name and its slot name.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateActionsSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			foreach (LayoutDefinitionActionsNode actionsDefinition in layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>())
			{
				ActionsNode actionsNode = new ActionsNode(this, this.FormDesignerPart);
				actionsNode.InternalName = actionsDefinition.LayoutSlotName;
				actionsNode.LayoutSlotName = actionsDefinition.LayoutSlotName;
				this.AddNewChild(actionsNode);
			}
		}
		/// <summary>
		/// All returns the candidate list itself. Unused drops candidates already referenced by
		/// this node's LayoutVariableNode children. None and any unrecognised value yield an empty
		/// sequence.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private IEnumerable<AbstractAttribute> ExtractAttributesToInclude(List<AbstractAttribute> candidateAtts, LayoutDefinitionAttributesNode attsNodes)
		{
			AttributeImportInferenceEnum importInference = attsNodes.AttributeImportInference;
			IEnumerable<AbstractAttribute> result;
			switch (importInference)
			{
				case AttributeImportInferenceEnum.All:
					result = candidateAtts;
					break;
				case AttributeImportInferenceEnum.Unused:
					BaseCollection<EntityKey> usedAttsKeys = new BaseCollection<EntityKey>();
					// A layout variable counts as using an attribute either through a direct
					// Attribute reference or through a BasedOn that points at an attribute.
					foreach (LayoutVariableNode layoutVar in base.GetChildrenByType<LayoutVariableNode>())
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
					// Where is lazy, so the filter runs when the caller enumerates, against the
					// key set built above. Candidates A, B and C with a layout variable bound to B
					// yield A and C.
					result = candidateAtts.Where((AbstractAttribute att) => (!usedAttsKeys.Contains(att.BasedOn.EntityKey)));
					break;
				case AttributeImportInferenceEnum.None:
				default:
					result = Enumerable.Empty<AbstractAttribute>();
					break;
			}
			return result;
		}
		/// <summary>
		/// Returns the KB object behind the data source, resolved through FormDesignerPart.Model,
		/// and the first non-null of transaction, data provider and SDT wins. When the parent is a
		/// BaseGridNode, only the grid's settings are consulted and this node's own are ignored,
		/// even if the grid has none set.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private KBObject GetBaseKBObjectFromParent()
		{
			if (this.ParentNode is BaseGridNode)
			{
				BaseGridNode parentGrid = this.ParentNode as BaseGridNode;
				if (parentGrid.BaseTrn != null)
				{
					return parentGrid.BaseTrn.GetKBObject(this.FormDesignerPart.Model);
				}
				if (parentGrid.DataProvider != null)
				{
					return parentGrid.DataProvider.GetKBObject(this.FormDesignerPart.Model);
				}
				if (parentGrid.BasedOnSDT != null)
				{
					return parentGrid.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model);
				}
				return null;
			}
			if (this.BaseTrn != null)
			{
				return this.BaseTrn.GetKBObject(this.FormDesignerPart.Model);
			}
			if (this.DataProvider != null)
			{
				return this.DataProvider.GetKBObject(this.FormDesignerPart.Model);
			}
			if (this.BasedOnSDT != null)
			{
				return this.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model);
			}
			return null;
		}
		/// <summary>
		/// Follows the same order as GetBaseKBObjectFromParent, so the source kind matches the
		/// object chosen there. A transaction gives Based_On, a data provider gives Data_Provider
		/// and an SDT gives Explicit. Having none set also gives Based_On.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Datasource_Enum GetSelectedSourceFromParent()
		{
			if (this.ParentNode is BaseGridNode)
			{
				BaseGridNode parentGrid = this.ParentNode as BaseGridNode;
				if (parentGrid.BaseTrn != null)
				{
					return Datasource_Enum.Based_On;
				}
				if (parentGrid.DataProvider != null)
				{
					return Datasource_Enum.Data_Provider;
				}
				if (parentGrid.BasedOnSDT != null)
				{
					return Datasource_Enum.Explicit;
				}
				return Datasource_Enum.Based_On;
			}
			if (this.BaseTrn != null)
			{
				return Datasource_Enum.Based_On;
			}
			if (this.DataProvider != null)
			{
				return Datasource_Enum.Data_Provider;
			}
			if (this.BasedOnSDT != null)
			{
				return Datasource_Enum.Explicit;
			}
			return Datasource_Enum.Based_On;
		}
		/// <summary>
		/// Removes layout variable children whose non-empty slot name matches no variable
		/// definition's InternalName. Variables without a slot name, such as the key variables
		/// added by UpdateVariableContents, are kept.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RemoveInvalidVariableNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			// Removals are collected and applied after the loop, so the child list is not changed
			// while it is being enumerated.
			List<BaseDesignerNode> nodesToRemove = new List<BaseDesignerNode>();
			IEnumerable<LayoutDefinitionVariableNode> variableDefinitions = Enumerable.Select(Enumerable.Where(layoutElements.Children, (BaseDesignerNode v) => v is LayoutDefinitionVariableNode), (BaseDesignerNode v) => v as LayoutDefinitionVariableNode);
			using (IEnumerator<LayoutVariableNode> layoutVarEnum = base.GetChildrenByType<LayoutVariableNode>().GetEnumerator())
			{
				while (layoutVarEnum.MoveNext())
				{
					LayoutVariableNode var = layoutVarEnum.Current;
					if (string.IsNullOrEmpty(var.LayoutSlotName))
					{
						continue;
					}
					// Matching uses string Equals, which is case-sensitive. With slots "Name" and
					// "Code" and only a "Name" definition, the "Code" variable is removed.
					if (Enumerable.Count(variableDefinitions.Where((LayoutDefinitionVariableNode v) => {
												return v.InternalName.Equals(var.LayoutSlotName);
											}
									)
					) == 0)
					{
						nodesToRemove.Add(var);
					}
				}
			}
			base.Children.RemoveAll(nodesToRemove);
		}
		/// <summary>
		/// Adds a LayoutVariableNode for each variable definition whose slot no child occupies yet,
		/// letting it infer its properties from the data source. Then adds a selected-key variable
		/// for each primary-key attribute that none of the new nodes is based on.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateVariableContents(List<AbstractAttribute> candidateAttributes, LayoutDefinitionUIElementsNode layoutElements, List<AbstractAttribute> pkAtts, AbstractAttribute datt, AbstractAttribute iatt)
		{
			// Holds the BasedOn keys of the nodes created in this call only, so variables that
			// existed before the call are not counted.
			List<EntityKey> processedNodes = new List<EntityKey>();
			foreach (LayoutDefinitionVariableNode varDefinition in layoutElements.GetChildrenByType<LayoutDefinitionVariableNode>())
			{
				// A definition is skipped when any existing LayoutVariableNode already has its
				// InternalName as slot name.
				if (!base.Children.All((BaseDesignerNode B) => !(B is LayoutVariableNode && ((LayoutVariableNode)B).LayoutSlotName.Equals(varDefinition.InternalName))))
				{
					continue;
				}
				LayoutVariableNode newVarNode = new LayoutVariableNode(this, base.FormDesignerPart);
				newVarNode.LayoutSlotName = varDefinition.InternalName;
				newVarNode.Source = this.GetLayoutVariableSourceFromDataSource();
				newVarNode.InferPropertiesFromDatasource(pkAtts, datt, iatt, candidateAttributes, varDefinition);
				if (newVarNode.BasedOn != null)
				{
					processedNodes.Add(newVarNode.BasedOn.ObjKey);
				}
				base.AddNewChild(newVarNode);
			}
			// With primary-key attributes X and Y and a new slot variable based on X, only Y gets
			// a key variable here.
			foreach (AbstractAttribute attTmp in pkAtts.Where((AbstractAttribute attr) => { return !processedNodes.Contains(attr.BasedOn.EntityKey); }))
			{
				LayoutVariableNode newVarNode = new LayoutVariableNode(this, base.FormDesignerPart);
				newVarNode.Source = this.GetLayoutVariableSourceFromDataSource();
				newVarNode.BasedOn = attTmp.BasedOn;
				newVarNode.Attribute = new KBObjectReference(attTmp.BasedOn.ObjKey);
				newVarNode.SelectedKey = true;
				base.AddNewChild(newVarNode);
			}
		}
		/// <summary>
		/// Based_On and any unrecognised value fall back to DefaultSource. Data_Provider and
		/// No_Data_Provider map to Variable, and Explicit maps to SDT. GetSelectedSourceFromParent
		/// never returns No_Data_Provider.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private DynamicLayoutVariableSourceEnum GetLayoutVariableSourceFromDataSource()
		{
			DynamicLayoutVariableSourceEnum result;
			switch (this.GetSelectedSourceFromParent())
			{
				case Datasource_Enum.Based_On:
					result = this.DefaultSource;
					break;
				case Datasource_Enum.Data_Provider:
				case Datasource_Enum.No_Data_Provider:
					result = DynamicLayoutVariableSourceEnum.Variable;
					break;
				case Datasource_Enum.Explicit:
					result = DynamicLayoutVariableSourceEnum.SDT;
					break;
				default:
					result = this.DefaultSource;
					break;
			}
			return result;
		}
		/// <summary>
		/// Delegates to GetDetailAbstractWebForm for the given web form part.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			return this.GetDetailAbstractWebForm(webFormPart);
		}
	}
}
