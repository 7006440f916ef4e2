/*
 * Keeps a panel region in step with a referenced SDPanel layout definition and turns that layout
 * into XML and event code tied to the host. When the layout reference changes,
 * OnDynamicLayoutChanged makes the child nodes match the layout's slots (variables, actions, text
 * blocks, attribute and action sections) and then puts them in the layout's slot order. At
 * generation time GetGridLayout and GetDetailLayout serialize the layout panel and pick the
 * variation that matches the requested platform and orientation. They then rename its controls,
 * variables and events through the maps built by GetControlsAndVariablesTransformationMap.
 * GetMappedSource uses the same maps to rewrite event source text with regular expressions. The
 * base object (transaction, data provider or SDT) comes from the parent grid when there is one,
 * otherwise from this node's own properties.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Linq;
using System.Xml;
using System.Text.RegularExpressions;

using Artech.Core.Trees;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Categories;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Artech.Common.Helpers.Types;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.CustomTypes;
using GarmeLin.WorkWithDevices.Objects;

using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{

	/// <summary>
	/// VariableDef reserves a variable with id "SDTVariable" and name pattern "{InternalName}_SDT".
	/// GetVariables supplies it when BasedOnSDT is set, and BasedOnSDTVariableName resolves its
	/// final name.
	/// </summary>
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Layout", ManagesChildrenSet = true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.RESERVED, "{InternalName}_SDT", true)]
	class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, ISDLayoutGenerator, ICanDeleteChildNode
	{
		#region Properties
		/// <summary>
		/// When a layout is referenced the caption shows its name, for example "Content
		/// (MyLayout)". Otherwise it falls back to InternalName.
		/// </summary>
		public override string InternalCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (DynamicLayout != null)
					return "Content (" + DynamicLayout.GetName(FormDesignerPart.Model) + ")";
				else
					return InternalName;
			}
		}

		/// <summary>
		/// Read-only in the property grid. The layout-driven methods below read it without a null
		/// test, so they need it to be set.
		/// </summary>
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(SDPanel), DeclareReferences = ReferenceType.Explicit)]
		[ReadOnly(true)]
		public KBObjectReference DynamicLayout
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<KBObjectReference>("DynamicLayout");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("DynamicLayout", value);
			}
		}

		/// <summary>
		/// Always hidden by IsVisibleProperty. GetLayoutVariableSourceFromDataSource uses it only
		/// when the base object is a transaction or there is no base object.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		public DynamicLayoutVariableSourceEnum DefaultSource
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<DynamicLayoutVariableSourceEnum>("DefaultSource");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("DefaultSource", value);
			}
		}

		/// <summary>
		/// When the parent is not a BaseGridNode, GetBaseKBObjectFromParent checks this property
		/// first, before DataProvider and BasedOnSDT.
		/// </summary>
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Transaction))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public KBObjectReference BaseTrn
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<KBObjectReference>("BaseTrn");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("BaseTrn", value);
			}
		}

		/// <summary>
		/// Used as the base object only when BaseTrn is empty and the parent is not a BaseGridNode.
		/// </summary>
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(DataProvider))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public KBObjectReference DataProvider
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<KBObjectReference>("DataProvider");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("DataProvider", value);
			}
		}

		/// <summary>
		/// Third choice for the base object. When set, GetVariables also produces the typed SDT
		/// variable.
		/// </summary>
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(SDT))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public KBObjectReference BasedOnSDT
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<KBObjectReference>("BasedOnSDT");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("BasedOnSDT", value);
			}
		}
		#endregion

		#region Property Visible Resolution
		/// <summary>
		/// DefaultSource is always hidden. The three data-source properties are hidden when the
		/// parent is a LayoutGridNode. Every other property is visible.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "DefaultSource":
					return false;
				case "DataProvider":
				case "BaseTrn":
				case "BasedOnSDT":
					return !(Parent is LayoutGridNode);
				default:
					return true;
			}
		}
		#endregion

		#region Model On-line Event Handlers
		/// <summary>
		/// Resolves the referenced panel's designer root, then its UI elements node, and syncs each
		/// kind of slot. Reordering runs last so that nodes added by the earlier steps also end up
		/// in layout order.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void OnDynamicLayoutChanged()
		{
			LayoutDefinitionUIElementsNode layoutElements = ((LayoutDefinitionRootNode)DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement).GetChildByType<LayoutDefinitionUIElementsNode>();
			UpdateVariableSlotsInLayout(layoutElements);
			UpdateActionSlotsInLayout(layoutElements);
			UpdateTextblockSlotsInLayout(layoutElements);
			UpdateAttributesSectionsInLayout(layoutElements);
			UpdateActionsSectionsInLayout(layoutElements);
			ReorderContentNodes(layoutElements);
		}
		#endregion

		/// <summary>
		/// Detaches every IDynamicLayoutContentNode child, then re-adds them in the order of the
		/// layout elements, matching LayoutSlotName to InternalName. Example: layout [Title, Save]
		/// with children [SaveAction, TitleText] gives [TitleText, SaveAction]. A content node
		/// whose slot name matches no element is not re-added. Re-added nodes are appended, so they
		/// follow any children of other kinds.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReorderContentNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> nodesToRemove = new List<BaseDesignerNode>();
			foreach (BaseDesignerNode n in this.Children.Where(n => n is IDynamicLayoutContentNode))
			{
				nodesToRemove.Add(n);
			}
			this.Children.RemoveAll(nodesToRemove);

			foreach (BaseDesignerNode layoutDefinitionNode in layoutElements.Children)
			{
				// FirstOrDefault takes the first detached node for the slot. A second node with
				// the same slot name is not put back.
				BaseDesignerNode contentNode = nodesToRemove.FirstOrDefault(n => (n as IDynamicLayoutContentNode).LayoutSlotName == layoutDefinitionNode.InternalName);
				if (contentNode != null)
					this.Children.Add(contentNode);
			}
		}

		/// <summary>
		/// Returns with no change when there is no base object. When the candidate list is null or
		/// empty, variable nodes are neither created nor removed.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateVariableSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			KBObject baseObject = GetBaseKBObjectFromParent();
			if (baseObject == null)
				return;
			List<AbstractAttribute> candidateAttributes = ObjectStructureHelper.GetStructureInference(baseObject).GetCandidateAttributes();
			if (candidateAttributes != null && candidateAttributes.Count > 0)
			{
				AbstractAttribute pkAtt;
				AbstractAttribute datt;
				AbstractAttribute iatt;
				// Picks out the single primary key, the description attribute and the image
				// attribute. These seed the inference of new variable nodes.
				GetSignificantAttributes(candidateAttributes, out pkAtt, out datt, out iatt);
				UpdateVariableContents(candidateAttributes, layoutElements, pkAtt, datt, iatt);
				// Removal runs after creation, so only nodes whose slot has left the layout are
				// dropped.
				RemoveInvalidVariableNodes(layoutElements);
			}
		}

		/// <summary>
		/// First adds a LayoutActionNode for each action definition that has no action child with
		/// that slot name. Then it removes action children whose slot is no longer defined.
		/// Existing nodes are kept as they are, so their settings survive a layout refresh.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateActionSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> nodesToRemove;
			foreach (LayoutDefinitionActionNode actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionActionNode>())
			{
				//logic to create actions if they do not exist already.
				if (this.Children.All(tv => !(tv is LayoutActionNode) || (tv as LayoutActionNode).LayoutSlotName != actionDefinition.InternalName))
				{
					LayoutActionNode gAction = new LayoutActionNode(this, (FormDesignerPart)FormDesignerPart);
					gAction.LayoutSlotName = actionDefinition.InternalName;
					gAction.InferPropertiesFromLayout(actionDefinition);
					this.AddNewChild(gAction);
				}
			}
			nodesToRemove = new List<BaseDesignerNode>();
			foreach (LayoutActionNode gridAction in GetChildrenByType<LayoutActionNode>())
			{
				// Count() == 0 means no action definition in the layout carries this node's slot
				// name.
				if (layoutElements.GetChildrenByType<LayoutDefinitionActionNode>().Where(v => (v as LayoutDefinitionActionNode).InternalName == gridAction.LayoutSlotName).Count() == 0)
					nodesToRemove.Add(gridAction);
			}
			this.Children.RemoveAll(nodesToRemove);
		}

		/// <summary>
		/// Same add-then-prune pattern as the action slots, applied to text blocks. New
		/// TextBlockNodes take the slot name as their candidate internal name too.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> nodesToRemove;
			foreach (LayoutDefinitionTextblockNode actionDefinition in layoutElements.Children
				.Where(v => v is LayoutDefinitionTextblockNode)
				.Select(v => v as LayoutDefinitionTextblockNode))
			{
				if (this.Children.All(layoutNode => !(layoutNode is TextBlockNode) || (layoutNode as TextBlockNode).LayoutSlotName != actionDefinition.InternalName))
				{
					TextBlockNode txt = new TextBlockNode(this, FormDesignerPart as FormDesignerPart);
					txt.LayoutSlotName = actionDefinition.InternalName;
					txt.CandidateInternalName = actionDefinition.InternalName;
					this.AddNewChild(txt);
				}
			}
			nodesToRemove = new List<BaseDesignerNode>();
			foreach (TextBlockNode gridAction in GetChildrenByType<TextBlockNode>())
			{
				// A text block is pruned when no text block definition has an InternalName equal
				// to its LayoutSlotName.
				if (layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>().Where(v => (v as LayoutDefinitionTextblockNode).InternalName == gridAction.LayoutSlotName).Count() == 0)
					nodesToRemove.Add(gridAction);
			}
			this.Children.RemoveAll(nodesToRemove);
		}

		/// <summary>
		/// Adds a fresh AttributesNode for each attributes definition every time it runs, without
		/// looking for existing ones. ExtractAttributesToInclude then fills the new node with one
		/// child per chosen attribute.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateAttributesSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			KBObject baseObject = GetBaseKBObjectFromParent();
			if (baseObject == null)
				return;
			List<AbstractAttribute> candidateAttributes = ObjectStructureHelper.GetStructureInference(baseObject).GetCandidateAttributes();
			foreach (LayoutDefinitionAttributesNode attsNodes in layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>())
			{
				AttributesNode attributesNode = new AttributesNode(this, (FormDesignerPart)FormDesignerPart);
				attributesNode.CandidateInternalName = attsNodes.InternalName;
				attributesNode.LayoutSlotName = attsNodes.InternalName;
				this.AddNewChild(attributesNode);
				foreach (AbstractAttribute extractedAtt in ExtractAttributesToInclude(candidateAttributes, attsNodes))
				{
					// The source depends only on the base object and DefaultSource, so every
					// attribute in this loop gets the same answer.
					DynamicLayoutVariableSourceEnum source = GetLayoutVariableSourceFromDataSource();

					AttributeNode attNode = null;
					VariableNode vn = null;
					SDTVariableNode sdtNode = null;

					// Attribute gives an AttributeNode that references the attribute's key.
					// Variable gives a VariableNode based on it. SDT gives an SDTVariableNode
					// bound by field name. Any other value leaves all three null, so nothing is
					// added for that attribute.
					switch (source)
					{
						case DynamicLayoutVariableSourceEnum.Attribute:
							attNode = new AttributeNode(attributesNode, (FormDesignerPart)FormDesignerPart);
							break;
						case DynamicLayoutVariableSourceEnum.Variable:
							vn = new VariableNode(attributesNode, (FormDesignerPart)FormDesignerPart);
							break;
						case DynamicLayoutVariableSourceEnum.SDT:
							sdtNode = new SDTVariableNode(attributesNode, (FormDesignerPart)FormDesignerPart);
							break;
						default:
							break;
					}

					if (attNode != null)
					{
						attNode.CandidateInternalName = extractedAtt.CandidateInternalName;
						attNode.Attribute = new KBObjectReference(extractedAtt.BasedOn.ObjKey);
						attNode.Visible = extractedAtt.VisibleDefault;
						attributesNode.AddNewChild(attNode);
					}

					if (vn != null)
					{
						vn.CandidateInternalName = extractedAtt.CandidateInternalName;
						vn.BasedOn = new Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference(extractedAtt.BasedOn.ObjKey);
						vn.Visible = extractedAtt.VisibleDefault;
						attributesNode.AddNewChild(vn);
					}

					if (sdtNode != null)
					{
						sdtNode.CandidateInternalName = extractedAtt.CandidateInternalName;
						// SDT items are bound by the attribute's name, not by a key.
						sdtNode.Field = extractedAtt.Name;
						sdtNode.Visible = extractedAtt.VisibleDefault;
						attributesNode.AddNewChild(sdtNode);
					}
				}
			}
		}

		/// <summary>
		/// Adds one ActionsNode per actions-section definition. Both its slot name and its
		/// candidate name are the definition's InternalName.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateActionsSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			foreach (LayoutDefinitionActionsNode layoutNodeAction in layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>())
			{
				ActionsNode action = new ActionsNode(this, (FormDesignerPart)FormDesignerPart);
				action.CandidateInternalName = layoutNodeAction.InternalName;
				action.LayoutSlotName = layoutNodeAction.InternalName;
				AddNewChild(action);
			}
		}

		/// <summary>
		/// All returns the candidates unchanged. Unused drops candidates whose key is already bound
		/// by a direct LayoutVariableNode child. None, or any other value, yields nothing. Example:
		/// candidates A, B, C with one variable node bound to B gives A and C.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private IEnumerable<AbstractAttribute> ExtractAttributesToInclude(List<AbstractAttribute> candidateAtts, LayoutDefinitionAttributesNode attsNodes)
		{
			IEnumerable<AbstractAttribute> includeFilter;
			switch (attsNodes.AttributeImportInference)
			{
				case AttributeImportInferenceEnum.All:
					includeFilter = candidateAtts;
					break;
				case AttributeImportInferenceEnum.Unused:
					BaseCollection<EntityKey> usedAttsKeys = new BaseCollection<EntityKey>();
					foreach (LayoutVariableNode variableNode in GetChildrenByType<LayoutVariableNode>())
					{
						if (variableNode.Attribute!=null)
							usedAttsKeys.Add(variableNode.Attribute.EntityKey);
						// A variable counts as using an attribute only when its BasedOn kind is
						// Value. Its Attribute reference counts whenever it is set.
						if (variableNode.BasedOn!=null && variableNode.BasedOn.BasedOn == Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnType.Value)
						{
							usedAttsKeys.Add(variableNode.BasedOn.ObjKey);
						}
					}
					// Where is lazy, but usedAttsKeys is complete before the caller enumerates the
					// result.
					includeFilter = candidateAtts.Where(att => !usedAttsKeys.Contains(att.BasedOn.ObjKey));
					break;
				case AttributeImportInferenceEnum.None:
				default:
					includeFilter = Enumerable.Empty<AbstractAttribute>();
					break;
			}
			return includeFilter;
		}
		#region Transformations

		/// <summary>
		/// Under a BaseGridNode parent only the grid's own BaseTrn, DataProvider and GridSDT are
		/// consulted, in that order, and this node's properties are ignored. Otherwise this node's
		/// three properties are checked in the same order. The first one set wins, and null means
		/// none is set.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public KBObject GetBaseKBObjectFromParent()
		{
			BaseGridNode g;
			if (Parent is BaseGridNode)
			{
				g = Parent as BaseGridNode;
				if (g.BaseTrn != null)
					return g.BaseTrn.GetKBObject(FormDesignerPart.Model);
				else if (g.DataProvider != null)
					return g.DataProvider.GetKBObject(FormDesignerPart.Model);
				else if (g.GridSDT != null)
					return g.GridSDT.GetKBObject(FormDesignerPart.Model);
				return null;
			}
			if (BaseTrn != null)
				return BaseTrn.GetKBObject(FormDesignerPart.Model);
			else if (DataProvider != null)
				return DataProvider.GetKBObject(FormDesignerPart.Model);
			else if (BasedOnSDT != null)
				return BasedOnSDT.GetKBObject(FormDesignerPart.Model);
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private Datasource_Enum GetSelectedSource()
		{
			KBObject source = GetBaseKBObjectFromParent();
			// With no base object the source counts as a transaction, which lets DefaultSource
			// decide the variable source.
			if (source == null) return Datasource_Enum.Transaction;
			if (source is Transaction) return Datasource_Enum.Transaction;
			if (source is DataProvider) return Datasource_Enum.DataProvider;
			if (source is SDT) return Datasource_Enum.SDT;
			if (source is Procedure) return Datasource_Enum.Procedure;
			// Any base object other than a transaction, data provider, SDT or procedure stops the
			// process with SDPanelDesignerException.
			throw new SDPanelDesignerException(string.Format(Messages.ObjectIsNotValidSourceForLayoutBasedRegion, source.Name));
		}

		/// <summary>
		/// Removes LayoutVariableNode children whose LayoutSlotName matches no variable definition
		/// in the layout.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RemoveInvalidVariableNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> nodesToRemove = new List<BaseDesignerNode>();
			foreach (LayoutVariableNode node in GetChildrenByType<LayoutVariableNode>())
			{
				if (layoutElements.GetChildrenByType<LayoutDefinitionVariableNode>().Where(v => (v as LayoutDefinitionVariableNode).InternalName == node.LayoutSlotName).Count() == 0)
					nodesToRemove.Add(node);
			}
			this.Children.RemoveAll(nodesToRemove);
		}

		/// <summary>
		/// Creates a LayoutVariableNode only for variable slots that have none yet. Each new node
		/// gets its source from the data source and infers its binding from the significant
		/// attributes and the slot definition.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateVariableContents(List<AbstractAttribute> candidateAttributes, LayoutDefinitionUIElementsNode layoutElements, AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt)
		{
			foreach (LayoutDefinitionVariableNode variableNode in layoutElements.GetChildrenByType<LayoutDefinitionVariableNode>())
			{
				if (this.Children.All(layoutNode => !(layoutNode is LayoutVariableNode) || (layoutNode as LayoutVariableNode).LayoutSlotName != variableNode.InternalName))
				{
					LayoutVariableNode layoutVar = new LayoutVariableNode(this, FormDesignerPart);
					layoutVar.LayoutSlotName = variableNode.InternalName;
					layoutVar.Source = GetLayoutVariableSourceFromDataSource();
					layoutVar.InferPropertiesFromDatasource(pkAtt, datt, iatt, candidateAttributes, variableNode);
					this.AddNewChild(layoutVar);
				}
			}
		}

		/// <summary>
		/// Data providers and procedures map to Variable, and SDTs map to SDT. Transactions, and
		/// the missing-base case treated as one, map to DefaultSource. Example: with a data
		/// provider as base, the result is Variable whatever DefaultSource holds. This can throw
		/// through GetSelectedSource.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private DynamicLayoutVariableSourceEnum GetLayoutVariableSourceFromDataSource()
		{
			DynamicLayoutVariableSourceEnum result;
			Datasource_Enum datasource;
			result = DefaultSource;
			datasource = GetSelectedSource();
			switch (datasource)
			{
				case Datasource_Enum.DataProvider:
				case Datasource_Enum.Procedure:
					result = DynamicLayoutVariableSourceEnum.Variable;
					break;
				case Datasource_Enum.SDT:
					result = DynamicLayoutVariableSourceEnum.SDT;
					break;
				case Datasource_Enum.Transaction:
					result = DefaultSource;
					break;
				default:
					break;
			}
			return result;
		}

		/// <summary>
		/// pkAtt is set only when exactly one candidate is a primary key, so a two-part key such as
		/// OrderId plus LineId leaves it null. For description and image the last matching
		/// candidate wins.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void GetSignificantAttributes(List<AbstractAttribute> candidateAttributes, out AbstractAttribute pkAtt, out AbstractAttribute datt, out AbstractAttribute iatt)
		{
			pkAtt = null;
			datt = null;
			iatt = null;
			if (candidateAttributes.Where(att => att.IsPrimaryKey).Count() == 1)
			{
				pkAtt = candidateAttributes.First(att => att.IsPrimaryKey);
			}
			foreach (AbstractAttribute att in candidateAttributes)
			{
				if (att.IsDescriptionAttribute)
					datt = att;
				if (att.IsImageAttribute)
					iatt = att;
			}
		}

		/// <summary>
		/// Loads the layout panel's designer root, extracts the user-region XML for the requested
		/// platform and orientation, and applies the grid rewrites. It returns the rewritten region
		/// as an XML string.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
		{
			KBObject rawDynamicLayoutKBObject = DynamicLayout.GetKBObject(FormDesignerPart.Model);
			LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode)rawDynamicLayoutKBObject.Parts.Get<FormDesignerPart>().RootElement;
			XmlNode resultNode = GetDynamicLayoutFormUserRegionRoot(rawDynamicLayoutKBObject, rootNode, layoutRoot);
			ApplyGridTransformations(resultNode, rootNode, layoutRoot, s);
			return resultNode.OuterXml;
		}

		/// <summary>
		/// Builds the name maps first, then locates the layout's grid element and throws if the
		/// region has none. The parent is treated as the host BaseGridNode, whose control name,
		/// default action and SDT collection are written onto that element.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ApplyGridTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, LayoutSize s)
		{
			XmlNode gridNode;
			LayoutDefinitionUIElementsNode layoutNode = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
			List<XmlNode> modifiedNodes = new List<XmlNode>();
			Dictionary<string, string> controlNameMap;
			Dictionary<string, string> variableNameMap;
			BaseGridNode tmpGridNode;
			GetControlsAndVariablesTransformationMap(controlNameMap = new Dictionary<string, string>(), variableNameMap = new Dictionary<string, string>());
			gridNode = node.SelectSingleNode(rootNode.GridXpathSearchExpression);
			if (gridNode == null)
				throw new SDPanelDesignerException(string.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, DynamicLayout.GetName(FormDesignerPart.Model), rootNode.GetControlNameFromId("Grid")));
			tmpGridNode = Parent as BaseGridNode;
			gridNode.Attributes["controlName"].Value = tmpGridNode.GetControlNameFromId("Grid");

			/* Set grid defaultAction event property */
			if (tmpGridNode.ShouldGenerateDefaultAction())
				SDLayoutHelper.SetProperty(gridNode, "defaultAction", tmpGridNode.GetEventNameFromId("DefaultAction"));

			/* Set grid collection property */
			if (tmpGridNode.GridType == GridType_Enum.SDTGrid)
				SDLayoutHelper.SetProperty(gridNode, "collection", tmpGridNode.GetSDTCollection());

			if (gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
			{
				string objList = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
				foreach (KeyValuePair<string, string> variableMapping in variableNameMap)
				{
					// The custom properties may hold variable names both raw and XML-escaped, so
					// each mapping is applied in both forms. For example, "&amp;Name" is handled
					// as well as "&Name".
					objList = objList.Replace(variableMapping.Key, variableMapping.Value);
					objList = objList.Replace(variableMapping.Key.Replace("&", "&amp;"), variableMapping.Value.Replace("&", "&amp;"));
				}
				gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value = objList;
			}
			// Order matters. Auxiliary-variable and child rewrites look elements up by the
			// layout's original names, so the control and event renaming that replaces those names
			// runs last.
			modifiedNodes.Add(gridNode);
			ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes, layoutRoot, s);
			ApplyChildrenTransformations(node, rootNode, layoutNode, modifiedNodes, layoutRoot, s);
			AddNamespaceToControlNamesAndEvents(node, rootNode, controlNameMap, variableNameMap);
		}

		/// <summary>
		/// Same pipeline as GetGridLayout, but without the grid-specific steps.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string GetDetailLayout(LayoutSize s, XmlNode layoutRoot)
		{
			KBObject rawDynamicLayoutKBObject = DynamicLayout.GetKBObject(FormDesignerPart.Model);
			LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode)rawDynamicLayoutKBObject.Parts.Get<FormDesignerPart>().RootElement;
			XmlNode resultNode = GetDynamicLayoutFormUserRegionRoot(rawDynamicLayoutKBObject, rootNode, layoutRoot);
			ApplyDetailTransformations(resultNode, rootNode, layoutRoot, s);
			return resultNode.OuterXml;
		}

		/// <summary>
		/// Same map-building and ordering as the grid path, minus the grid lookup and the grid
		/// attribute rewrites.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ApplyDetailTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, LayoutSize s)
		{
			Dictionary<string, string> controlNameMap;
			Dictionary<string, string> variableNameMap;
			GetControlsAndVariablesTransformationMap(controlNameMap = new Dictionary<string, string>(), variableNameMap = new Dictionary<string, string>());
			LayoutDefinitionUIElementsNode layoutNode = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
			List<XmlNode> modifiedNodes = new List<XmlNode>();
			ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes, layoutRoot, s);
			ApplyChildrenTransformations(node, rootNode, layoutNode, modifiedNodes, layoutRoot, s);
			AddNamespaceToControlNamesAndEvents(node, rootNode, controlNameMap, variableNameMap);
		}

		/// <summary>
		/// The "//" XPath searches the whole owning document, not only the node's subtree. Every
		/// element whose controlName equals a map key gets the mapped name. Every onClickEvent
		/// naming a layout event is redirected to this node's event for the same method.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddNamespaceToControlNamesAndEvents(XmlNode node, LayoutDefinitionRootNode rootNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			foreach (KeyValuePair<string, string> kvPair in controlNameMap)
			{
				foreach (XmlNode tmp in node.SelectNodes(string.Format("//*[@controlName=\"{0}\"]", kvPair.Key)))
				{
					SDLayoutHelper.SetProperty(tmp, "controlName", kvPair.Value);
				}
			}
			foreach (LayoutDefinitionEventNode layoutDefinitionEventNode in rootNode.GetLayoutDefinitionEventNodes())
			{
				foreach (XmlNode tmp in node.SelectNodes(string.Format("//*[@onClickEvent=\"{0}\"]", layoutDefinitionEventNode.GetLayoutEventName())))
				{
					SDLayoutHelper.SetProperty(tmp, "onClickEvent", GetEventNameFromId(layoutDefinitionEventNode.MethodName));
				}
			}
		}

		/// <summary>
		/// Finds data elements whose attribute is "&amp;" plus an auxiliary variable name and
		/// points them at this node's variable for that id. Example: "&amp;Count" becomes "&amp;"
		/// plus GetVariableNameFromId("Count"). Each changed element is also recorded in
		/// modifiedNodes.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ApplyAuxiliarVariableTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
		{
			foreach (Variable auxiliarVar in GetAuxiliarVariables(rootNode))
			{
				foreach (XmlNode tmp in node.SelectNodes(string.Format(".//data[@attribute=\"&{0}\"]", auxiliarVar.Name)))
				{
					tmp.Attributes["attribute"].Value = "&" + GetVariableNameFromId(auxiliarVar.Name);
					modifiedNodes.Add(tmp);
				}
			}
		}

		/// <summary>
		/// Each dynamic-layout content child rewrites the XML for its own slot, sharing the
		/// modifiedNodes list.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ApplyChildrenTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
		{
			foreach (BaseDesignerNode bdn in Children.Where(n => n is IDynamicLayoutContentNode))
			{
				(bdn as IDynamicLayoutContentNode).ApplyTransformation(node, layoutNode, modifiedNodes, layoutRoot, s);
			}
		}

		/// <summary>
		/// Always produces the detail form of the layout, never the grid form.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			return GetDetailLayout(s, layoutRoot);
		}
		#endregion

		#region GetMaps
		/// <summary>
		/// Maps layout event names to host event names from two sources. The first is layout
		/// methods whose id the parent also defines, mapped to the parent's event name. The second
		/// is this node's dynamic methods, from the layout event's "Event" name to this node's
		/// event name. Dictionary.Add throws if two entries produce the same key.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutRootNode)
		{
			Dictionary<string, string> result = new Dictionary<string, string>();
			IDictionary<string, MethodDefAttribute> parentMethodDef = Parent.GetMethodDefinitionDictionary();
			foreach (MethodDefAttribute dynamicMethod in layoutRootNode.GetMethodDefinitionDictionary().Values)
			{
				if (parentMethodDef.ContainsKey(dynamicMethod.InternalId))
					result.Add(layoutRootNode.GetEventNameFromId(dynamicMethod.InternalId), Parent.GetEventNameFromId(dynamicMethod.InternalId));
			}
			foreach (MethodDefAttribute dynamicMethod in GetDynamicMethods())
			{
				LayoutDefinitionEventNode layoutEventNode = layoutRootNode.GetLayoutDefinitionEventNode(dynamicMethod.InternalId);
				result.Add(layoutEventNode.GetEventNameFromId("Event"), GetEventNameFromId(dynamicMethod.InternalId));
			}
			return result;
		}

		/// <summary>
		/// Fills the caller's dictionaries in a fixed order: the grid name, then each content
		/// child's entries, then auxiliary variables, then every remaining named control in the
		/// layout XML. Earlier entries are never replaced by the final prefix step.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GetControlsAndVariablesTransformationMap(Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			SDPanel dynamicLayoutCopy = DynamicLayout.GetKBObject(FormDesignerPart.Model) as SDPanel;
			LayoutDefinitionRootNode layoutRootNode = dynamicLayoutCopy.Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;
			if (Parent is BaseGridNode)
				controlNameMap.Add(layoutRootNode.GetControlNameFromId("Grid"), Parent.GetControlNameFromId("Grid"));
			LayoutDefinitionUIElementsNode layoutNode = layoutRootNode.GetChildByType<LayoutDefinitionUIElementsNode>();

			foreach (BaseDesignerNode bdn in Children.Where(n => n is IDynamicLayoutContentNode))
			{
				(bdn as IDynamicLayoutContentNode).AddControlsToTransformationMap(layoutNode, controlNameMap, variableNameMap);
			}
			foreach (Variable auxiliarVar in GetAuxiliarVariables(layoutRootNode))
			{
				// The indexer overwrites any entry a child added for the same key. Example:
				// auxiliary "Count" maps "&Count" to "&" plus this node's variable name for
				// "Count".
				variableNameMap["&" + auxiliarVar.Name] = "&" + GetVariableNameFromId(auxiliarVar.Name);
			}
			// Controls not yet mapped are given the parent's InternalName as a prefix. Example:
			// parent "Grid1" and control "Title" give "Grid1_Title". Elements with an empty
			// controlName are skipped by the XPath filter.
			foreach (XmlNode tmp in GetDynamicLayoutFrom(dynamicLayoutCopy).SelectNodes("//*[@controlName][@controlName!=\"\"]"))
			{
				if (!controlNameMap.ContainsKey(tmp.Attributes["controlName"].Value))
					controlNameMap[tmp.Attributes["controlName"].Value] = Parent.InternalName + "_" + tmp.Attributes["controlName"].Value;
			}
		}
		#endregion

		#region GetCommands
		/// <summary>
		/// Open Layout is offered only under a grid, while Change Layout is always offered.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			if (this.Parent is BaseGridNode)
				yield return new CommandOpenLayout();
			yield return new CommandChangeLayout();
		}
		#endregion

		/// <summary>
		/// Reports an empty list of supported child types.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			return new List<Type>();
		}

		#region IDynamicMethodsGenerator Members

		/// <summary>
		/// Produces one MethodDefAttribute per event node in the layout. Each event name pattern is
		/// resolved against the control and variable maps, so generated names match the renamed
		/// controls and variables.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ICollection<MethodDefAttribute> GetDynamicMethods()
		{
			ICollection<MethodDefAttribute> result = new BaseCollection<MethodDefAttribute>();
			LayoutDefinitionUIElementsNode layoutNode = GetLayoutDefinitionUIElements();
			LayoutDefinitionRootNode layoutNodeRoot = layoutNode.FormDesignerPart.RootElement as LayoutDefinitionRootNode;
			KBObject rawDynamicLayout = layoutNode.FormDesignerPart.KBObject;
			XmlDocument tempDocument = new XmlDocument();
			XmlElement tempElement = tempDocument.CreateElement("detail");
			(rawDynamicLayout as SDPanel).PatternPart.PanelElement.ToXml(tempElement, Packages.Patterns.Objects.SerializationFormat.Xml);
			tempDocument.AppendChild(tempElement);
			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
			GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);
			foreach (LayoutDefinitionEventNode eventNode in layoutNodeRoot.GetLayoutDefinitionEventNodes())
			{
				MethodDefAttribute method = new MethodDefAttribute(eventNode.MethodName,
																	eventNode.MethodType,
																	eventNode.MethodVisibilityTypeEnum,
																	eventNode.GetFinalGenerationEventNamePattern(controlNameMap, variableNameMap),
																	false);
				result.Add(method);
			}
			return result;
		}

		/// <summary>
		/// Looks up the event node with the method's InternalId in the layout root and returns its
		/// user-defined source, rewritten with the host's names.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetMethod(MethodDefAttribute method)
		{
			string eventId = method.InternalId;
			LayoutDefinitionUIElementsNode layoutElements = GetLayoutDefinitionUIElements();
			LayoutDefinitionRootNode root = (layoutElements as LayoutDefinitionUIElementsNode).Parent as LayoutDefinitionRootNode;
			LayoutDefinitionEventNode currentNode = root.GetLayoutDefinitionEventNode(eventId);
			return GetMappedSource(currentNode.GetUserDefinedEventSource(), layoutElements);
		}

		/// <summary>
		/// Fetches the layout's standard source for the given event id and applies the same name
		/// mapping.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetStandardMethodSource(string eventId)
		{
			LayoutDefinitionUIElementsNode layoutElements = GetLayoutDefinitionUIElements();
			LayoutDefinitionRootNode root = layoutElements.FormDesignerPart.RootElement as LayoutDefinitionRootNode;
			return GetMappedSource(root.GetStandardEventNameSourceFromId(eventId),layoutElements);
		}

		/// <summary>
		/// A null source returns null before any maps are built. Otherwise the control map,
		/// variable map and event map are built fresh on each call and applied in that order.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetMappedSource(string layoutSource, LayoutDefinitionUIElementsNode layoutElements)
		{
			Dictionary<string, string> controlNameMap;
			Dictionary<string, string> variableNameMap;
			Dictionary<string, string> eventNameMap;
			string result;
			if (layoutSource == null)
				return null;
			object layoutRoot = layoutElements.FormDesignerPart;
			KBObject layoutRawObject = (KBObject)(layoutRoot as FormDesignerPart).KBObject;
			LayoutDefinitionRootNode layoutRootNode = (LayoutDefinitionRootNode)(layoutRoot as FormDesignerPart).RootElement;
			GetDynamicLayoutFrom(layoutRawObject);
			GetControlsAndVariablesTransformationMap(controlNameMap = new Dictionary<string, string>(), variableNameMap = new Dictionary<string, string>());
			eventNameMap = GetMethodNameTransformationMap(layoutRootNode);
			result = layoutSource;
			// Matches a word surrounded by non-word characters. The flanking characters are
			// consumed, and each match goes to a ControlMatchEvaluator built over the control map.
			result = Regex.Replace(result, @"\W(\w+)\W", new ControlMatchEvaluator(controlNameMap).Evaluator);
			// Matches "&" followed by a letter and then letters, digits or underscores, optionally
			// followed by one non-word character. These matches are evaluated against the variable
			// map.
			result = Regex.Replace(result, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new ControlMatchEvaluator(variableNameMap).Evaluator);
			// Matches "Do", whitespace and a quoted name. The captured group keeps its quotes, and
			// "." keeps the match on one line. These matches are evaluated against the event map.
			result = Regex.Replace(result, @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new ControlMatchEvaluator(eventNameMap).Evaluator);
			result = this.RemoveUnneededSlots(result);
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string RemoveUnneededSlots(string eventSource)
		{
			return eventSource;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}
		#endregion

		#region IDynamicVariablesGenerator
		/// <summary>
		/// One reserved definition per auxiliary variable. The doubled braces in the format string
		/// give literal braces, so "Count" yields the pattern "{InternalName}_Count".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ICollection<VariableDefAttribute> GetDynamicVariables()
		{
			ICollection<VariableDefAttribute> result = new List<VariableDefAttribute>();
			SDPanel rawKBObject = DynamicLayout.GetKBObject(FormDesignerPart.Model) as SDPanel;
			LayoutDefinitionRootNode layoutRootNode = rawKBObject.Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;
			foreach (Variable dynamicVar in GetAuxiliarVariables(layoutRootNode))
			{
				result.Add(new VariableDefAttribute(dynamicVar.Name, VariableVisibilityType_Enum.RESERVED, string.Format("{{InternalName}}_{0}", dynamicVar.Name), false));
			}
			return result;
		}

		/// <summary>
		/// Iterator that runs only when enumerated. It yields a clone of each auxiliary variable in
		/// varPart under its layout name. When BasedOnSDT is set it adds a variable typed to that
		/// SDT under the reserved id "SDTVariable".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			LayoutDefinitionRootNode layoutRootNode = (LayoutDefinitionRootNode)DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;
			foreach (Variable auxiliarVar in GetAuxiliarVariables(layoutRootNode))
			{
				yield return new FormVariable((Variable)auxiliarVar.Clone(varPart), (string)(auxiliarVar.Name));
			}
			if (BasedOnSDT != null)
			{
				Variable sdtVariable = new Variable(varPart);
				SDT sdt = BasedOnSDT.GetKBObject(FormDesignerPart.Model) as SDT;
				// ATTCUSTOMTYPE is what types the new variable as the referenced SDT.
				sdtVariable.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(sdt, eDBType.OBJECT));
				yield return new FormVariable(sdtVariable, "SDTVariable");
			}
		}

		#endregion
		/// <summary>
		/// Resolves the final name of the reserved variable declared by the class's VariableDef.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string BasedOnSDTVariableName()
		{
			return GetVariableNameFromId("SDTVariable");
		}

		/// <summary>
		/// Only LayoutVariableNode children with a null or empty slot name may be deleted.
		/// Slot-bound nodes and every other kind of child refuse deletion.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool CanDeleteChild(BaseDesignerNode child)
		{
			return child is LayoutVariableNode && string.IsNullOrEmpty((child as LayoutVariableNode).LayoutSlotName);
		}

		/// <summary>
		/// Same path from DynamicLayout to the UI elements node as in OnDynamicLayoutChanged,
		/// reused by the method generators.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal LayoutDefinitionUIElementsNode GetLayoutDefinitionUIElements()
		{
			LayoutDefinitionRootNode layoutRootNode = (LayoutDefinitionRootNode)DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;
			LayoutDefinitionUIElementsNode layoutElements = layoutRootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
			return layoutElements;
		}

		/// <summary>
		/// Serializes the panel element of the SDPanel into a new document under a "detail" root.
		/// The XPath searches above run on this document.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static XmlDocument GetDynamicLayoutFrom(object layout)
		{
			SDPanel rawKBObject = layout as SDPanel;
			XmlDocument result = new XmlDocument();
			XmlElement root = (XmlElement)result.CreateElement("detail");
			rawKBObject.PatternPart.PanelElement.ToXml(root, Packages.Patterns.Objects.SerializationFormat.Xml);
			result.AppendChild(root);
			return result;
		}

		/// <summary>
		/// Reads Platform and Orientation from layoutRoot, where a missing attribute means no
		/// constraint. Among the "layout" elements, the last one consistent on both counts wins. If
		/// none is consistent, the first layout is used. The user region is then selected inside
		/// it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static XmlNode GetDynamicLayoutFormUserRegionRoot(object layout, object definitionRoot, object layoutRoot)
		{
			string orientation;
			string platform;

			platform = (layoutRoot as XmlNode).Attributes["Platform"] != null ? (string)(layoutRoot as XmlNode).Attributes["Platform"].Value : null;
			orientation = (layoutRoot as XmlNode).Attributes["Orientation"] != null ? (string)(layoutRoot as XmlNode).Attributes["Orientation"].Value : null;
			XmlDocument layoutDocument = GetDynamicLayoutFrom(layout);
			XmlNode userRegionRootNode = layoutDocument.SelectSingleNode("//layout");
			foreach (XmlNode layoutNodeVariation in layoutDocument.SelectNodes("//layout"))
			{
				string varPlatform;
				string varOrientation;
				varPlatform = (layoutNodeVariation as XmlNode).Attributes["Platform"] != null ? (layoutNodeVariation as XmlNode).Attributes["Platform"].Value : null;
				varOrientation = (layoutNodeVariation as XmlNode).Attributes["Orientation"] != null ? (layoutNodeVariation as XmlNode).Attributes["Orientation"].Value : null;
				// A missing value on either side counts as a match. Example: request Platform
				// "Android" with no Orientation, and layouts [no attributes, Android, iOS]. The
				// first two match and iOS does not, so the Android layout is chosen.
				bool areOrientationsConsistent = (orientation == null || varOrientation == null || orientation == varOrientation);
				bool arePlatformsConsistent = (platform == null || varPlatform == null || platform == varPlatform);
				if (!(areOrientationsConsistent && arePlatformsConsistent))
					continue;
				userRegionRootNode = layoutNodeVariation;
			}
			return userRegionRootNode.SelectSingleNode((definitionRoot as LayoutDefinitionRootNode).UserRegionXpathSearchExpression);
		}

		/// <summary>
		/// Returns the layout panel's variables minus standard ones and minus those the layout root
		/// reports as last generated. The filter is a lazy Where, evaluated on enumeration.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static IEnumerable<Variable> GetAuxiliarVariables(object layoutRootNode)
		{
			List<string> layoutGeneratedVariables = ((BaseDesignerRootNode)layoutRootNode).LastGeneratedVariables();
			return ((((BaseDesignerNode)layoutRootNode).FormDesignerPart.KBObject) as SDPanel).GetPart().Variables.Where(var => !layoutGeneratedVariables.Contains(var.Name) && !var.IsStandard);
		}
		#region Overrides
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			return 20896;
		}
		#endregion
	}
}
