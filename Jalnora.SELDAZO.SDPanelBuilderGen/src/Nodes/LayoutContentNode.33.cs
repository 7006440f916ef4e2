/*
 * Keeps a designer node's children in step with a layout definition held in another panel object,
 * and turns that layout into generated layout XML, event code and variables for the node's own
 * panel. OnDynamicLayoutChanged walks the layout's UI elements, adds a child for each new slot
 * (variables, actions, text blocks, attribute and action sections), removes children whose slot
 * has gone, and finally reorders them to match the layout. The object used to infer attributes
 * comes from the parent grid when the parent is a BaseGridNode, and otherwise from this node's own
 * BaseTrn, DataProvider or BasedOnSDT references. Generation serializes the layout panel to XML,
 * picks the user region, and renames controls, variables and events through maps that
 * GetControlsAndVariablesTransformationMap builds, with each dynamic content child adding its own
 * entries. Most methods resolve DynamicLayout and cast the root element of its designer part to
 * LayoutDefinitionRootNode, so they need that reference set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Artech.Core.UI.Commands.New;

using Artech.Architecture.Common.Commands;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Types;
using Artech.Architecture.UI.Framework.Highlighting;
using Artech.Architecture.Common.Destinations;
using Artech.Architecture.UI.Framework.Model;
using Artech.Architecture.UI.Framework.Environment;
using Artech.Common.Collections;
using Artech.Common.Framework.NodeExplorer.Commands;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.BuildCommands;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.EventHandling;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Wait;
using LanviRa.Resources;
using Artech.Architecture.Common.References;
using Artech.Packages.Patterns.Design.Helpers;
using Artech.Udm.Framework.References;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Core.UI.Commands;
using Artech.Architecture.UI.Framework.Selection;
using Artech.Common.Properties.Constraints;
using Jalnora.SELDAZO.Common.UI.Controls.TypedEditors;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UndoActions;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Attributes;
using Jalnora.SELDAZO.Common.References;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.UI.Controls.Rule;
using System.ComponentModel;
using VisibleDefinition = Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.VisibleDefinition;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.Globalization;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The VariableDef declares a private variable whose name pattern is the node's internal name
	/// plus "_SDT"; GetVariables yields a definition for it only when BasedOnSDT is set, and
	/// BasedOnSDTVariableName resolves its final name.
	/// </summary>
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = false,
		CaptionProperties = "Layout",
		ManagesChildrenSet = true
		)]

	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Private, "{InternalName}_SDT", true)]

	class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, ISDLayoutGenerator, ICanDeleteChildNode
	{
		#region NodeOverride

		public override string InternalCaption
		{
			get
			{
				// Once a layout is referenced, the caption shows its name, e.g. "Content
				// (MyLayout)"; with no reference it falls back to InternalName.
				if (DynamicLayout != null)
				{
					return "Content (" + DynamicLayout.GetName(this.FormDesignerPart.Model) + ")";
				}
				return InternalName;
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// Reference to the panel whose designer part holds the layout definition. Most methods
		/// below resolve it through the form designer model and cast the part's root element, so it
		/// must be set before updates or generation run.
		/// </summary>
		[ReadOnly(true)]
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(GarmeLin.WorkWithDevices.Objects.SDPanel), DeclareReferences = ReferenceType.SdForm)]
		public KBObjectReference DynamicLayout
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("DynamicLayout");
			}
			set
			{
				SetPropertyValue("DynamicLayout", value);
			}
		}

		/// <summary>
		/// Used as the variable source only when the data source is a transaction, or when no data
		/// source resolves (see GetLayoutVariableSourceFromDataSource). IsVisibleProperty always
		/// hides it.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		public DynamicLayoutVariableSourceEnum DefaultSource
		{
			get
			{
				return GetPropertyValue<DynamicLayoutVariableSourceEnum>("DefaultSource");
			}
			set
			{
				SetPropertyValue("DefaultSource", value);
			}
		}

		/// <summary>
		/// Ignored when the parent is any BaseGridNode, because the grid's own references are used
		/// then; it is hidden only when the parent is a LayoutGridNode.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Transaction))]
		public KBObjectReference BaseTrn
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("BaseTrn");
			}
			set
			{
				SetPropertyValue("BaseTrn", value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.DataProvider))]
		public KBObjectReference DataProvider
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("DataProvider");
			}
			set
			{
				SetPropertyValue("DataProvider", value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
		public KBObjectReference BasedOnSDT
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("BasedOnSDT");
			}
			set
			{
				SetPropertyValue("BasedOnSDT", value);
			}
		}
		#endregion

		/// <summary>
		/// The three data source references are shown unless the parent is a LayoutGridNode,
		/// DefaultSource is never shown, and any other property name is visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "BaseTrn":
				case "DataProvider":
				case "BasedOnSDT":
					return !(this.Parent is LayoutGridNode);

				case "DefaultSource":
					return false;

			}
			return true;
		}
		#region Events

		public void OnDynamicLayoutChanged()
		{
			// The UI elements node is resolved once and shared by every step. The reorder runs
			// last so that children added by the earlier steps are placed in layout order too.
			LayoutDefinitionUIElementsNode layoutElements = ((LayoutDefinitionRootNode)DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement).GetChildByType<LayoutDefinitionUIElementsNode>();
			UpdateVariableSlotsInLayout(layoutElements);
			UpdateActionSlotsInLayout(layoutElements);
			UpdateTextblockSlotsInLayout(layoutElements);
			UpdateAttributesSectionsInLayout(layoutElements);
			UpdateActionsSectionsInLayout(layoutElements);
			ReorderContentNodes(layoutElements);
		}

		private void ReorderContentNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			//Most of possible changes are done
			//We added some children, but some of them by the order selected by the user "Dynamic content 2" might ventially come before "Dynamic content 1"
			//We goingo to put them in the correct order (as defined in the layout)
			//We remove them from the object, sort them and re-add them, the format engine at save time sorts them anyway.
			List<BaseDesignerNode> nodesToReorder = new List<BaseDesignerNode>();
			// Only children that implement IDynamicLayoutContentNode are moved; all other children
			// stay where they are, ahead of the nodes appended below.
			foreach (BaseDesignerNode node in this.Children.Where(n => n is IDynamicLayoutContentNode))
			{
				nodesToReorder.Add(node);
			}
			this.Children.RemoveAll(nodesToReorder);

			// Layout slots are walked in layout order and each one takes at most one matching
			// node, e.g. slots A, B with children bound to B, A are re-added as A then B. Removing
			// each match from the list stops a second node with the same slot name from being
			// taken for that slot.
			foreach (BaseDesignerNode layoutDefinitionNode in layoutElements.Children)
			{
				BaseDesignerNode match = nodesToReorder.FirstOrDefault(x =>
					(x as IDynamicLayoutContentNode).LayoutSlotName == layoutDefinitionNode.InternalName);
				if (match != null)
				{
					this.Children.Add(match);
					nodesToReorder.Remove(match);
				}
			}
			// Nodes with an empty slot name are appended after all slot-bound nodes and keep their
			// former relative order.
			foreach (BaseDesignerNode remaining in nodesToReorder.Where(n => string.IsNullOrEmpty((n as IDynamicLayoutContentNode).LayoutSlotName)))
			{
				this.Children.Add(remaining);
			}
		}

		private void UpdateVariableSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			// Nothing is added or removed unless a data source object resolves and yields at least
			// one candidate attribute.
			KBObject inferenceStrucutreObject = GetBaseKBObjectFromParent();
			if (inferenceStrucutreObject != null)
			{
				List<AbstractAttribute> candidateAttributes = ObjectStructureHelper.GetStructureInference(inferenceStrucutreObject).GetCandidateAttributes();
				if (candidateAttributes != null && candidateAttributes.Count > 0)
				{
					AbstractAttribute pkAtt;
					AbstractAttribute datt;
					AbstractAttribute iatt;
					// The key, description and image attributes are computed once here and shared
					// by every new variable slot.
					GetSignificantAttributes(candidateAttributes, out pkAtt, out datt, out iatt);

					UpdateVariableContents(candidateAttributes, layoutElements, pkAtt, datt, iatt);

					// Stale variable children are removed only after the missing slots have been
					// added.
					RemoveInvalidVariableNodes(layoutElements);
				}
			}
		}

		private void UpdateActionSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			LayoutActionNode actionNode;
			// One LayoutActionNode is created for each action definition that no existing action
			// child is bound to, and it takes its other properties from that definition.
			foreach (LayoutDefinitionActionNode actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionActionNode>())
			{
				// This is true when no LayoutActionNode carries this slot name, including when
				// there are no children at all.
				if (this.Children.All(tv => !(tv is LayoutActionNode) || (tv as LayoutActionNode).LayoutSlotName != actionDefinition.InternalName))
				{
					actionNode = new LayoutActionNode(this, this.FormDesignerPart);
					actionNode.LayoutSlotName = actionDefinition.InternalName;
					actionNode.InferPropertiesFromLayout(actionDefinition);
					AddNewChild(actionNode);
				}
			}

			List<BaseDesignerNode> nodesToRemove = new List<BaseDesignerNode>();
			IEnumerable<LayoutDefinitionActionNode> usableDefinitions =
				layoutElements.Children.Where(v => v is LayoutDefinitionActionNode)
				.Select(v => v as LayoutDefinitionActionNode);

			// Unlike RemoveInvalidVariableNodes, there is no exception here for an empty slot
			// name: an action child is kept only if some definition has its slot name.
			foreach (LayoutActionNode child in base.GetChildrenByType<LayoutActionNode>())
			{
				// usableDefinitions is a lazy query, so it is evaluated again against the layout's
				// children for each action child.
				if (usableDefinitions.Where(v => v.InternalName == child.LayoutSlotName).Count() != 0)
				{
					continue;
				}
				nodesToRemove.Add(child);
			}
			// Removal waits until the loop ends so that Children does not change while it is being
			// enumerated.
			this.Children.RemoveAll(nodesToRemove);
		}

		private void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			TextBlockNode actionNode;
			// Text block slots follow the same add-then-remove cycle as actions; the new node's
			// candidate internal name is the slot name.
			foreach (LayoutDefinitionTextblockNode actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>())
			{
				if (this.Children.All(layoutNode => !(layoutNode is TextBlockNode) || (layoutNode as TextBlockNode).LayoutSlotName != actionDefinition.InternalName))
				{
					actionNode = new TextBlockNode(this, this.FormDesignerPart);
					actionNode.LayoutSlotName = actionDefinition.InternalName;
					actionNode.CandidateInternalName = actionDefinition.InternalName;
					AddNewChild(actionNode);
				}
			}

			List<BaseDesignerNode> nodesToRemove = new List<BaseDesignerNode>();
			IEnumerable<LayoutDefinitionTextblockNode> usableDefinitions =
				layoutElements.Children.Where(v => v is LayoutDefinitionTextblockNode)
				.Select(v => v as LayoutDefinitionTextblockNode);

			foreach (TextBlockNode child in base.GetChildrenByType<TextBlockNode>())
			{
				if (usableDefinitions.Where(v => v.InternalName == child.LayoutSlotName).Count() != 0)
				{
					continue;
				}
				nodesToRemove.Add(child);
			}
			this.Children.RemoveAll(nodesToRemove);
		}

		private void UpdateAttributesSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			KBObject inferenceStrucutreObject = GetBaseKBObjectFromParent();
			if (inferenceStrucutreObject != null)
			{
				// Candidate attributes are fetched once for all new sections. Sections that
				// already have a bound child are skipped entirely, so their attribute children are
				// never rebuilt.
				List<AbstractAttribute> candidateAttributes = ObjectStructureHelper.GetStructureInference(inferenceStrucutreObject).GetCandidateAttributes();
				foreach (LayoutDefinitionAttributesNode attsNodes in layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>())
				{
					// A section node is created only for an attributes section that has no child yet.
					if (this.Children.Any(n => n is AttributesNode && (n as AttributesNode).LayoutSlotName == attsNodes.InternalName))
					{
						continue;
					}
					AttributesNode node = new AttributesNode(this, this.FormDesignerPart);
					node.CandidateInternalName = attsNodes.InternalName;
					node.LayoutSlotName = attsNodes.InternalName;
					this.AddNewChild(node);

					//One child per inferred attribute, of the kind given by the data source
					foreach (AbstractAttribute att in ExtractAttributesToInclude(candidateAttributes, attsNodes))
					{
						// The source depends only on the data source object, so every attribute in
						// one section gets the same kind of child. This call throws if the object
						// is none of the supported types.
						DynamicLayoutVariableSourceEnum source = GetLayoutVariableSourceFromDataSource();
						// An attribute becomes an AttributeNode, an SDTVariableNode bound by field
						// name, or a VariableNode based on the attribute. A source value outside
						// these three cases adds no child.
						switch (source)
						{
							case DynamicLayoutVariableSourceEnum.Attribute:
								AttributeNode attributeNode = new AttributeNode(node, this.FormDesignerPart);
								attributeNode.CandidateInternalName = att.CandidateInternalName;
								attributeNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
								attributeNode.Visible = att.VisibleDefault;
								node.AddNewChild(attributeNode);
								break;
							case DynamicLayoutVariableSourceEnum.SDT:
								SDTVariableNode sdtVarNode = new SDTVariableNode(node, this.FormDesignerPart);
								sdtVarNode.CandidateInternalName = att.CandidateInternalName;
								sdtVarNode.Field = att.Name;
								sdtVarNode.Visible = att.VisibleDefault;
								node.AddNewChild(sdtVarNode);
								break;
							case DynamicLayoutVariableSourceEnum.Variable:
								VariableNode varNode = new VariableNode(node, this.FormDesignerPart);
								varNode.CandidateInternalName = att.CandidateInternalName;
								varNode.BasedOn = new Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference(att.BasedOn.ObjKey);
								varNode.Visible = att.VisibleDefault;
								node.AddNewChild(varNode);
								break;
						}
					}
				}
			}
		}

		private void UpdateActionsSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			// Action sections are only ever added, once per layout section name; a section whose
			// definition disappears is not removed here.
			foreach (LayoutDefinitionActionsNode actionsNode in layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>())
			{
				if (this.Children.Any(n => n is ActionsNode && (n as ActionsNode).LayoutSlotName == actionsNode.InternalName))
				{
					continue;
				}
				ActionsNode actionNode = new ActionsNode(this, this.FormDesignerPart);
				actionNode.CandidateInternalName = actionsNode.InternalName;
				actionNode.LayoutSlotName = actionsNode.InternalName;
				this.AddNewChild(actionNode);
			}
		}

		private IEnumerable<AbstractAttribute> ExtractAttributesToInclude(List<AbstractAttribute> candidateAtts, LayoutDefinitionAttributesNode attsNodes)
		{
			IEnumerable<AbstractAttribute> attributesToInclude;
			// All returns every candidate and None or any unknown value returns none. Unused drops
			// the candidates that a LayoutVariableNode child already uses, either through its
			// Attribute or through an attribute-based BasedOn.
			switch (attsNodes.AttributeImportInference)
			{
				case AttributeImportInferenceEnum.All:
					attributesToInclude = candidateAtts;
					break;
				case AttributeImportInferenceEnum.Unused:
					BaseCollection<EntityKey> usedAttsKeys = new BaseCollection<EntityKey>();
					foreach (LayoutVariableNode var in GetChildrenByType<LayoutVariableNode>())
					{
						if (var.Attribute != null)
						{
							usedAttsKeys.Add(var.Attribute.EntityKey);
						}
						if (var.BasedOn != null && var.BasedOn.BasedOn == BasedOnType.Attribute)
						{
							usedAttsKeys.Add(var.BasedOn.ObjKey);
						}
					}
					// For example, candidates A, B and C with one variable child based on B give A
					// and C. The used keys are collected before this lazy filter is enumerated.
					attributesToInclude = candidateAtts.Where(att => !(usedAttsKeys.Contains(att.BasedOn.ObjKey)));
					break;
				default:
				case AttributeImportInferenceEnum.None:
					attributesToInclude = Enumerable.Empty<AbstractAttribute>();
					break;
			}
			return attributesToInclude;
		}

		public KBObject GetBaseKBObjectFromParent()
		{
			// A grid parent takes full precedence: if the grid has none of its three references,
			// null is returned even when this node's own references are set. Within each branch
			// the order is transaction, then data provider, then SDT.
			if (this.Parent is BaseGridNode)
			{
				BaseGridNode node = this.Parent as BaseGridNode;
				if (node.BaseTrn != null)
				{
					return node.BaseTrn.GetKBObject(this.FormDesignerPart.Model);
				}
				else if (node.DataProvider != null)
				{
					return node.DataProvider.GetKBObject(this.FormDesignerPart.Model);
				}
				else if (node.GridSDT != null)
				{
					return node.GridSDT.GetKBObject(this.FormDesignerPart.Model);
				}
			}
			else if (this.BaseTrn != null)
			{
				return this.BaseTrn.GetKBObject(this.FormDesignerPart.Model);
			}
			else if (this.DataProvider != null)
			{
				return this.DataProvider.GetKBObject(this.FormDesignerPart.Model);
			}
			else if (this.BasedOnSDT != null)
			{
				return this.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model);
			}
			return null;
		}

		private Datasource_Enum GetSelectedSource()
		{
			// No data source maps to Transaction, which makes DefaultSource apply. Data providers
			// map to GxProc, SDTs to SDT and procedures to Deferred. Any other object type throws
			// an SDPanelDesignerException naming the object.
			KBObject objectSource = GetBaseKBObjectFromParent();
			if (objectSource == null)
			{
				return Datasource_Enum.Transaction;
			}
			else if (objectSource is Transaction)
			{
				return Datasource_Enum.Transaction;
			}
			else if (objectSource is Jalnora.Genexus.Common.Objects.DataProvider)
			{
				return Datasource_Enum.GxProc;
			}
			else if (objectSource is SDT)
			{
				return Datasource_Enum.SDT;
			}
			else if (objectSource is Procedure)
			{
				return Datasource_Enum.Deferred;
			}

			throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.ObjectIsNotValidSourceForLayoutBasedRegion, objectSource.Name));
		}

		private void RemoveInvalidVariableNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			// This runs after UpdateVariableContents, so it sees both the surviving children and
			// the newly added ones.
			List<BaseDesignerNode> nodesToRemove = new List<BaseDesignerNode>();
			IEnumerable<LayoutDefinitionVariableNode> usableDefinitions =
				layoutElements.Children.Where(v => v is LayoutDefinitionVariableNode)
				.Select(v => v as LayoutDefinitionVariableNode);

			foreach (LayoutVariableNode child in base.GetChildrenByType<LayoutVariableNode>())
			{
				// Keeps only children whose slot still exists in the layout; children with an
				// empty slot name were added by the user and are kept too.
				if (string.IsNullOrEmpty(child.LayoutSlotName) || usableDefinitions.Where(v => v.InternalName == child.LayoutSlotName).Count() != 0)
				{
					continue;
				}
				nodesToRemove.Add(child);
			}

			this.Children.RemoveAll(nodesToRemove);
		}

		private void UpdateVariableContents(List<AbstractAttribute> candidateAttributes, LayoutDefinitionUIElementsNode layoutElements, AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt)
		{
	
			// For each variable definition that no LayoutVariableNode is bound to, a new child is
			// created. It takes its source from the data source and its other properties from the
			// significant attributes, the candidates and the definition.
			using (IEnumerator<LayoutDefinitionVariableNode> dynEnum = layoutElements.GetChildrenByType<LayoutDefinitionVariableNode>().GetEnumerator())
			{
				while (dynEnum.MoveNext())
				{
					LayoutDefinitionVariableNode varDefinition = dynEnum.Current;
					if (this.Children.All(tv => !(tv is LayoutVariableNode) || (tv as LayoutVariableNode).LayoutSlotName != varDefinition.InternalName))
					{
						LayoutVariableNode varNode = new LayoutVariableNode(this, this.FormDesignerPart);
						varNode.LayoutSlotName = varDefinition.InternalName;
						varNode.Source = this.GetLayoutVariableSourceFromDataSource();
						varNode.InferPropertiesFromDatasource(pkAtt, datt, iatt, candidateAttributes, varDefinition);
						this.AddNewChild(varNode);
					}
				}
			}
		}

		private DynamicLayoutVariableSourceEnum GetLayoutVariableSourceFromDataSource()
		{
			// Transaction keeps DefaultSource. Data providers and procedures give Variable, and
			// SDTs give SDT. Exceptions from GetSelectedSource propagate to the caller.
			DynamicLayoutVariableSourceEnum source = this.DefaultSource;
			switch (this.GetSelectedSource())
			{
				case Datasource_Enum.Transaction:
					source = this.DefaultSource;
					break;
				case Datasource_Enum.GxProc:
				case Datasource_Enum.Deferred:
					source = DynamicLayoutVariableSourceEnum.Variable;
					break;
				case Datasource_Enum.SDT:
					source = DynamicLayoutVariableSourceEnum.SDT;
					break;
			}
			return source;
		}

		private static void GetSignificantAttributes(List<AbstractAttribute> candidateAttributes, out AbstractAttribute pkAtt, out AbstractAttribute datt, out AbstractAttribute iatt)
		{
			pkAtt = null;
			datt = null;
			iatt = null;

			// The key attribute is chosen only when exactly one candidate is a primary key, so a
			// two-part key leaves pkAtt null.
			if (candidateAttributes.Where(att => att.IsPrimaryKey).Count() == 1)
			{
				pkAtt = candidateAttributes.First(att => att.IsPrimaryKey);
			}

			// For description and image the last flagged candidate wins, and one attribute can
			// fill both roles.
			foreach (AbstractAttribute att in candidateAttributes)
			{
				if (att.IsDescriptionAttribute)
				{
					datt = att;
				}
				if (att.IsImageAttribute)
				{
					iatt = att;
				}
			}
		}

		#endregion

		#region Layout Regions Generation

		/// <summary>
		/// Gets the layout for grid regions (e.g.: retrieves the grid region definition
		/// from the referenced SDPanel).
		/// </summary>
		/// <param name="s"></param>
		/// <param name="layoutRoot"></param>
		internal string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The grid and detail paths extract the same user region node and differ only in the
			// transformations applied to it. The returned string is that node's outer XML after
			// the in-place edits.
			KBObject layout = this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model);
			LayoutDefinitionRootNode definitionRoot = (LayoutDefinitionRootNode)layout.Parts.Get<FormDesignerPart>().RootElement;
			XmlNode node = GetDynamicLayoutFormUserRegionRoot(layout, definitionRoot, layoutRoot);

			ApplyGridTransformations(node, definitionRoot, layoutRoot, s);
			return node.OuterXml;
		}

		/// <summary>
		/// Gets the layout for normal regions (e.g.: retrieves the region definition
		/// from the referenced SDPanel).
		/// </summary>
		/// <param name="s"></param>
		/// <param name="layoutRoot"></param>
		internal string GetDetailLayout(LayoutSize s, XmlNode layoutRoot)
		{
			KBObject layout = this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model);
			LayoutDefinitionRootNode definitionRoot = (LayoutDefinitionRootNode)layout.Parts.Get<FormDesignerPart>().RootElement;
			XmlNode node = GetDynamicLayoutFormUserRegionRoot(layout, definitionRoot, layoutRoot);
			ApplyDetailTransformations(node, definitionRoot, layoutRoot, s);
			return node.OuterXml;
		}
		public void ApplyGridTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, LayoutSize s)
		{
			Dictionary<string, string> controlNameMap;
			Dictionary<string, string> variableNameMap;
			// The edits run in order: grid element, auxiliary variables, each content child, then
			// the control and event rename pass. modifiedNodes collects the nodes already
			// rewritten so that later steps receive them.
			LayoutDefinitionUIElementsNode layoutNode = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
			List<XmlNode> modifiedNodes = new List<XmlNode>();
			controlNameMap = new Dictionary<string, string>();
			variableNameMap = new Dictionary<string, string>();

			GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);

			// The grid is found with the layout root's XPath expression. If it is missing, the
			// exception names the layout and the layout's grid control.
			XmlNode gridNode = node.SelectSingleNode(rootNode.GridXpathSearchExpression);

			if (gridNode == null)
			{
				throw new SDPanelDesignerException(String.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, this.DynamicLayout.GetName(this.FormDesignerPart.Model), rootNode.GetControlNameFromId("Grid")));
			}

			// This path assumes a BaseGridNode parent: the grid element takes the parent grid's
			// control name, plus a default action and, for SDT grids, the collection.
			BaseGridNode grid = this.Parent as BaseGridNode;
			gridNode.Attributes["controlName"].Value = grid.GetControlNameFromId("Grid");

			if (grid.ShouldGenerateDefaultAction())
			{
				SDLayoutHelper.SetProperty(gridNode, "defaultAction", grid.GetEventNameFromId("DefaultAction"));
			}

			if (grid.GridType == GridType_Enum.SDTGrid)
			{
				SDLayoutHelper.SetProperty(gridNode, "collection", grid.GetSDTCollection());
			}

			if (gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
			{
				String customProperties = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;

				// In the custom properties only variable names are replaced, by plain string
				// substitution, e.g. with "&Name" mapped to "&Grid1_Name" each occurrence of
				// "&Name" becomes "&Grid1_Name".
				foreach (KeyValuePair<String, String> kv in variableNameMap)
				{
					customProperties = customProperties.Replace(kv.Key, kv.Value);
					// Custom properties may hold names in raw or XML-escaped form, so both are
					// replaced, e.g. "&Name" and "&amp;Name".
					customProperties = customProperties.Replace(kv.Key.Replace("&", "&amp;"), kv.Value.Replace("&", "&amp;"));
				}

				gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value = customProperties;
			}
			modifiedNodes.Add(gridNode);

			ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes, layoutRoot, s);
			ApplyChildrenTransformations(node, rootNode, layoutNode, modifiedNodes, layoutRoot, s);
			// The rename pass runs last, so it sees any controlName values the children left
			// unchanged and rewrites those that are still keys in the map.
			AddNamespaceToControlNamesAndEvents(node, rootNode, controlNameMap, variableNameMap);
		}
		/// <summary>
		/// Same sequence as ApplyGridTransformations without the grid-specific step, for regions
		/// that are not grids.
		/// </summary>
		public void ApplyDetailTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, LayoutSize s)
		{
			Dictionary<string, string> controlNameMap;
			Dictionary<string, string> variableNameMap;
			LayoutDefinitionUIElementsNode layoutNode;
			controlNameMap = new Dictionary<string, string>();
			variableNameMap = new Dictionary<string, string>();

			GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);
			layoutNode = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
			List<XmlNode> modifiedNodes = new List<XmlNode>();
			ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes, layoutRoot, s);
			ApplyChildrenTransformations(node, rootNode, layoutNode, modifiedNodes, layoutRoot, s);
			AddNamespaceToControlNamesAndEvents(node, rootNode, controlNameMap, variableNameMap);
		}

		/// <summary>
		/// The "//" paths select from the whole document that owns node, not only from below node.
		/// Controls are renamed through the map, and each onClickEvent equal to a layout event name
		/// is set to this node's event name for that method.
		/// </summary>
		private void AddNamespaceToControlNamesAndEvents(XmlNode node, LayoutDefinitionRootNode rootNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			foreach (var kv in controlNameMap)
			{
				// The key is placed inside double quotes in the XPath expression.
				foreach (XmlNode childNode in node.SelectNodes(string.Format("//*[@controlName=\"{0}\"]", kv.Key)))
				{
					SDLayoutHelper.SetProperty(childNode, "controlName", kv.Value);
				}
			}

			foreach (LayoutDefinitionEventNode eventNode in rootNode.GetLayoutDefinitionEventNodes())
			{
				foreach (XmlNode childNode in node.SelectNodes(string.Format("//*[@onClickEvent=\"{0}\"]", eventNode.GetLayoutEventName())))
				{
					SDLayoutHelper.SetProperty(childNode, "onClickEvent", this.GetEventNameFromId(eventNode.MethodName));
				}
			}
		}

		/// <summary>
		/// The ".//" path searches only below node. For example, a data element whose attribute is
		/// "&amp;Total" gets "&amp;" followed by this node's variable name for Total.
		/// </summary>
		private void ApplyAuxiliarVariableTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
		{
			foreach (Variable var in GetAuxiliarVariables(rootNode))
			{
				foreach (XmlNode dataNode in node.SelectNodes(string.Format(".//data[@attribute=\"&{0}\"]", var.Name)))
				{
					dataNode.Attributes["attribute"].Value = "&" + this.GetVariableNameFromId(var.Name);
					modifiedNodes.Add(dataNode);
				}
			}
		}

		private void ApplyChildrenTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
		{
			// Each dynamic content child rewrites its own part of the region.
			foreach (BaseDesignerNode childNode in Children.Where(n => n is IDynamicLayoutContentNode))
			{
				(childNode as IDynamicLayoutContentNode).ApplyTransformation(node, layoutNode, modifiedNodes, layoutRoot, s);
			}
		}

		/// <summary>
		/// Gets the layout file for this kind of node.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// This entry point always takes the detail path; GetGridLayout is the grid variant.
			return GetDetailLayout(s, layoutRoot);
		}

		#endregion

		#region Method Generation


		public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutRootNode)
		{
			// Layout event names are mapped to final event names. Dictionary.Add throws an
			// ArgumentException if two entries produce the same layout event name.
			Dictionary<string, string> methodNameTransformationMap = new Dictionary<string, string>();

			IDictionary<string, MethodDefAttribute> methodDefDictionary = this.Parent.GetMethodDefinitionDictionary();

			// A method defined both in the layout root and in the parent maps the layout's event
			// name to the parent's event name for the same id.
			foreach (MethodDefAttribute method in layoutRootNode.GetMethodDefinitionDictionary().Values)
			{
				if (methodDefDictionary.ContainsKey(method.InternalId))
				{
					methodNameTransformationMap.Add(layoutRootNode.GetEventNameFromId(method.InternalId), this.Parent.GetEventNameFromId(method.InternalId));
				}
			}

			// Each dynamic method maps the "Event" name of its layout event node to this node's
			// event name, so every dynamic method needs a matching event node in the layout.
			foreach (MethodDefAttribute method in this.GetDynamicMethods())
			{
				LayoutDefinitionEventNode layoutDefinitionNode = layoutRootNode.GetLayoutDefinitionEventNode(method.InternalId);
				methodNameTransformationMap.Add(layoutDefinitionNode.GetEventNameFromId("Event"), this.GetEventNameFromId(method.InternalId));
			}

			return methodNameTransformationMap;
		}

		public void GetControlsAndVariablesTransformationMap(Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			// Entries are added in order: the grid, then the content children, then the auxiliary
			// variables, then a fallback for every other named control. Earlier entries win over
			// the fallback.
			GarmeLin.WorkWithDevices.Objects.SDPanel layout = this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model) as GarmeLin.WorkWithDevices.Objects.SDPanel;
			LayoutDefinitionRootNode definitionRoot = layout.Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;

			if (this.Parent is BaseGridNode)
			{
				controlNameMap.Add(definitionRoot.GetControlNameFromId("Grid"), this.Parent.GetControlNameFromId("Grid"));
			}

			LayoutDefinitionUIElementsNode layoutNode = definitionRoot.GetChildByType<LayoutDefinitionUIElementsNode>();
			foreach (BaseDesignerNode childNode in this.Children.Where(n => n is IDynamicLayoutContentNode))
			{
				(childNode as IDynamicLayoutContentNode).AddControlsToTransformationMap(layoutNode, controlNameMap, variableNameMap);
			}

			foreach (Variable var in GetAuxiliarVariables(definitionRoot))
			{
				// The indexer overwrites any entry a child made for the same variable, e.g.
				// "&Total" becomes "&" plus this node's name for Total.
				variableNameMap["&" + var.Name] = "&" + GetVariableNameFromId(var.Name);
			}

			// Only elements with a non-empty controlName are matched. A control not mapped yet
			// gets the parent's internal name as prefix, e.g. "Button1" under parent "Grid1"
			// becomes "Grid1_Button1".
			foreach (XmlNode node in GetDynamicLayoutFrom(layout).SelectNodes("//*[@controlName][@controlName!=\"\"]"))
			{
				if (!controlNameMap.ContainsKey(node.Attributes["controlName"].Value))
				{
					controlNameMap[node.Attributes["controlName"].Value] = this.Parent.InternalName + "_" + node.Attributes["controlName"].Value;
				}
			}
		}

		#endregion

		#region Commands

		/// <summary>
		/// Gets all the commands for this node.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Changing the layout is offered only outside grids; opening the layout is always
			// offered.
			if (!(this.Parent is BaseGridNode))
			{
				yield return new CommandChangeLayout();
			}

			CommandOpenLayout opencmd = new CommandOpenLayout();
			yield return opencmd;
		}

		#endregion

		#region Dynamic methods interface implementation
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// No child types are offered; this node's children are created by the layout update
			// methods above.
			return Enumerable.Empty<Type>();
		}

		/// <summary>
		/// Gets the methods according to the events defined in the layout.
		/// </summary>
		/// <returns>Collection of methods that this node includes in order to place the behaviors defined in the 
		/// referenced layout.</returns>
		public System.Collections.Generic.ICollection<MethodDefAttribute> GetDynamicMethods()
		{
			System.Collections.Generic.ICollection<MethodDefAttribute> collection = new BaseCollection<MethodDefAttribute>();
			LayoutDefinitionUIElementsNode layoutElements = GetLayoutDefinitionUIElements();
			LayoutDefinitionRootNode layoutRootNode = (LayoutDefinitionRootNode)layoutElements.FormDesignerPart.RootElement;
			KBObject layout = layoutElements.FormDesignerPart.KBObject;
			XmlDocument doc = new XmlDocument();
			XmlElement element = doc.CreateElement("detail");
			(layout as GarmeLin.WorkWithDevices.Objects.SDPanel).PatternPart.PanelElement.ToXml(element, Jalnora.Packages.Patterns.Objects.SerializationFormat.KMW);
			doc.AppendChild(element);
			Dictionary<String, String> controlsMap = new Dictionary<string, string>();
			Dictionary<String, String> variablesMap = new Dictionary<string, string>();
			GetControlsAndVariablesTransformationMap(controlsMap, variablesMap);
			// One method is declared for each event node in the layout root. Its generated name
			// pattern is resolved with the current control and variable maps.
			foreach (LayoutDefinitionEventNode eventNode in layoutRootNode.GetLayoutDefinitionEventNodes())
			{
				MethodDefAttribute method = new MethodDefAttribute(eventNode.MethodName, eventNode.MethodType, eventNode.MethodVisibilityTypeEnum, eventNode.GetFinalGenerationEventNamePattern(controlsMap, variablesMap), false);
				collection.Add(method);

			}

			return collection;
		}
		#endregion

		#region Method interface implementation
		/// <summary>
		/// Gets the source code of the given method.
		/// </summary>
		/// <returns>The source code of the method or null to not generate the method.</returns>
		public override string GetMethod(MethodDefAttribute method)
		{
			// The method's internal id names the layout event. That event's user-defined source is
			// then remapped, and a null source gives null.
			string actualEvent = method.InternalId;

			LayoutDefinitionUIElementsNode uiElementsParentNode = this.GetLayoutDefinitionUIElements();

			LayoutDefinitionEventNode layoutEvent = (uiElementsParentNode.Parent as LayoutDefinitionRootNode).GetLayoutDefinitionEventNode(actualEvent);

			var layoutDefinitionNode = layoutEvent.GetUserDefinedEventSource();

			return GetMappedSource(layoutDefinitionNode, uiElementsParentNode);
		}

		public string GetStandardMethodSource(string eventId)
		{
			// Like GetMethod, but the source comes from the layout root's standard event for the
			// given id.
			LayoutDefinitionUIElementsNode layout = GetLayoutDefinitionUIElements();
			LayoutDefinitionRootNode layoutRootNode = (LayoutDefinitionRootNode)layout.FormDesignerPart.RootElement;
			string layoutDefinitionNode = layoutRootNode.GetStandardEventNameSourceFromId(eventId);

			return GetMappedSource(layoutDefinitionNode, layout);
		}

		/// <summary>
		/// Moves the given event from the layout model to the final UI model.
		/// </summary>
		/// <param name="layoutSource">The layout event str to transform</param>
		/// <param name="layoutElements"></param>
		/// <returns></returns>
		private string GetMappedSource(string layoutSource, LayoutDefinitionUIElementsNode layoutElements)
		{
			// Nothing is mapped and null is returned when there is no source. Otherwise the maps
			// are rebuilt on each call from the current children and layout.
			KBObject kbo;

			LayoutDefinitionRootNode rootNode;
			if (layoutSource != null)
			{
				kbo = layoutElements.FormDesignerPart.KBObject;
				rootNode = (LayoutDefinitionRootNode)layoutElements.FormDesignerPart.RootElement;
			}
			else
			{
				return null;
			}

			XmlDocument xmlDoc = GetDynamicLayoutFrom(kbo);

			Dictionary<string, string> controlNameTransformationMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameTransformationMap = new Dictionary<string, string>();
			Dictionary<string, string> methodNameTransformationMap;

			GetControlsAndVariablesTransformationMap(controlNameTransformationMap, variableNameTransformationMap);

			methodNameTransformationMap = GetMethodNameTransformationMap(rootNode);

			string transformedEventSource;

			// Three regex passes run in order, each handing its matches to a ControlMatchEvaluator
			// built on one map: word tokens against the control map, then ampersand variables,
			// then Do calls with a quoted subroutine name such as Do 'Refresh'.
			transformedEventSource = System.Text.RegularExpressions.Regex.Replace(layoutSource, "\\W(\\w+)\\W", new ControlMatchEvaluator(controlNameTransformationMap).Evaluator);

			//Filter the memodirection variables
			transformedEventSource = System.Text.RegularExpressions.Regex.Replace(transformedEventSource, "(&[a-zA-Z][a-zA-Z_0-9]*)\\W?", new ControlMatchEvaluator(variableNameTransformationMap).Evaluator);

			//Replace event subroutines
			transformedEventSource = System.Text.RegularExpressions.Regex.Replace(transformedEventSource, "Do[\\s\\t]+([\\x27\\x22].+[\\x27\\x22])", new ControlMatchEvaluator(methodNameTransformationMap).Evaluator);

			transformedEventSource = RemoveUnneededSlots(transformedEventSource);

			return transformedEventSource;
		}

		private string RemoveUnneededSlots(string eventSource)
		{
			return eventSource;
		}

		/// <summary>
		/// Gets the parameters of the given method.
		/// </summary>
		/// <returns>Always null.</returns>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		/// <summary>
		/// This method declares whether the code parser should be used keep
		/// the parameters/return type defined by the user or replace them with
		/// those defined in the code parser attribute.
		/// </summary>
		/// <param name="methodDef"></param>
		/// <returns></returns>
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}


		#endregion

		#region Variable interface implementation
		public System.Collections.Generic.ICollection<VariableDefAttribute> GetDynamicVariables()
		{
			// One private variable is declared for each auxiliary layout variable, with the name
			// pattern "{InternalName}_" plus the variable name, e.g. Total gives
			// "{InternalName}_Total".
			System.Collections.Generic.ICollection<VariableDefAttribute> collection = new System.Collections.Generic.List<VariableDefAttribute>();
			KBObject layoutKbObject = DynamicLayout.GetKBObject(this.FormDesignerPart.Model);
			LayoutDefinitionRootNode layoutRootNode = (LayoutDefinitionRootNode)layoutKbObject.Parts.Get<FormDesignerPart>().RootElement;

			IEnumerable<Variable> layoutGeneratedVariables = GetAuxiliarVariables(layoutRootNode);
			foreach (Variable var in layoutGeneratedVariables)
			{
				collection.Add(
							   new VariableDefAttribute(var.Name, VariableVisibilityType_Enum.Private, String.Format("{{InternalName}}_{0}", var.Name), false)
							   );
			}
			return collection;
		}

		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// This is an iterator, so the layout is resolved only when the result is enumerated.
			// Each auxiliary variable is cloned into varPart under its own name, followed by the
			// SDT variable when BasedOnSDT is set.
			KBObject layoutKbObject = DynamicLayout.GetKBObject(this.FormDesignerPart.Model);
			LayoutDefinitionRootNode layoutRootNode = (LayoutDefinitionRootNode)layoutKbObject.Parts.Get<FormDesignerPart>().RootElement;

			IEnumerable<Variable> layoutGeneratedVariables = GetAuxiliarVariables(layoutRootNode);
			foreach (Variable var in layoutGeneratedVariables)
			{
				yield return new FormVariable(var.Clone(varPart), var.Name);
			}

			if (this.BasedOnSDT != null)
			{
				Variable sdtVariable = new Variable(varPart);
				SDT sdt = this.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
				// The SDT variable is typed by the referenced SDT and yielded under the id
				// "SDTVariable", which matches the class-level VariableDef.
				sdtVariable.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(sdt, eDBType.GX_SDT_VAR));
				yield return new FormVariable(sdtVariable, "SDTVariable");
			}
		}

		internal string BasedOnSDTVariableName()
		{
			return this.GetVariableNameFromId("SDTVariable");
		}
		#endregion

		#region ICanDeleteChildNode Members

		public bool CanDeleteChild(BaseDesignerNode child)
		{
			// Only variable children with an empty slot name can be deleted. A slot-bound child
			// that went missing would be created again by the next layout update anyway.
			return (child is LayoutVariableNode && (string.IsNullOrEmpty((child as LayoutVariableNode).LayoutSlotName)));
		}

		#endregion


		internal LayoutDefinitionUIElementsNode GetLayoutDefinitionUIElements()
		{
			// This needs DynamicLayout set; the UI elements node is the first child of that type
			// under the layout's root.
			KBObject layout = this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model);
			LayoutDefinitionRootNode layoutRootNode = (LayoutDefinitionRootNode)layout.Parts.Get<FormDesignerPart>().RootElement;
			LayoutDefinitionUIElementsNode layoutNode = layoutRootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
			return layoutNode;
		}

		private static XmlDocument GetDynamicLayoutFrom(object layout)
		{
			// Each call builds a new document whose root "detail" element holds the panel element
			// serialized in the KMW format.
			GarmeLin.WorkWithDevices.Objects.SDPanel dynamicLayout = (layout as GarmeLin.WorkWithDevices.Objects.SDPanel);
			XmlDocument doc = new XmlDocument();
			XmlElement element = doc.CreateElement("detail");
			dynamicLayout.PatternPart.PanelElement.ToXml(element, Jalnora.Packages.Patterns.Objects.SerializationFormat.KMW);
			doc.AppendChild(element);
			return doc;
		}

		private static XmlNode GetDynamicLayoutFormUserRegionRoot(object layout, object definitionRoot, object layoutRoot)
		{
			String platform;
			String orientation;
			// A missing Platform or Orientation on the requested root is kept as null, which
			// accepts any value for that attribute.
			XmlNode layoutRootNode = (XmlNode)layoutRoot;
			if (layoutRootNode.Attributes["Platform"] != null)
			{
				platform = layoutRootNode.Attributes["Platform"].Value;
			}
			else
			{
				platform = null;
			}
			if (layoutRootNode.Attributes["Orientation"] != null)
			{
				orientation = layoutRootNode.Attributes["Orientation"].Value;
			}
			else
			{
				orientation = null;
			}
			XmlDocument layoutDocument = GetDynamicLayoutFrom(layout);

			//The last layout matching the requested platform and orientation is used; the first one by default.
			XmlNode userLayout = layoutDocument.SelectSingleNode("//layout");
			String currentPlatform;
			String currentOrientation;
			bool matches;

			foreach (XmlNode layoutDefinition in layoutDocument.SelectNodes("//layout"))
			{
				if (layoutDefinition.Attributes["Platform"] != null)
				{
					currentPlatform = layoutDefinition.Attributes["Platform"].Value;
				}
				else
				{
					currentPlatform = null;
				}
				if (layoutDefinition.Attributes["Orientation"] != null)
				{
					currentOrientation = layoutDefinition.Attributes["Orientation"].Value;
				}
				else
				{
					currentOrientation = null;
				}

				// A missing attribute on either side counts as a match. For example, a request for
				// Platform P2 with layouts [P1], [P2, Landscape] and [no attributes] matches the
				// second and third, so the third is used.
				matches = true;
				if (platform != null && currentPlatform != null)
				{
					matches = matches && currentPlatform == platform;
				}
				if (orientation != null && currentOrientation != null)
				{
					matches = matches && orientation == currentOrientation;
				}

				if (matches)
				{
					userLayout = layoutDefinition;
				}
			}
			// The user region is selected from the chosen layout with the definition root's XPath
			// and may be null if nothing matches.
			return userLayout.SelectSingleNode(((LayoutDefinitionRootNode)definitionRoot).UserRegionXpathSearchExpression);
		}

		private static IEnumerable<Variable> GetAuxiliarVariables(object layoutRootNode)
		{
			// Keeps the layout panel's variables that are not standard and whose names are not
			// among the designer root's last generated variables. The filter is lazy and reads the
			// panel's variables when enumerated.
			var layoutGeneratedVariables = ((BaseDesignerRootNode)layoutRootNode).LastGeneratedVariables();
			return ((layoutRootNode as LayoutDefinitionRootNode).FormDesignerPart.KBObject as GarmeLin.WorkWithDevices.Objects.SDPanel).GetPart()
				.Variables.Where(
												  v => !layoutGeneratedVariables.Contains(v.Name) && !v.IsStandard);
		}

		public override int GetHelpPageId()
		{
			return 20896;
		}
	}
}
