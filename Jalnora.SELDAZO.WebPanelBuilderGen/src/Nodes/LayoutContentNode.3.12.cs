/*
 * Builds and maintains the child nodes of a layout-content designer node from a layout definition
 * template, and produces its grid web form. The content is based on a KB object. It resolves that
 * object from the parent grid's transaction, data provider or SDT, or, outside a grid, from the
 * node's own BaseTrn, DataProvider or BasedOnSDT. The template's attribute, action and variable
 * slots become AttributesNode, ActionsNode and LayoutVariableNode children. The resolved data
 * source picks whether each new entry is an attribute, variable or SDT node.
 * RemoveInvalidVariableNodes drops variable children whose slot no longer appears in the template.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Udm.Framework;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("InvisibleControlsSection", ControlType_Enum.Grid, ControlVisibilityType_Enum.Hidden, "{InternalName}_InvisibleControlsSection", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Hidden, "{InternalName}_SDT", true)]
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
	internal partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{
		/// <summary>
		/// Returns early without adding anything when no base object resolves. Otherwise it adds,
		/// for each attributes slot, an AttributesNode tagged with the slot name and fills it with
		/// one node per selected candidate attribute.
		/// </summary>
		private void UpdateAttributesSectionsInLayout(Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionUIElementsNode layoutElements)
		{
			List<AbstractAttribute> candidateAttributes = null;
			KBObject baseKBObjectFromParent = GetBaseKBObjectFromParent();
			if (baseKBObjectFromParent == null)
			{
				return;
			}
			// The resolved object is read through IStructureInference to get the candidate
			// attributes that every attributes slot filters.
			candidateAttributes = ((IStructureInference)baseKBObjectFromParent).GetCandidateAttributes();
			foreach (Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionAttributesNode item in layoutElements.GetChildrenByType<Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionAttributesNode>())
			{
				AttributesNode attributesNode = new AttributesNode(this, base.FormDesignerPart);
				attributesNode.LayoutSlotName = item.Name;
				base.AddNewChild(attributesNode);
				IEnumerable<AbstractAttribute> enumerable = ExtractAttributesToInclude(candidateAttributes, item);
				// Computed again for each slot, but it depends only on the parent and the node's
				// own sources, so every attribute in the loop gets the same kind of node.
				DynamicLayoutVariableSourceEnum layoutVariableSourceFromDataSource = GetLayoutVariableSourceFromDataSource();
				foreach (AbstractAttribute item2 in enumerable)
				{
					VariableNode variableNode = null;
					// A source value outside these three cases adds no node for the attribute.
					switch (layoutVariableSourceFromDataSource)
					{
						case DynamicLayoutVariableSourceEnum.Attribute:
							{
								AttributeNode attributeNode = new AttributeNode(attributesNode, base.FormDesignerPart);
								// Attribute and Variable nodes get new references built from the
								// ObjKey, while the SDT case below reuses the attribute's BasedOn
								// reference itself.
								attributeNode.Attribute = new KBObjectReference(item2.BasedOn.ObjKey);
								attributeNode.InternalName = item2.Name;
								variableNode = attributeNode;
								attributesNode.AddNewChild(variableNode);
								// Goes straight to the next attribute once the node has been added
								// to the slot's group.
								continue;
							}
						case DynamicLayoutVariableSourceEnum.Variable:
							{
								VariableNode variableNode2 = new VariableNode(attributesNode, base.FormDesignerPart);
								variableNode2.BasedOn = new BasedOnReference(item2.BasedOn.ObjKey);
								variableNode2.InternalName = item2.Name;
								variableNode = variableNode2;
								attributesNode.AddNewChild(variableNode);
								continue;
							}
						case DynamicLayoutVariableSourceEnum.SDT:
							{
								SDTVariableNode sDTVariableNode = new SDTVariableNode(attributesNode, base.FormDesignerPart);
								sDTVariableNode.BasedOn = item2.BasedOn;
								sDTVariableNode.InternalName = item2.Name;
								variableNode = sDTVariableNode;
								attributesNode.AddNewChild(variableNode);
								continue;
							}
					}
				}
			}
		}

		/// <summary>
		/// Adds one ActionsNode per actions slot in the template, using the slot name as both its
		/// internal name and its slot name.
		/// </summary>
		private void UpdateActionsSectionsInLayout(Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionUIElementsNode layoutElements)
		{
			foreach (Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionActionsNode item in layoutElements.GetChildrenByType<Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionActionsNode>())
			{
				ActionsNode child = new ActionsNode(this, base.FormDesignerPart);
				child.InternalName = item.Name;
				child.LayoutSlotName = item.Name;
				base.AddNewChild(child);
			}
		}

		/// <summary>
		/// Picks which candidates fill an attributes slot, based on the slot's
		/// AttributeImportInference setting. All returns the whole list. Unused returns it without
		/// the attributes a LayoutVariableNode child already references. Any other value returns an
		/// empty sequence.
		/// </summary>
		private IEnumerable<AbstractAttribute> ExtractAttributesToInclude(List<AbstractAttribute> candidateAtts, Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionAttributesNode attsNodes)
		{
			switch (attsNodes.AttributeImportInference)
			{
				case Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.AttributeImportInferenceEnum.All:
					return candidateAtts;
				case Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.AttributeImportInferenceEnum.Unused:
					{
						BaseCollection<EntityKey> usedAttsKeys = new BaseCollection<EntityKey>();
						// A child counts as using an attribute through its Attribute reference or
						// through a BasedOn reference of type Attribute, so one child can add two
						// keys.
						foreach (LayoutVariableNode childrenByType in GetChildrenByType<LayoutVariableNode>())
						{
							if (childrenByType.Attribute != null)
							{
								usedAttsKeys.Add(childrenByType.Attribute.EntityKey);
							}
							if (childrenByType.BasedOn != null && childrenByType.BasedOn.BasedOn == BasedOnType.Attribute)
							{
								usedAttsKeys.Add(childrenByType.BasedOn.ObjKey);
							}
						}
						// Example: candidates A, B and C, with one child whose Attribute is B,
						// leave A and C. The filter runs lazily when the caller enumerates it,
						// after usedAttsKeys is complete.
						IEnumerable<AbstractAttribute> enumerable = candidateAtts.Where((AbstractAttribute att) => !usedAttsKeys.Any((EntityKey att_key) => att_key == att.Entity.Key));
						return enumerable;
					}
				default:
					return Enumerable.Empty<AbstractAttribute>();
			}
		}

		/// <summary>
		/// Inside a grid only the grid's sources count, checked as transaction, then data provider,
		/// then SDT. A grid with none of them gives null even if this node has its own sources set.
		/// </summary>
		private KBObject GetBaseKBObjectFromParent()
		{
			if (base.Parent is BaseGridNode)
			{
				BaseGridNode baseGridNode = base.Parent as BaseGridNode;
				if (baseGridNode.AssociatedTransaction != null)
				{
					// The reference is resolved through the designer part's data provider, here
					// and in each branch below.
					return baseGridNode.AssociatedTransaction.ReferencedKBObject(base.FormDesignerPart.DataProvider);
				}
				if (baseGridNode.DataProvider != null)
				{
					return baseGridNode.DataProvider.ReferencedKBObject(base.FormDesignerPart.DataProvider);
				}
				if (baseGridNode.BasedOnSDT != null)
				{
					return baseGridNode.BasedOnSDT.ReferencedKBObject(base.FormDesignerPart.DataProvider);
				}
				return null;
			}
			if (BaseTrn != null)
			{
				return BaseTrn.ReferencedKBObject(base.FormDesignerPart.DataProvider);
			}
			if (DataProvider != null)
			{
				return DataProvider.ReferencedKBObject(base.FormDesignerPart.DataProvider);
			}
			if (BasedOnSDT != null)
			{
				return BasedOnSDT.ReferencedKBObject(base.FormDesignerPart.DataProvider);
			}
			return null;
		}

		/// <summary>
		/// Mirrors the precedence of GetBaseKBObjectFromParent but returns the kind of source
		/// found. It falls back to Transaction where that method returns null. Example: a grid with
		/// no transaction and a data provider gives DataProvider, and its SDT is not looked at.
		/// </summary>
		private Datasource_Enum GetSelectedSourceFromParent()
		{
			if (base.Parent is BaseGridNode baseGridNode)
			{
				if (baseGridNode.AssociatedTransaction != null)
				{
					return Datasource_Enum.Transaction;
				}
				if (baseGridNode.DataProvider != null)
				{
					return Datasource_Enum.DataProvider;
				}
				if (baseGridNode.BasedOnSDT != null)
				{
					return Datasource_Enum.Structure;
				}
				return Datasource_Enum.Transaction;
			}
			if (BaseTrn != null)
			{
				return Datasource_Enum.Transaction;
			}
			if (DataProvider != null)
			{
				return Datasource_Enum.DataProvider;
			}
			if (BasedOnSDT != null)
			{
				return Datasource_Enum.Structure;
			}
			return Datasource_Enum.Transaction;
		}

		/// <summary>
		/// Removes LayoutVariableNode children whose non-empty slot name matches no variable slot's
		/// InternalName in the template. Children with an empty slot name, such as the key nodes
		/// added by UpdateVariableContents, are always kept.
		/// </summary>
		private void RemoveInvalidVariableNodes(Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> children = new List<BaseDesignerNode>();
			IEnumerable<Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionVariableNode> enumerable = from v in layoutElements.Children.Where((BaseDesignerNode v) => v is Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionVariableNode)
			                                                                                                select v as Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionVariableNode;
			// Matches are collected first and removed in one RemoveAll call after the loop.
			foreach (LayoutVariableNode childrenByType in GetChildrenByType<LayoutVariableNode>())
			{
				if (!string.IsNullOrEmpty(childrenByType.LayoutSlotName) && !enumerable.Any((Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionVariableNode v) => v.InternalName == childrenByType.LayoutSlotName))
				{
					children.Add(childrenByType);
				}
			}
			((BaseCollection<BaseDesignerNode>)Children).RemoveAll(children);
		}

		/// <summary>
		/// Adds a LayoutVariableNode for each template variable slot not yet claimed by a child. It
		/// then adds one slotless node for each key attribute accepted by IncludeKeyAttribute.
		/// </summary>
		private void UpdateVariableContents(List<AbstractAttribute> candidateAttributes, Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionUIElementsNode layoutElements, List<AbstractAttribute> pkAtts, AbstractAttribute datt, AbstractAttribute iatt)
		{
			List<EntityKey> list = new List<EntityKey>();
			foreach (Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionVariableNode varDefinition in layoutElements.GetChildrenByType<Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionVariableNode>())
			{
				// A slot is only filled when no child already claims it, so running this again
				// over the same template adds nothing twice. Children that are not
				// LayoutVariableNode never claim a slot.
				if (Children.All((BaseDesignerNode lvn) => (lvn as LayoutVariableNode)?.LayoutSlotName != varDefinition.InternalName))
				{
					LayoutVariableNode layoutVariableNode = new LayoutVariableNode(this, base.FormDesignerPart);
					layoutVariableNode.LayoutSlotName = varDefinition.InternalName;
					// The source is set before inference, since InferPropertiesFromDatasource
					// works on a node that already carries it.
					layoutVariableNode.Source = GetLayoutVariableSourceFromDataSource();
					layoutVariableNode.InferPropertiesFromDatasource(pkAtts, datt, iatt, candidateAttributes, varDefinition);
					if (layoutVariableNode.BasedOn != null)
					{
						list.Add(layoutVariableNode.BasedOn.ObjKey);
					}
					AddNewChild(layoutVariableNode);
				}
			}
			// These key nodes get no slot name and are marked SelectedKey.
			foreach (AbstractAttribute item in pkAtts.Where(IncludeKeyAttribute))
			{
				LayoutVariableNode layoutVariableNode2 = new LayoutVariableNode(this, base.FormDesignerPart);
				layoutVariableNode2.Source = GetLayoutVariableSourceFromDataSource();
				layoutVariableNode2.BasedOn = item.BasedOn;
				layoutVariableNode2.Attribute = new KBObjectReference(item.BasedOn.ObjKey);
				layoutVariableNode2.SelectedKey = true;
				AddNewChild(layoutVariableNode2);
			}
		}

		/// <summary>
		/// Maps the data source to the kind of node created. DataProvider and None give Variable,
		/// Structure gives SDT, and Transaction or any other value gives DefaultSource. Outside a
		/// grid with no source set, the fallback Transaction yields DefaultSource.
		/// </summary>
		private DynamicLayoutVariableSourceEnum GetLayoutVariableSourceFromDataSource()
		{
			DynamicLayoutVariableSourceEnum result = DefaultSource;
			switch (GetSelectedSourceFromParent())
			{
				case Datasource_Enum.DataProvider:
				case Datasource_Enum.None:
					return DynamicLayoutVariableSourceEnum.Variable;
				case Datasource_Enum.Transaction:
					return DefaultSource;
				case Datasource_Enum.Structure:
					result = DynamicLayoutVariableSourceEnum.SDT;
					break;
			}
			return result;
		}

		/// <summary>
		/// The detail web form is produced entirely by GetDetailAbstractWebForm.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			return GetDetailAbstractWebForm(webFormPart);
		}

		/// <summary>
		/// Loads the template web panel referenced by DynamicLayout and delegates the grid web form
		/// to its designer root, which is read as a LayoutDefinitionRootNode. Parent must be a
		/// BaseGridNode, because its grid type and SDT settings are read directly.
		/// </summary>
		public string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionRootNode layoutDefinitionRootNode = (Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionRootNode)((WebPanel)DynamicLayout.ReferencedKBObject(base.FormDesignerPart.DataProvider)).Parts.Get<FormDesignerPart>().RootNode;
			BaseGridNode baseGridNode = Parent as BaseGridNode;
			string structure = null;
			// The SDT structure name is passed only for SDT grids; other grid types pass null.
			if (baseGridNode.GridType == BaseGridNode.GridType_Enum.SDTGrid)
			{
				structure = baseGridNode.SDTTypeGrid;
			}
			bool sdtIsCollection = baseGridNode.SDTIsCollection;
			WebFormNode webFormNode = base.FormDesignerPart.RootNode as WebFormNode;
			// The map is built from the template root and handed to it, so the template's method
			// names can be transformed in the generated form.
			Dictionary<string, string> methodNameTransformationMap = GetMethodNameTransformationMap(layoutDefinitionRootNode);
			return layoutDefinitionRootNode.GetGridAbstractWebForm(this, webFormNode, orders, conditions, maxRows, structure, sdtIsCollection, methodNameTransformationMap);
		}
	}
}
