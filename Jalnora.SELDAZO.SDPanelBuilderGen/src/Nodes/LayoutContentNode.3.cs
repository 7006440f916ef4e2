/*
 * Keeps a layout-content designer node in step with a referenced layout panel, and turns that
 * panel into generated layout XML, event code and variables. When the layout reference changes,
 * OnDynamicLayoutChanged reads the layout's UI element definitions. It then adds or drops
 * variable, action, textblock and section children by slot name, and reorders them to match the
 * definitions. Generation reads the panel's XML, picks the layout that fits the target platform
 * and orientation, and rewrites grid settings, auxiliary variables, child slots, control names and
 * event names. GetControlsAndVariablesTransformationMap builds the name maps that the XML
 * rewriting, the event-source mapping and the dynamic method patterns all share. Inferred children
 * take their data source from a parent grid when there is one, otherwise from the node's own
 * Transaction, Data Provider or SDT reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanviRa.Utils;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using GarmeLin.WorkWithDevices.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Exceptions;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Common.RefactorHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Backward;
using Jalnora.SELDAZO.SDPanelBuilderGen.Common;
using Jalnora.SELDAZO.SDPanelBuilderGen.Context;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutParts.Node;
using Jalnora.SELDAZO.SDPanelBuilderGen.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// Declares one private variable with id SDTVariable, whose generated name follows
	/// {InternalName}_SDT. GetVariables supplies its type only when BasedOnSDT is set, and
	/// BasedOnSDTVariableName resolves its final name.
	/// </summary>
	[NodeDefinition("LayoutContent", false, "LayoutContent", InternalNameVisible = false, ManagesChildrenSet = true, CaptionProperties = "DynamicLayout")]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Private, "{InternalName}_SDT", true)]
	public class LayoutContentNode : BaseDesignerNode, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, INodeUIValidator, IDynamicVariablesGenerator, INodeIsVisibleProperty, ISDLayoutGenerator, ICanDeleteChildNode
	{
		public override string InternalCaption
		{
			// Shows the referenced layout's name once DynamicLayout is set, for example "Content
			// (ProductCard)" for a layout named ProductCard. With no layout the caption falls back
			// to InternalName.
			get { return this.DynamicLayout != null ? "Content (" + this.DynamicLayout.GetName(this.FormDesignerPart.Model) + ")" : this.InternalName; }
		}

		/// <summary>
		/// References the layout panel whose UI element definitions drive this node's children. A
		/// new value arriving through Validate triggers the full child resynchronisation.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeUIValidator()]
		[KBObjectReferenceSettings(typeof(SDPanel), DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.WeakExternal)]
		public KBObjectReference DynamicLayout
		{
			get
			{
				return this.GetPropertyValue<KBObjectReference>("DynamicLayout");
			}
			set { this.SetPropertyValue("DynamicLayout", value); }
		}

		/// <summary>
		/// Source mode for inferred variables when the data source is a Transaction or none is set.
		/// IsVisibleProperty always hides it from the property grid.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolverAttribute("")]
		public DynamicLayoutVariableSourceEnum DefaultSource
		{
			get
			{
				return this.GetPropertyValue<DynamicLayoutVariableSourceEnum>("DefaultSource");
			}
			set { this.SetPropertyValue("DefaultSource", value); }
		}

		/// <summary>
		/// GetBaseKBObjectFromParent reads these three references only outside a grid, checking
		/// them in the order BaseTrn, DataProvider, BasedOnSDT, so a set BaseTrn wins over the
		/// other two.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(Transaction))]
		public KBObjectReference BaseTrn
		{
			get
			{
				return this.GetPropertyValue<KBObjectReference>("BaseTrn");
			}
			set { this.SetPropertyValue("BaseTrn", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(DataProvider))]
		public KBObjectReference DataProvider
		{
			get
			{
				return this.GetPropertyValue<KBObjectReference>("DataProvider");
			}
			set { this.SetPropertyValue("DataProvider", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(SDT))]
		public KBObjectReference BasedOnSDT
		{
			get
			{
				return this.GetPropertyValue<KBObjectReference>("BasedOnSDT");
			}
			set { this.SetPropertyValue("BasedOnSDT", value); }
		}

		public KBObject BasedOnSDTObject
		{
			// Resolves BasedOnSDT through its entity key in this node's model; GetVariables uses
			// the result to type the SDT variable.
			get { return KBObject.Get(this.Model, this.BasedOnSDT.EntityKey); }
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "DataProvider":
				case "BaseTrn":
				case "BasedOnSDT":
					// These three references are hidden under a LayoutGridNode parent;
					// GetBaseKBObjectFromParent reads the source from a BaseGridNode parent
					// instead of them.
					return !(this.Parent is LayoutGridNode);
				case "DefaultSource":
					return false;
			}
			return true;
		}

		public void OnDynamicLayoutChanged()
		{
			OnDynamicLayoutChanged(this.DynamicLayout);
		}

		private void OnDynamicLayoutChanged(KBObjectReference layoutRef)
		{
			// Reads the layout panel's designer root and takes its UI elements node. The casts
			// expect the referenced object to have a FormDesignerPart rooted at a
			// LayoutDefinitionRootNode.
			LayoutDefinitionUIElementsNode definitionNode = ((LayoutDefinitionRootNode)layoutRef.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement).GetChildByType<LayoutDefinitionUIElementsNode>();
			// Variable slots are synced before the attribute sections, because an Unused import in
			// ExtractAttributesToInclude skips attributes already taken by LayoutVariableNode
			// children, including ones just created here.
			UpdateVariableSlotsInLayout(definitionNode);
			UpdateActionSlotsInLayout(definitionNode);
			UpdateTextblockSlotsInLayout(definitionNode);
			UpdateAttributesSectionsInLayout(definitionNode);
			UpdateActionsSectionsInLayout(definitionNode);
			// Reordering runs last so that children added by the steps above also end up in
			// definition order.
			ReorderContentNodes(definitionNode);
		}

		private void ReorderContentNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			// Content children are detached first and re-added one per layout element. A content
			// child with no LayoutSlotName is re-added at the end. Children that
			// are not IDynamicLayoutContentNode keep their place at the front.
			List<BaseDesignerNode> oldChildren = new List<BaseDesignerNode>();
			// The detached nodes are held in this list so they can be matched against definitions
			// and re-added one by one.
			foreach (BaseDesignerNode node in this.Children.Where(n => n is IDynamicLayoutContentNode))
			{
				oldChildren.Add(node);
			}
			this.Children.RemoveAll(oldChildren);
			foreach (BaseDesignerNode layoutDefinitionNode in layoutElements.Children)
			{
				// Rebuilds the content children in the order of the layout's element definitions,
				// so generated code and XML follow the layout's order. A definition with no
				// matching child adds nothing.
				BaseDesignerNode match = oldChildren.FirstOrDefault(n => ((IDynamicLayoutContentNode)n).LayoutSlotName == layoutDefinitionNode.InternalName);
				// A matched node is taken out of oldChildren, so if two definitions share a name
				// only the first gets the node.
				if (match != null)
				{
					this.Children.Add(match);
					oldChildren.Remove(match);
				}
			}
			// A node whose slot name matches no definition does not come back; only those with an
			// empty slot name are re-added.
			foreach (BaseDesignerNode remaining in oldChildren.Where(n => String.IsNullOrEmpty(((IDynamicLayoutContentNode)n).LayoutSlotName)))
			{
				this.Children.Add(remaining);
			}
		}

		// METHODS HANDLE VALUES RETURNED FROM LAYOUT TO NODES
		private void UpdateVariableSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			// Starts empty rather than null, so UpdateVariableContents always receives a list,
			// even when no data source is set.
			List<AbstractAttribute> candidateAttributes = new List<AbstractAttribute>();
			AbstractAttribute pkAtt = null, datt = null, iatt = null;
			KBObject sourceKBObject = GetBaseKBObjectFromParent();
			if (sourceKBObject != null)
			{
				// Lists the source object's candidate attributes through its structure inference;
				// new variable slots may bind to these.
				candidateAttributes = ((IStructureInference)ObjectStructureHelper.GetStructureInference(sourceKBObject)).GetCandidateAttributes();
				if (candidateAttributes != null && candidateAttributes.Count > 0)
				{
					// Significant attributes are only picked from a non-empty list; otherwise all
					// three stay null.
					GetSignificantAttributes(candidateAttributes, out pkAtt, out datt, out iatt);
				}
			}
			// Creation runs before removal, and removal then drops LayoutVariableNode children
			// whose slot name no longer matches any variable definition.
			UpdateVariableContents(candidateAttributes, layoutElements, pkAtt, datt, iatt);
			RemoveInvalidVariableNodes(layoutElements);
		}

		private void UpdateActionSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			// Go for each layout action definition, if there is no child node for it, create a new action node
			IEnumerable<LayoutDefinitionActionNode> actionDefinitions = layoutElements.Children.OfType<LayoutDefinitionActionNode>();
			foreach (LayoutDefinitionActionNode actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionActionNode>())
			{
				// A definition counts as covered when any LayoutActionNode child already holds its
				// InternalName as slot name. Only uncovered definitions get a new node, so
				// existing action nodes keep their settings.
				if (this.Children.All(tv => !(tv is LayoutActionNode) || ((LayoutActionNode)tv).LayoutSlotName != actionDefinition.InternalName))
				{
					LayoutActionNode node = new LayoutActionNode(this, this.FormDesignerPart);
					node.LayoutSlotName = actionDefinition.InternalName;
					// Unlike variable slots, a new action node takes its initial properties from
					// the definition alone, not from the data source.
					node.InferPropertiesFromLayout(actionDefinition);
					this.AddNewChild(node);
				}
			}
			// Remove action nodes that are no longer needed
			List<BaseDesignerNode> oldChildren = new List<BaseDesignerNode>();
			// Removal runs after creation and matches by slot name. An action renamed from Save to
			// Store in the layout gets a fresh Store node, and the old Save node is dropped.
			foreach (LayoutActionNode actionNode in this.GetChildrenByType<LayoutActionNode>())
			{
				if (!actionDefinitions.Any(v => v.InternalName == actionNode.LayoutSlotName))
				{
					oldChildren.Add(actionNode);
				}
			}
			this.Children.RemoveAll(oldChildren);
		}

		private void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			// Go for each layout textblock definition, if there is no child node for it, create a new textblock node
			IEnumerable<LayoutDefinitionTextblockNode> textDefinitions = layoutElements.Children.OfType<LayoutDefinitionTextblockNode>();
			foreach (LayoutDefinitionTextblockNode txtDef in layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>())
			{
				// Same rule as for actions: a textblock definition gets a node only when no
				// TextBlockNode child already carries its name as slot name.
				if (this.Children.All(layoutNode => !(layoutNode is TextBlockNode) || ((TextBlockNode)layoutNode).LayoutSlotName != txtDef.InternalName))
				{
					TextBlockNode node = new TextBlockNode(this, this.FormDesignerPart);
					node.LayoutSlotName = txtDef.InternalName;
					// The definition name also serves as the candidate internal name for the new
					// textblock node.
					node.CandidateInternalName = txtDef.InternalName;
					this.AddNewChild(node);
				}
			}
			// Remove txt nodes that are no longer needed
			List<BaseDesignerNode> oldChildren = new List<BaseDesignerNode>();
			// Textblock nodes whose slot name no longer matches a textblock definition are
			// collected and removed after the loop.
			foreach (TextBlockNode txt in this.GetChildrenByType<TextBlockNode>())
			{
				if (!textDefinitions.Any(v => v.InternalName == txt.LayoutSlotName))
				{
					oldChildren.Add(txt);
				}
			}
			this.Children.RemoveAll(oldChildren);
		}

		private void UpdateAttributesSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			// Adds one AttributesNode per attributes definition, named and slotted after that
			// definition.
			foreach (LayoutDefinitionAttributesNode attsSections in layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>())
			{
				// create new section
				AttributesNode attsNode = new AttributesNode(this, this.FormDesignerPart);
				attsNode.CandidateInternalName = attsSections.InternalName;
				attsNode.LayoutSlotName = attsSections.InternalName;
				this.AddNewChild(attsNode);

				// The source object is looked up for each section; with no data source the section
				// is added empty.
				KBObject sourceKBObject = GetBaseKBObjectFromParent();
				if (sourceKBObject != null)
				{
					// add attributes
					List<AbstractAttribute> candidateAttributes = ((IStructureInference)ObjectStructureHelper.GetStructureInference(sourceKBObject)).GetCandidateAttributes();
					foreach (AbstractAttribute att in ExtractAttributesToInclude(candidateAttributes, attsSections))
					{
						// The child type for each attribute follows the source mode: a Transaction
						// gives DefaultSource, a Data Provider or Procedure gives Variable, and an
						// SDT gives SDT.
						switch (this.GetLayoutVariableSourceFromDataSource())
						{
							case DynamicLayoutVariableSourceEnum.Attribute:
								AttributeNode attributeNode = new AttributeNode(attsNode, this.FormDesignerPart);
								attributeNode.CandidateInternalName = att.CandidateInternalName;
								// Attribute mode binds the attribute itself through its object
								// key.
								attributeNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
								attributeNode.Visible = att.VisibleDefault;
								attsNode.AddNewChild(attributeNode);
								break;
							case DynamicLayoutVariableSourceEnum.Variable:
								VariableNode variableNode = new VariableNode(attsNode, this.FormDesignerPart);
								variableNode.CandidateInternalName = att.CandidateInternalName;
								// Variable mode creates a variable based on the attribute's key
								// rather than binding the attribute.
								variableNode.BasedOn = new BasedOnReference(att.BasedOn.ObjKey);
								variableNode.Visible = att.VisibleDefault;
								attsNode.AddNewChild(variableNode);
								break;
							case DynamicLayoutVariableSourceEnum.SDT:
								SDTVariableNode sdtVarNode = new SDTVariableNode(attsNode, this.FormDesignerPart);
								sdtVarNode.CandidateInternalName = att.CandidateInternalName;
								// SDT mode refers to the SDT field by the attribute's name instead
								// of by key.
								sdtVarNode.Field = att.Name;
								sdtVarNode.Visible = att.VisibleDefault;
								attsNode.AddNewChild(sdtVarNode);
								break;
						}
					}
				}
			}

			// Removal then drops AttributesNode children whose slot name matches no attributes
			// definition.
			this.RemoveInvalidAttributesNodes(layoutElements);
		}

		private void RemoveInvalidAttributesNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			// Remove nodes that are no longer needed
			IEnumerable<LayoutDefinitionAttributesNode> attsDefinitions = layoutElements.Children.OfType<LayoutDefinitionAttributesNode>();
			List<BaseDesignerNode> oldChildren = new List<BaseDesignerNode>();
			foreach (var attsNode in this.GetChildrenByType<AttributesNode>())
			{
				if (!attsDefinitions.Any(v => v.InternalName == attsNode.LayoutSlotName))
				{
					oldChildren.Add(attsNode);
				}
			}
			this.Children.RemoveAll(oldChildren);
		}

		private void UpdateActionsSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			// Adds one ActionsNode per actions definition; this step removes no nodes.
			foreach (LayoutDefinitionActionsNode attsSections in layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>())
			{
				var node = new ActionsNode(this, this.FormDesignerPart);
				node.CandidateInternalName = attsSections.InternalName;
				node.LayoutSlotName = attsSections.InternalName;
				this.AddNewChild(node);
			}
		}

		private IEnumerable<AbstractAttribute> ExtractAttributesToInclude(List<AbstractAttribute> candidateAtts, LayoutDefinitionAttributesNode attsNodes)
		{
			IEnumerable<AbstractAttribute> attsToInclude;
			// The definition's AttributeImportInference picks the seed: Unused keeps attributes
			// not yet bound, All keeps every candidate, and None or any other value gives nothing.
			switch (attsNodes.AttributeImportInference)
			{
				case AttributeImportInferenceEnum.Unused:
					var usedAttsKeys = new BaseCollection<EntityKey>();
					// Collects the keys that LayoutVariableNode children already use, either as a
					// bound attribute or as an attribute-based BasedOn. With candidates A, B and C
					// and one variable based on B, the section receives A and C.
					foreach (var layoutVar in this.GetChildrenByType<LayoutVariableNode>())
					{
						if (layoutVar.Attribute != null)
						{
							usedAttsKeys.Add(layoutVar.Attribute.EntityKey);
						}
						if (layoutVar.BasedOn != null && layoutVar.BasedOn.BasedOn == BasedOnType.Attribute)
						{
							usedAttsKeys.Add(layoutVar.BasedOn.ObjKey);
						}
					}

					// Where is lazy, so the filter runs when the caller enumerates it, against the
					// keys already collected above.
					attsToInclude = candidateAtts.Where(att => !usedAttsKeys.Contains(att.BasedOn.ObjKey));
					break;
				case AttributeImportInferenceEnum.All:
					attsToInclude = candidateAtts;
					break;
				case AttributeImportInferenceEnum.None:
				default:
					attsToInclude = Enumerable.Empty<AbstractAttribute>();
					break;
			}
			return attsToInclude;
		}
		// METHODS TO READ AND TRANSFORM LAYOUT INTO ELEMENTS

		public KBObject GetBaseKBObjectFromParent()
		{
			// A grid parent decides the source on its own: its BaseTrn, then DataProvider, then
			// GridSDT. If the grid has none of these set, the method returns null and the node's
			// own references are not read.
			if (this.Parent is BaseGridNode)
			{
				BaseGridNode node = this.Parent as BaseGridNode;
				if (node.BaseTrn != null)
				{
					return (KBObject)node.BaseTrn.GetKBObject(this.FormDesignerPart.Model);
				}

				else if (node.DataProvider != null)
				{
					return (KBObject)node.DataProvider.GetKBObject(this.FormDesignerPart.Model);
				}

				else if (node.GridSDT != null)
				{
					return (KBObject)node.GridSDT.GetKBObject(this.FormDesignerPart.Model);
				}
			}
			else if (this.BaseTrn != null)
			{
				return (KBObject)this.BaseTrn.GetKBObject(this.FormDesignerPart.Model);
			}
			else if (this.DataProvider != null)
			{
				return (KBObject)this.DataProvider.GetKBObject(this.FormDesignerPart.Model);
			}
			else if (this.BasedOnSDT != null)
			{
				return (KBObject)this.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model);
			}

			return null;
		}

		private Datasource_Enum GetSelectedSource()
		{
			// Maps the source object's type to a data-source kind. No source counts as
			// Transaction, so GetLayoutVariableSourceFromDataSource then falls back to
			// DefaultSource.
			KBObject kbObject = this.GetBaseKBObjectFromParent();
			if (kbObject != null)
			{
				if (kbObject is DataProvider)
				{
					return Datasource_Enum.UnitializedDataProvider;
				}
				else if (kbObject is SDT)
				{
					return Datasource_Enum.SDT;
				}
				else if (kbObject is Transaction)
				{
					return Datasource_Enum.Transaction;
				}
				else if (kbObject is Procedure)
				{
					return Datasource_Enum.Procedure;
				}
				else
				{
					// Any other object type, for example a web panel, stops the update with an
					// SDPanelDesignerException naming the object.
					throw new SDPanelDesignerException(string.Format(Messages.ObjectIsNotValidSourceForLayoutBasedRegion, kbObject.Name));
				}
			}

			return Datasource_Enum.Transaction;
		}

		private void RemoveInvalidVariableNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			IEnumerable<LayoutDefinitionVariableNode> varDefinitions = layoutElements.Children.OfType<LayoutDefinitionVariableNode>();
			// Children are gathered first and removed afterwards, so the children collection is
			// not changed while it is being enumerated.
			List<BaseDesignerNode> oldChildren = new List<BaseDesignerNode>();
			foreach (var var in this.GetChildrenByType<LayoutVariableNode>())
			{
				if (!varDefinitions.Any(v => v.InternalName == var.LayoutSlotName))
				{
					oldChildren.Add(var);
				}
			}
			this.Children.RemoveAll(oldChildren);
		}

		private void UpdateVariableContents(List<AbstractAttribute> candidateAttributes, LayoutDefinitionUIElementsNode layoutElements, AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt)
		{
			foreach (LayoutDefinitionVariableNode varDefinition in layoutElements.GetChildrenByType<LayoutDefinitionVariableNode>())
			{
				// A new variable node is created only for definitions without a matching slot, so
				// user edits to existing slot nodes survive a layout refresh.
				if (this.Children.All(tv => !(tv is LayoutVariableNode) || ((LayoutVariableNode)tv).LayoutSlotName != varDefinition.InternalName))
				{
					LayoutVariableNode node = new LayoutVariableNode(this, this.FormDesignerPart);
					node.LayoutSlotName = varDefinition.InternalName;
					node.Source = this.GetLayoutVariableSourceFromDataSource();
					// Passes the significant attributes, any of which may be null, together with
					// the full candidate list and the definition to the node's own inference.
					node.InferPropertiesFromDatasource(pkAtt, datt, iatt, candidateAttributes, varDefinition);
					this.AddNewChild(node);
				}
			}
		}

		private DynamicLayoutVariableSourceEnum GetLayoutVariableSourceFromDataSource()
		{
			DynamicLayoutVariableSourceEnum source;

			// A Data Provider and a Procedure both yield Variable; only a Transaction, or no
			// source at all, uses the configurable DefaultSource.
			switch (this.GetSelectedSource())
			{
				case Datasource_Enum.SDT:
					source = DynamicLayoutVariableSourceEnum.SDT;
					break;
				case Datasource_Enum.UnitializedDataProvider:
				case Datasource_Enum.Procedure:
					source = DynamicLayoutVariableSourceEnum.Variable;
					break;
				case Datasource_Enum.Transaction:
				default:
					source = this.DefaultSource;
					break;
			}
			return source;
		}

		// DATASOURCE INFERENCE METHODS
		private static void GetSignificantAttributes(List<AbstractAttribute> candidateAttributes, out AbstractAttribute pkAtt, out AbstractAttribute datt, out AbstractAttribute iatt)
		{
			pkAtt = null;
			datt = null;
			iatt = null;

			// A primary key is chosen only when exactly one attribute is marked as key; a
			// two-attribute key leaves pkAtt null.
			if (candidateAttributes.Count(att => att.IsPrimaryKey) == 1)
			{
				pkAtt = candidateAttributes.First(att => att.IsPrimaryKey);
			}

			// Description and image attributes are not checked for uniqueness, so the last one in
			// list order wins. With description attributes X then Y, datt ends as Y.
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

		// ISDLayoutGenerator Implementation Methods


		internal string GetGridLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
		{
			// Reads the layout panel, cuts out the user region of the layout that fits the target,
			// applies the grid rewrites in place and returns the region's outer XML.
			KBObject dynamicLayoutObject = this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model);
			LayoutDefinitionRootNode transformationRoot = (LayoutDefinitionRootNode)dynamicLayoutObject.Parts.Get<FormDesignerPart>().RootElement;
			var node = GetDynamicLayoutFormUserRegionRoot(dynamicLayoutObject, transformationRoot, layoutRoot);
			this.ApplyGridTransformations(node, transformationRoot, layoutRoot, s);
			return node.OuterXml;
		}

		public void ApplyGridTransformations(System.Xml.XmlNode node, LayoutDefinitionRootNode rootNode, System.Xml.XmlNode layoutRoot, LayoutSize s)
		{
			LayoutDefinitionUIElementsNode layoutNode = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
			List<System.Xml.XmlNode> modifiedNodes = new List<System.Xml.XmlNode>();
			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
			GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);
			// GridXpathSearchExpression locates the grid inside the user region. A layout without
			// a grid stops generation with an exception naming the layout and its grid control.
			System.Xml.XmlNode modifiedNode = node.SelectSingleNode(rootNode.GridXpathSearchExpression);
			if (modifiedNode == null)
			{
				throw new SDPanelDesignerException(string.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, this.DynamicLayout.GetName(this.FormDesignerPart.Model), rootNode.GetControlNameFromId("Grid")));
			}

			// Grid settings below are copied from the parent grid node onto the layout's grid
			// element.
			BaseGridNode gridNode = this.Parent as BaseGridNode;
			// A scroll height of exactly "100%" leaves the region's height untouched; any other
			// value, such as "50%", is written as its height property.
			if (gridNode.ScrollHeight != "100%")
			{
				SDLayoutHelper.SetProperty(node, "height", gridNode.ScrollHeight);
			}
			// The layout's grid takes the parent grid's control name, which matches the grid entry
			// GetControlsAndVariablesTransformationMap adds to the control map.
			modifiedNode.Attributes["controlName"].Value = gridNode.GetControlNameFromId("Grid");
			if (gridNode.ShouldGenerateDefaultAction())
			{
				SDLayoutHelper.SetProperty(modifiedNode, "defaultAction", gridNode.GetEventNameFromId("DefaultAction"));
			}
			if (gridNode.GridType == GridType_Enum.SDTGrid)
			{
				SDLayoutHelper.SetProperty(modifiedNode, "collection", gridNode.GetSDTCollection());
			}
			SDLayoutHelper.SetProperty(modifiedNode, "pullToRefresh", gridNode.PullToRefresh);
			SDLayoutHelper.SetProperty(modifiedNode, "emptyDataSetBackgroundClass", gridNode.EmptyGridBackgroundClass);
			SDLayoutHelper.SetProperty(modifiedNode, "emptyDataSetTextClass", gridNode.EmptyGridTextClass);
			SDLayoutHelper.SetProperty(modifiedNode, "emptyDataSetText", gridNode.EmptyGridText);
			SDLayoutHelper.SetProperty(modifiedNode, "emptyDataSetBackground", gridNode.EmptyGridBackground);

			// Custom properties may mention variables, so they get the same renaming as the
			// variable map.
			if (modifiedNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
			{
				String customProps = modifiedNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
				foreach (var pair in variableNameMap)
				{
					// Variable names are replaced both raw and with "&" escaped as "&amp;",
					// because the custom-properties value may hold them in either form. For
					// example, "&Name" maps to "&Content1_Name" and "&amp;Name" maps to
					// "&amp;Content1_Name".
					customProps = customProps.Replace(pair.Key, pair.Value);
					customProps = customProps.Replace(pair.Key.Replace("&", "&amp;"), pair.Value.Replace("&", "&amp;"));
				}
				modifiedNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value = customProps;
			}
			// The grid element joins modifiedNodes, which is passed on to the auxiliary-variable
			// and child transformations.
			modifiedNodes.Add(modifiedNode);

			// Order: auxiliary variables first, then content children, then control and event
			// renaming as the last step.
			this.ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes, layoutRoot, s);
			this.ApplyChildrenTransformations(node, rootNode, layoutNode, modifiedNodes, layoutRoot, s);
			AddNamespaceToControlNamesAndEvents(node, rootNode, controlNameMap, variableNameMap);
		}

		internal string GetDetailLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
		{
			// Same steps as GetGridLayout, but with the detail transformations, which skip all
			// grid settings.
			KBObject dynamicLayoutObject = this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model);
			LayoutDefinitionRootNode transformationRoot = (LayoutDefinitionRootNode)dynamicLayoutObject.Parts.Get<FormDesignerPart>().RootElement;
			var node = GetDynamicLayoutFormUserRegionRoot(dynamicLayoutObject, transformationRoot, layoutRoot);
			this.ApplyDetailTransformations(node, transformationRoot, layoutRoot, s);
			return node.OuterXml;
		}

		public void ApplyDetailTransformations(System.Xml.XmlNode node, LayoutDefinitionRootNode rootNode, System.Xml.XmlNode layoutRoot, LayoutSize s)
		{
			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
			// The maps are built before any XML changes and are read from the panel's own XML, not
			// from this region.
			GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);

			LayoutDefinitionUIElementsNode layoutNode = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
			List<System.Xml.XmlNode> modifiedNodes = new List<System.Xml.XmlNode>();
			this.ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes, layoutRoot, s);
			this.ApplyChildrenTransformations(node, rootNode, layoutNode, modifiedNodes, layoutRoot, s);
			AddNamespaceToControlNamesAndEvents(node, rootNode, controlNameMap, variableNameMap);
		}

		private void AddNamespaceToControlNamesAndEvents(System.Xml.XmlNode node, LayoutDefinitionRootNode rootNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			foreach (KeyValuePair<string, string> pair in controlNameMap)
			{
				// Each mapped control name is replaced on every element that carries it. A leading
				// // in XPath searches the whole owner document of node, not only its subtree.
				foreach (object element in node.SelectNodes(string.Format("//*[@controlName=\"{0}\"]", pair.Key)))
				{
					SDLayoutHelper.SetProperty(element, "controlName", pair.Value);
				}
			}
			foreach (LayoutDefinitionEventNode eventNode in rootNode.GetLayoutDefinitionEventNodes())
			{
				// Click events named after a layout event are renamed to this node's event name
				// for the same method.
				foreach (object element in node.SelectNodes(string.Format("//*[@onClickEvent=\"{0}\"]", eventNode.GetLayoutEventName())))
				{
					SDLayoutHelper.SetProperty(element, "onClickEvent", this.GetEventNameFromId(eventNode.MethodName));
				}
			}
		}

		private void ApplyAuxiliarVariableTransformations(System.Xml.XmlNode node, LayoutDefinitionRootNode rootNode, List<System.Xml.XmlNode> modifiedNodes, System.Xml.XmlNode layoutRoot, LayoutSize s)
		{
			foreach (Variable auxVar in GetAuxiliarVariables(rootNode))
			{
				// .//data limits the search to node's subtree. A data element bound to "&Total"
				// becomes "&" followed by this node's variable name for Total.
				foreach (System.Xml.XmlNode auxAttNode in node.SelectNodes(string.Format(".//data[@attribute=\"&{0}\"]", auxVar.Name)))
				{
					auxAttNode.Attributes["attribute"].Value = string.Format("&{0}", this.GetVariableNameFromId(auxVar.Name));
					modifiedNodes.Add(auxAttNode);
				}
			}
		}

		private void ApplyChildrenTransformations(System.Xml.XmlNode node, LayoutDefinitionRootNode rootNode, LayoutDefinitionUIElementsNode layoutNode, List<System.Xml.XmlNode> modifiedNodes, System.Xml.XmlNode layoutRoot, LayoutSize s)
		{
			// Each child that implements IDynamicLayoutContentNode rewrites its own slots; each
			// receives the layout elements and the shared modifiedNodes list.
			foreach (BaseDesignerNode child in this.Children.Where(n => n is IDynamicLayoutContentNode))
			{
				(child as IDynamicLayoutContentNode).ApplyTransformation(node, layoutNode, modifiedNodes, layoutRoot, s);
			}
		}

		public string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
		{
			// GetLayout always uses the detail form; grid content goes through GetGridLayout
			// instead.
			return GetDetailLayout(s,layoutRoot);
		}

		public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutRootNode)
		{
			Dictionary<string, string> methodNameTransformationMap = new Dictionary<string, string>();
			// Layout methods that the parent node also defines, matched by internal id, map from
			// the layout's event name to the parent's event name.
			IDictionary<string, MethodDefAttribute> parentMethodDefinitions = this.Parent.GetMethodDefinitionDictionary();
			foreach (MethodDefAttribute methodDefAttribute in layoutRootNode.GetMethodDefinitionDictionary().Values)
			{
				if (parentMethodDefinitions.ContainsKey(methodDefAttribute.InternalId))
				{
					methodNameTransformationMap.Add(layoutRootNode.GetEventNameFromId(methodDefAttribute.InternalId), this.Parent.GetEventNameFromId(methodDefAttribute.InternalId));
				}
			}

			// Each dynamic method of this node maps the layout event node's "Event" name to this
			// node's event name for the same id.
			foreach (var method in this.GetDynamicMethods())
			{
				LayoutDefinitionEventNode node = layoutRootNode.GetLayoutDefinitionEventNode(method.InternalId);
				methodNameTransformationMap.Add(node.GetEventNameFromId("Event"), this.GetEventNameFromId(method.InternalId));
			}

			return methodNameTransformationMap;
		}

		public void GetControlsAndVariablesTransformationMap(Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			// The layout panel is read again on every call, and GetMappedSource and
			// GetDynamicMethods rebuild these maps each time they run.
			SDPanel sdPanel = this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model) as SDPanel;
			LayoutDefinitionRootNode layoutRootNode = sdPanel.Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;

			if (this.Parent is BaseGridNode)
			{
				// Inside a grid, the layout's grid control maps to the parent's grid control name.
				controlNameMap.Add(layoutRootNode.GetControlNameFromId("Grid"), this.Parent.GetControlNameFromId("Grid"));
			}
			LayoutDefinitionUIElementsNode layoutNode = layoutRootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
			// Content children add their own control and variable entries before the fallback
			// below, which only fills in names that are still missing.
			foreach (IDynamicLayoutContentNode node in this.Children.Where(n => n is IDynamicLayoutContentNode))
			{
				node.AddControlsToTransformationMap(layoutNode, controlNameMap, variableNameMap);
			}

			foreach (Variable auxVariable in GetAuxiliarVariables(layoutRootNode))
			{
				// Indexer assignment lets auxiliary variables replace any entry a child added for
				// the same name.
				variableNameMap[string.Format("&{0}", auxVariable.Name)] = string.Format("&{0}", this.GetVariableNameFromId(auxVariable.Name));
			}


			// Every remaining control with a non-empty name gets a prefix. Under parent grid Grid1
			// the control Button1 becomes Grid1_Button1; otherwise, in a node named Content1, it
			// becomes Content1_Button1.
			foreach (System.Xml.XmlNode node in GetDynamicLayoutFrom(sdPanel).SelectNodes("//*[@controlName][@controlName!=\"\"]"))
			{
				if (!controlNameMap.ContainsKey(node.Attributes["controlName"].Value))
				{
					controlNameMap[node.Attributes["controlName"].Value] = (this.Parent is BaseGridNode ? this.Parent.InternalName : this.InternalName) + "_" + node.Attributes["controlName"].Value;
				}
			}
		}

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// Offers no child types; this node's children are created by the layout update methods
			// above.
			return Enumerable.Empty<Type>();
		}

		//--------------------------------------------------
		// IDynamicMethodsGenerator Implementation Methods
		//--------------------------------------------------

		public ICollection<MethodDefAttribute> GetDynamicMethods()
		{
			ICollection<MethodDefAttribute> result = new BaseCollection<MethodDefAttribute>();
			LayoutDefinitionUIElementsNode layoutNode = this.GetLayoutDefinitionUIElements();
			LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode)layoutNode.FormDesignerPart.RootElement;
			KBObject sdPanelObject = layoutNode.FormDesignerPart.KBObject as SDPanel;
			System.Xml.XmlDocument layoutStructure = new System.Xml.XmlDocument();
			System.Xml.XmlElement layoutElement = layoutStructure.CreateElement("detail");
			(sdPanelObject as SDPanel).PatternPart.PanelElement.ToXml(layoutElement, SerializationFormat.LocalStorage);
			layoutStructure.AppendChild(layoutElement);
			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
			this.GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);

			// One method per event node in the layout root, with its generated name pattern
			// resolved through the current control and variable maps.
			foreach (LayoutDefinitionEventNode eventNode in rootNode.GetLayoutDefinitionEventNodes())
			{
				MethodDefAttribute method = new MethodDefAttribute(eventNode.MethodName, eventNode.MethodType, eventNode.MethodVisibilityTypeEnum, eventNode.GetFinalGenerationEventNamePattern(controlNameMap, variableNameMap), false);
				result.Add(method);
			}
			return result;
		}

		public override string GetMethod(MethodDefAttribute method)
		{
			// Finds the layout event node by the method's internal id and returns its user-written
			// source, rewritten into this node's names.
			LayoutDefinitionUIElementsNode layoutElements = this.GetLayoutDefinitionUIElements();
			LayoutDefinitionRootNode rootNode = layoutElements.Parent as LayoutDefinitionRootNode;
			string eventIdentifier = method.InternalId;
			LayoutDefinitionEventNode node = rootNode.GetLayoutDefinitionEventNode(eventIdentifier);
			return this.GetMappedSource(node.GetUserDefinedEventSource(), layoutElements);
		}

		public string GetStandardMethodSource(string eventId)
		{
			LayoutDefinitionUIElementsNode layoutElements = this.GetLayoutDefinitionUIElements();
			LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode)layoutElements.FormDesignerPart.RootElement;

			// Standard events take their source from the root's standard event lookup; a null
			// source stays null through GetMappedSource.
			return this.GetMappedSource(rootNode.GetStandardEventNameSourceFromId(eventId), layoutElements);
		}

		private string GetMappedSource(string layoutSource, LayoutDefinitionUIElementsNode layoutElements)
		{
			// A null source means there is no code, so the method returns before any maps are
			// built.
			if (layoutSource == null)
			{
				return null;
			}
			LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode)layoutElements.FormDesignerPart.RootElement;

			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();

			GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);
			Dictionary<string, string> methodNameTransformationMap = GetMethodNameTransformationMap(rootNode);
			// First pass: words enclosed by non-word characters are handed to a
			// ControlMatchEvaluator built over the control map.
			var eventSource = System.Text.RegularExpressions.Regex.Replace(layoutSource, @"\W(\w+)\W", new ControlMatchEvaluator(controlNameMap).Evaluator);
			// Second pass: ampersand-prefixed names such as &Qty, with at most one following
			// non-word character, go through the variable map.
			eventSource = System.Text.RegularExpressions.Regex.Replace(eventSource, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new ControlMatchEvaluator(variableNameMap).Evaluator);
			// Third pass: Do followed by spaces or tabs and a single- or double-quoted name
			// targets subroutine calls, which go through the method name map.
			eventSource = System.Text.RegularExpressions.Regex.Replace(eventSource, @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new ControlMatchEvaluator(methodNameTransformationMap).Evaluator);
			
			eventSource = RemoveUnneededSlots(eventSource);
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
		/// Get dynamic variables that the part must declare directly
		/// </summary>
		public IEnumerable<VariableDefAttribute> GetDynamicVariables()
		{
			// Declares each auxiliary variable of the layout. The doubled braces give a literal
			// placeholder, so a variable named ImgAlias gets the pattern {InternalName}_ImgAlias.
			ICollection<VariableDefAttribute> variables = new List<VariableDefAttribute>();
			foreach (Variable imgAliasVar in LayoutContentNode.GetAuxiliarVariables((LayoutDefinitionRootNode)this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement))
			{
				variables.Add(new VariableDefAttribute(imgAliasVar.Name, VariableVisibilityType_Enum.Private, string.Format("{{InternalName}}_{0}", imgAliasVar.Name), false));
			}
			return variables;
		}

		/// <summary>
		/// Get the variables that the node wants to my parent to declare
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// As an iterator, this method does no work until the caller enumerates the result.
			LayoutDefinitionRootNode layoutNode = (LayoutDefinitionRootNode)this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;
			foreach (Variable auxVariable in LayoutContentNode.GetAuxiliarVariables(layoutNode))
			{
				// The second argument is the id a variable definition uses: auxiliary names match
				// GetDynamicVariables, and SDTVariable matches the class-level definition.
				yield return new FormVariable(auxVariable.Clone(varPart), auxVariable.Name);
			}
			if (this.BasedOnSDT != null)
			{
				Variable variable = new Variable(varPart);
				// The SDT variable's custom type is built from the SDT object and the database
				// type its structure reports.
				variable.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(this.BasedOnSDTObject, LanviRa.Utils.KBObjectUtils.StructureObject.GetDbType(this.BasedOnSDTObject, string.Empty)));
				yield return new FormVariable(variable, "SDTVariable");
			}
		}

		internal string BasedOnSDTVariableName()
		{
			// Resolves the final name of the SDTVariable id declared on the class.
			return this.GetVariableNameFromId("SDTVariable");
		}

		public bool CanDeleteChild(BaseDesignerNode child)
		{
			// Only user-added variable nodes, those without a slot name, may be deleted;
			// slot-bound nodes follow the layout definitions.
			return child is LayoutVariableNode && string.IsNullOrEmpty((child as LayoutVariableNode).LayoutSlotName);
		}

		//--------------------------------------------------
		// Internal Processing Methods
		//--------------------------------------------------

		internal LayoutDefinitionUIElementsNode GetLayoutDefinitionUIElements()
		{
			return this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement.GetChildByType<LayoutDefinitionUIElementsNode>();
		}

		private static System.Xml.XmlDocument GetDynamicLayoutFrom(object layout)
		{
			SDPanel sdPanel = layout as SDPanel;
			//Convert the properties to string&Load XML from it
			System.Xml.XmlDocument layoutStructure = new System.Xml.XmlDocument();
			// The panel element is serialised into a detail element, which then becomes the
			// document root, so XPath queries start from a detail root.
			System.Xml.XmlElement layoutElement = (System.Xml.XmlElement)layoutStructure.CreateElement("detail");
			sdPanel.PatternPart.PanelElement.ToXml(layoutElement, SerializationFormat.LocalStorage);
			layoutStructure.AppendChild(layoutElement);
			return layoutStructure;
		}

		private static System.Xml.XmlNode GetDynamicLayoutFormUserRegionRoot(object layout, object definitionRoot, System.Xml.XmlNode layoutRoot)
		{
			// A missing Platform or Orientation attribute on the target is kept as null, and null
			// then acts as a wildcard below.
			string layoutRootPlatform = layoutRoot.Attributes["Platform"] != null ? layoutRoot.Attributes["Platform"].Value : null;
			string layoutRootOrientation = layoutRoot.Attributes["Orientation"] != null ? layoutRoot.Attributes["Orientation"].Value : null;
			System.Xml.XmlDocument layoutStructure = GetDynamicLayoutFrom(layout);
			System.Xml.XmlNode result = layoutStructure.SelectSingleNode("//layout");
			foreach (System.Xml.XmlNode node in layoutStructure.SelectNodes("//layout"))
			{
				string platform = node.Attributes["Platform"] != null ? node.Attributes["Platform"].Value : null;
				string orientation = node.Attributes["Orientation"] != null ? node.Attributes["Orientation"].Value : null;
				// An exact match on both platform and orientation ends the search at once.
				if (platform == layoutRootPlatform && orientation == layoutRootOrientation)
				{
					result = node;
					break;
				}
				// Otherwise a layout counts as compatible when each attribute is missing on either
				// side or equal, and a later compatible layout replaces an earlier one. With
				// target Android and no orientation, layouts (iOS, Portrait), (Android, Portrait)
				// and an untagged one yield the untagged one, since it comes last; if none is
				// compatible, the first layout stays.
				bool isValid = true;
				if (layoutRootPlatform != null && platform != null)
				{
					isValid = layoutRootPlatform == platform;
				}
				if (layoutRootOrientation != null && orientation != null)
				{
					isValid = isValid && layoutRootOrientation == orientation;
				}
				if (isValid)
				{
					result = node;
				}
			}
			// Returns only the user region inside the chosen layout, located through the
			// definition root's XPath.
			return result.SelectSingleNode((definitionRoot as LayoutDefinitionRootNode).UserRegionXpathSearchExpression);
		}

		private static IEnumerable<Variable> GetAuxiliarVariables(object layoutRootNode)
		{
			// Leaves out standard variables and those listed by the layout's last generation,
			// keeping the ones declared in the layout panel itself.
			IEnumerable<string> layoutGeneratedVariables = (layoutRootNode as BaseDesignerRootNode).LastGeneratedVariables();
			return ((SDPanel)((LayoutDefinitionRootNode)layoutRootNode).FormDesignerPart.KBObject).GetPart().Variables.Where(var => !layoutGeneratedVariables.Contains(var.Name) && !var.IsStandard);
		}

		//--------------------------------------------------
		// INodeUIValidator Interface Implementation
		//--------------------------------------------------

		public bool Validate(string propName, object value)
		{
			// Uses the incoming value rather than the stored DynamicLayout, and always accepts it;
			// a null value skips the resync.
			if (propName == "DynamicLayout" && value != null)
			{
				this.OnDynamicLayoutChanged(value as KBObjectReference);
			}
			return true;
		}

		public override int GetHelpPageId()
		{
			return 20896;
		}
	}
}
