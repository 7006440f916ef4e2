/*
 * Builds and refreshes the children of a layout content node from a layout definition's UI
 * elements: attribute sections, action sections, slot-bound variables and key variables. The data
 * source comes from the parent grid when the parent is a BaseGridNode, otherwise from this node,
 * checking transaction, then data provider, then SDT. That same order picks the KB object that
 * supplies candidate attributes and the kind of node each attribute becomes. A variable is only
 * added for a slot that no child already fills, so stale slot variables need the separate removal
 * pass. The Unused import mode reads this node's current LayoutVariableNode children, so its
 * result depends on which variables were added beforehand.
 */
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.UI.Controls;
using Jalnora.SELDAZO.Common.Utils;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.UI;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Controls;
using Jalnora.SELDAZO.ObjectDesigner.Generator.UI;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Udm.Framework;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
	[ControlDef("InvisibleControlsSection", ControlType_Enum.Table, ControlVisibilityType_Enum.Hide, "{InternalName}_InvisibleControlsSection", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Hide, "{InternalName}_SDT", true)]
	internal partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator,
		IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode,
		INodeGetDefaultValue,
		IContentPageProperties
	{
		/// <summary>
		/// Adds one AttributesNode section per attributes definition, filled with the attributes
		/// its import mode selects; when no data source object is resolved, nothing is added, not
		/// even empty sections.
		/// </summary>
		private void UpdateAttributesSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			KBObject parent = GetBaseKBObjectFromParent();
			List<AbstractAttribute> candidateAttributes;

			if (parent != null)
			{
				// The resolved transaction, data provider or SDT object supplies the candidate
				// attributes shared by every section below.
				candidateAttributes = (parent as IStructureInference).GetCandidateAttributes();

				foreach (LayoutDefinitionAttributesNode attNode in layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>())
				{
					var attNodes = new AttributesNode(this, FormDesignerPart);
					attNodes.CopyProperties(attNode);

					this.AddNewChild(attNodes);

					var attsToAdd = ExtractAttributesToInclude(candidateAttributes, attNode);

					// With a grid parent whose DataProvider is set, for example, the source is
					// Variable, so each selected attribute becomes a VariableNode named after it.
					DynamicLayoutVariableSourceEnum varSource = GetLayoutVariableSourceFromDataSource();
					foreach (var att in attsToAdd)
					{
						AttributeNode attVar;
						switch (varSource)
						{
							case DynamicLayoutVariableSourceEnum.Attribute:
								attVar = new AttributeNode(attNodes, FormDesignerPart);
								attVar.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
								attVar.Text = att.Name;
								attNodes.AddNewChild(attVar);
								break;
							case DynamicLayoutVariableSourceEnum.Variable:
								var attVarNode = new VariableNode(attNodes, FormDesignerPart);
								attVarNode.BasedOn = new BasedOnReference(att.BasedOn.ObjKey);
								attVarNode.VariableName = att.Name;
								attNodes.AddNewChild(attVarNode);
								break;
							case DynamicLayoutVariableSourceEnum.SDT:
								var sdtVariableNode = new SDTVariableNode(attNodes, FormDesignerPart);
								sdtVariableNode.AttributeName = att.Name;
								attNodes.AddNewChild(sdtVariableNode);
								break;
							// Any other source adds nothing for this attribute and moves on to the
							// next one.
							default:
								continue;
						}
					}
				}
			}

		}

		/// <summary>
		/// Action sections are copied one for one from the definitions and do not depend on any
		/// data source.
		/// </summary>
		private void UpdateActionsSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			foreach (var actionNode in layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>())
			{
				ActionsNode actionNodes = new ActionsNode(this, FormDesignerPart);
				actionNodes.CopyProperties(actionNode);
				this.AddNewChild(actionNodes);
			}
		}

		/// <summary>
		/// All returns the candidate list itself. Unused drops candidates whose key matches a
		/// LayoutVariableNode child's Attribute key or attribute-typed BasedOn key. None or any
		/// other value yields nothing.
		/// </summary>
		private IEnumerable<AbstractAttribute> ExtractAttributesToInclude(List<AbstractAttribute> candidateAtts, LayoutDefinitionAttributesNode attsNodes)
		{
			IEnumerable<AbstractAttribute> atts;
			switch (attsNodes.AttributeImportInference)
			{
				case AttributeImportInferenceEnum.All:
					atts = candidateAtts;
					break;
				case AttributeImportInferenceEnum.Unused:
					// The used keys are gathered now, at call time; only the Where filter below is
					// deferred until the caller enumerates the result.
					var usedAttsKeys = new BaseCollection<EntityKey>();
					foreach (LayoutVariableNode n in this.GetChildrenByType<LayoutVariableNode>())
					{
						if (n.Attribute != null)
							usedAttsKeys.Add(n.Attribute.EntityKey);
						if (n.BasedOn != null && n.BasedOn.BasedOn == BasedOnType.Attribute)
							usedAttsKeys.Add(n.BasedOn.ObjKey);
					}
					// Example: candidates A, B and C with one variable child based on B give A and
					// C.
					atts = candidateAtts.Where(v => !usedAttsKeys.Contains(v.BasedOn.ObjKey));
					break;
				default:
				case AttributeImportInferenceEnum.None:
					atts = Enumerable.Empty<AbstractAttribute>();
					break;
			}
			return atts;
		}

		/// <summary>
		/// When the parent is a grid, only the grid's references are consulted. This node's own
		/// references are ignored even if the grid has none set, and null is then returned.
		/// </summary>
		private KBObject GetBaseKBObjectFromParent()
		{
			if (this.ParentNode is BaseGridNode)
			{
				BaseGridNode baseGrid = this.ParentNode as BaseGridNode;

				if (baseGrid.BaseTrn != null)
					return ((KBObject)base.KB.DesignModel.Objects.Get(baseGrid.BaseTrn, base.KB));
				if (baseGrid.DataProvider != null)
					return ((KBObject)base.KB.DesignModel.Objects.Get(baseGrid.DataProvider, base.KB));
				if (baseGrid.BasedOnSDT != null)
					return ((KBObject)base.KB.DesignModel.Objects.Get(baseGrid.BasedOnSDT, base.KB));
			}
			else
			{
				if (this.BaseTrn != null)
					return ((KBObject)base.KB.DesignModel.Objects.Get(this.BaseTrn, base.KB));
				if (this.DataProvider != null)
					return ((KBObject)base.KB.DesignModel.Objects.Get(this.DataProvider, base.KB));
				if (this.BasedOnSDT != null)
					return ((KBObject)base.KB.DesignModel.Objects.Get(this.BasedOnSDT, base.KB));
			}
			return null;
		}
		/// <summary>
		/// Follows the same order as GetBaseKBObjectFromParent so the reported source matches the
		/// object used for candidates; with nothing set it still reports Transaction.
		/// </summary>
		private Datasource_Enum GetSelectedSourceFromParent()
		{
			if (this.ParentNode is BaseGridNode)
			{
				BaseGridNode baseGrid = this.ParentNode as BaseGridNode;

				if (baseGrid.BaseTrn != null)
					return Datasource_Enum.Transaction;
				if (baseGrid.DataProvider != null)
					return Datasource_Enum.DataProvider;
				if (baseGrid.BasedOnSDT != null)
					return Datasource_Enum.StructureDataType;
			}
			else
			{
				if (this.BaseTrn != null)
					return Datasource_Enum.Transaction;
				if (this.DataProvider != null)
					return Datasource_Enum.DataProvider;
				if (this.BasedOnSDT != null)
					return Datasource_Enum.StructureDataType;
			}
			return Datasource_Enum.Transaction;
		}

		/// <summary>
		/// Deletes slot-bound variables whose slot name matches no variable definition in the
		/// layout; variables with an empty slot name, such as key variables, are kept.
		/// </summary>
		private void RemoveInvalidVariableNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> toBeRemoved = new List<BaseDesignerNode>();
			// Deferred query, evaluated again for each variable checked below.
			var legacyVarDefs = from v in layoutElements.GetChildrenByType<BaseDesignerNode>()
								where v is LayoutDefinitionVariableNode
								select v as LayoutDefinitionVariableNode;

			foreach (var variableNode in this.GetChildrenByType<LayoutVariableNode>())
			{
				if (string.IsNullOrEmpty(variableNode.LayoutSlotName))
					continue;
				if (legacyVarDefs.Where(v => v.InternalName == variableNode.LayoutSlotName).Count() == 0)
					toBeRemoved.Add(variableNode);
			}
			// Removal happens after the loop so the child collection is not changed while it is
			// being enumerated.
			this.Children.RemoveAll(toBeRemoved);
		}
		/// <summary>
		/// Adds a LayoutVariableNode for each variable definition that no LayoutVariableNode or
		/// SDTVariableNode child already fills, then adds key variables.
		/// </summary>
		private void UpdateVariableContents(List<AbstractAttribute> candidateAttributes, LayoutDefinitionUIElementsNode layoutElements, List<AbstractAttribute> pkAtts, AbstractAttribute datt, AbstractAttribute iatt)
		{
			// Seeds the BasedOn keys already in use so the key pass below does not duplicate an
			// existing variable.
			List<EntityKey> usedAttributesBasedOn = this.GetChildrenByType<LayoutVariableNode>().Where(v => v.BasedOn != null).Select(v => v.BasedOn.ObjKey).ToList();
			using (IEnumerator<LayoutDefinitionVariableNode> varEnumerator = layoutElements.GetChildrenByType<LayoutDefinitionVariableNode>().GetEnumerator())
			{
				while (varEnumerator.MoveNext())
				{
					LayoutDefinitionVariableNode varDefinition = varEnumerator.Current;
					// Example: definitions A and B with an existing child whose slot is A create
					// only a variable for B.
					if (Children.All(v => (v as LayoutVariableNode)?.LayoutSlotName != varDefinition.InternalName && (v as SDTVariableNode)?.LayoutSlotName != varDefinition.InternalName))
					{
						LayoutVariableNode varNode = new LayoutVariableNode(this, FormDesignerPart);
						varNode.LayoutSlotName = varDefinition.InternalName;
						varNode.Source = GetLayoutVariableSourceFromDataSource();
						varNode.InferPropertiesFromDatasource(pkAtts, datt, iatt, candidateAttributes, varDefinition);
						// Recording the inferred BasedOn here stops a primary key attribute that
						// was just placed in a slot from also getting a slotless key variable.
						if (varNode.BasedOn != null)
							usedAttributesBasedOn.Add(varNode.BasedOn.ObjKey);
						AddNewChild(varNode);
					}
				}
			}

			// Every primary key attribute not already covered by a variable gets a key
			// variable with no slot. RemoveInvalidVariableNodes skips such variables, so they are
			// never removed there.
			foreach (var att in pkAtts.Where(a => !usedAttributesBasedOn.Contains(a.BasedOn.ObjKey)))
			{
				LayoutVariableNode varNode = new LayoutVariableNode(this, FormDesignerPart);
				varNode.Source = GetLayoutVariableSourceFromDataSource();
				varNode.BasedOn = att.BasedOn;
				varNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
				varNode.SelectedKey = true;
				AddNewChild(varNode);
			}
		}
		/// <summary>
		/// Maps the resolved data source to a variable source. A data provider or Both gives
		/// Variable, an SDT gives SDT, and a transaction or anything else, including no source set,
		/// falls back to DefaultSource.
		/// </summary>
		private DynamicLayoutVariableSourceEnum GetLayoutVariableSourceFromDataSource()
		{
			DynamicLayoutVariableSourceEnum source;
			Datasource_Enum parentSelectedSource = GetSelectedSourceFromParent();
			switch (parentSelectedSource)
			{
				case Datasource_Enum.DataProvider:
				case Datasource_Enum.Both:
					source = DynamicLayoutVariableSourceEnum.Variable;
					break;
				case Datasource_Enum.StructureDataType:
					source = DynamicLayoutVariableSourceEnum.SDT;
					break;
				case Datasource_Enum.Transaction:
				default:
					source = DefaultSource;
					break;
			}
			return source;
		}
		/// <summary>
		/// Delegates to the detail form generation.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			return GetDetailAbstractWebForm(webFormPart);
		}


	}



}
