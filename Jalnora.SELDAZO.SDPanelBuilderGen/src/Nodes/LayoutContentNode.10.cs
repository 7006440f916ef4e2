/*
 * Embeds a reusable SD panel layout, referenced by DynamicLayout, into a panel or grid and keeps
 * this node's children in step with the slots that layout defines. When the layout reference is
 * validated, OnDynamicLayoutChanged creates children for new variable, action, text block,
 * attributes and actions slots, drops those whose slot is gone, and reorders them to match the
 * layout. At generation, GetLayout or GetGridLayout loads the layout panel's XML, picks the user
 * region for the requested platform and orientation, and lets each content child rewrite its slot.
 * Control, variable and event names are then renamed through maps built by
 * GetControlsAndVariablesTransformationMap. GetMethod and GetStandardMethodSource pass event code
 * from the layout through the same maps, rebuilt on every call from the current children and
 * layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Architecture.Common.Collections;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Attributes;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System.Xml;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Properties;
using LanviRa.Resources;
using Layout = Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Packages.Patterns;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ManagesChildrenSet = true, CaptionProperties = "DynamicLayout")]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Local, "{InternalName}_SDT", true)]
	internal class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, INodeUIValidator, IDynamicVariablesGenerator, INodeIsVisibleProperty, ISDLayoutGenerator, ICanDeleteChildNode
	{
		/// <summary>
		/// Caption shown in the designer, such as "Content (CardLayout)" when a layout panel is
		/// referenced; otherwise it falls back to the node's internal name.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (this.DynamicLayout != null)
				{
					// Tricki, if LayoutRoot is changed by the user, the node still contains the reference to the old model. We must then resolve it against the current model.
					return "Content (" + this.DynamicLayout.GetName(FormDesignerPart.Model) + ")";
				}
				else
				{
					return this.InternalName;
				}
			}
		}

		/// <summary>
		/// SD panel whose layout definition this node instantiates. Most generation and mapping
		/// methods below dereference it without a null check, so they require it to be set;
		/// Validate runs the child sync whenever a new reference is assigned.
		/// </summary>
		[BaseDesignerNodeUIValidator]
		[KBObjectReferenceSettings(typeof(SDPanel), DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.Composition)]
		[NodePropertyDefinition]
		public KBObjectReference DynamicLayout
		{
			get { return this.GetPropertyValue<KBObjectReference>("DynamicLayout"); }
			set { this.SetPropertyValue("DynamicLayout", value); }
		}

		/// <summary>
		/// Always hidden by IsVisibleProperty. It is only read when the data source is a
		/// Transaction or there is no base object, and it is then used as the source for new
		/// variables and attributes.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		public DynamicLayoutVariableSourceEnum DefaultSource
		{
			get { return this.GetPropertyValue<DynamicLayoutVariableSourceEnum>("DefaultSource"); }
			set { this.SetPropertyValue("DefaultSource", value); }
		}

		/// <summary>
		/// BaseTrn, DataProvider and BasedOnSDT are only consulted when the parent is not a
		/// BaseGridNode. GetBaseKBObjectFromParent tries them in that order, so the first one set
		/// wins.
		/// </summary>
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Transaction))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public KBObjectReference BaseTrn
		{
			get { return this.GetPropertyValue<KBObjectReference>("BaseTrn"); }
			set { this.SetPropertyValue("BaseTrn", value); }
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(DataProvider))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public KBObjectReference DataProvider
		{
			get { return this.GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { this.SetPropertyValue("DataProvider", value); }
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(SDT))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public KBObjectReference BasedOnSDT
		{
			get { return this.GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
			set { this.SetPropertyValue("BasedOnSDT", value); }
		}

		/// <summary>
		/// Hides the three data-source references inside a LayoutGridNode, where the grid's own
		/// references are used instead, and always hides DefaultSource. Every other property is
		/// shown.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "BasedOnSDT" || propertyName == "DataProvider" || propertyName == "BaseTrn")
				return !(this.Parent is LayoutGridNode);
			else if (propertyName == "DefaultSource")
				return false;
			else
				return true;
		}

		/// <summary>
		/// Public entry point that re-syncs the children against the currently stored layout
		/// reference.
		/// </summary>
		public void OnDynamicLayoutChanged()
		{
			this.OnDynamicLayoutChanged(this.DynamicLayout);
		}

		/// <summary>
		/// Sync order matters. Variables, actions, text blocks and sections are created or pruned
		/// first, and reordering runs last so that every node created here is placed in layout
		/// order. The cast assumes the referenced panel's designer root is a
		/// LayoutDefinitionRootNode.
		/// </summary>
		private void OnDynamicLayoutChanged(KBObjectReference layoutRef)
		{
			LayoutDefinitionUIElementsNode layoutElements = ((LayoutDefinitionRootNode)layoutRef.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement).GetChildByType<LayoutDefinitionUIElementsNode>();

			this.UpdateVariableSlotsInLayout(layoutElements);
			this.UpdateActionSlotsInLayout(layoutElements);

			this.UpdateTextblockSlotsInLayout(layoutElements);

			this.UpdateAttributesSectionsInLayout(layoutElements);
			this.UpdateActionsSectionsInLayout(layoutElements);

			this.ReorderContentNodes(layoutElements);
		}

		/// <summary>
		/// Rebuilds the ordering of slot-bound children so it follows the order of the layout
		/// definition's children. For example, if the definitions are [Title, Image] and the
		/// children are [ImageNode, TitleNode], the result is [TitleNode, ImageNode]. Children that
		/// do not implement IDynamicLayoutContentNode are left where they are, ahead of the
		/// re-added nodes.
		/// </summary>
		private void ReorderContentNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> nodesToRemove = new List<BaseDesignerNode>();
			foreach (BaseDesignerNode node in this.Children)
			{
				if (node is IDynamicLayoutContentNode)
				{
					nodesToRemove.Add(node);
				}
			}
			this.Children.RemoveAll(nodesToRemove);

			// Each definition is matched to a removed node by comparing its InternalName with the
			// node's LayoutSlotName. A removed node whose slot matches no definition is not added
			// back.
			foreach (BaseDesignerNode layoutDefinitionNode in layoutElements.Children)
			{
				this.Children.Add(nodesToRemove.FirstOrDefault(n => layoutDefinitionNode.InternalName == ((IDynamicLayoutContentNode)n).LayoutSlotName));
			}
		}

		/// <summary>
		/// Candidate attributes come from the base object's structure inference. With no base
		/// object the list stays empty and pkAtt, datt and iatt stay null, so new variables infer
		/// their properties from the slot definition alone.
		/// </summary>
		private void UpdateVariableSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<AbstractAttribute> candidateAtts = new List<AbstractAttribute>();
			AbstractAttribute pkAtt = null, datt = null, iatt = null;
			KBObject baseObject = this.GetBaseKBObjectFromParent();
			if (baseObject != null)
			{
				candidateAtts = baseObject.GetStructureInference().GetCandidateAttributes();
				if (candidateAtts != null && candidateAtts.Count > 0)
					GetSignificantAttributes(candidateAtts, out pkAtt, out datt, out iatt);
			}
			this.UpdateVariableContents(candidateAtts, layoutElements, pkAtt, datt, iatt);
			this.RemoveInvalidVariableNodes(layoutElements);
		}

		private void UpdateActionSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			// Adds a LayoutActionNode for every action definition that has no child with the same
			// slot name. Existing action nodes keep their current properties; only new ones are
			// initialised from the definition.
			foreach (LayoutDefinitionActionNode actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionActionNode>())
			{
				// All(...) is true when no existing LayoutActionNode is bound to this slot.
				// Non-action children always satisfy the predicate.
				if (this.Children.All(tv => !(tv is LayoutActionNode) || ((LayoutActionNode)tv).LayoutSlotName != actionDefinition.InternalName))
				{
					LayoutActionNode layoutAction = new LayoutActionNode(this, this.FormDesignerPart);
					layoutAction.LayoutSlotName = actionDefinition.InternalName;
					layoutAction.InferPropertiesFromLayout(actionDefinition);
					this.AddNewChild(layoutAction);
				}
			}

			// Second pass removes action nodes whose slot name no longer appears among the
			// layout's action definitions, for example after the slot was renamed or deleted in
			// the layout.
			List<BaseDesignerNode> toRemove = new List<BaseDesignerNode>();
			var actionDefinitions = layoutElements.Children.OfType<LayoutDefinitionActionNode>();
			foreach (LayoutActionNode action in this.GetChildrenByType<LayoutActionNode>())
			{
				if (actionDefinitions.Where(a1 => a1.InternalName == action.LayoutSlotName).IsEmpty())
					toRemove.Add(action);
			}
			this.Children.RemoveAll(toRemove);
		}

		private void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			// Same create-then-prune pattern as for actions. A new text block takes the slot name
			// both as its binding and as its candidate internal name.
			foreach (LayoutDefinitionTextblockNode txtDef in layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>())
			{
				if (this.Children.All(tv => !(tv is TextBlockNode) || ((TextBlockNode)tv).LayoutSlotName != txtDef.InternalName))
				{
					var txt = new TextBlockNode(this, this.FormDesignerPart);
					txt.LayoutSlotName = txtDef.InternalName;
					txt.CandidateInternalName = txtDef.InternalName;
					this.AddNewChild(txt);
				}
			}

			List<BaseDesignerNode> toRemove = new List<BaseDesignerNode>();
			var textBlockDefinitions = layoutElements.Children.OfType<LayoutDefinitionTextblockNode>();
			foreach (TextBlockNode txt in this.GetChildrenByType<TextBlockNode>())
			{
				if (textBlockDefinitions.Where(v => v.InternalName == txt.LayoutSlotName).IsEmpty())
					toRemove.Add(txt);
			}
			this.Children.RemoveAll(toRemove);
		}

		private void UpdateAttributesSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			// A new AttributesNode is added for each attributes definition on every sync, without
			// checking for an existing node bound to the same slot. It is then filled with one
			// child per attribute chosen by ExtractAttributesToInclude.
			foreach (LayoutDefinitionAttributesNode attsNodes in layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>())
			{
				AttributesNode attsNode = new AttributesNode(this, this.FormDesignerPart);
				attsNode.CandidateInternalName = attsNodes.InternalName;
				attsNode.LayoutSlotName = attsNodes.InternalName;
				this.AddNewChild(attsNode);
				// The base object and its candidate attributes are re-read for each definition, so
				// every section starts from the same candidate list.
				KBObject itemsBaseKBObject = this.GetBaseKBObjectFromParent();
				if (itemsBaseKBObject != null)
				{
					List<AbstractAttribute> candidateAtts = itemsBaseKBObject.GetStructureInference().GetCandidateAttributes();
					foreach (var attr in this.ExtractAttributesToInclude(candidateAtts, attsNodes))
					{
						// The child type follows the resolved source: Variable gives a
						// VariableNode based on the attribute, Attribute gives an AttributeNode,
						// and SDT gives an SDTVariableNode bound to the field of the same name.
						// Other enum values add nothing.
						switch (this.GetLayoutVariableSourceFromDataSource())
						{
							case DynamicLayoutVariableSourceEnum.Variable:
								{
									VariableNode attrVariable = new VariableNode(attsNode, this.FormDesignerPart);
									attrVariable.CandidateInternalName = attr.CandidateInternalName;
									attrVariable.BasedOn = new BasedOnReference(attr.BasedOn.ObjKey);
									attrVariable.Visible = attr.VisibleDefault;
									attsNode.AddNewChild(attrVariable);
									break;
								}
							case DynamicLayoutVariableSourceEnum.Attribute:
								{
									AttributeNode attrNode = new AttributeNode(attsNode, this.FormDesignerPart);
									attrNode.CandidateInternalName = attr.CandidateInternalName;
									attrNode.Attribute = new KBObjectReference(attr.BasedOn.ObjKey);
									attrNode.Visible = attr.VisibleDefault;
									attsNode.AddNewChild(attrNode);
									break;
								}
							case DynamicLayoutVariableSourceEnum.SDT:
								{
									SDTVariableNode sdtNode = new SDTVariableNode(attsNode, this.FormDesignerPart);
									sdtNode.CandidateInternalName = attr.CandidateInternalName;
									sdtNode.Field = attr.Name;
									sdtNode.Visible = attr.VisibleDefault;
									attsNode.AddNewChild(sdtNode);
									break;
								}
						}
					}
				}
			}

			this.RemoveInvalidAttributesNodes(layoutElements);
		}

		/// <summary>
		/// Removes AttributesNode children whose slot name no longer matches any attributes
		/// definition in the layout.
		/// </summary>
		private void RemoveInvalidAttributesNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> toRemove = new List<BaseDesignerNode>();
			var attributesDefinitions = layoutElements.Children.OfType<LayoutDefinitionAttributesNode>();

			foreach (AttributesNode attrNodes in this.GetChildrenByType<AttributesNode>())
			{
				if (attributesDefinitions.Where(v => v.InternalName == attrNodes.LayoutSlotName).IsEmpty())
					toRemove.Add(attrNodes);
			}
			this.Children.RemoveAll(toRemove);
		}

		private void UpdateActionsSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			// Adds one ActionsNode per actions definition, named and bound after the definition.
			// No pruning step exists for these nodes.
			foreach (LayoutDefinitionActionsNode actNodes in layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>())
			{
				ActionsNode actionNode = new ActionsNode(this, this.FormDesignerPart);
				actionNode.CandidateInternalName = actNodes.InternalName;
				actionNode.LayoutSlotName = actNodes.InternalName;
				this.AddNewChild(actionNode);
			}
		}

		/// <summary>
		/// Chooses which candidate attributes a section gets from the definition's
		/// AttributeImportInference: All returns every candidate, Unused drops those already bound
		/// by this node's LayoutVariableNode children, and None or any other value returns nothing.
		/// </summary>
		private IEnumerable<AbstractAttribute> ExtractAttributesToInclude(List<AbstractAttribute> candidateAtts, LayoutDefinitionAttributesNode attsNodes)
		{
			IEnumerable<AbstractAttribute> attsToInclude;
			AttributeImportInferenceEnum importInference = attsNodes.AttributeImportInference;
			switch (importInference)
			{
				case AttributeImportInferenceEnum.All:
					attsToInclude = candidateAtts;
					break;
				case AttributeImportInferenceEnum.Unused:
					// Get the attributes that are already in use in the Attributes Node in order to extract them
					ICollection<EntityKey> usedAttsKeys = new BaseCollection<EntityKey>();
					// A variable counts as using an attribute either directly through Attribute or
					// through a BasedOn reference of type Attribute. For example, if the
					// candidates are CustomerId, CustomerName and CustomerPhoto and one slot
					// variable is based on CustomerName, Unused yields CustomerId and
					// CustomerPhoto.
					foreach (LayoutVariableNode usedAtt in this.GetChildrenByType<LayoutVariableNode>())
					{
						if (usedAtt.Attribute != null)
						{
							usedAttsKeys.Add(usedAtt.Attribute.EntityKey);
						}
						if (usedAtt.BasedOn != null && usedAtt.BasedOn.BasedOn == BasedOnType.Attribute)
						{
							usedAttsKeys.Add(usedAtt.BasedOn.ObjKey);
						}
					}

					// The Where query is deferred. It is evaluated when the caller enumerates it,
					// using the keys collected above.
					attsToInclude = candidateAtts.Where<AbstractAttribute>(att => !usedAttsKeys.Contains(att.BasedOn.ObjKey));
					break;
				case AttributeImportInferenceEnum.None:
				default:
					attsToInclude = System.Linq.Enumerable.Empty<AbstractAttribute>();
					break;
			}
			return attsToInclude;
		}

		/// <summary>
		/// Resolution is by priority. Inside a grid, the grid's BaseTrn, then DataProvider, then
		/// GridSDT is used, and this node's own references are ignored even if they are set.
		/// Outside a grid, this node's BaseTrn, DataProvider and BasedOnSDT are tried in that
		/// order. The result is null when nothing is set.
		/// </summary>
		public KBObject GetBaseKBObjectFromParent()
		{
			BaseGridNode grid = this.Parent as BaseGridNode;

			if (grid != null)
			{
				if (grid.BaseTrn != null)
					return grid.BaseTrn.GetKBObject(FormDesignerPart.Model);

				if (grid.DataProvider != null)
					return grid.DataProvider.GetKBObject(FormDesignerPart.Model);

				if (grid.GridSDT != null)
					return grid.GridSDT.GetKBObject(FormDesignerPart.Model);

				return null;
			}

			if (this.BaseTrn != null)
				return this.BaseTrn.GetKBObject(FormDesignerPart.Model);

			if (this.DataProvider != null)
				return this.DataProvider.GetKBObject(FormDesignerPart.Model);

			if (this.BasedOnSDT != null)
				return this.BasedOnSDT.GetKBObject(FormDesignerPart.Model);

			return null;
		}

		/// <summary>
		/// Classifies the base object. A missing base object is treated as a Transaction, and any
		/// other object type raises SDPanelDesignerException naming the object.
		/// </summary>
		private Datasource_Enum GetSelectedSource()
		{
			KBObject baseObject = this.GetBaseKBObjectFromParent();
			if (baseObject is Transaction || baseObject == null)
				return Datasource_Enum.Transaction;
			else if (baseObject is DataProvider)
				return Datasource_Enum.DataProvider;
			else if (baseObject is SDT)
				return Datasource_Enum.SDT;
			else if (baseObject is Procedure)
				return Datasource_Enum.Procedure;
			else
				throw new SDPanelDesignerException(string.Format(Messages.ObjectIsNotValidSourceForLayoutBasedRegion, baseObject.Name));
		}

		// Removes the variable child nodes that are not present in the layout
		private void RemoveInvalidVariableNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			// Slot definitions are read once here. The check below treats a variable node as valid
			// only if some definition's InternalName equals its LayoutSlotName.
			var layoutVariableDefinitions = from n in layoutElements.GetChildrenByType<LayoutDefinitionVariableNode>() select n;

			var toRemove = new List<BaseDesignerNode>();
			foreach (var var in this.GetChildrenByType<LayoutVariableNode>())
			{
				if (layoutVariableDefinitions.Any(v => v.InternalName == var.LayoutSlotName))
					continue;
				toRemove.Add(var);
			}
			this.Children.RemoveAll(toRemove);
		}

		private void UpdateVariableContents(List<AbstractAttribute> candidateAttributes, LayoutDefinitionUIElementsNode layoutElements, AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt)
		{
			foreach (LayoutDefinitionVariableNode varDefinition in layoutElements.GetChildrenByType<LayoutDefinitionVariableNode>())
			{
				// Only slots with no existing LayoutVariableNode get a new node, so user edits on
				// existing variable nodes survive a re-sync.
				if (this.Children.All(tv => !(tv is LayoutVariableNode) || ((LayoutVariableNode)tv).LayoutSlotName != varDefinition.InternalName))
				{
					LayoutVariableNode newVar = new LayoutVariableNode(this, this.FormDesignerPart);
					newVar.LayoutSlotName = varDefinition.InternalName;
					// The source must be set before InferPropertiesFromDatasource runs, so the
					// inference sees how the variable will be bound.
					newVar.Source = this.GetLayoutVariableSourceFromDataSource();
					newVar.InferPropertiesFromDatasource(pkAtt, datt, iatt, candidateAttributes, varDefinition);
					base.AddNewChild(newVar);
				}
			}
		}

		/// <summary>
		/// Maps the data source to a variable source: Procedure or DataProvider gives Variable, SDT
		/// gives SDT, and Transaction, which also covers no base object, gives DefaultSource. For
		/// example, a grid based on a data provider always yields Variable regardless of
		/// DefaultSource.
		/// </summary>
		private DynamicLayoutVariableSourceEnum GetLayoutVariableSourceFromDataSource()
		{
			DynamicLayoutVariableSourceEnum source = this.DefaultSource;
			switch (this.GetSelectedSource())
			{
				case Datasource_Enum.Procedure:
				case Datasource_Enum.DataProvider:
					source = DynamicLayoutVariableSourceEnum.Variable;
					break;
				case Datasource_Enum.Transaction:
					source = this.DefaultSource;
					break;
				case Datasource_Enum.SDT:
					source = DynamicLayoutVariableSourceEnum.SDT;
					break;
			}
			return source;
		}

		/// <summary>
		/// The primary key is only chosen when exactly one candidate is a key, so a two-attribute
		/// composite key leaves pkAtt null. For description and image attributes, the last matching
		/// candidate in list order wins.
		/// </summary>
		private static void GetSignificantAttributes(List<AbstractAttribute> candidateAttributes, out AbstractAttribute pkAtt, out AbstractAttribute datt, out AbstractAttribute iatt)
		{
			pkAtt = null;
			datt = null;
			iatt = null;
			if (candidateAttributes.Count((AbstractAttribute att) => att.IsPrimaryKey) == 1)
				// If only one pk then assume it's the the pk.
				pkAtt = candidateAttributes.First((AbstractAttribute att) => att.IsPrimaryKey);
			foreach (AbstractAttribute att in candidateAttributes)
			{
				if (att.IsDescriptionAttribute)
					datt = att;
				if (att.IsImageAttribute)
					iatt = att;
			}
		}

		/// <summary>
		/// Builds the XML for a layout placed inside a grid. It selects the user region matching
		/// the target layout's platform and orientation, applies the grid-specific rewrites, and
		/// returns the region's outer XML.
		/// </summary>
		internal string GetGridLayout(Layout s, XmlNode layoutRoot)
		{
			// Extract the layout, and add the content
			// We use the grid slot name to locate where to insert the user content.
			KBObject panel = DynamicLayout.GetKBObject(this.FormDesignerPart.Model);
			LayoutDefinitionRootNode definitionRoot = (LayoutDefinitionRootNode)panel.Parts.Get<FormDesignerPart>().RootElement;
			XmlNode layoutNode = GetDynamicLayoutFormUserRegionRoot(panel, definitionRoot, layoutRoot);

			ApplyGridTransformations(layoutNode, definitionRoot, layoutRoot, s);
			return layoutNode.OuterXml;
		}

		/// <summary>
		/// Same extraction as GetGridLayout, but applies only the transformations that do not
		/// involve a grid.
		/// </summary>
		internal string GetDetailLayout(Layout s, XmlNode layoutRoot)
		{
			// Extract the layout, and add the content
			// We use the grid slot name to locate where to insert the user content.
			KBObject panel = DynamicLayout.GetKBObject(this.FormDesignerPart.Model);
			LayoutDefinitionRootNode definitionRoot = (LayoutDefinitionRootNode)panel.Parts.Get<FormDesignerPart>().RootElement;
			XmlNode layoutNode = GetDynamicLayoutFormUserRegionRoot(panel, definitionRoot, layoutRoot);
			ApplyDetailTransformations(layoutNode, definitionRoot, layoutRoot, s);
			return layoutNode.OuterXml;
		}

		/// <summary>
		/// Precondition: the parent must be a BaseGridNode, because grid is used below without a
		/// null check. The name maps are built before any XML is touched, and the namespace
		/// renaming runs last, after the children have rewritten their slots.
		/// </summary>
		public void ApplyGridTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, Layout s)
		{
			LayoutDefinitionUIElementsNode layoutNode = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
			var modifiedNodes = new List<XmlNode>();

			var controlNameMap = new Dictionary<string, string>();
			var variableNameMap = new Dictionary<string, string>();
			GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);

			// The grid is located with the XPath configured in the layout definition. When it is
			// not found, the error names both the layout panel and the expected grid control name.
			XmlNode gridNode = node.SelectSingleNode(rootNode.GridXpathSearchExpression);
			if (gridNode == null)
				throw new SDPanelDesignerException(string.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, this.DynamicLayout.GetName(this.FormDesignerPart.Model), rootNode.GetControlNameFromId("Grid")));

			BaseGridNode grid = this.Parent as BaseGridNode;

			// Height is only written when it differs from the string "100%", so a full-height grid
			// keeps whatever the layout already declares.
			if (grid.ScrollHeight != "100%")
				SDLayoutHelper.SetProperty(node, "height", grid.ScrollHeight);

			gridNode.Attributes["controlName"].Value = grid.GetControlNameFromId("Grid");

			if (grid.ShouldGenerateDefaultAction())
				SDLayoutHelper.SetProperty(gridNode, "defaultAction", grid.GetEventNameFromId("DefaultAction"));

			// We need to explicitly put collection="SDTGrid" only if the grid is configured
			// to use an SDT and is not a simple scrolling grid.
			if (grid.GridType == GridType_Enum.SDTGrid)
			{
				SDLayoutHelper.SetProperty(gridNode, "collection", grid.GetSDTCollection());
			}

			// Get custom properties and replace the variable names
			XmlNode customProperties = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];

			// Replaces every mapped variable name inside the custom properties string, one map
			// entry at a time.
			if (customProperties != null)
			{
				string properties = customProperties.Value;
				foreach (KeyValuePair<string, string> pair in variableNameMap)
				{
					properties = properties.Replace(pair.Key, pair.Value);
					// Custom properties may hold variable names in raw form or XML-escaped form.
					// Both are replaced, so "&Var" is also matched as "&amp;Var".
					properties = properties.Replace(pair.Key.Replace("&", "&amp;"), pair.Value.Replace("&", "&amp;"));
				}
				gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value = properties;
			}
			modifiedNodes.Add(gridNode);

			// Modified nodes collected here are passed along to the children's transformations.
			this.ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes, layoutRoot, s);
			this.ApplyChildrenTransformations(node, rootNode, layoutNode, modifiedNodes, layoutRoot, s);
			this.AddNamespaceToControlNamesAndEvents(node, rootNode, controlNameMap, variableNameMap);
		}

		public void ApplyDetailTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, Layout s)
		{
			var controlNameMap = new Dictionary<string, string>();
			var variableNameMap = new Dictionary<string, string>();
			GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);

			LayoutDefinitionUIElementsNode layoutNode = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
			var modifiedNodes = new List<XmlNode>();

			ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes, layoutRoot, s);
			ApplyChildrenTransformations(node, rootNode, layoutNode, modifiedNodes, layoutRoot, s);
			AddNamespaceToControlNamesAndEvents(node, rootNode, controlNameMap, variableNameMap);
		}

		/// <summary>
		/// Queries starting with "//" search the whole document that owns node, not only its
		/// subtree. Every element whose controlName equals a map key is renamed to the mapped
		/// value. Elements whose onClickEvent names a layout event are pointed at this node's event
		/// name for the same method.
		/// </summary>
		private void AddNamespaceToControlNamesAndEvents(XmlNode node, LayoutDefinitionRootNode rootNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			foreach (KeyValuePair<string, string> pair in controlNameMap)
			{
				foreach (XmlNode subNode in node.SelectNodes(String.Format("//*[@controlName=\"{0}\"]", pair.Key)))
				{
					SDLayoutHelper.SetProperty(subNode, "controlName", pair.Value);
				}
			}

			foreach (LayoutDefinitionEventNode methodNode in rootNode.GetLayoutDefinitionEventNodes())
			{
				foreach (XmlNode subNode in node.SelectNodes(String.Format("//*[@onClickEvent=\"{0}\"]", methodNode.GetLayoutEventName())))
				{
					SDLayoutHelper.SetProperty(subNode, "onClickEvent", this.GetEventNameFromId(methodNode.MethodName));
				}
			}
		}

		/// <summary>
		/// Rewrites data elements under node whose attribute is "&amp;Name" for an auxiliary
		/// variable, so they refer to this node's instance variable instead, and records each
		/// rewritten node.
		/// </summary>
		private void ApplyAuxiliarVariableTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, Layout s)
		{
			foreach (Variable auxVar in GetAuxiliarVariables(rootNode))
			{
				foreach (XmlNode subNode in node.SelectNodes(String.Format(".//data[@attribute=\"&{0}\"]", auxVar.Name)))
				{
					subNode.Attributes["attribute"].Value = "&" + this.GetVariableNameFromId(auxVar.Name);
					modifiedNodes.Add(subNode);
				}
			}
		}

		private void ApplyChildrenTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, Layout s)
		{
			// Each slot-bound child rewrites its own placeholder in the layout XML, in the current
			// child order.
			foreach (var child in from n in this.Children where n is IDynamicLayoutContentNode select n)
			{
				((IDynamicLayoutContentNode)child).ApplyTransformation(node, layoutNode, modifiedNodes, layoutRoot, s);
			}
		}

		/// <summary>
		/// Layouts for this interface are always produced with the non-grid transformations.
		/// </summary>
		public string GetLayout(Layout s, XmlNode layoutRoot)
		{
			return this.GetDetailLayout(s, layoutRoot);
		}

		// Return the map between User event names and Pattern event names
		public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutRootNode)
		{
			// Dictionary.Add throws if two entries produce the same layout event name. Only layout
			// methods whose InternalId also exists among the parent's method definitions are
			// mapped, to the parent's event name.
			Dictionary<string, string> eventsMap = new Dictionary<string, string>();

			// Events from the user design
			IDictionary<string, MethodDefAttribute> userMethodMap = this.Parent.GetMethodDefinitionDictionary();
			foreach (MethodDefAttribute genMethod in layoutRootNode.GetMethodDefinitionDictionary().Values)
			{
				if (userMethodMap.ContainsKey(genMethod.InternalId))
				{
					eventsMap.Add(layoutRootNode.GetEventNameFromId(genMethod.InternalId), this.Parent.GetEventNameFromId(genMethod.InternalId));
				}
			}

			// Events defined by ourselves
			foreach (MethodDefAttribute methodDef in this.GetDynamicMethods())
			{
				// Every dynamic method comes from a layout event node, so the lookup by InternalId
				// is expected to find one.
				LayoutDefinitionEventNode eventNode = layoutRootNode.GetLayoutDefinitionEventNode(methodDef.InternalId);
				eventsMap.Add(eventNode.GetEventNameFromId("Event"), this.GetEventNameFromId(methodDef.InternalId));
			}
			return eventsMap;
		}

		/// <summary>
		/// Fills both maps in priority order. The grid mapping goes first, then each slot-bound
		/// child's own entries, then auxiliary variables as "&amp;Name" to "&amp;" plus this node's
		/// variable name. Any other non-empty controlName in the layout that is not yet mapped gets
		/// a prefix, for example "Button1" becomes "Content1_Button1" when the owner's InternalName
		/// is "Content1".
		/// </summary>
		public void GetControlsAndVariablesTransformationMap(Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			SDPanel panel = (SDPanel)this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model);
			LayoutDefinitionRootNode layoutRoot = panel.Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;

			if (this.Parent as BaseGridNode != null)
			{
				controlNameMap.Add(layoutRoot.GetControlNameFromId("Grid"), this.Parent.GetControlNameFromId("Grid"));
			}
			LayoutDefinitionUIElementsNode layoutNode = layoutRoot.GetChildByType<LayoutDefinitionUIElementsNode>();
			foreach (IDynamicLayoutContentNode child in from n in this.Children where n is IDynamicLayoutContentNode select n)
				child.AddControlsToTransformationMap(layoutNode, controlNameMap, variableNameMap);

			// Aux variables
			foreach (Variable auxVar in GetAuxiliarVariables(layoutRoot))
			{
				variableNameMap["&" + auxVar.Name] = "&" + this.GetVariableNameFromId(auxVar.Name);
			}

			foreach (XmlNode node in GetDynamicLayoutFrom(panel).SelectNodes("//*[@controlName][@controlName!=\"\"]"))
			{
				if (!controlNameMap.ContainsKey(node.Attributes["controlName"].Value))
				{
					// The prefix owner is the parent grid when there is one, so controls of a grid
					// content share the grid's namespace.
					controlNameMap[node.Attributes["controlName"].Value] =
						(this.Parent as BaseGridNode != null ? this.Parent.InternalName : this.InternalName) + "_" + node.Attributes["controlName"].Value;
				}
			}
		}

		/// <summary>
		/// Changing the layout is only offered outside a grid; opening the layout is always
		/// offered.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			if (!(this.Parent is BaseGridNode))
				yield return new CommandChangeLayout();
			yield return new CommandOpenLayout();
		}

		/// <summary>
		/// No child types can be added by hand; all children come from the layout sync.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			return System.Linq.Enumerable.Empty<Type>();
		}

		/// <summary>
		/// Produces one method definition per event node in the layout definition. Each carries an
		/// event name pattern already rewritten with this instance's control and variable maps.
		/// </summary>
		public ICollection<MethodDefAttribute> GetDynamicMethods()
		{
			ICollection<MethodDefAttribute> lst = new BaseCollection<MethodDefAttribute>();

			LayoutDefinitionUIElementsNode layoutNode = this.GetLayoutDefinitionUIElements();
			LayoutDefinitionRootNode layoutRoot = layoutNode.FormDesignerPart.RootElement as LayoutDefinitionRootNode;
			KBObject layout = layoutNode.FormDesignerPart.KBObject;

			XmlDocument doc = new XmlDocument();
			XmlElement detail = doc.CreateElement("detail");
			(layout as SDPanel).PatternPart.PanelElement.ToXml(detail, SerializationFormat.LayoutEditor);
			doc.AppendChild(detail);

			Dictionary<string, string> controlMap = new Dictionary<string, string>();
			Dictionary<string, string> variableMap = new Dictionary<string, string>();
			this.GetControlsAndVariablesTransformationMap(controlMap, variableMap);

			foreach (LayoutDefinitionEventNode methodDef in layoutRoot.GetLayoutDefinitionEventNodes())
			{
				MethodDefAttribute m = new MethodDefAttribute(methodDef.MethodName, methodDef.MethodType, methodDef.MethodVisibilityTypeEnum,
					methodDef.GetFinalGenerationEventNamePattern(controlMap, variableMap),
					false);
				lst.Add(m);
			}

			return lst;
		}

		/// <summary>
		/// Looks up the layout event node by the method's InternalId and returns its user-written
		/// source after name mapping. A missing source returns null.
		/// </summary>
		public override string GetMethod(MethodDefAttribute method)
		{
			string eventId = method.InternalId;
			var layoutElements = this.GetLayoutDefinitionUIElements();
			LayoutDefinitionRootNode rootNode = layoutElements.Parent as LayoutDefinitionRootNode;
			LayoutDefinitionEventNode eventNode = rootNode.GetLayoutDefinitionEventNode(eventId);
			return this.GetMappedSource(eventNode.GetUserDefinedEventSource(), layoutElements);
		}

		public string GetStandardMethodSource(string eventId)
		{
			LayoutDefinitionUIElementsNode layoutElements = this.GetLayoutDefinitionUIElements();
			LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode)layoutElements.FormDesignerPart.RootElement;
			return this.GetMappedSource(rootNode.GetStandardEventNameSourceFromId(eventId), layoutElements);
		}

		/// <summary>
		/// Three passes run over the event source. The first renames control names, matching each
		/// word only when a non-word character precedes and follows it, so a name at the very start
		/// or end of the source is not matched. The second renames "&amp;Var" variable references,
		/// where the match may include one trailing non-word character. The third rewrites the
		/// quoted subroutine name after "Do" using the method map.
		/// </summary>
		private string GetMappedSource(string layoutSource, LayoutDefinitionUIElementsNode layoutElements)
		{
			if (layoutSource == null)
				return null;

			LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode)layoutElements.FormDesignerPart.RootElement;
			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
			GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);

			Dictionary<string, string> methodNameMap = GetMethodNameTransformationMap(rootNode);

			string eventSource = Regex.Replace(layoutSource, @"(?<=\W)(\w+)(?=\W)", new ControlMatchEvaluator(controlNameMap).Evaluator);
			eventSource = Regex.Replace(eventSource, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new ControlMatchEvaluator(variableNameMap).Evaluator);
			// The ".+" between quotes is greedy and does not cross line ends, so it spans to the
			// last quote on the same line.
			eventSource = Regex.Replace(eventSource, @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new ControlMatchEvaluator(methodNameMap).Evaluator);
			eventSource = this.RemoveUnneededSlots(eventSource);

			return eventSource;
		}

		private string RemoveUnneededSlots(string eventSource)
		{
			return eventSource;
		}

		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		/// <summary>
		/// Declares one local variable per auxiliary variable of the layout. The doubled braces in
		/// the format string produce a literal "{InternalName}", so variable "Total" becomes the
		/// pattern "{InternalName}_Total".
		/// </summary>
		public ICollection<VariableDefAttribute> GetDynamicVariables()
		{
			ICollection<VariableDefAttribute> lst = new List<VariableDefAttribute>();
			foreach (Variable variable in GetAuxiliarVariables((LayoutDefinitionRootNode)this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement))
			{
				lst.Add(new VariableDefAttribute(variable.Name, VariableVisibilityType_Enum.Local, String.Format("{{InternalName}}_{0}", variable.Name), false));
			}

			return lst;
		}

		/// <summary>
		/// Yields clones of the layout's auxiliary variables into the given variables part, keyed
		/// by their original names. When BasedOnSDT is set, it also yields a variable typed as that
		/// SDT under the "SDTVariable" id declared on the class.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			foreach (Variable varToInclude in GetAuxiliarVariables((LayoutDefinitionRootNode)this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement))
			{
				yield return new FormVariable(varToInclude.Clone(varPart) as Variable, varToInclude.Name);
			}

			if (this.BasedOnSDT != null)
			{
				Variable sdtVariable = new Variable(varPart);
				SDT sdt = this.BasedOnSDT.GetKBObject(FormDesignerPart.Model) as SDT;
				sdtVariable.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(sdt, eDBType.GX_SDT));
				yield return new FormVariable(sdtVariable, "SDTVariable");
			}
		}

		/// <summary>
		/// Resolves the generated name of the SDT variable yielded by GetVariables.
		/// </summary>
		internal string BasedOnSDTVariableName()
		{
			return this.GetVariableNameFromId("SDTVariable");
		}

		/// <summary>
		/// Only variable nodes without a slot binding can be deleted; slot-bound children are
		/// managed by the sync.
		/// </summary>
		public bool CanDeleteChild(BaseDesignerNode child)
		{
			return child is LayoutVariableNode && string.IsNullOrEmpty((child as LayoutVariableNode).LayoutSlotName);
		}

		#region Methods

		/// <summary>
		/// Locates the layout definition element UI nodes containing the layout structure (panels, variables and actions)
		/// </summary>
		/// <returns></returns>
		internal LayoutDefinitionUIElementsNode GetLayoutDefinitionUIElements()
		{
			// Precondition: DynamicLayout must be set and its panel's designer root must be a
			// LayoutDefinitionRootNode.
			return ((LayoutDefinitionRootNode)this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement).GetChildByType<LayoutDefinitionUIElementsNode>();
		}

		// Extracts the xml of the panel layout.
		private static XmlDocument GetDynamicLayoutFrom(object layout)
		{
			// Serialises the panel element into a new document under a "detail" root. Each call
			// returns a fresh document, so edits made on it do not touch the panel itself.
			var pattern = layout as SDPanel;

			XmlDocument doc = new XmlDocument();
			XmlElement detail = (XmlElement)doc.CreateElement("detail");
			pattern.PatternPart.PanelElement.ToXml(detail, SerializationFormat.LayoutEditor);
			doc.AppendChild(detail);
			return doc;
		}

		// Extracts the user region with the content placeholder. Since the reference grid may not be located in firsth insatnce of layout we search using the Xpath expression configured in the layout definition
		private static XmlNode GetDynamicLayoutFormUserRegionRoot(object layout, object definitionRoot, XmlNode layoutRoot)
		{
			// Missing Platform or Orientation attributes act as wildcards on either side. The
			// first layout element is the default, and the loop keeps the last element that
			// matches. For example, with requested Platform X and layouts [no attributes, Platform
			// X, Platform Y], the second one is chosen.
			var platform = layoutRoot.Attributes["Platform"] != null ? (string)layoutRoot.Attributes["Platform"].Value : null;
			var orientation = layoutRoot.Attributes["Orientation"] != null ? (string)layoutRoot.Attributes["Orientation"].Value : null;
			XmlDocument layoutDocument = GetDynamicLayoutFrom(layout);
			XmlNode layoutNode = layoutDocument.SelectSingleNode("//layout");
			XmlNodeList nodes = layoutDocument.SelectNodes("//layout");
			foreach (XmlNode node in nodes)
			{
				string nodePlatform = node.Attributes["Platform"] != null ? node.Attributes["Platform"].Value : null;
				string nodeOrientation = node.Attributes["Orientation"] != null ? node.Attributes["Orientation"].Value : null;
				bool matches = true;
				if (platform != null && nodePlatform != null)
					matches = matches && nodePlatform == platform;
				if (orientation != null && nodeOrientation != null)
					matches = matches && orientation == nodeOrientation;
				if (matches)
				{
					layoutNode = node;
				}
			}
			return layoutNode.SelectSingleNode(((LayoutDefinitionRootNode)definitionRoot).UserRegionXpathSearchExpression);
		}

		// Look underneath the layout definition elements and get the auxiliar variables to add.
		private static IEnumerable<Variable> GetAuxiliarVariables(object layoutRootNode)
		{
			// Auxiliary variables are the layout panel's variables minus those the layout
			// generator itself produced and minus standard ones. The query is deferred and reads
			// the variables when enumerated.
			List<string> layoutGeneratedVariables = ((BaseDesignerRootNode)layoutRootNode).LastGeneratedVariables();
			SDPanel layout = ((LayoutDefinitionRootNode)layoutRootNode).FormDesignerPart.KBObject as SDPanel;
			return from v in layout.GetPart().Variables
				   where !(layoutGeneratedVariables.Contains(v.Name) || v.IsStandard)
				   select v;
		}

		/// <summary>
		/// Uses the incoming value rather than the stored property, so the children are re-synced
		/// against the newly chosen layout. It never rejects a value.
		/// </summary>
		public bool Validate(string propName, object value)
		{
			if (propName == "DynamicLayout" && value is KBObjectReference)
				this.OnDynamicLayoutChanged(value as KBObjectReference);
			return true;
		}

		public override int GetHelpPageId()
		{
			return 20896;
		}

		#endregion
	}
}
