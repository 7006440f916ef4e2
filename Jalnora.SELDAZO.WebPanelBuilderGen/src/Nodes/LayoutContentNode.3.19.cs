/*
 * Fills this layout content node with child nodes derived from a layout definition and from the
 * data source in effect. The source is resolved by two parallel lookups with the same priority:
 * the parent grid's data provider, then the grid's base transaction, then this node's own BaseTrn,
 * DataProvider and BasedOnSDT. Attribute sections become AttributesNode groups filled with the
 * attributes the source offers. Action sections become empty ActionsNode children. Variable slots
 * and primary-key attributes become LayoutVariableNode children, and variables whose slot no
 * longer exists in the definition are pruned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generators.Methods;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.DynamicLayout;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Reporting;
using Artech.Architecture.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
	[ControlDef("InvisibleControlsSection", ControlType_Enum.Class, ControlVisibilityType_Enum.Private, "{InternalName}_InvisibleControlsSection", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Private, "{InternalName}_SDT", true)]
	internal partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{
		/// <summary>
		/// For each attributes section in the definition, adds a new AttributesNode with the same
		/// internal name. It holds one child per attribute chosen by ExtractAttributesToInclude,
		/// and the child's kind follows the resolved variable source. Nothing is added when no base
		/// object can be resolved.
		/// </summary>
		private void UpdateAttributesSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			KBObject baseFromdKbObjectFromParent = GetBaseKBObjectFromParent();
			if (baseFromdKbObjectFromParent == null)
				return;

			// The resolved object must implement IStructureInference; otherwise this cast throws
			// InvalidCastException.
			var candidateAtts = ((IStructureInference) baseFromdKbObjectFromParent).GetCandidateAttributes();
			foreach (LayoutDefinitionAttributesNode attsNode in layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>())
			{
				AttributesNode attributeRoot = new AttributesNode(this, this.FormDesignerPart);
				attributeRoot.InternalName = attsNode.InternalName;
				AddNewChild(attributeRoot);
				IEnumerable<AbstractAttribute> attsToInclude = ExtractAttributesToInclude(candidateAtts, attsNode);

				// Yields Variable only through the DefaultSource fallback, when no data source is
				// set; transactions and data providers give Attribute, and SDTs give SDT.
				DynamicLayoutVariableSourceEnum varSource = GetLayoutVariableSourceFromDataSource();

				foreach (AbstractAttribute candidateAtt in attsToInclude)
				{
					switch (varSource)
					{
						case DynamicLayoutVariableSourceEnum.Attribute:
							AttributeNode attr = new AttributeNode(attributeRoot, this.FormDesignerPart);
							// Attribute children hold a KBObjectReference, whereas the variable
							// and SDT children below hold a BasedOnReference to the same entity
							// key.
							attr.Reference = new KBObjectReference(candidateAtt.BasedOn.EntityKey);
							attr.InternalName = candidateAtt.BasedOn.Name;
							attributeRoot.AddNewChild(attr);
							break;
						case DynamicLayoutVariableSourceEnum.Variable:
							VariableNode varr = new VariableNode(attributeRoot, this.FormDesignerPart);
							varr.BasedOn = new Common.Types.BasedOnReference(candidateAtt.BasedOn.EntityKey);

							varr.InternalName = candidateAtt.BasedOn.Name;
							attributeRoot.AddNewChild(varr);
							break;
						case DynamicLayoutVariableSourceEnum.SDT:
							SDTVariableNode sdt = new SDTVariableNode(attributeRoot, this.FormDesignerPart);
							sdt.BasedOn = new Common.Types.BasedOnReference(candidateAtt.BasedOn.EntityKey);
							sdt.InternalName = candidateAtt.BasedOn.Name;
							attributeRoot.AddNewChild(sdt);
							break;
					}
				}
			}
		}

		/// <summary>
		/// Action sections get an empty ActionsNode named after the section; no actions are
		/// inferred for them.
		/// </summary>
		void UpdateActionsSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			foreach (LayoutDefinitionActionsNode layoutActionNode in layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>())
			{
				ActionsNode actionRoot = new ActionsNode(this, this.FormDesignerPart);
				AddNewChild(actionRoot);
				actionRoot.InternalName = layoutActionNode.InternalName;
			}
		}

		/// <summary>
		/// Picks the attributes to import from the section's AttributeImportInference setting: All
		/// returns every candidate, and None or any unknown value returns an empty sequence.
		/// </summary>
		IEnumerable<AbstractAttribute> ExtractAttributesToInclude(List<AbstractAttribute> candidateAtts, LayoutDefinitionAttributesNode attsNodes)
		{
			IEnumerable<AbstractAttribute> attsToInclude;
			switch (attsNodes.AttributeImportInference)
			{
				case AttributeImportInferenceEnum.All:
					attsToInclude = candidateAtts;
					break;

				case AttributeImportInferenceEnum.Unused:
					// Unused gathers the keys already taken by this node's layout variables,
					// either through their Attribute reference or through an attribute-based
					// BasedOn.
					var usedAttsKeys = new BaseCollection<EntityKey>();

					foreach (LayoutVariableNode att in GetChildrenByType<LayoutVariableNode>())
					{
						if (att.Attribute != null)
						{
							usedAttsKeys.Add(att.Attribute.EntityKey);
						}

						if (att.BasedOn != null && att.BasedOn.BasedOn == Common.Types.BasedOnType.Attribute)
						{
							usedAttsKeys.Add(att.BasedOn.ObjKey);
						}

					}

					// Returned lazily, so the filter runs when the caller enumerates it. Example:
					// candidates A, B, C, with one variable referencing A and another based on C,
					// gives only B.
					attsToInclude = candidateAtts.Where(v => !usedAttsKeys.Contains(v.BasedOn.EntityKey));
					break;

				case AttributeImportInferenceEnum.None:
				default:
					attsToInclude = Enumerable.Empty<AbstractAttribute>();
					break;
			}
			return attsToInclude;
		}

		/// <summary>
		/// The parent grid's data provider wins over its base transaction. A grid parent with
		/// neither set falls through to this node's own BaseTrn, DataProvider and BasedOnSDT, in
		/// that order. Returns null when nothing is set.
		/// </summary>
		KBObject GetBaseKBObjectFromParent()
		{
			if (this.ParentNode is BaseGridNode)
			{
				BaseGridNode grid = this.ParentNode as BaseGridNode;
				if (grid.ForeignProperties.DataProviderObject != null)
				{
					return (KBObject)grid.ForeignProperties.DataProviderObject;
				}
				else if (grid.ForeignProperties.BaseTrn != null)
				{
					return (KBObject)grid.ForeignProperties.BaseTrn;
				}
			}

			if (BaseTrn != null)
				return (KBObject)BaseTrn;

			if (DataProvider != null)
				return (KBObject)DataProvider;

			if (BasedOnSDT != null)
				return (KBObject)BasedOnSDT;

			return null;
		}

		/// <summary>
		/// Follows the same priority order as GetBaseKBObjectFromParent, so the reported source
		/// kind matches the object that method returns.
		/// </summary>
		Datasource_Enum GetSelectedSourceFromParent()
		{
			if (this.ParentNode is BaseGridNode)
			{
				BaseGridNode grid = this.ParentNode as BaseGridNode;
				if (grid.ForeignProperties.DataProviderObject != null)
				{
					return Datasource_Enum.DataProviderObject;
				}
				else if (grid.ForeignProperties.BaseTrn != null)
				{
					return Datasource_Enum.TransactionObject;
				}
			}

			if (BaseTrn != null)
				return Datasource_Enum.TransactionObject;

			if (DataProvider != null)
				return Datasource_Enum.DataProviderObject;

			if (BasedOnSDT != null)
				return Datasource_Enum.StructuredDataType;

			return Datasource_Enum.None;
		}

		/// <summary>
		/// Drops layout variables whose LayoutSlotName matches no variable definition anywhere
		/// under the layout elements, comparing case-sensitively. Variables with no slot name are
		/// always kept.
		/// </summary>
		void RemoveInvalidVariableNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			// This lazy query is re-run for every child checked below.
			var descendantsWithVariableBehavior = layoutElements.Descendants.Where(v => v is LayoutDefinitionVariableNode).Select(v => v as LayoutDefinitionVariableNode);

			List<BaseDesignerNode> nodesToRemove = new List<BaseDesignerNode>();

			foreach (LayoutVariableNode child in GetChildrenByType<LayoutVariableNode>())
			{
				if (string.IsNullOrEmpty(child.LayoutSlotName))
				{
					continue;
				}
				var similarNodesInRoot = descendantsWithVariableBehavior.Where(v => v.InternalName == child.LayoutSlotName);
				if (similarNodesInRoot.Count() != 0)
				{
					continue;
				}
				nodesToRemove.Add(child);
			}

			// Removal waits until the loop ends so that the child collection is not changed while
			// it is being enumerated.
			this.Children.RemoveAll(nodesToRemove);
		}


		/// <summary>
		/// First adds a variable for each top-level variable definition not yet represented,
		/// inferring its properties from the data source. It then adds a selected-key variable for
		/// each primary-key attribute that no variable is based on yet.
		/// </summary>
		void UpdateVariableContents(
			List<AbstractAttribute> candidateAttributes,
			LayoutDefinitionUIElementsNode layoutElements,
			List<AbstractAttribute> pkAtts,	AbstractAttribute datt, AbstractAttribute iatt)
		{
			List<EntityKey> basedOns = new List<EntityKey>();

			// Vars:
			foreach (LayoutDefinitionVariableNode varDefinition in layoutElements.GetChildrenByType<LayoutDefinitionVariableNode>())
			{
				// True when no LayoutVariableNode child has an InternalName equal to the
				// definition's name, ignoring case. With no children at all, All returns true, so
				// the variable is created.
				if (this.Children.All(v => ((v is LayoutVariableNode) && v.InternalName != null && (v.InternalName.Equals(varDefinition.InternalName, StringComparison.OrdinalIgnoreCase))) == false))
				{
					LayoutVariableNode newVar = new LayoutVariableNode(this, this.FormDesignerPart);
					newVar.LayoutSlotName = varDefinition.InternalName;
					newVar.Source = GetLayoutVariableSourceFromDataSource();
					newVar.InferPropertiesFromDatasource(pkAtts, datt, iatt, candidateAttributes, varDefinition);

					if (newVar.BasedOn != null)
					{
						basedOns.Add(newVar.BasedOn.ObjKey);
					}

					AddNewChild(newVar);
				}
			}

			// PK:
			foreach (LayoutVariableNode existingVar in GetChildrenByType<LayoutVariableNode>())
			{
				if (existingVar.BasedOn != null)
				{
					basedOns.Add(existingVar.BasedOn.ObjKey);
				}
			}

			// Example: with primary keys A and B and an existing variable based on A, only a
			// variable for B is added, marked as SelectedKey.
			foreach (var patt in pkAtts.Where(v => !basedOns.Contains(v.BasedOn.EntityKey)))
			{
				LayoutVariableNode newVar = new LayoutVariableNode(this, this.FormDesignerPart);
				newVar.Source = GetLayoutVariableSourceFromDataSource();
				newVar.BasedOn = patt.BasedOn;
				newVar.Attribute = new KBObjectReference(patt.BasedOn.ObjKey);
				newVar.SelectedKey = true;

				AddNewChild(newVar);
			}
		}


		/// <summary>
		/// Maps the resolved source kind to the kind of child node to create; when no source is
		/// selected, DefaultSource decides.
		/// </summary>
		DynamicLayoutVariableSourceEnum GetLayoutVariableSourceFromDataSource()
		{
			DynamicLayoutVariableSourceEnum sourceValue;
			switch (this.GetSelectedSourceFromParent())
			{
				case Datasource_Enum.DataProviderObject:
				case Datasource_Enum.TransactionObject:
					sourceValue = DynamicLayoutVariableSourceEnum.Attribute;
					break;
				case Datasource_Enum.StructuredDataType:
					sourceValue = DynamicLayoutVariableSourceEnum.SDT;
					break;
				default:
					sourceValue = DefaultSource;
					break;
			}
			return sourceValue;
		}

		/// <summary>
		/// Delegates entirely to GetDetailAbstractWebForm with the same web form part.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			return GetDetailAbstractWebForm(webFormPart);
		}
	}
}
