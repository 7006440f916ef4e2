/*
 * Rebuilds this layout content node's children from a layout definition. Textblocks are kept in
 * step with the layout by slot, while attribute and action sections are appended in layout order.
 * Attribute sections are filled from the candidate attributes of the transaction, data provider or
 * SDT that the node, or its enclosing grid, is based on. Which attributes are used and what node
 * type each becomes follow the section's import inference setting and the layout's variable
 * source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Utilities;
using Jalnora.LanviRa.Utils;
using LanviRa.Resources;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using LanviRa.Utils.UI;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.LanviRa.Attributes;
using System.Resources;
using Jalnora.Common.Helpers.Location;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
	[ControlDef("InvisibleControlsSection", ControlType_Enum.ContainerControl, ControlVisibilityType_Enum.Docked, "{InternalName}_InvisibleControlsSection", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Call, "{InternalName}_SDT", true)]
	internal partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{
		/// <summary>
		/// Runs in two passes. First it removes TextBlockNode children whose slot matches no
		/// textblock anywhere under the layout; then it adds one for each direct-child textblock
		/// definition whose slot has none yet. For example, existing slots A and B with layout
		/// slots B and C leave B, drop A and add C.
		/// </summary>
		void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			//remove all textblocks that are no longer in slot of that particular layout
			List<BaseDesignerNode> toRemove = new List<BaseDesignerNode>();
			// This query is lazy, so it is evaluated again for each existing textblock checked
			// below.
			IEnumerable<LayoutDefinitionTextblockNode> layoutTxtBlocks = layoutElements.GetDescendantsByType<LayoutDefinitionTextblockNode>().Where(v => v is LayoutDefinitionTextblockNode).Select(v => v as LayoutDefinitionTextblockNode);
			foreach (TextBlockNode txt in base.GetChildrenByType<TextBlockNode>())
			{
				if (layoutTxtBlocks.Where(_ => _.Slot == txt.Slot).Count() == 0)
				{
					toRemove.Add(txt);
				}
			}
			// Removal waits until the scan has found every unmatched textblock.
			this.RemoveAll(toRemove);
			foreach (LayoutDefinitionTextblockNode layoutTxtNode in layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>())
			{
				// All is true only when no child is a TextBlockNode in this slot, so definitions
				// whose slot is already present are skipped.
				if (!this.Children.All(node => !(node is TextBlockNode existingTxt) || existingTxt.Slot != layoutTxtNode.Slot))
				{
					continue;
				}
				TextBlockNode txtBlockNode;

				txtBlockNode = new TextBlockNode(this, this.Part);

				// Only new textblocks copy the ControlName; textblocks kept by slot keep their old
				// one.
				txtBlockNode.Slot = layoutTxtNode.Slot;
				txtBlockNode.ControlName = layoutTxtNode.ControlName;

				//we add them in order
				this.Add(txtBlockNode);
			}
		}


		/// <summary>
		/// Does nothing when no base object resolves. Each attributes definition appends a new
		/// AttributesNode without removing existing ones, and fills it with one child per selected
		/// attribute.
		/// </summary>
		void UpdateAttributesSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			IEnumerable<LayoutDefinitionAttributesNode> attsLocation;
			AttributeNode attNode;
			Jalnora.Architecture.Common.Objects.KBObject baseKbObjectFromParent = GetBaseKBObjectFromParent();
			List<AbstractAttribute> candidateAtts = null;
			if (baseKbObjectFromParent != null)
			{
				// This is a direct cast, so a resolved object that does not implement
				// IStructureInference throws here.
				IStructureInference structureInference = (IStructureInference)baseKbObjectFromParent;
				candidateAtts = structureInference.GetCandidateAttributes();
				attsLocation = layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>();
				foreach (LayoutDefinitionAttributesNode layoutDefinitionAttributesNode in attsLocation)
				{
					AttributesNode attNodes = new AttributesNode(this, this.Part);
					attNodes.ControlName = layoutDefinitionAttributesNode.ControlName;
					//we add them in order
					this.Add(attNodes);
					IEnumerable<AbstractAttribute> att2render = ExtractAttributesToInclude(candidateAtts, layoutDefinitionAttributesNode);

					//if layout variable is attribute we are rendering attribute nodes, if there is variable we are rendering variable, if there is sdt we are rendering sdt nodes.
					DynamicLayoutVariableSourceEnum variableSource = GetLayoutVariableSourceFromDataSource();
					VariableNode varNode = null;
					SDTVariableNode sdtVarNode = null;
					foreach (AbstractAttribute att in att2render)
					{
						// The source decides the child type: an attribute reference, a variable
						// based on the attribute, or an SDT variable carrying only the name. Any
						// other source adds nothing.
						switch (variableSource)
						{
							case DynamicLayoutVariableSourceEnum.Attribute:
								
								attNode = new AttributeNode(attNodes, this.Part);
								attNode.Attribute = new KBObjectReference(att.EntityKey);
								attNode.Name = att.Name;
								//we add them in order
								attNodes.Add(attNode);
								break;
							case DynamicLayoutVariableSourceEnum.Variable:
								varNode = new VariableNode(attNodes, this.Part);
								// BasedOn points at the attribute's key, so the variable is typed
								// after that attribute.
								varNode.BasedOn = new BasedOnReference(att.EntityKey);
								varNode.Name = att.Name;
								attNodes.Add(varNode);
								break;
							case DynamicLayoutVariableSourceEnum.SDT:
								sdtVarNode = new SDTVariableNode(attNodes, this.Part);
								sdtVarNode.Name = att.Name;
								attNodes.Add(sdtVarNode);
								break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Appends one ActionsNode per direct-child actions definition, copying its control name
		/// and slot; existing action sections are left in place.
		/// </summary>
		void UpdateActionsSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			IEnumerable<LayoutDefinitionActionsNode> actionsLocation;
			ActionsNode actionNode;
			actionsLocation = layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>();
			foreach (LayoutDefinitionActionsNode actionLocationNode in actionsLocation)
			{
				actionNode = new ActionsNode(this, this.Part);
				actionNode.ControlName = actionLocationNode.ControlName;
				actionNode.Slot = actionLocationNode.Slot;
				this.Add(actionNode);
			}
		}
		//method determines which of candidate attributes belongs to inside content slot
		IEnumerable<AbstractAttribute> ExtractAttributesToInclude(List<AbstractAttribute> candidateAtts, LayoutDefinitionAttributesNode attsNodes)
		{
			// The section's inference setting picks the subset: all candidates, only unused ones,
			// or none.
			AttributeImportInferenceEnum enu = attsNodes.AttributeImportInference;
			switch (enu)
			{
				case AttributeImportInferenceEnum.All:
					{
						return candidateAtts;
					}
				case AttributeImportInferenceEnum.Unused:
					{
						// Collects keys from both direct attribute references and variables based
						// on an attribute. For example, candidates X, Y, Z with a child variable
						// based on Y give X and Z.
						BaseCollection<EntityKey> usedAttsKeys = new BaseCollection<EntityKey>();
						foreach (LayoutVariableNode layoutVariable in base.GetChildrenByType<LayoutVariableNode>())
						{
							if (layoutVariable.Attribute != null)
							{
								usedAttsKeys.Add(layoutVariable.Attribute.EntityKey);
							}
							if (layoutVariable.BasedOn != null && layoutVariable.BasedOn.BasedOn == BasedOnType.Attribute)
							{
								usedAttsKeys.Add(layoutVariable.BasedOn.ObjKey);
							}
						}
						// Where is lazy, so the filter runs when the caller enumerates the result.
						return candidateAtts.Where(att => !usedAttsKeys.Contains(att.EntityKey));
					}
				case AttributeImportInferenceEnum.None:
					{
						return Enumerable.Empty<AbstractAttribute>();
					}
				// Unrecognised values are treated like None.
				default:
					{
						return Enumerable.Empty<AbstractAttribute>();
					}
			}
		}
		//get attributes from parent, can come from a grid, a transaction, a data provider or an SDT
		KBObject GetBaseKBObjectFromParent()
		{
			// A grid parent's references take precedence over this node's own, checked in the
			// order transaction, data provider, SDT.
			if ((this.Parent as BaseGridNode) is BaseGridNode baseGridNode)
			{
				if (baseGridNode.BaseTrn is KBObjectReference)
				{
					return baseGridNode.BaseTrn.ReferenceResolve(this.Environment);
				}
				else if (baseGridNode.DataProvider is KBObjectReference)
				{
					return baseGridNode.DataProvider.ReferenceResolve(this.Environment);
				}
				else if (baseGridNode.BasedOnSDT is KBObjectReference)
				{
					return baseGridNode.BasedOnSDT.ReferenceResolve(this.Environment);
				}
			}
			else
			{
				// Without a grid parent, this node's own references are checked in the same order.
				if (BaseTrn is KBObjectReference)
				{
					return BaseTrn.ReferenceResolve(this.Environment);
				}
				else if (DataProvider is KBObjectReference)
				{
					return DataProvider.ReferenceResolve(this.Environment);
				}
				else if (BasedOnSDT is KBObjectReference)
				{
					return BasedOnSDT.ReferenceResolve(this.Environment);
				}
			}
			// A grid parent with no reference set returns null here without consulting this node's
			// own properties.
			return null;
		}
		//Find out selected source from web panel
		Datasource_Enum GetSelectedSourceFromParent()
		{
			// Checks the same references in the same order as GetBaseKBObjectFromParent, so the
			// reported source matches the object resolved there.
			if ((this.Parent as BaseGridNode) is BaseGridNode baseGridNode)
			{
				if (baseGridNode.BaseTrn is KBObjectReference) return Datasource_Enum.WorkWithForWeb;
				if (baseGridNode.DataProvider is KBObjectReference) return Datasource_Enum.DataProvider;
				if (baseGridNode.BasedOnSDT is KBObjectReference) return Datasource_Enum.SDT;
			}
			else
			{
				//get source from transaction
				if (BaseTrn is KBObjectReference) return Datasource_Enum.WorkWithForWeb;
				if (DataProvider is KBObjectReference) return Datasource_Enum.DataProvider;
				if (BasedOnSDT is KBObjectReference) return Datasource_Enum.SDT;
			}
			// Unlike the null returned above, an unset source defaults to WorkWithForWeb.
			return Datasource_Enum.WorkWithForWeb;
		}
	}
}
