/*
 * Brings this layout content node's children in line with a layout definition's UI elements. It
 * adds text block, attributes-section and actions-section nodes for the definition's entries, and
 * drops text blocks and named variables the definition no longer lists. Attribute sections are
 * filled from the candidate attributes of a base object. That object comes from the parent grid's
 * records source if the parent is a grid, otherwise from this node's own transaction, data
 * provider or SDT. Attributes become attribute, variable or SDT-variable nodes depending on the
 * layout variable source.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.Udm.Framework;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
	[ControlDef("InvisibleControlsSection", ControlType_Enum.Div, ControlVisibilityType_Enum.Const, "{InternalName}_InvisibleControlsSection", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Const, "{InternalName}_SDT", true)]
	internal partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			// This query is lazy, so each Count call in the second loop walks the definition's
			// children again.
			IEnumerable<LayoutDefinitionTextblockNode> layoutTextBlocksNodes = from v in layoutElements.Children where v is LayoutDefinitionTextblockNode select v as LayoutDefinitionTextblockNode;

			foreach (var actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>())
			{
				// A text block is added only when no existing child has the definition's name, so
				// calling this again does not duplicate entries.
				if (!this.Children.All(v => v.Name != actionDefinition.Name)) continue;
				TextBlockNode txt = new TextBlockNode(this, this.Part);
				txt.UseTextProperty(actionDefinition.Name);
				txt.Name = actionDefinition.Name;
				this.Add(txt);
			}

			List<BaseDesignerNode> textblockNodesToStay = new List<BaseDesignerNode>();
			// Each text block whose ActionName equals no definition text block's Text is collected
			// here and removed after the loop.
			foreach (var txt in this.GetChildrenByType<TextBlockNode>())
			{
				if (layoutTextBlocksNodes.Count(v => v.Text == txt.ActionName) != 0) continue;
				textblockNodesToStay.Add(txt);
			}

			// Removal happens in one call after the loop so Children is not changed while it is
			// being walked.
			this.Children.RemoveAll(textblockNodesToStay);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateAttributesSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			// With no base object nothing is added, not even empty attribute sections.
			KBObject baseKBObject = GetBaseKBObjectFromParent();
			if (baseKBObject != null)
			{
				// Candidate attributes are fetched once and shared by every attributes section in
				// the definition.
				List<AbstractAttribute> attributes = ((IStructureInference)baseKBObject).GetCandidateAttributes();
				IEnumerator<LayoutDefinitionAttributesNode> enumerator = layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>().GetEnumerator();
				using (enumerator)
				{
					while (enumerator.MoveNext())
					{
						LayoutDefinitionAttributesNode attributesNodes = enumerator.Current;
						AttributesNode attributesNode = new AttributesNode(this, this.Part);
						attributesNode.UseActionProperties(attributesNodes.Name);

						this.Add(attributesNode);

						// The selection may be lazy; for Unused, the keys are gathered now but the
						// filter runs as the loop below enumerates it.
						IEnumerable<AbstractAttribute> atts = ExtractAttributesToInclude(attributes, attributesNodes);
						DynamicLayoutVariableSourceEnum varSource = GetLayoutVariableSourceFromDataSource();

						using (IEnumerator<AbstractAttribute> attsEnumerator = atts.GetEnumerator())
						{
							while (attsEnumerator.MoveNext())
							{
								AbstractAttribute att = attsEnumerator.Current;

								// Source values other than these three add no child for the
								// attribute.
								switch (varSource)
								{
									case DynamicLayoutVariableSourceEnum.Attribute:
										AttributeNode attribute = new AttributeNode(attributesNode, this.Part);
										attribute.Attribute = new KBObjectReference(att.Attribute.Key);
										attribute.UseAttribute(att.Name);
										attributesNode.Add(attribute);
										break;
									case DynamicLayoutVariableSourceEnum.Variable:
										VariableNode variable = new VariableNode(attributesNode, this.Part);
										// The variable is tied to the attribute's key through a
										// based-on reference rather than a direct attribute
										// reference.
										variable.UseBasedOnReference(new BasedOnReference(att.Attribute.Key));
										variable.UseVariableName(att.Name);
										attributesNode.Add(variable);
										break;
									case DynamicLayoutVariableSourceEnum.SDT:
										SDTVariableNode sdtVariable = new SDTVariableNode(attributesNode, this.Part);
										sdtVariable.UseDataType(att.Type);
										sdtVariable.UseAttribute(att.Name);
										attributesNode.Add(sdtVariable);
										break;
								}
							}
						}
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateActionsSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			// Unlike text blocks, an actions node is added for every definition entry with no
			// check for an existing child of that name.
			foreach (var actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>())
			{
				ActionsNode actionNode = new ActionsNode(this, this.Part);
				actionNode.Name = actionDefinition.Name;
				actionNode.UseAction(actionDefinition.Name);
				this.Add(actionNode);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private IEnumerable<AbstractAttribute> ExtractAttributesToInclude(List<AbstractAttribute> candidateAtts, LayoutDefinitionAttributesNode attsNodes)
		{
			AttributeImportInferenceEnum selection = attsNodes.AttributeImportInference;
			switch (selection)
			{
				case AttributeImportInferenceEnum.All:
					// The candidate list itself is returned, not a copy.
					return candidateAtts;
				case AttributeImportInferenceEnum.Unused:
					BaseCollection<EntityKey> usedAttsKeys = new BaseCollection<EntityKey>();

					// An attribute counts as used if a layout variable references it directly or
					// is based on it; both keys go into one set.
					foreach (LayoutVariableNode varNode in this.GetChildrenByType<LayoutVariableNode>())
					{
						if (varNode.Attribute != null)
							usedAttsKeys.Add(varNode.Attribute.EntityKey);

						if (varNode.BasedOn != null && varNode.BasedOn.BasedOn == BasedOnType.Attribute)
							usedAttsKeys.Add(varNode.BasedOn.ObjKey);
					}

					return candidateAtts.Where(v => !usedAttsKeys.Contains(v.EntityKey));
			}

			// Any other inference setting includes no attributes.
			return Enumerable.Empty<AbstractAttribute>();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private KBObject GetBaseKBObjectFromParent()
		{
			// A parent grid takes priority: its transaction, then data provider, then SDT.
			var parentGrid = this.Parent as BaseGridNode;
			if (parentGrid != null)
			{
				if (parentGrid.RecordsTrn != null)
					return parentGrid.RecordsTrn.GetKBObject(Part.KB);

				if (parentGrid.RecordsDataProvider != null)
					return parentGrid.RecordsDataProvider.GetKBObject(Part.KB);

				if (parentGrid.RecordsSDT != null)
					return parentGrid.RecordsSDT.GetKBObject(Part.KB);

				// A grid with no records source gives null without falling back to this node's own
				// settings.
				return null;
			}

			if (this.BaseTrn != null)
				return this.BaseTrn.GetKBObject(Part.KB);
			else if (this.DataProvider != null)
				return this.DataProvider.GetKBObject(Part.KB);

			if (this.BasedOnSDT != null)
				return this.BasedOnSDT.GetKBObject(Part.KB);

			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private Datasource_Enum GetSelectedSourceFromParent()
		{
			// The checks follow the same priority as GetBaseKBObjectFromParent, but a grid with no
			// records source yields Transaction here where that method yields null.
			var parentGrid = this.Parent as BaseGridNode;
			if (parentGrid != null && parentGrid.RecordsTrn != null)
				return Datasource_Enum.Transaction;
			else if (parentGrid != null && parentGrid.RecordsDataProvider != null)
				return Datasource_Enum.DataProvider;
			else if (parentGrid != null && parentGrid.RecordsSDT != null)
				return Datasource_Enum.SDT;
			else if (parentGrid != null)
				return Datasource_Enum.Transaction;
			else if (this.BaseTrn != null)
				return Datasource_Enum.Transaction;
			else if (this.DataProvider != null)
				return Datasource_Enum.DataProvider;
			else if (this.BasedOnSDT != null)
				return Datasource_Enum.SDT;

			// With no source set anywhere, Transaction is the default.
			return Datasource_Enum.Transaction;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RemoveInvalidVariableNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> variableNodesToRemove = new List<BaseDesignerNode>();

			IEnumerable<LayoutDefinitionVariableNode> layoutVariables = from v in layoutElements.Children where v is LayoutDefinitionVariableNode select v as LayoutDefinitionVariableNode;
			foreach (LayoutVariableNode variable in this.GetChildrenByType<LayoutVariableNode>())
			{
				// Variables with a null or empty name are always kept.
				if (string.IsNullOrEmpty(variable.Name)) continue;
				// A named variable is kept only if some definition variable's Variable equals its
				// name; for example a child named Total stays only while the definition lists a
				// variable Total.
				if (layoutVariables.Count(v => v.Variable == variable.Name) == 0)
					variableNodesToRemove.Add(variable);

			}

			this.Children.RemoveAll(variableNodesToRemove);
		}
	}
}
