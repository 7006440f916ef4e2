/*
 * Builds the child nodes of a layout content node from a layout definition. It resolves a base
 * object (transaction, data provider or SDT), preferring a parent grid's settings over the node's
 * own, and maps that choice to a variable source kind. It then uses that source kind to create
 * attribute sections, action sections, slot variables and extra primary key variables. It prunes
 * variable nodes whose slot left the layout. Grid web form output loads the dynamic layout's web
 * panel and hands its root the grid settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Properties.Information;
using Jalnora.SELDAZO.ObjectDesigner.Properties.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.Generation;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Udm.Framework;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
	[ControlDef("InvisibleControlsSection", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.ContainerControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Code, "{InternalName}_InvisibleControlsSection", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SDTVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Code, "{InternalName}_SDT", true)]
	internal partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{
		/// <summary>
		/// Adds one AttributesNode per attributes definition and fills it with one child per
		/// included attribute. The child type follows the source kind: AttributeNode for Attribute,
		/// VariableNode for Variable, SDTVariableNode for SDT. Nothing is added when no base object
		/// resolves, and a section stays empty for any other source value.
		/// </summary>
		private void UpdateAttributesSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			KBObject formBaseObj = GetBaseKBObjectFromParent();
			if (formBaseObj != null)
			{
				// The base object must implement IStructureInference, since the as-cast yields
				// null otherwise and the call would throw.
				List<AbstractAttribute> candidateAtts = (formBaseObj as IStructureInference).GetCandidateAttributes();
				foreach (LayoutDefinitionAttributesNode attsLayoutDefn in layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>())
				{
					// Add layout support
					AttributesNode attsSection = new AttributesNode(this, FormDesignerPart);
					attsSection.ControlName = attsLayoutDefn.ControlName;
					AddNewChild(attsSection);

					// Create a representation of all attributes
					IEnumerable<AbstractAttribute> attsToInclude = ExtractAttributesToInclude(candidateAtts, attsLayoutDefn);

					// Computed once per section, so every attribute child in a section shares the
					// same node type.
					DynamicLayoutVariableSourceEnum source = GetLayoutVariableSourceFromDataSource();
					foreach (AbstractAttribute att in attsToInclude)
					{
						if (source == DynamicLayoutVariableSourceEnum.Attribute)
						{
							AttributeNode returnNode = new AttributeNode(attsSection, FormDesignerPart);
							returnNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
							returnNode.Description = att.Description;
							attsSection.AddNewChild(returnNode);
						}
						else if (source == DynamicLayoutVariableSourceEnum.Variable)
						{
							VariableNode returnNode = new VariableNode(attsSection, FormDesignerPart);
							returnNode.BasedOn = new BasedOnReference(att.BasedOn.ObjKey);
							returnNode.Description = att.Description;
							attsSection.AddNewChild(returnNode);
						}
						else if (source == DynamicLayoutVariableSourceEnum.SDT)
						{
							SDTVariableNode returnNode = new SDTVariableNode(attsSection, FormDesignerPart);
							returnNode.SDTVariable = att.BasedOn;
							returnNode.Description = att.Description;
							attsSection.AddNewChild(returnNode);
						}
					}
				}
			}
		}

		/// <summary>
		/// Adds one ActionsNode per actions definition, reusing the definition's control name as
		/// both control name and action group.
		/// </summary>
		private void UpdateActionsSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			foreach (LayoutDefinitionActionsNode actsDefnNode in layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>())
			{
				ActionsNode newActs = new ActionsNode(this, FormDesignerPart);
				newActs.ControlName = actsDefnNode.ControlName;
				newActs.ActionGroup = actsDefnNode.ControlName;
				AddNewChild(newActs);
			}
		}

		/// <summary>
		/// Filters candidates by the definition's inference setting. For example, with candidates
		/// A, B and C and an existing layout variable tied to B, Unused yields A and C, while All
		/// yields all three. None and any unknown value yield nothing.
		/// </summary>
		private IEnumerable<AbstractAttribute> ExtractAttributesToInclude(List<AbstractAttribute> candidateAtts,
					LayoutDefinitionAttributesNode attsNodes)
		{
			AttributeImportInferenceEnum importInferenceType = attsNodes.AttributeImportInference;
			IEnumerable<AbstractAttribute> attsCandidates;

			switch (importInferenceType)
			{
				case AttributeImportInferenceEnum.All:
					attsCandidates = candidateAtts;
					break;

				case AttributeImportInferenceEnum.Unused:
					BaseCollection<EntityKey> usedAttsKeys = new BaseCollection<EntityKey>();
					// An attribute counts as used if a variable references it directly or through
					// an attribute-based BasedOn.
					foreach (LayoutVariableNode varNode in GetChildrenByType<LayoutVariableNode>())
					{
						if (varNode.Attribute != null)
						{
							usedAttsKeys.Add(varNode.Attribute.EntityKey);
						}
						if (varNode.BasedOn != null && varNode.BasedOn.BasedOn == BasedOnType.Attribute)
						{
							usedAttsKeys.Add(varNode.BasedOn.ObjKey);
						}
					}
					// Where is deferred, so this filter runs when the caller enumerates the
					// result. usedAttsKeys is already complete by then.
					attsCandidates = candidateAtts.Where(delegate(AbstractAttribute n) { return usedAttsKeys.Find(n.BasedOn.ObjKey) == null; });
					break;

				case AttributeImportInferenceEnum.None:
				default:
					attsCandidates = Enumerable.Empty<AbstractAttribute>();
					break;
			}
			return attsCandidates;
		}

		/// <summary>
		/// A parent grid takes precedence. If the parent is a BaseGridNode, only the grid's
		/// transaction, data provider and SDT are checked, in that order, and the node's own
		/// settings are ignored even when the grid has none. GetSelectedSourceFromParent uses the
		/// same order so the two results agree.
		/// </summary>
		private KBObject GetBaseKBObjectFromParent()
		{
			if (this.Parent is BaseGridNode)
			{
				var parentBaseGrid = this.Parent as BaseGridNode;
				if (parentBaseGrid.BaseTrn != null)
					return parentBaseGrid.BaseTrn.GetKBObject(FormDesignerPart.Model);
				if (parentBaseGrid.DataProvider != null)
					return parentBaseGrid.DataProvider.GetKBObject(FormDesignerPart.Model);
				if (parentBaseGrid.BasedOnSDT != null)
					return parentBaseGrid.BasedOnSDT.GetKBObject(FormDesignerPart.Model);
				return null;
			}

			if (BaseTrn != null)
				return BaseTrn.GetKBObject(FormDesignerPart.Model);

			if (DataProvider != null)
				return DataProvider.GetKBObject(FormDesignerPart.Model);

			if (BasedOnSDT != null)
				return BasedOnSDT.GetKBObject(FormDesignerPart.Model);

			return null;
		}

		/// <summary>
		/// Mirrors the lookup order of GetBaseKBObjectFromParent and falls back to Transaction when
		/// no source is set.
		/// </summary>
		private Datasource_Enum GetSelectedSourceFromParent()
		{
			if (this.Parent is BaseGridNode)
			{
				var parentBaseGrid = this.Parent as BaseGridNode;
				if (parentBaseGrid.BaseTrn != null)
					return Datasource_Enum.Transaction;
				if (parentBaseGrid.DataProvider != null)
					return Datasource_Enum.Procedure;
				if (parentBaseGrid.BasedOnSDT != null)
					return Datasource_Enum.SDT;
				return Datasource_Enum.Transaction; //Default
			}
			if (BaseTrn != null)
				return Datasource_Enum.Transaction;
			if (DataProvider != null)
				return Datasource_Enum.Procedure;
			if (BasedOnSDT != null)
				return Datasource_Enum.SDT;
			return Datasource_Enum.Transaction; //Default
		}

		/// <summary>
		/// Only variables bound to a slot are checked. Slotless ones, such as the key variables
		/// added by UpdateVariableContents, are kept. Removals are collected first and applied
		/// after the loop so the child list isn't changed while it is enumerated.
		/// </summary>
		private void RemoveInvalidVariableNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> nodesToRemove = new List<BaseDesignerNode>();
			foreach (LayoutVariableNode varNode in GetChildrenByType<LayoutVariableNode>())
			{
				if (string.IsNullOrEmpty(varNode.LayoutSlotName))
					continue;

				//Remove variables that aren't in the Layout anymore
				IEnumerable<LayoutDefinitionVariableNode> varAuxElements = layoutElements.Children.Where(v => v is LayoutDefinitionVariableNode).Select(v => v as LayoutDefinitionVariableNode);
				// A variable survives only if some variable definition's InternalName equals its
				// LayoutSlotName.
				if (varAuxElements.Count(o => o.InternalName == varNode.LayoutSlotName) == 0)
					nodesToRemove.Add(varNode);
			}

			(Children as BaseCollection<BaseDesignerNode>).RemoveAll(nodesToRemove);
		}

		/// <summary>
		/// Collects the BasedOn keys of existing and new variables so the primary key pass can skip
		/// covered attributes. For example, with primary key {Id, Line} and an existing variable
		/// based on Id, only one extra key variable, for Line, is added.
		/// </summary>
		private void UpdateVariableContents(List<AbstractAttribute> candidateAttributes, LayoutDefinitionUIElementsNode layoutElements,
							List<AbstractAttribute> pkAtts, AbstractAttribute datt, AbstractAttribute iatt)
		{
			List<EntityKey> keyAtts = new List<EntityKey>();
			foreach (LayoutVariableNode existingVar in GetChildrenByType<LayoutVariableNode>())
			{
				if (existingVar.BasedOn != null)
					keyAtts.Add(existingVar.BasedOn.ObjKey);
			}
			foreach (LayoutDefinitionVariableNode varDefinition in layoutElements.GetChildrenByType<LayoutDefinitionVariableNode>())
			{
				//Already exists, don't add again
				if (Children.All(o => !(o is LayoutVariableNode) || (o as LayoutVariableNode).LayoutSlotName != varDefinition.InternalName))
				{
					LayoutVariableNode newVar = new LayoutVariableNode(this, FormDesignerPart);
					newVar.LayoutSlotName = varDefinition.InternalName;
					newVar.Source = GetLayoutVariableSourceFromDataSource();

					// Properties are inferred before the key is recorded, because BasedOn is set
					// by this call.
					newVar.InferPropertiesFromDatasource(pkAtts, datt, iatt, candidateAttributes, varDefinition);
					if (newVar.BasedOn != null)
						keyAtts.Add(newVar.BasedOn.ObjKey);

					AddNewChild(newVar);
				}
			}

			// Every primary key attribute not already covered by a variable gets its own key
			// variable. This keeps the full key in the layout even when the layout defines no slot
			// for it.
			foreach (AbstractAttribute kVar in pkAtts.Where(delegate(AbstractAttribute att)
			{
				return !keyAtts.Contains(att.BasedOn.ObjKey);
			}))
			{
				// The key variable gets no LayoutSlotName, so RemoveInvalidVariableNodes never
				// removes it.
				LayoutVariableNode newVar = new LayoutVariableNode(this, FormDesignerPart);
				newVar.Source = GetLayoutVariableSourceFromDataSource();
				newVar.BasedOn = kVar.BasedOn;
				newVar.Attribute = new KBObjectReference(kVar.BasedOn.ObjKey);
				newVar.SelectedKey = true;
				AddNewChild(newVar);
			}
		}

		/// <summary>
		/// Maps the data source to a variable source kind. Transaction keeps DefaultSource,
		/// Procedure and Business_Component give Variable, and SDT gives SDT. Any other value also
		/// keeps DefaultSource.
		/// </summary>
		private DynamicLayoutVariableSourceEnum GetLayoutVariableSourceFromDataSource()
		{
			DynamicLayoutVariableSourceEnum returnValue = DefaultSource;
			Datasource_Enum selectedSource;

			selectedSource = GetSelectedSourceFromParent();
			switch (selectedSource)
			{
				case Datasource_Enum.Transaction:
					returnValue = DefaultSource;
					break;

				case Datasource_Enum.Procedure:
				case Datasource_Enum.Business_Component:
					returnValue = DynamicLayoutVariableSourceEnum.Variable;
					break;

				case Datasource_Enum.SDT:
					returnValue = DynamicLayoutVariableSourceEnum.SDT;
					break;
			}
			return returnValue;
		}

		#region ILayoutContentNode
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// The detail form does not depend on grid settings.
			return GetDetailAbstractWebForm(webFormPart);
		}

		public string GetGridAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			// Requires DynamicLayout to reference a WebPanel whose designer root is a
			// LayoutDefinitionRootNode. It also requires this node's parent to be a BaseGridNode,
			// because grid is dereferenced without a null check.
			var layout = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootNode;
			var grid = this.Parent as BaseGridNode;
			string transformCollName = null;
			bool isCollectionFull = false;
			Dictionary<String, String> replacementMapTable;
			// The collection name is passed only for SDT grids; other grid types pass null.
			if (grid.GridType == BaseGridNode.GridType_Enum.SDTGrid)
			{
				transformCollName = grid.CollectionName;
			}
			isCollectionFull = grid.IsFullGrid;

			// The method name map is built from the same layout whose generator receives it.
			replacementMapTable = GetMethodNameTransformationMap(layout);
			return layout.GetGridAbstractWebForm(this, FormDesignerPart.RootNode as WebFormNode, orders, conditions, maxRows, transformCollName, isCollectionFull, replacementMapTable);
		}
		#endregion
	}
}
