/*
 * Binds a designer node to another panel object whose layout defines named slots, and keeps the
 * node's children in step with those slots. The node finds its data source (transaction, data
 * provider, SDT or procedure) on itself or on a grid parent, and builds one child per variable,
 * action, textblock, attributes or actions slot. To emit layout XML, it serializes the referenced
 * panel and picks the layout element that matches the caller's platform and orientation. It then
 * rewrites grid properties and auxiliary variables, lets each content child transform its slot,
 * and finally replaces layout control names and click events with names scoped to this node. Event
 * sources are mapped the same way: control, variable and method names are replaced through maps
 * built by GetControlsAndVariablesTransformationMap and GetMethodNameTransformationMap.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Editors;
using Artech.Architecture.Common.Services;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Common;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Architecture.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.Xml;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Packages.Patterns.Objects;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using System.Linq;
using Artech.Genexus.Attributes.UI;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Artech.Udm.Framework;
using LanviRa;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Commands;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Properties;
using LanviRa.Utils;
using MethodDefAttribute = Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute;


namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// Children are the content nodes created from the slot definitions of the panel referenced by
	/// DynamicLayout. The VariableDef declares the private "SDTVariable" whose generated name is
	/// InternalName plus "_SDT"; GetVariables supplies its type when BasedOnSDT is set.
	/// </summary>
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = false, CaptionProperties = "Layout", ManagesChildrenSet = true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Private, "{InternalName}_SDT", true)]
	internal class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, ISDLayoutGenerator, ICanDeleteChildNode
	{
		#region Overridden methods
		/// <summary>
		/// With a layout referenced, the caption embeds the layout's name, e.g. a layout named Card
		/// gives "Content (Card)"; otherwise the plain InternalName is shown.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (this.DynamicLayout != null)
				{
					return "Content (" + this.DynamicLayout.GetName(this.FormDesignerPart.Model) + ")";
				}
                else
                {
					return InternalName;
				}
            }
		}
		#endregion

		#region Properties

		/// <summary>
		/// Read-only in the property grid and held as a hard reference to a panel object. Every
		/// method that reads the layout calls GetKBObject on this value directly, so they require
		/// it to be set and to resolve in the current model.
		/// </summary>
		[NodePropertyDefinition, System.ComponentModel.ReadOnly(true)]
		[KBObjectReferenceSettings(typeof(GarmeLin.WorkWithDevices.Objects.SDPanel), DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.Hard)]
		public KBObjectReference DynamicLayout
		{
			get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
			set { this.SetPropertyValue("DynamicLayout", value); }
		}
		/// <summary>
		/// Consulted only when the selected source is a transaction or falls to the default branch
		/// of GetLayoutVariableSourceFromDataSource; IsVisibleProperty always hides it from the
		/// grid.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		public DynamicLayoutVariableSourceEnum DefaultSource
		{
			get { return this.GetPropertyValue<DynamicLayoutVariableSourceEnum>("DefaultSource"); }
			set { this.SetPropertyValue("DefaultSource", value); }
		}
		/// <summary>
		/// Used by GetBaseKBObjectFromParent only when the parent is not a grid; it is checked
		/// before DataProvider and BasedOnSDT, so a set transaction wins over both.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(Transaction))]
		public KBObjectReference BaseTrn
		{
			get { return this.GetPropertyValue<KBObjectReference>("BaseTrn"); }
			set { this.SetPropertyValue("BaseTrn", value); }
		}
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(DataProvider))]
		public KBObjectReference DataProvider
		{
			get { return this.GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { this.SetPropertyValue("DataProvider", value); }
		}
		/// <summary>
		/// When set, GetVariables also yields a variable typed by this SDT under the "SDTVariable"
		/// id.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(SDT))]
		public KBObjectReference BasedOnSDT
		{
			get { return this.GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
			set { this.SetPropertyValue("BasedOnSDT", value); }
		}
		#endregion

		/// <summary>
		/// The three source properties are hidden when the parent is a LayoutGridNode, because the
		/// grid's own source is used then; DefaultSource is never shown; every other property is
		/// visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			if (propertyName == "BaseTrn" || propertyName == "DataProvider" || propertyName == "BasedOnSDT")
			{
				return !(this.Parent is LayoutGridNode);
			}
			else if (propertyName == "DefaultSource")
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// The order matters: variable, action and textblock slots are added and pruned first,
		/// attributes and actions sections are appended next, and ReorderContentNodes runs last so
		/// the final child order follows the layout definition. Each Update method that needs a
		/// base object simply skips when none is found.
		/// </summary>
		public void OnDynamicLayoutChanged()
		{
			LayoutDefinitionUIElementsNode layoutElements = ((this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>()).RootElement as LayoutDefinitionRootNode).GetChildByType<LayoutDefinitionUIElementsNode>();
			UpdateVariableSlotsInLayout(layoutElements);
			UpdateActionSlotsInLayout(layoutElements);
			UpdateTextblockSlotsInLayout(layoutElements);
			UpdateAttributesSectionsInLayout(layoutElements);
			UpdateActionsSectionsInLayout(layoutElements);
			ReorderContentNodes(layoutElements);
		}

		/// <summary>
		/// Non-content children keep their positions and the content nodes are appended after them.
		/// For each definition child, only the first removed node whose LayoutSlotName equals the
		/// definition's InternalName is added back, so a content node with no matching definition
		/// is dropped. Example: definitions A, B, C and content children C, A give final content
		/// order A, C.
		/// </summary>
		private void ReorderContentNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			// Delete dynamic layout content nodes so that they can be inserted in the right order
			List<BaseDesignerNode> childrenToRemove = new List<BaseDesignerNode>();
			foreach (BaseDesignerNode child in this.Children.Where(n => n is IDynamicLayoutContentNode))
			{
				childrenToRemove.Add(child);
			}
			this.Children.RemoveAll(childrenToRemove);

			// Add back children in the right order
			foreach (BaseDesignerNode defChild in layoutElements.Children)
			{
				BaseDesignerNode contentNode = childrenToRemove.FirstOrDefault(layoutNode => (layoutNode as IDynamicLayoutContentNode).LayoutSlotName == defChild.InternalName);
				if (contentNode != null)
				{
					this.Children.Add(contentNode);
				}
			}
		}

		private void UpdateVariableSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			// Variable slots are only updated, and stale variable nodes only removed, when a base
			// object exists and offers at least one candidate attribute.
			KBObject currentKBObject = this.GetBaseKBObjectFromParent();
			if (currentKBObject != null)
			{
				List<AbstractAttribute> candidateAttributes = ObjectStructureHelper.GetStructureInference(currentKBObject).GetCandidateAttributes();
				if (candidateAttributes != null && candidateAttributes.Count > 0)
				{
					AbstractAttribute pkAtt;
					AbstractAttribute datt;
					AbstractAttribute iatt;
					LayoutContentNode.GetSignificantAttributes(candidateAttributes, out pkAtt, out datt, out iatt);
					UpdateVariableContents(candidateAttributes, layoutElements, pkAtt, datt, iatt);
					RemoveInvalidVariableNodes(layoutElements);
				}
			}
		}

		private void UpdateActionSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			// Add new ones
			foreach (LayoutDefinitionActionNode actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionActionNode>())
			{
				// All is true when no LayoutActionNode already uses this slot name, so a node is
				// created only for definitions not yet covered; existing nodes keep their
				// settings.
				if (this.Children.All(tv => !(tv is LayoutActionNode) || (tv as LayoutActionNode).LayoutSlotName != actionDefinition.InternalName))
				{
					LayoutActionNode layoutControlNode = new LayoutActionNode(this, FormDesignerPart);
					layoutControlNode.LayoutSlotName = actionDefinition.InternalName;
					layoutControlNode.InferPropertiesFromLayout(actionDefinition);
					this.AddNewChild(layoutControlNode);
				}
			}

			// Delete no longer existing actions in layout
			List<BaseDesignerNode> childrenToRemove = new List<BaseDesignerNode>();
			// This query is lazy and is re-evaluated against the layout's children for each action
			// node checked below; removal is collected first and applied after the loop so the
			// child collection is not changed while it is being enumerated.
			IEnumerable<LayoutDefinitionActionNode> actionDefinitions = layoutElements.Children.Where(v => v is LayoutDefinitionActionNode).Select(v => v as LayoutDefinitionActionNode);
			foreach (LayoutActionNode actionNode in this.GetChildrenByType<LayoutActionNode>())
			{
				if (actionDefinitions.Where(v => v.InternalName == actionNode.LayoutSlotName).Count() == 0)
				{
					childrenToRemove.Add(actionNode);
				}
			}
			this.Children.RemoveAll(childrenToRemove);
		}

		private void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			// Add new ones
			foreach (LayoutDefinitionTextblockNode actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>())
			{
				// Same add-then-prune pattern as the action slots; a new textblock node takes the
				// slot name as both its slot and its candidate internal name.
				if (this.Children.All(layoutNode => !(layoutNode is TextBlockNode) || (layoutNode as TextBlockNode).LayoutSlotName != actionDefinition.InternalName))
				{
					TextBlockNode textBlockSlot = new TextBlockNode(this, FormDesignerPart);
					textBlockSlot.LayoutSlotName = actionDefinition.InternalName;
					textBlockSlot.CandidateInternalName = actionDefinition.InternalName;
					this.AddNewChild(textBlockSlot);
				}
			}

			// Delete no longer existing textblock slots
			List<BaseDesignerNode> childrenToRemove = new List<BaseDesignerNode>();
			IEnumerable<LayoutDefinitionTextblockNode> textblockDefinitions = layoutElements.Children.Where(v => v is LayoutDefinitionTextblockNode).Select(v => v as LayoutDefinitionTextblockNode);
			foreach (TextBlockNode txt in this.GetChildrenByType<TextBlockNode>())
			{
				if (textblockDefinitions.Where(v => v.InternalName == txt.LayoutSlotName).Count() == 0)
				{
					childrenToRemove.Add(txt);
				}
			}
			this.Children.RemoveAll(childrenToRemove);
		}

		/// <summary>
		/// Returns without changes when no base object is found. Each call appends one new
		/// AttributesNode per attributes definition, filled with the attributes chosen by
		/// ExtractAttributesToInclude; existing nodes for the same slot are not looked up here.
		/// </summary>
		private void UpdateAttributesSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			KBObject currentKBObject = this.GetBaseKBObjectFromParent();
			if (currentKBObject == null)
			{
				return;
			}
			List<AbstractAttribute> candidateAttributes = ObjectStructureHelper.GetStructureInference(currentKBObject).GetCandidateAttributes();
			foreach (LayoutDefinitionAttributesNode attsNodes in layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>())
			{
				AttributesNode attsNode = new AttributesNode(this, FormDesignerPart);
				attsNode.CandidateInternalName = attsNodes.InternalName;
				attsNode.LayoutSlotName = attsNodes.InternalName;
				this.AddNewChild(attsNode);

				foreach (AbstractAttribute att in this.ExtractAttributesToInclude(candidateAttributes, attsNodes))
				{
					// The source depends only on the base object, so every attribute of a section
					// gets the same kind of child; GetSelectedSource throws if the base object is
					// of an unsupported type.
					DynamicLayoutVariableSourceEnum attsVar = this.GetLayoutVariableSourceFromDataSource();
					switch (attsVar)
					{
						// Attribute source: the child references the attribute itself; Variable
						// source: a variable based on the attribute; SDT source: a field named
						// after the attribute. Each copies the attribute's default visibility.
						case DynamicLayoutVariableSourceEnum.Attribute:
							{
								AttributeNode attribute = new AttributeNode(attsNode, FormDesignerPart);
								attribute.CandidateInternalName = att.CandidateInternalName;
								attribute.Attribute = new Jalnora.Architecture.Common.Objects.KBObjectReference(att.BasedOn.ObjKey);
								attribute.Visible = att.VisibleDefault;
								attsNode.AddNewChild(attribute);
								break;
							}
						case DynamicLayoutVariableSourceEnum.Variable:
							{
								VariableNode variable = new VariableNode(attsNode, FormDesignerPart);
								variable.CandidateInternalName = att.CandidateInternalName;
								variable.BasedOn = new BasedOnReference(att.BasedOn.ObjKey);
								variable.Visible = att.VisibleDefault;
								attsNode.AddNewChild(variable);
								break;
							}
						case DynamicLayoutVariableSourceEnum.SDT:
							{
								SDTVariableNode sdtVariable = new SDTVariableNode(attsNode, FormDesignerPart);
								sdtVariable.CandidateInternalName = att.CandidateInternalName;
								sdtVariable.Field = att.Name;
								sdtVariable.Visible = att.VisibleDefault;
								attsNode.AddNewChild(sdtVariable);
								break;
							}
					}
				}
			}
		}

		/// <summary>
		/// One ActionsNode is appended per actions definition on every call, named after its slot.
		/// </summary>
		private void UpdateActionsSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			foreach (LayoutDefinitionActionsNode actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>())
			{
				ActionsNode actionNode = new ActionsNode(this, FormDesignerPart);
				actionNode.CandidateInternalName = actionDefinition.InternalName;
				actionNode.LayoutSlotName = actionDefinition.InternalName;
				this.AddNewChild(actionNode);
			}
		}

		/// <summary>
		/// All returns every candidate; Unused returns candidates whose key is referenced by no
		/// LayoutVariableNode child, either through its Attribute or through a BasedOn of attribute
		/// type; any other setting returns nothing. Example: candidates Id, Name, Photo with one
		/// variable node bound to Name yield Id and Photo. The Unused result is a lazy filter over
		/// the key set built here.
		/// </summary>
		private IEnumerable<AbstractAttribute> ExtractAttributesToInclude(List<AbstractAttribute> candidateAtts, LayoutDefinitionAttributesNode attsNodes)
		{
			IEnumerable<AbstractAttribute> importAtts;
			AttributeImportInferenceEnum attrImportInference = attsNodes.AttributeImportInference;
			switch (attrImportInference)
			{
				case AttributeImportInferenceEnum.All:
					{
						importAtts = candidateAtts;
						break;
					}
				case AttributeImportInferenceEnum.Unused:
					{
						// Get a set of used attributes
						Jalnora.Common.Collections.BaseCollection<EntityKey> usedAttsKeys = new Jalnora.Common.Collections.BaseCollection<EntityKey>();
						foreach (LayoutVariableNode variableNode in this.GetChildrenByType<LayoutVariableNode>())
						{
							if (variableNode.Attribute != null)
							{
								usedAttsKeys.Add(variableNode.Attribute.EntityKey);
							}
							if (variableNode.BasedOn != null && variableNode.BasedOn.BasedOn == BasedOnType.Attribute)
							{
								usedAttsKeys.Add(variableNode.BasedOn.ObjKey);
							}
						}
						importAtts = candidateAtts.Where(att => !usedAttsKeys.Contains(att.BasedOn.ObjKey));
						break;
					}
				default:
					{
						importAtts = Enumerable.Empty<AbstractAttribute>();
						break;
					}
			}
			return importAtts;
		}

		/// <summary>
		/// With a grid parent, the grid's BaseTrn, DataProvider and GridSDT are tried in that
		/// order, and if all are null the result is null without looking at this node's own
		/// properties. Otherwise this node's BaseTrn, DataProvider and BasedOnSDT are tried in that
		/// order.
		/// </summary>
		public KBObject GetBaseKBObjectFromParent()
		{
			if (this.Parent is BaseGridNode)
			{
				BaseGridNode gridParent = this.Parent as BaseGridNode;
				if (gridParent.BaseTrn != null)
				{
					return gridParent.BaseTrn.GetKBObject(this.FormDesignerPart.Model);
				}
				else if (gridParent.DataProvider != null)
				{
					return gridParent.DataProvider.GetKBObject(this.FormDesignerPart.Model);
				}
				else if (gridParent.GridSDT != null)
				{
					return gridParent.GridSDT.GetKBObject(this.FormDesignerPart.Model);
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

		/// <summary>
		/// A missing base object and a transaction both map to BC; a data provider, SDT or
		/// procedure map to their own values, and any other object type raises
		/// SDPanelDesignerException with the object's name.
		/// </summary>
		private Datasource_Enum GetSelectedSource()
		{
			KBObject kbObject = this.GetBaseKBObjectFromParent();
			if (kbObject == null)
				return Datasource_Enum.BC;
			if (kbObject is Transaction)
				return Datasource_Enum.BC;
			else if (kbObject is Jalnora.Genexus.Common.Objects.DataProvider)
			{
				return Datasource_Enum.DataProvider;
			}
			else if (kbObject is SDT)
			{
				return Datasource_Enum.SDT;
			}
			else if (kbObject is Procedure)
            {
				return Datasource_Enum.Procedure;
			}
			else
            {
				throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.ObjectIsNotValidSourceForLayoutBasedRegion, kbObject.Name));
			}
		}

		/// <summary>
		/// A variable node is removed when no variable definition has an InternalName equal to its
		/// LayoutSlotName, which also covers nodes with an empty slot name unless a definition
		/// carries that name.
		/// </summary>
		private void RemoveInvalidVariableNodes(LayoutDefinitionUIElementsNode layoutElements)
		{

			// Delete no longer existing variable nodes in layout
			List<BaseDesignerNode> childrenToRemove = new List<BaseDesignerNode>();
			foreach (LayoutVariableNode varNode in this.GetChildrenByType<LayoutVariableNode>())
			{
				IEnumerable<LayoutDefinitionVariableNode> matchingSlots = layoutElements.GetChildrenByType<LayoutDefinitionVariableNode>().Where(v => v.InternalName == varNode.LayoutSlotName);
				if (matchingSlots.Count() == 0)
				{
					childrenToRemove.Add(varNode);
				}
			}
			this.Children.RemoveAll(childrenToRemove);
		}

		/// <summary>
		/// Only definitions without a matching node get a new one; its source is set before
		/// InferPropertiesFromDatasource runs, and the key, description and image attributes found
		/// earlier are passed in for that inference.
		/// </summary>
		private void UpdateVariableContents(List<AbstractAttribute> candidateAttributes, LayoutDefinitionUIElementsNode layoutElements, AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt)
		{
			foreach (LayoutDefinitionVariableNode varDefinition in layoutElements.GetChildrenByType<LayoutDefinitionVariableNode>())
			{
				if (this.Children.All(tv => !(tv is LayoutVariableNode) || (tv as LayoutVariableNode).LayoutSlotName != varDefinition.InternalName))
				{
					LayoutVariableNode layoutCtrlNode = new LayoutVariableNode(this, this.FormDesignerPart);
					layoutCtrlNode.LayoutSlotName = varDefinition.InternalName;
					layoutCtrlNode.Source = GetLayoutVariableSourceFromDataSource();

					layoutCtrlNode.InferPropertiesFromDatasource(pkAtt, datt, iatt, candidateAttributes, varDefinition);

					this.AddNewChild(layoutCtrlNode);
				}
			}
		}

		/// <summary>
		/// BC keeps the user's DefaultSource, procedures and data providers force Variable, and an
		/// SDT forces SDT. For example, a content node based on a data provider always gets
		/// variable-based children, whatever DefaultSource holds.
		/// </summary>
		private DynamicLayoutVariableSourceEnum GetLayoutVariableSourceFromDataSource()
		{
			DynamicLayoutVariableSourceEnum var;
			switch (this.GetSelectedSource())
			{
				case Datasource_Enum.BC:
					{
						var = this.DefaultSource;
						break;
					}
				case Datasource_Enum.Procedure:
				case Datasource_Enum.DataProvider:
					{
						var = DynamicLayoutVariableSourceEnum.Variable;
						break;
					}
				case Datasource_Enum.SDT:
					{
						var = DynamicLayoutVariableSourceEnum.SDT;
						break;
					}
				default:
					{
						var = this.DefaultSource;
						break;
					}
			}
			return var;
		}

		/// <summary>
		/// The key attribute is chosen only when exactly one candidate is a primary key, so a
		/// composite key leaves it null. For description and image the last matching candidate
		/// wins: candidates Id (key), Name (description), Title (description) give Id, Title and no
		/// image.
		/// </summary>
		private static void GetSignificantAttributes(List<AbstractAttribute> candidateAttributes, out AbstractAttribute pkAtt, out AbstractAttribute datt, out AbstractAttribute iatt)
		{
			// Try to infer a TV based on attributes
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
				{
					datt = att;
				}
				if (att.IsImageAttribute)
				{
					iatt = att;
				}
			}
		}

		/// <summary>
		/// Works on a fresh XmlDocument produced by GetDynamicLayoutFrom, so the XML edits here do
		/// not touch the referenced panel object; the returned string is the outer XML of the
		/// chosen user region.
		/// </summary>
		internal string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
		{
			KBObject layout = DynamicLayout.GetKBObject(this.FormDesignerPart.Model);
			LayoutDefinitionRootNode rootNode = (layout.Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode);		
			XmlNode userRegionRoot = GetDynamicLayoutFormUserRegionRoot(layout, rootNode, layoutRoot);
			ApplyGridTransformations(userRegionRoot, rootNode, layoutRoot, s);
			return userRegionRoot.OuterXml;
		}

		/// <summary>
		/// Requires a BaseGridNode parent, which is cast with as and then used. The grid element is
		/// located with the definition's own XPath, and a layout without it raises
		/// SDPanelDesignerException. The grid element gets the parent's grid control name, a
		/// default action when the parent generates one, and the SDT collection for SDT grids.
		/// </summary>
		public void ApplyGridTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, LayoutSize s)
		{
			LayoutDefinitionUIElementsNode layoutNode = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
			List<XmlNode> modifiedNodes = new List<XmlNode>();

			// Update control names
			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
			GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);

			XmlNode gridGridNode = node.SelectSingleNode(rootNode.GridXpathSearchExpression);
			if (gridGridNode == null)
			{
				throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECDynamicLayoutFormDoesNotContainGrid,
					DynamicLayout.GetName(this.FormDesignerPart.Model), rootNode.GetControlNameFromId("Grid")));
			}
			BaseGridNode gridNode = this.Parent as BaseGridNode;
			gridGridNode.Attributes["controlName"].Value = gridNode.GetControlNameFromId("Grid");
			if (gridNode.ShouldGenerateDefaultAction())
			{
				SDLayoutHelper.SetProperty(gridGridNode, "defaultAction", gridNode.GetEventNameFromId("DefaultAction"));
			}
			if (gridNode.GridType == GridType_Enum.SDTGrid)
			{
				SDLayoutHelper.SetProperty(gridGridNode, "collection", gridNode.GetSDTCollection());
			}
			// Variable references inside the custom properties string are rewritten with the same
			// variable map used for event sources, one replacement pair at a time in dictionary
			// order.
			if (gridGridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
			{
				string customProperties = gridGridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
				foreach (KeyValuePair<string, string> variableNameReplacement in variableNameMap)
				{
					customProperties = customProperties.Replace(variableNameReplacement.Key, variableNameReplacement.Value);
					// Custom properties may hold variable references either as raw "&Var" or
					// XML-escaped as "&amp;Var", so both forms are replaced. For example, "&Id"
					// becomes "&Grid1_Id", and "&amp;Id" becomes "&amp;Grid1_Id".
					customProperties = customProperties.Replace(variableNameReplacement.Key.Replace("&", "&amp;"), variableNameReplacement.Value.Replace("&", "&amp;"));
				}
				gridGridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value = customProperties;
			}
			// Nodes already rewritten are gathered in this list and handed to the auxiliary
			// variable and child steps.
			modifiedNodes.Add(gridGridNode);

			// Apply user node transformations
			ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes, layoutRoot, s);
			ApplyChildrenTransformations(node, rootNode, layoutNode, modifiedNodes, layoutRoot, s);

			// Restore control namespaces
			AddNamespaceToControlNamesAndEvents(node, rootNode, controlNameMap, variableNameMap);
		}

		/// <summary>
		/// Same pipeline as GetGridLayout but without the grid-specific step, so no grid parent is
		/// required.
		/// </summary>
		internal string GetDetailLayout(LayoutSize s, XmlNode layoutRoot)
		{
			KBObject layout = this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model);
			LayoutDefinitionRootNode rootNode = (layout.Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode);
			XmlNode userRegionRoot = GetDynamicLayoutFormUserRegionRoot(layout, rootNode, layoutRoot);
			ApplyDetailTransformations(userRegionRoot, rootNode, layoutRoot, s);
			return userRegionRoot.OuterXml;
		}

		public void ApplyDetailTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, LayoutSize s)
		{
			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();

			GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);

			LayoutDefinitionUIElementsNode layoutNode = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
			List<XmlNode> modifiedNodes = new List<XmlNode>();

			ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes, layoutRoot, s);
			ApplyChildrenTransformations(node, rootNode, layoutNode, modifiedNodes, layoutRoot, s);

			// Add back namespaces
			AddNamespaceToControlNamesAndEvents(node, rootNode, controlNameMap, variableNameMap);
		}

		/// <summary>
		/// The XPath starts with "//", so it searches the whole owner document of node, not only
		/// the user region. Each element whose controlName equals a map key gets the mapped name.
		/// Click events are matched by the layout's event name and replaced with this node's event
		/// name for the same method.
		/// </summary>
		private void AddNamespaceToControlNamesAndEvents(XmlNode node, LayoutDefinitionRootNode rootNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			// Add back namespaces
			foreach (KeyValuePair<string, string> controlNameMapping in controlNameMap)
			{

				foreach (XmlNode controlNameNode in node.SelectNodes(string.Format("//*[@controlName=\"{0}\"]", controlNameMapping.Key)))
				{
					SDLayoutHelper.SetProperty(controlNameNode, "controlName", controlNameMapping.Value);
				}
			}
			foreach (LayoutDefinitionEventNode methodToken in rootNode.GetLayoutDefinitionEventNodes())
			{
				foreach (XmlNode onClickEventNode in node.SelectNodes(string.Format("//*[@onClickEvent=\"{0}\"]", methodToken.GetLayoutEventName())))
				{
					SDLayoutHelper.SetProperty(onClickEventNode, "onClickEvent", GetEventNameFromId(methodToken.MethodName));
				}
			}
		}

		/// <summary>
		/// Only data elements below node whose attribute is exactly "&amp;" plus the variable name
		/// are changed. Example: auxiliary variable Total turns "&amp;Total" into "&amp;" plus the
		/// name GetVariableNameFromId gives for Total.
		/// </summary>
		private void ApplyAuxiliarVariableTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
		{
			foreach (Variable auxVar in GetAuxiliarVariables(rootNode))
			{
                foreach (XmlNode attrNode in node.SelectNodes(string.Format(".//data[@attribute=\"&{0}\"]", auxVar.Name)))
				{
                    attrNode.Attributes["attribute"].Value = "&" + this.GetVariableNameFromId(auxVar.Name);
                    modifiedNodes.Add(attrNode);
                }
			}
		}

		private void ApplyChildrenTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
		{
			// Transformations run in current child order, so ReorderContentNodes determines which
			// slot is processed first.
			foreach (IDynamicLayoutContentNode n in this.Children.Where(n => n is IDynamicLayoutContentNode))
			{
				n.ApplyTransformation(node, layoutNode, modifiedNodes, layoutRoot, s);
			}
		}

		/// <summary>
		/// Outside a grid the layout is always produced in detail form.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			return GetDetailLayout(s, layoutRoot);
		}

		/// <summary>
		/// First maps the layout's event name to the parent's event name for every layout method
		/// whose InternalId the parent also defines. It then maps each dynamic method's "Event"
		/// name in the layout to this node's event name. Dictionary.Add throws on a repeated key,
		/// so both passes need distinct layout event names.
		/// </summary>
		public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutRootNode)
		{
			Dictionary<string, string> methodNameMap = new Dictionary<string, string>();
			IDictionary<string, MethodDefAttribute> currentMEthodDefinitions = this.Parent.GetMethodDefinitionDictionary();
			foreach (MethodDefAttribute m in layoutRootNode.GetMethodDefinitionDictionary().Values)
			{
				if (currentMEthodDefinitions.ContainsKey(m.InternalId))
				{
					methodNameMap.Add(layoutRootNode.GetEventNameFromId(m.InternalId), this.Parent.GetEventNameFromId(m.InternalId));
				}
			}

			foreach (MethodDefAttribute m in this.GetDynamicMethods())
			{
				LayoutDefinitionEventNode n = layoutRootNode.GetLayoutDefinitionEventNode(m.InternalId);
				methodNameMap.Add(n.GetEventNameFromId("Event"), this.GetEventNameFromId(m.InternalId));
			}

			return methodNameMap;
		}

		/// <summary>
		/// Callers pass empty dictionaries that are filled in place. The grid mapping uses Add,
		/// while auxiliary variables and the fallback below use the indexer, so these later entries
		/// overwrite earlier ones with the same key. The layout must resolve to an SDPanel, because
		/// the cast result is used without a check.
		/// </summary>
		public void GetControlsAndVariablesTransformationMap(Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			// Load layouts
			GarmeLin.WorkWithDevices.Objects.SDPanel layout = DynamicLayout.GetKBObject(this.FormDesignerPart.Model) as GarmeLin.WorkWithDevices.Objects.SDPanel;
			LayoutDefinitionRootNode rootNode = layout.Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;

			// Update control names
			if (this.Parent is BaseGridNode)
			{
				controlNameMap.Add(rootNode.GetControlNameFromId("Grid"), this.Parent.GetControlNameFromId("Grid"));
			}
			LayoutDefinitionUIElementsNode layoutNode = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
			// Each content child adds the control and variable names of its own slot before the
			// automatic entries below.
			foreach (IDynamicLayoutContentNode n in this.Children.Where(n => n is IDynamicLayoutContentNode))
			{
				n.AddControlsToTransformationMap(layoutNode, controlNameMap, variableNameMap);
			}
			// Add automatic variables
			IEnumerable<Variable> varsInLayout = GetAuxiliarVariables(rootNode);
			foreach (Variable auxVar in varsInLayout)
			{
				variableNameMap["&" + auxVar.Name] = "&" + this.GetVariableNameFromId(auxVar.Name);
			}

			// Remove namespaces from layout when not found in object
			foreach (XmlNode controlNameNode in GetDynamicLayoutFrom(layout).SelectNodes("//*[@controlName][@controlName!=\"\"]"))
			{
				if (!controlNameMap.ContainsKey(controlNameNode.Attributes["controlName"].Value))
				{
					controlNameMap[controlNameNode.Attributes["controlName"].Value] = this.Parent.InternalName + "_" + controlNameNode.Attributes["controlName"].Value;
				}
			}
		}

		/// <summary>
		/// The iterator is lazy: changing the layout is offered only outside grids, while opening
		/// the layout is always offered.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			if (!(this.Parent is BaseGridNode))
			{
				Jalnora.SELDAZO.SDPanelBuilderGen.Commands.CommandChangeLayout changeLayout = new Jalnora.SELDAZO.SDPanelBuilderGen.Commands.CommandChangeLayout();
				yield return changeLayout;
			}
			Jalnora.SELDAZO.SDPanelBuilderGen.Commands.CommandOpenLayout openLayout = new Jalnora.SELDAZO.SDPanelBuilderGen.Commands.CommandOpenLayout();
			yield return openLayout;
		}

		/// <summary>
		/// No child types can be added by type, since children are created from the layout's slot
		/// definitions.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			return Enumerable.Empty<Type>();
		}

		/// <summary>
		/// One method definition is produced per event node in the layout. Its final event name
		/// pattern is computed with the same control and variable maps used for XML, so generated
		/// names match the rewritten layout.
		/// </summary>
		public ICollection<MethodDefAttribute> GetDynamicMethods()
		{
			// Get the methods from the layout
			ICollection<MethodDefAttribute> listWithMethods = new Jalnora.Common.Collections.BaseCollection<MethodDefAttribute>();
			LayoutDefinitionUIElementsNode layoutNode = this.GetLayoutDefinitionUIElements();
			LayoutDefinitionRootNode layoutRootNode = layoutNode.FormDesignerPart.RootElement as LayoutDefinitionRootNode;
			Jalnora.Architecture.Common.Objects.KBObject layout = layoutNode.FormDesignerPart.KBObject;

			// Get events from layout
			XmlDocument tempDocument = new XmlDocument();
			XmlElement destNode = tempDocument.CreateElement("detail");
			(layout as GarmeLin.WorkWithDevices.Objects.SDPanel).PatternPart.PanelElement.ToXml(destNode, SerializationFormat.LosslessXml);
			tempDocument.AppendChild(destNode);
			Dictionary<string, string> controlNameTransformation = new Dictionary<string, string>();
			Dictionary<string, string> variableNameTransformation = new Dictionary<string, string>();
			this.GetControlsAndVariablesTransformationMap(controlNameTransformation, variableNameTransformation);
			foreach (LayoutDefinitionEventNode eventNode in layoutRootNode.GetLayoutDefinitionEventNodes())
			{
				MethodDefAttribute dynamicMethod = new MethodDefAttribute(eventNode.MethodName, eventNode.MethodType, eventNode.MethodVisibilityTypeEnum, eventNode.GetFinalGenerationEventNamePattern(controlNameTransformation, variableNameTransformation), false);
				listWithMethods.Add(dynamicMethod);
			}
			return listWithMethods;
		}

		/// <summary>
		/// The event node is found by the method's InternalId on the layout root, and its
		/// user-written source is mapped into this node's names.
		/// </summary>
		public override string GetMethod(MethodDefAttribute method)
		{
			LayoutDefinitionUIElementsNode layoutNode = this.GetLayoutDefinitionUIElements();
			LayoutDefinitionEventNode eventNode = (layoutNode.Parent as LayoutDefinitionRootNode).GetLayoutDefinitionEventNode(method.InternalId);
			return GetMappedSource(eventNode.GetUserDefinedEventSource(), layoutNode);
		}

        public string GetStandardMethodSource(string eventId)
		{
			LayoutDefinitionUIElementsNode layoutNode = this.GetLayoutDefinitionUIElements();

			LayoutDefinitionRootNode rootNode = layoutNode.FormDesignerPart.RootElement as LayoutDefinitionRootNode;
			return GetMappedSource(rootNode.GetStandardEventNameSourceFromId(eventId), layoutNode);
		}

        /// <summary>
        /// A null source yields null. Three regex passes run in order (control names, then
        /// variables, then Do calls), each handing its matches to ControlMatchEvaluator with the
        /// matching map. The first pattern consumes the delimiter on both sides of a word, so a
        /// word at the very start or end of the source, or right after a matched word with a single
        /// delimiter between them (B in " A.B "), is not offered to the evaluator.
        /// </summary>
        private string GetMappedSource(string layoutSource, LayoutDefinitionUIElementsNode layoutElements)
        {
			if (layoutSource == null)
            {
				return null;
            }
			KBObject dynamicLayout = layoutElements.FormDesignerPart.KBObject;
			LayoutDefinitionRootNode layoutRootNode = layoutElements.FormDesignerPart.RootElement as LayoutDefinitionRootNode;

			string source = layoutSource;
			Dictionary<string, string> controlNameTransformation = new Dictionary<string, string>();
			Dictionary<string, string> variableNameTransformation = new Dictionary<string, string>();
			this.GetControlsAndVariablesTransformationMap(controlNameTransformation, variableNameTransformation);
			Dictionary<string, string> methodNameTransformation = this.GetMethodNameTransformationMap(layoutRootNode);

			// Remove dynamic layout namespaces & variables
			source = System.Text.RegularExpressions.Regex.Replace(source, @"\W(\w+)\W", new Jalnora.SELDAZO.Common.ControlMatchEvaluator(controlNameTransformation).Evaluator);
			// Matches "&" followed by a letter and then letters, digits or underscores, plus at
			// most one following non-word character, e.g. "&Id)".
			source = System.Text.RegularExpressions.Regex.Replace(source, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new Jalnora.SELDAZO.Common.ControlMatchEvaluator(variableNameTransformation).Evaluator);
			// The quoted part runs greedily from the first quote character to the last one on the
			// same line, since "." does not cross line breaks here.
			source = System.Text.RegularExpressions.Regex.Replace(source, @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new Jalnora.SELDAZO.Common.ControlMatchEvaluator(methodNameTransformation).Evaluator);

			// Remove unneeded slots in result source
			source = this.RemoveUnneededSlots(source);

			return source;
		}

		private string RemoveUnneededSlots(string eventSource)
		{
			return eventSource;
		}

		/// <summary>
		/// Layout methods supply no parameter text of their own.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}

		/// <summary>
		/// Each auxiliary variable becomes a private variable definition. The doubled braces in the
		/// format string yield literal braces, so Total gives the pattern "{InternalName}_Total".
		/// </summary>
		public ICollection<VariableDefAttribute> GetDynamicVariables()
		{
            ICollection<VariableDefAttribute> vars = new List<VariableDefAttribute>();
			LayoutDefinitionRootNode rootNode = DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;
			IEnumerable<Variable> varsInLayout = GetAuxiliarVariables(rootNode);
			foreach (Variable auxVar in varsInLayout)
			{
				vars.Add(new VariableDefAttribute(auxVar.Name, VariableVisibilityType_Enum.Private, string.Format("{{InternalName}}_{0}", auxVar.Name), false));
			}
			return vars;
		}

		/// <summary>
		/// Lazy: each auxiliary variable is cloned into varPart under its own name, and if
		/// BasedOnSDT is set a variable typed by that SDT is added under the "SDTVariable" id
		/// declared on the class.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
		{
			LayoutContentNode thisNode = this;

			foreach (Variable var in GetAuxiliarVariables((thisNode.DynamicLayout.GetKBObject(thisNode.FormDesignerPart.Model).Parts.Get<FormDesignerPart>() as FormDesignerPart).RootElement as LayoutDefinitionRootNode))
			{
				Variable v = var.Clone(varPart);
				yield return new FormVariable(v, var.Name);
			}

			if (thisNode.BasedOnSDT != null)
			{
				Variable sdtVar = new Variable(varPart);
				SDT basedOnSDT = thisNode.BasedOnSDT.GetKBObject(thisNode.FormDesignerPart.Model) as SDT;
				sdtVar.SetPropertyValue("ATTCUSTOMTYPE", Jalnora.Genexus.Common.CustomTypes.AttCustomType.CreateFromObject(basedOnSDT, eDBType.GX_SDT));
				yield return new FormVariable(sdtVar, "SDTVariable");
			}
		}

		/// <summary>
		/// Keeps the panel's variables that are neither standard nor listed in the layout root's
		/// last generated variables. The result is a lazy filter over the array captured here.
		/// </summary>
		private static IEnumerable<Variable> GetAuxiliarVariables(LayoutDefinitionRootNode layoutRootNode)
		{
			// Get variables
			string[] layoutGeneratedVariables = layoutRootNode.LastGeneratedVariables();
			return ((layoutRootNode.FormDesignerPart.KBObject as GarmeLin.WorkWithDevices.Objects.SDPanel).GetPart().Variables.Where(var => !layoutGeneratedVariables.Contains(var.Name) && !var.IsStandard));
		}

		public override int GetHelpPageId()
		{
			return 20896;
		}

        internal string BasedOnSDTVariableName()
        {
			return this.GetVariableNameFromId("SDTVariable");
        }

        /// <summary>
        /// Only variable nodes without a slot name may be deleted; slot-bound nodes are added and
        /// removed by the layout update methods.
        /// </summary>
        public bool CanDeleteChild(BaseDesignerNode child)
		{
			return child is LayoutVariableNode && string.IsNullOrEmpty((child as LayoutVariableNode).LayoutSlotName);
		}

		internal LayoutDefinitionUIElementsNode GetLayoutDefinitionUIElements()
		{
			LayoutDefinitionUIElementsNode layoutElementsNode = (this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode).GetChildByType<LayoutDefinitionUIElementsNode>();
			return layoutElementsNode;
		}

		/// <summary>
		/// The panel element is serialized losslessly under a new "detail" root element. The
		/// argument must be an SDPanel, because the cast result is used directly.
		/// </summary>
		private static XmlDocument GetDynamicLayoutFrom(object layout)
		{
			// Get events from layout
			GarmeLin.WorkWithDevices.Objects.SDPanel layoutPanel = layout as GarmeLin.WorkWithDevices.Objects.SDPanel;
			XmlDocument tempDocument = new XmlDocument();
			XmlElement destNode = (XmlElement)tempDocument.CreateElement("detail");
			layoutPanel.PatternPart.PanelElement.ToXml(destNode, SerializationFormat.LosslessXml);
			tempDocument.AppendChild(destNode);
			return tempDocument;
		}

		/// <summary>
		/// Platform and orientation come from the caller's layout root. A missing attribute on
		/// either side counts as a match, and the last matching layout element wins; the first
		/// layout element is the default. Example: elements with no attributes, with Platform P1,
		/// and with Platform P2, for current platform P2, give the third. The user region is then
		/// located inside it with the definition's XPath.
		/// </summary>
		private static XmlNode GetDynamicLayoutFormUserRegionRoot(object layout, object definitionRoot, object layoutRoot)
		{
			string currentPlatform = (((XmlNode)layoutRoot).Attributes["Platform"] != null) ? ((XmlNode)layoutRoot).Attributes["Platform"].Value : null;
			string currentOrientation = (((XmlNode)layoutRoot).Attributes["Orientation"] != null) ? ((XmlNode)layoutRoot).Attributes["Orientation"].Value : null;

			XmlDocument layoutDocument = GetDynamicLayoutFrom(layout);
			XmlNode userRegionRoot = layoutDocument.SelectSingleNode("//layout");
			foreach (XmlNode node in layoutDocument.SelectNodes("//layout"))
			{
				string nodePlatform = (node.Attributes["Platform"] != null) ? node.Attributes["Platform"].Value : null;
				string nodeOrientation = (node.Attributes["Orientation"] != null) ? node.Attributes["Orientation"].Value : null;
				bool useNode = true;
				if (currentPlatform != null && nodePlatform != null)
				{
					useNode = useNode && nodePlatform == currentPlatform;
				}
				if (currentOrientation != null && nodeOrientation != null)
				{
					useNode = useNode && nodeOrientation == currentOrientation;
				}
				if (useNode)
				{
					userRegionRoot = node;
				}
			}
			return userRegionRoot.SelectSingleNode((definitionRoot as LayoutDefinitionRootNode).UserRegionXpathSearchExpression);
		}
	}
}
