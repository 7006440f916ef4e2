/*
 * Embeds the panel referenced by DynamicLayout into a designer tree and keeps this node's children
 * in step with that panel's layout slots. When Validate receives a new DynamicLayout value, or
 * OnDynamicLayoutChanged is called, the layout's UI element definitions are read. For variable,
 * action, text block, attributes and actions slots, missing children are created and children
 * whose slot is gone are dropped, and then the content children are reordered to follow the
 * layout. The data source comes from a grid parent when there is one, or else from this node's own
 * BaseTrn, DataProvider or BasedOnSDT, and it decides which kind of variable node is created. At
 * generation time the layout's XML is serialized and the region for the target platform and
 * orientation is chosen. Control, variable and event names in that XML and in the layout's event
 * source are then rewritten through maps built by GetControlsAndVariablesTransformationMap, so
 * that they belong to this node.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Genexus.Common.Objects;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Artech.Common.Collections;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// Declares an external variable with id SDTVariable, named from the pattern
    /// {InternalName}_SDT; GetVariables supplies it only when BasedOnSDT is set, and
    /// BasedOnSDTVariableName resolves its generated name.
    /// </summary>
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.External, "{InternalName}_SDT", true)]
    [NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
    internal class LayoutContentNode: BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IVariablesGenerator, INodeUIValidator, IDynamicVariablesGenerator, INodeIsVisibleProperty, ISDLayoutGenerator, ICanDeleteChildNode
    {
        /// <summary>
        /// Shows "Content (&lt;layout name&gt;)" once a layout is referenced, and falls back to the
        /// internal name while DynamicLayout is null.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (DynamicLayout != null)
                    return String.Concat("Content (", DynamicLayout.GetName(this.FormDesignerPart.Model), ")");
                return this.InternalName;
            }
        }

        /// <summary>
        /// Reference to the panel whose form root is a LayoutDefinitionRootNode. Many methods here
        /// resolve it through the form's model and cast that root, so they need it set to such a
        /// panel.
        /// </summary>
        [BaseDesignerNodeUIValidator()]
        [KBObjectReferenceSettings(typeof(SDPanel), DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.Required)]
        [NodePropertyDefinition()]
        public KBObjectReference DynamicLayout
        {
            get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
            set { SetPropertyValue("DynamicLayout", value); }
        }

        /// <summary>
        /// Used only when the data source is a transaction or no source is set; see
        /// GetLayoutVariableSourceFromDataSource. IsVisibleProperty always hides it.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("")]
        public DynamicLayoutVariableSourceEnum DefaultSource
        {
            get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("DefaultSource"); }
            set { SetPropertyValue("DefaultSource", value); }
        }

        /// <summary>
        /// BaseTrn, DataProvider and BasedOnSDT are this node's own data source, tried in that
        /// order by GetBaseKBObjectFromParent. When the parent is a BaseGridNode, the grid's source
        /// is used instead and these are ignored.
        /// </summary>
        [KBObjectReferenceSettings(typeof(Transaction))]
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public KBObjectReference BaseTrn
        {
            get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }
            set { SetPropertyValue("BaseTrn", value); }
        }

        [NodePropertyDefinition()]
        [KBObjectReferenceSettings(typeof(DataProvider))]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public KBObjectReference DataProvider
        {
            get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
            set { SetPropertyValue("DataProvider", value); }
        }

        /// <summary>
        /// Besides being the last choice of data source, a non-null value makes GetVariables emit
        /// the SDTVariable typed on this SDT.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [KBObjectReferenceSettings(typeof(SDT))]
        [NodePropertyDefinition()]
        public KBObjectReference BasedOnSDT
        {
            get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
            set { SetPropertyValue("BasedOnSDT", value); }
        }
        
        /// <summary>
        /// Hides the three data source properties under a LayoutGridNode parent, where the grid
        /// supplies the source. DefaultSource is hidden in every case, and every other property is
        /// shown.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "DataProvider":
                case "BaseTrn":
                case "BasedOnSDT":
                    return !(this.Parent is LayoutGridNode);
                case "DefaultSource":
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Resyncs the children with the DynamicLayout value already stored; Validate runs the same
        /// sync with the incoming value instead.
        /// </summary>
        public void OnDynamicLayoutChanged()
        {
            OnDynamicLayoutChanged(DynamicLayout);
        }

        /// <summary>
        /// The steps run in a fixed order. Each Update method adds nodes for new slots and removes
        /// nodes for slots that are gone, and ReorderContentNodes runs last so that nodes created
        /// by the earlier steps are placed too. The referenced object's form root must be a
        /// LayoutDefinitionRootNode, or the cast throws InvalidCastException.
        /// </summary>
        private void OnDynamicLayoutChanged(KBObjectReference layoutRef)
        {            
            LayoutDefinitionUIElementsNode layoutElements = ((LayoutDefinitionRootNode)layoutRef.GetKBObject(base.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement).GetChildByType<LayoutDefinitionUIElementsNode>();                        
            UpdateVariableSlotsInLayout(layoutElements);            
            UpdateActionSlotsInLayout(layoutElements);        
            UpdateTextblockSlotsInLayout(layoutElements);
            UpdateAttributesSectionsInLayout(layoutElements);                                    
            UpdateActionsSectionsInLayout(layoutElements);        
            ReorderContentNodes(layoutElements);        
        }
        
        /// <summary>
        /// Takes every content child out and puts the children back in the order of the layout's
        /// element definitions, matching each definition's InternalName to a child's
        /// LayoutSlotName. Children that are not content nodes stay where they are. For definitions
        /// ordered V1, A1, T1, the nodes for V1, A1 and T1 are re-added in that order, and a
        /// content child whose slot is not among the definitions is not re-added.
        /// </summary>
        private void ReorderContentNodes(LayoutDefinitionUIElementsNode layoutElements)
        {                     
            List<BaseDesignerNode> designerNodes = new List<BaseDesignerNode>();
            foreach (BaseDesignerNode child in this.Children.Where(n => n is IDynamicLayoutContentNode))
                designerNodes.Add(child);

            this.Children.RemoveAll(designerNodes);
            foreach (BaseDesignerNode layoutDefinitionNode in layoutElements.Children)
                this.Children.Add(designerNodes.FirstOrDefault( n => ((IDynamicLayoutContentNode) n).LayoutSlotName == layoutDefinitionNode.InternalName));
         }

        /// <summary>
        /// Reads candidate attributes from the inferred structure of the data source object. The
        /// key, description and image attributes are picked only when that list is non-empty; with
        /// no data source, an empty list and three nulls are passed on.
        /// </summary>
        private void UpdateVariableSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {            
            List<AbstractAttribute> candidateAttributes = new List<AbstractAttribute>();
            AbstractAttribute pkAttribute = null;
            AbstractAttribute dAttribute = null;
            AbstractAttribute iAttribute = null;
            KBObject bkbObj = null;

            bkbObj = GetBaseKBObjectFromParent();
            if (bkbObj != null)
            { 
                candidateAttributes = ObjectStructureHelper.GetStructureInference(bkbObj).GetCandidateAttributes();                
                if (candidateAttributes != null)
                {
                    if (candidateAttributes.Count > 0)
                    {
                        GetSignificantAttributes(candidateAttributes, out pkAttribute, out dAttribute, out iAttribute);      
                    }
                }
            }            
            UpdateVariableContents(candidateAttributes, layoutElements, pkAttribute, dAttribute, iAttribute);
            // Cleanup runs after creation, and every node created here takes its slot from a
            // current definition, so a new node is never removed by this step.
            RemoveInvalidVariableNodes(layoutElements);
        }

        /// <summary>
        /// Adds a LayoutActionNode for each action definition that has none yet, then removes
        /// action nodes whose slot no longer exists. The second loop reads the children after the
        /// additions, so new nodes are checked as well and are always kept.
        /// </summary>
        private void UpdateActionSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            List<BaseDesignerNode> actionList = new List<BaseDesignerNode>();
            IEnumerable<LayoutDefinitionActionNode> layoutElementActionChildren = layoutElements.Children.OfType<LayoutDefinitionActionNode>();
            
            foreach (LayoutDefinitionActionNode actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionActionNode>())
            {                                
                // The double negation means: skip when some existing LayoutActionNode already has
                // this slot name. Existing nodes are left untouched, and only new ones infer their
                // properties from the definition.
                if (!Children.All(tv => !(tv is LayoutActionNode) || (tv as LayoutActionNode).LayoutSlotName != actionDefinition.InternalName))
                    continue;
                LayoutActionNode action = new LayoutActionNode(this, (FormDesignerPart)this.FormDesignerPart);
                action.LayoutSlotName = actionDefinition.InternalName;
                action.InferPropertiesFromLayout(actionDefinition);
                this.AddNewChild(action);
            }

            foreach (LayoutActionNode layoutAction in base.GetChildrenByType<LayoutActionNode>())
            {
                if (layoutElementActionChildren.Where(v => v.InternalName == layoutAction.LayoutSlotName).IsEmpty())
                    actionList.Add(layoutAction);
            }

            // Nodes to remove are collected first and removed after the loop, so the children
            // collection is not changed while it is being enumerated.
            Children.RemoveAll(actionList);
        }

        /// <summary>
        /// Follows the same pattern as the action sync, for text blocks. Each text block definition
        /// gets one TextBlockNode, with both its slot name and its candidate internal name taken
        /// from the definition's InternalName, and text blocks whose slot is gone are removed
        /// afterwards.
        /// </summary>
        private void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            List<BaseDesignerNode> actionList = new List<BaseDesignerNode>();
            IEnumerable<LayoutDefinitionTextblockNode> layoutElementTextChildren = layoutElements.Children.OfType<LayoutDefinitionTextblockNode>();
            
            foreach (LayoutDefinitionTextblockNode txtDef in layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>())
            {                                
                // Same test as for actions: skip when some TextBlockNode already carries this slot
                // name.
                if (!Children.All(layoutNode => !(layoutNode is TextBlockNode) || (layoutNode as TextBlockNode).LayoutSlotName != txtDef.InternalName))
                    continue;
                TextBlockNode txt = new TextBlockNode(this, (FormDesignerPart)this.FormDesignerPart);
                txt.LayoutSlotName = txtDef.InternalName;
                txt.CandidateInternalName = txtDef.InternalName;
                this.AddNewChild(txt);
            }

            foreach (TextBlockNode txt in base.GetChildrenByType<TextBlockNode>())
            {
                if (layoutElementTextChildren.Where(v => v.InternalName == txt.LayoutSlotName).IsEmpty())
                    actionList.Add(txt);
            }

            Children.RemoveAll(actionList);
        }

        /// <summary>
        /// For every attributes slot without a node, creates a new AttributesNode and fills it from the data
        /// source. Slots that already have a node are skipped. Afterwards, sections
        /// whose slot is gone are removed.
        /// </summary>
        private void UpdateAttributesSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {            
            foreach (LayoutDefinitionAttributesNode attrSection in layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>())
            {                
                if (this.Children.Any(n => n is AttributesNode && (n as AttributesNode).LayoutSlotName == attrSection.InternalName))
                    continue;
                AttributesNode attributesNode = new AttributesNode(this, (FormDesignerPart)this.FormDesignerPart);
                attributesNode.LayoutSlotName = attrSection.InternalName;
                attributesNode.CandidateInternalName = attrSection.InternalName;
                this.AddNewChild(attributesNode);

                // The base object is looked up once per new section; with no base object, the new
                // section stays empty.
                KBObject bkbObj = GetBaseKBObjectFromParent();
                if (bkbObj != null)
                {
                    List<AbstractAttribute> candidateAttributes1 =  ObjectStructureHelper.GetStructureInference(bkbObj).GetCandidateAttributes();
                    
                    // Which attributes are included depends on the section's
                    // AttributeImportInference; see ExtractAttributesToInclude.
                    foreach (AbstractAttribute att in ExtractAttributesToInclude(candidateAttributes1,attrSection))
                    {
                        // The kind of data source picks the child type. Attribute nodes and plain
                        // variable nodes both reference the attribute's object key, while an SDT
                        // variable points at a field through the attribute's Name. Any other
                        // source value adds nothing for that attribute.
                        switch (GetLayoutVariableSourceFromDataSource())
                        {
                            case DynamicLayoutVariableSourceEnum.Attribute:
                                AttributeNode attNode = new AttributeNode(attributesNode, (FormDesignerPart)this.FormDesignerPart);
                                attNode.CandidateInternalName = att.CandidateInternalName;
                                attNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                                attNode.Visible = att.VisibleDefault;
                                attributesNode.AddNewChild(attNode);
                                break;
                            case DynamicLayoutVariableSourceEnum.Variable:
                                VariableNode varNode = new VariableNode(attributesNode, (FormDesignerPart)this.FormDesignerPart);
                                varNode.CandidateInternalName = att.CandidateInternalName;
                                varNode.BasedOn = new BasedOnReference(att.BasedOn.ObjKey);
                                varNode.Visible = att.VisibleDefault;
                                attributesNode.AddNewChild(varNode);                                
                                break;
                            case DynamicLayoutVariableSourceEnum.SDT:
                                SDTVariableNode sdtVarNode = new SDTVariableNode(attributesNode, (FormDesignerPart)this.FormDesignerPart);
                                sdtVarNode.CandidateInternalName = att.CandidateInternalName;
                                sdtVarNode.Field = att.Name;
                                sdtVarNode.Visible = att.VisibleDefault;
                                attributesNode.AddNewChild(sdtVarNode);
                                break;
                        }
                    }
                }
            }

            // Runs once after all sections are handled, so sections added above are kept and only
            // stale ones are removed.
            RemoveInvalidAttributesNodes(layoutElements);
        }
        
        /// <summary>
        /// Removes AttributesNode children whose LayoutSlotName matches no attributes definition in
        /// the layout.
        /// </summary>
        private void RemoveInvalidAttributesNodes(LayoutDefinitionUIElementsNode layoutElements)
        {
            List<BaseDesignerNode> attsList = new List<BaseDesignerNode>();
            IEnumerable<LayoutDefinitionAttributesNode> layoutElementAttrSectionsChildren =layoutElements.Children.OfType<LayoutDefinitionAttributesNode>();
            
            foreach (var attrSection in base.GetChildrenByType<AttributesNode>())
            {
                if (layoutElementAttrSectionsChildren.Where(v => v.InternalName == attrSection.LayoutSlotName).IsEmpty())
                    attsList.Add(attrSection);
            }

            this.Children.RemoveAll(attsList);          
        }

        /// <summary>
        /// Adds an empty ActionsNode for each actions definition that lacks one and removes
        /// ActionsNode children whose slot is gone. Unlike attributes sections, these get no
        /// children filled in.
        /// </summary>
        private void UpdateActionsSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {                
            foreach (LayoutDefinitionActionsNode actSection in layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>())
            {                
                if (this.Children.Any(n => n is ActionsNode && (n as ActionsNode).LayoutSlotName == actSection.InternalName))
                    continue;
                ActionsNode actionsNode = new ActionsNode(this, (FormDesignerPart)this.FormDesignerPart);
                actionsNode.CandidateInternalName = actSection.InternalName;
                actionsNode.LayoutSlotName = actSection.InternalName;
                this.AddNewChild(actionsNode);
            }

            List<BaseDesignerNode> actsList = new List<BaseDesignerNode>();
            foreach (ActionsNode actNode in base.GetChildrenByType<ActionsNode>())
            {
                if (!layoutElements.Children.OfType<LayoutDefinitionActionsNode>().Any(v => v.InternalName == actNode.LayoutSlotName))
                    actsList.Add(actNode);
            }
            this.Children.RemoveAll(actsList);
        }
        
        /// <summary>
        /// Chooses the attributes for a new section. All returns the candidate list itself. Unused
        /// drops each candidate whose object key is already used by a LayoutVariableNode child,
        /// through its Attribute reference or an attribute-based BasedOn. Any other setting yields
        /// nothing. For candidates A, B and C where a slot variable references B, Unused yields A
        /// and C.
        /// </summary>
        private IEnumerable<AbstractAttribute> ExtractAttributesToInclude(List<AbstractAttribute> candidateAtts, LayoutDefinitionAttributesNode attsNodes)
        {
            IEnumerable<AbstractAttribute> res;
            switch (attsNodes.AttributeImportInference)
            {                
                case AttributeImportInferenceEnum.All:
                    res = candidateAtts;
                    break;
                case AttributeImportInferenceEnum.Unused:
                    // The used keys are gathered right away here, while the filter below is a
                    // deferred query that is evaluated when the caller enumerates it.
                    BaseCollection<EntityKey> usedAttsKeys = new BaseCollection<EntityKey>();
                    foreach (LayoutVariableNode node in GetChildrenByType<LayoutVariableNode>())
                    {
                        if (node.Attribute != null)
                        {
                            usedAttsKeys.Add(node.Attribute.EntityKey);
                        }
                        if (node.BasedOn != null && node.BasedOn.BasedOn == BasedOnType.Attribute)
                        {
                            usedAttsKeys.Add(node.BasedOn.ObjKey);
                        }
                    }
                    res = from att in candidateAtts
                          where !usedAttsKeys.Contains(att.BasedOn.ObjKey)
                          select att;
                    break;
                default:
                    res = Enumerable.Empty<AbstractAttribute>();
                    break;
            }

            return res;
        }

        /// <summary>
        /// Resolves the data source object. A BaseGridNode parent's source wins, and this node's
        /// own properties are then ignored. In both cases the first non-null reference among
        /// transaction, data provider and SDT is used, and null is returned when none is set.
        /// </summary>
        public KBObject GetBaseKBObjectFromParent()
        {                        
            KBObject result = null;
            if (this.Parent is BaseGridNode)
            {
                BaseGridNode g = this.Parent as BaseGridNode;
                if (g.BaseTrn != null)
                    result = (KBObject) g.BaseTrn.GetKBObject(this.FormDesignerPart.Model);
                else if (g.DataProvider != null)
                    result = (KBObject) g.DataProvider.GetKBObject(this.FormDesignerPart.Model);
                else if (g.GridSDT != null)
                    result = (KBObject) g.GridSDT.GetKBObject(this.FormDesignerPart.Model);                                
            }
            else
            {
                if (this.BaseTrn != null)
                    result = (KBObject) this.BaseTrn.GetKBObject(this.FormDesignerPart.Model);
                else if (this.DataProvider != null)
                    result = (KBObject) this.DataProvider.GetKBObject(this.FormDesignerPart.Model);
                else if (this.BasedOnSDT != null)
                    result = (KBObject) this.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model);
            }            
            return result;
        }

        /// <summary>
        /// Maps the data source object to a Datasource_Enum. SDT is tested first, and having no
        /// source at all counts as a transaction. Any other object type raises
        /// SDPanelDesignerException with the object's name.
        /// </summary>
        private Jalnora.SELDAZO.ObjectDesigner.Datasource_Enum GetSelectedSource()
        {
            KBObject source = GetBaseKBObjectFromParent();

            Jalnora.SELDAZO.ObjectDesigner.Datasource_Enum result;
            if (source is SDT)
                result = Jalnora.SELDAZO.ObjectDesigner.Datasource_Enum.SDT;
            else if (source is Transaction)
                result = Jalnora.SELDAZO.ObjectDesigner.Datasource_Enum.Transaction;
            else if (source == null)
                result = Jalnora.SELDAZO.ObjectDesigner.Datasource_Enum.Transaction;
            else if (source is DataProvider)
                result = Jalnora.SELDAZO.ObjectDesigner.Datasource_Enum.DataProvider;
            else if (source is Procedure)
                result = Jalnora.SELDAZO.ObjectDesigner.Datasource_Enum.Procedure;
            else
                throw new SDPanelDesignerException(String.Format(Messages.ObjectIsNotValidSourceForLayoutBasedRegion, source.Name));
  
            return result;
        }

        /// <summary>
        /// Removes every LayoutVariableNode child whose LayoutSlotName matches no variable
        /// definition in the layout.
        /// </summary>
        private void RemoveInvalidVariableNodes(LayoutDefinitionUIElementsNode layoutElements)
        {
            List<BaseDesignerNode> varList = new List<BaseDesignerNode>();
            IEnumerable<LayoutDefinitionVariableNode> layoutElementVarChildren = layoutElements.Children.OfType<LayoutDefinitionVariableNode>();
            
            foreach (LayoutVariableNode node in base.GetChildrenByType<LayoutVariableNode>())
            {                
                if (layoutElementVarChildren.Any(v => v.InternalName == node.LayoutSlotName))
                    continue;
                varList.Add(node);
            }
            this.Children.RemoveAll(varList);            
        }

        /// <summary>
        /// Creates one LayoutVariableNode for each variable definition that has no node with its
        /// slot name. Source is assigned before the inference step. Existing nodes are not
        /// revisited, so they keep the Source and properties they got when they were created.
        /// </summary>
        private void UpdateVariableContents(List<AbstractAttribute> candidateAttributes, LayoutDefinitionUIElementsNode layoutElements, AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt)
        {
            foreach (LayoutDefinitionVariableNode varDefinition in layoutElements.GetChildrenByType<LayoutDefinitionVariableNode>())
            {                
                if (this.Children.All(tv => !(tv is LayoutVariableNode) || (tv as LayoutVariableNode).LayoutSlotName != varDefinition.InternalName))
                {
                    LayoutVariableNode layoutVar = new LayoutVariableNode(this, base.FormDesignerPart);
                    layoutVar.LayoutSlotName = varDefinition.InternalName;
                    layoutVar.Source = GetLayoutVariableSourceFromDataSource();
                    layoutVar.InferPropertiesFromDatasource(pkAtt, datt, iatt, candidateAttributes, varDefinition);
                    this.AddNewChild(layoutVar);
                }
            }
        }

        /// <summary>
        /// Data providers and procedures map to plain variables, and SDTs to SDT variables.
        /// Transactions, including the case with no source, fall back to DefaultSource. This method
        /// can throw whenever GetSelectedSource does.
        /// </summary>
        private DynamicLayoutVariableSourceEnum GetLayoutVariableSourceFromDataSource()
        {
            DynamicLayoutVariableSourceEnum result;
            switch (GetSelectedSource())
            {
                case Jalnora.SELDAZO.ObjectDesigner.Datasource_Enum.DataProvider:
                case Jalnora.SELDAZO.ObjectDesigner.Datasource_Enum.Procedure:
                    result = DynamicLayoutVariableSourceEnum.Variable;
                    break;
                case Jalnora.SELDAZO.ObjectDesigner.Datasource_Enum.SDT:
                    result = DynamicLayoutVariableSourceEnum.SDT;
                    break;
                default:
                    result = this.DefaultSource;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Picks the key attribute only when exactly one candidate is a primary key, so a composite
        /// key of two attributes leaves pkAtt null. For description and image the loop keeps
        /// overwriting, so the last matching candidate wins, and each of the three stays null when
        /// nothing matches.
        /// </summary>
        private static void GetSignificantAttributes(List<AbstractAttribute> candidateAttributes, out AbstractAttribute pkAtt, out AbstractAttribute datt, out AbstractAttribute iatt)
        {
            pkAtt = null;
            datt = null;
            iatt = null;
            if (candidateAttributes.Count(att => att.IsPrimaryKey) == 1)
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
        /// Builds the grid markup. It loads the layout panel, picks its user region for the
        /// platform and orientation of layoutRoot, rewrites that region in place with
        /// ApplyGridTransformations and returns its outer XML.
        /// </summary>
        internal string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
        {
            KBObject layoutKbObj = this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model);
            LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode)layoutKbObj.Parts.Get<FormDesignerPart>().RootElement;
            XmlNode nodeUserRegionParent = GetDynamicLayoutFormUserRegionRoot(layoutKbObj, rootNode, layoutRoot);                        
            ApplyGridTransformations(nodeUserRegionParent, rootNode, layoutRoot, s);
            return nodeUserRegionParent.OuterXml;
        }

        /// <summary>
        /// Requires the region to contain the grid element found by the root's
        /// GridXpathSearchExpression, and reads grid settings from this node's parent as a
        /// BaseGridNode. The grid element is renamed to the parent's grid control, optional height,
        /// default action and SDT collection are copied from the parent, and then the variable,
        /// children and naming passes run. Without a grid element it throws, naming the layout and
        /// the expected grid control name.
        /// </summary>
        public void ApplyGridTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, LayoutSize s)
        {            
            BaseGridNode gridNode;
            LayoutDefinitionUIElementsNode layoutNode;
            Dictionary<string, string> controlNameMap;
            Dictionary<string, string> varNameMap;
            List<XmlNode> modifiedNodes;
            XmlNode gridNodeForContent;

            layoutNode = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
            modifiedNodes = new List<XmlNode>();        
            controlNameMap = new Dictionary<string, string>();
            varNameMap = new Dictionary<string, string>();
            // The maps are built from the layout's own serialized XML, so their keys are the
            // layout's original control and variable names.
            GetControlsAndVariablesTransformationMap(controlNameMap, varNameMap);

            gridNodeForContent = node.SelectSingleNode(rootNode.GridXpathSearchExpression);            
            if (gridNodeForContent != null)
            {                                
                gridNode = this.Parent as BaseGridNode;
                // A ScrollHeight of exactly "100%" leaves the region's height unset; any other
                // value is written onto the region node.
                if (gridNode.ScrollHeight != "100%")
                    SDLayoutHelper.SetProperty(node, "height", gridNode.ScrollHeight);
                gridNodeForContent.Attributes["controlName"].Value = gridNode.GetControlNameFromId("Grid");
                if (gridNode.ShouldGenerateDefaultAction())
                    SDLayoutHelper.SetProperty(gridNodeForContent, "defaultAction", gridNode.GetEventNameFromId("DefaultAction"));
                if (gridNode.GridType == GridType_Enum.SDTGrid)
                    SDLayoutHelper.SetProperty(gridNodeForContent, "collection", gridNode.GetSDTCollection());

                XmlAttribute customProperties = gridNodeForContent.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
                if (customProperties != null)
                {
                    string properties = customProperties.Value;
                    // Custom properties are a serialized string, so variable names are replaced
                    // both raw and with & escaped as &amp;. For example, a key "&A" is matched
                    // both as "&A" and as "&amp;A".
                    foreach (KeyValuePair<string, string> item in varNameMap)
                    {
                        properties = properties.Replace(item.Key, item.Value);
                        properties = properties.Replace(item.Key.Replace("&", "&amp;"), item.Value.Replace("&", "&amp;"));
                    }
                    customProperties.Value = properties;                    
                }
                // modifiedNodes collects the nodes changed so far and is handed to each later
                // pass.
                modifiedNodes.Add(gridNodeForContent);
                
                ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes, layoutRoot, s);                                
                ApplyChildrenTransformations(node, rootNode, layoutNode, modifiedNodes, layoutRoot, s);
                // Naming runs last, after each content child has applied its own transformations.
                AddNamespaceToControlNamesAndEvents(node, rootNode, controlNameMap, varNameMap);
                return;
            }
            else
            {
                throw new SDPanelDesignerException(String.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, this.DynamicLayout.GetName(this.FormDesignerPart.Model), rootNode.GetControlNameFromId("Grid")));
            }
        }
        
        /// <summary>
        /// Works like GetGridLayout but applies the detail transformations, which need no grid
        /// element.
        /// </summary>
        internal string GetDetailLayout(LayoutSize s, XmlNode layoutRoot)
        {
            KBObject layoutKbObj = this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model);
            LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode)layoutKbObj.Parts.Get<FormDesignerPart>().RootElement;
            XmlNode nodeUserRegionParent = GetDynamicLayoutFormUserRegionRoot(layoutKbObj, rootNode, layoutRoot);            
            ApplyDetailTransformations(nodeUserRegionParent, rootNode, layoutRoot, s);
            return (nodeUserRegionParent.OuterXml);
        }

        /// <summary>
        /// Runs the auxiliary variable, children and naming passes over the region, in the same
        /// order as the grid case does after its grid-specific edits.
        /// </summary>
        public void ApplyDetailTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, LayoutSize s)
        {            
            Dictionary<string, string> controlNameMap;
            Dictionary<string, string> varNameMap;
            List<XmlNode> modifiedNodes;
            LayoutDefinitionUIElementsNode layoutNode;

            controlNameMap = new Dictionary<string, string>();
            varNameMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(controlNameMap, varNameMap);

            layoutNode = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
            modifiedNodes = new List<XmlNode>();
            
            ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes, layoutRoot, s);
            ApplyChildrenTransformations(node, rootNode, layoutNode, modifiedNodes, layoutRoot, s);
            AddNamespaceToControlNamesAndEvents(node, rootNode, controlNameMap, varNameMap);
        }        

        /// <summary>
        /// Renames each control whose controlName is a key of controlNameMap to the mapped value.
        /// It then points each onClickEvent that names a layout event at this node's event for that
        /// event's MethodName. An XPath that starts with // searches the whole document holding
        /// node, not only node's subtree.
        /// </summary>
        private void AddNamespaceToControlNamesAndEvents(XmlNode node, LayoutDefinitionRootNode rootNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            foreach (KeyValuePair<string, string> entry in controlNameMap)
            {
                foreach (XmlNode crtlIssues in node.SelectNodes(String.Format("//*[@controlName=\"{0}\"]", entry.Key)))
                {
                    SDLayoutHelper.SetProperty(crtlIssues, "controlName", entry.Value);
                }
            }            
            foreach (LayoutDefinitionEventNode layoutDefEvent in rootNode.GetLayoutDefinitionEventNodes())
            {
                foreach (XmlNode eventIssues in node.SelectNodes(String.Format("//*[@onClickEvent=\"{0}\"]", layoutDefEvent.GetLayoutEventName())))
                {
                    SDLayoutHelper.SetProperty(eventIssues, "onClickEvent", base.GetEventNameFromId(layoutDefEvent.MethodName));
                }
            }
        }
        
        /// <summary>
        /// Rewrites each data element under node whose attribute is &amp;Name, for an auxiliary
        /// variable Name, to this node's generated name for that variable. The .// path keeps the
        /// search inside node. For a variable Count, "&amp;Count" becomes "&amp;" plus
        /// GetVariableNameFromId("Count").
        /// </summary>
        private void ApplyAuxiliarVariableTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
        {            
            foreach (Variable var in GetAuxiliarVariables(rootNode))
            {
                foreach (XmlNode n in node.SelectNodes(String.Format(".//data[@attribute=\"&{0}\"]", var.Name)))
                {
                    n.Attributes["attribute"].Value = String.Concat("&", base.GetVariableNameFromId(var.Name));
                    modifiedNodes.Add(n);
                }
            }
        }
        
        /// <summary>
        /// Each content child rewrites the parts of the region tied to its own slot, in the order
        /// the children appear.
        /// </summary>
        private void ApplyChildrenTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
        {
            foreach (BaseDesignerNode child in Children.Where(n => n is IDynamicLayoutContentNode))
            {                
                (child as IDynamicLayoutContentNode).ApplyTransformation(node, layoutNode, modifiedNodes, layoutRoot, s);                
            }
        }
        
        /// <summary>
        /// The layout generator entry always produces the detail form; grid markup comes from
        /// GetGridLayout.
        /// </summary>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            return GetDetailLayout(s, layoutRoot);
        }

        /// <summary>
        /// Builds the event-name map used for Do statements in event source. The first loop maps
        /// the layout panel's event name to the parent's event name for each method id that both
        /// define. The second maps each dynamic method's layout event, named from the id "Event",
        /// to this node's own event name. Dictionary.Add throws if two entries produce the same
        /// key.
        /// </summary>
        public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutRootNode)
        {
            Dictionary<string, string> dictionary1 = new Dictionary<string, string>();
            IDictionary<string, MethodDefAttribute> definitionDictionary = base.Parent.GetMethodDefinitionDictionary();
            IDictionary<string, MethodDefAttribute> dictionary3 = layoutRootNode.GetMethodDefinitionDictionary();            
            foreach (MethodDefAttribute attribute in dictionary3.Values)
            {
                if (definitionDictionary.ContainsKey(attribute.InternalId))
                {
                    dictionary1.Add(layoutRootNode.GetEventNameFromId(attribute.InternalId), base.Parent.GetEventNameFromId(attribute.InternalId));
                }
            }
            foreach (MethodDefAttribute attribute2 in this.GetDynamicMethods())
            {                        
                LayoutDefinitionEventNode layoutDefinitionEventNode = layoutRootNode.GetLayoutDefinitionEventNode(attribute2.InternalId);         
                dictionary1.Add(layoutDefinitionEventNode.GetEventNameFromId("Event"), base.GetEventNameFromId(attribute2.InternalId));
            }
            return dictionary1;
        }

        /// <summary>
        /// Fills the two maps used to rename controls and variables, and the order of steps sets
        /// precedence. The grid entry and the entries supplied by children come first. Auxiliary
        /// variables then overwrite by index. Last, every other non-empty controlName in the layout
        /// XML that is not yet a key gets a prefixed name: with InternalName Content1 and control
        /// Button1 this gives Content1_Button1, and under a grid parent named Grid1 it gives
        /// Grid1_Button1.
        /// </summary>
        public void GetControlsAndVariablesTransformationMap(Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {            
            SDPanel patternParent = this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model) as SDPanel;            
            LayoutDefinitionRootNode rootNode = patternParent.Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;            
            if (this.Parent is BaseGridNode)
            {
                controlNameMap.Add(rootNode.GetControlNameFromId("Grid"), this.Parent.GetControlNameFromId("Grid"));
            }             
            LayoutDefinitionUIElementsNode layoutNode = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
            foreach (IDynamicLayoutContentNode node in Children.Where(n => n is IDynamicLayoutContentNode))
            {
                node.AddControlsToTransformationMap(layoutNode, controlNameMap, variableNameMap);
            }            
            foreach (Variable var in GetAuxiliarVariables(rootNode))
            {
                // Keys and values both carry the & prefix, so they match variable references as
                // written in source and XML.
                variableNameMap[String.Concat("&", var.Name)] = String.Concat("&", base.GetVariableNameFromId(var.Name));
            }
            // The XPath skips elements whose controlName is empty, so no empty key is added here.
            foreach (XmlNode node in GetDynamicLayoutFrom(patternParent).SelectNodes("//*[@controlName][@controlName!=\"\"]"))
            {
                if (!controlNameMap.ContainsKey(node.Attributes["controlName"].Value))                 
                    controlNameMap[node.Attributes["controlName"].Value] = String.Concat(this.Parent is BaseGridNode ? this.Parent.InternalName : this.InternalName, "_", node.Attributes["controlName"].Value);

            }
        }

        /// <summary>
        /// Changing the layout is offered only outside a grid; opening the layout is always
        /// offered.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {            
            if (!(this.Parent is BaseGridNode))
                yield return new CommandChangeLayout();

            yield return new CommandOpenLayout();
        }

        /// <summary>
        /// Returns no types, so no child types are listed as supported here.
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            return Enumerable.Empty<Type>();
        }

        /// <summary>
        /// Produces one method definition per event defined in the layout panel. Each keeps the
        /// event's name, type and visibility, and gets a final event name pattern that the event
        /// definition computes from this node's control and variable maps.
        /// </summary>
        public ICollection<Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute> GetDynamicMethods()
        {            
            ICollection<Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute> result = new BaseCollection<MethodDefAttribute>();
            LayoutDefinitionUIElementsNode elementsNode = GetLayoutDefinitionUIElements();                    
            LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode) elementsNode.FormDesignerPart.RootElement;
            KBObject dynamicLayoutBaseObj = elementsNode.FormDesignerPart.KBObject;            
            XmlDocument document = new XmlDocument();
            XmlElement patternInstanceNode = document.CreateElement("detail");            
            (dynamicLayoutBaseObj as SDPanel).PatternPart.PanelElement.ToXml(patternInstanceNode, Jalnora.Packages.Patterns.Objects.SerializationFormat.NewInstance);
            document.AppendChild(patternInstanceNode);
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);            
            foreach (LayoutDefinitionEventNode evtDef in rootNode.GetLayoutDefinitionEventNodes())
            {                
                MethodDefAttribute attr = new MethodDefAttribute(evtDef.MethodName, evtDef.MethodType, evtDef.MethodVisibilityTypeEnum, evtDef.GetFinalGenerationEventNamePattern(controlNameMap, variableNameMap), false);
                result.Add(attr);
            }         
            return result;
        }

        /// <summary>
        /// Looks up the layout event whose id matches the method's InternalId and returns its
        /// user-defined source renamed through GetMappedSource.
        /// </summary>
        public override string GetMethod(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
        {            
            string eventId = method.InternalId;
            LayoutDefinitionUIElementsNode parentElementsNode = GetLayoutDefinitionUIElements();
            LayoutDefinitionRootNode rootNode = parentElementsNode.Parent as LayoutDefinitionRootNode;
            LayoutDefinitionEventNode evtDefinition = rootNode.GetLayoutDefinitionEventNode(eventId);            
            return GetMappedSource(evtDefinition.GetUserDefinedEventSource(), parentElementsNode);
        }
        
        /// <summary>
        /// Same renaming as GetMethod, applied to the layout's source for a standard event id.
        /// </summary>
        public string GetStandardMethodSource(string eventId)
        {
            LayoutDefinitionUIElementsNode parentElementsNode = GetLayoutDefinitionUIElements();
            LayoutDefinitionRootNode rootNode = parentElementsNode.FormDesignerPart.RootElement as LayoutDefinitionRootNode;
            return GetMappedSource(rootNode.GetStandardEventNameSourceFromId(eventId), parentElementsNode);
        }
        
        /// <summary>
        /// Rewrites layout event source so that it refers to this node's names, using three regex
        /// passes in order: controls, then &amp; variables, then Do event calls. A null source
        /// returns null, and all three maps are rebuilt on every call.
        /// </summary>
        private string GetMappedSource(string layoutSource, LayoutDefinitionUIElementsNode layoutElements)
        {            
            if (layoutSource == null)
                return null;

            LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode)layoutElements.FormDesignerPart.RootElement;                                                            
            Dictionary<string, string> transformationMap;                                 
            Dictionary<string, string> controlNameMap;
            Dictionary<string, string> methodNameMap;
            string mappedSource = layoutSource;

            controlNameMap = new Dictionary<string, string>();
            transformationMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(controlNameMap, transformationMap);
            
            methodNameMap = GetMethodNameTransformationMap(rootNode);                

            MatchEvaluator evaluator = new ControlMatchEvaluator(controlNameMap).Evaluator;            
            // The lookarounds need a non-word character on both sides and do not consume it, so
            // adjacent words such as the two in " a.b " are each matched, but a word at the very
            // start or end of the text is not.
            mappedSource = Regex.Replace(mappedSource, @"(?<=\W)(\w+)(?=\W)", evaluator);

            MatchEvaluator auxiliarVarsevaluator = new ControlMatchEvaluator(transformationMap).Evaluator;
            // Matches an & variable name plus at most one following non-word character, which is
            // part of the match text given to the evaluator; in "&Count)" the match is "&Count)".
            mappedSource = Regex.Replace(mappedSource, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", auxiliarVarsevaluator);

            MatchEvaluator eventEvaluator = new ControlMatchEvaluator(methodNameMap).Evaluator;
            // Matches Do, whitespace and a name in single or double quotes. Because .+ is greedy
            // and stops only at a line end, the group runs to the last quote on that line: in Do
            // 'A' // 'B' it captures 'A' // 'B'.
            mappedSource = Regex.Replace(mappedSource, @"Do[\s\t]+([\x27\x22].+[\x27\x22])", eventEvaluator);

            mappedSource = RemoveUnneededSlots(mappedSource);

            return mappedSource;
        }

        private string RemoveUnneededSlots(string eventSource)
        {
            return eventSource;
        }
        
        public string GetMethodParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
        {
            return null;
        }
        
        public bool KeepUserParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
        {
            return false;
        }
        
        /// <summary>
        /// Declares one external variable per auxiliary variable of the layout, named by the
        /// pattern {InternalName}_&lt;name&gt;. The doubled braces in the format string produce
        /// literal braces, so a variable Count gets the pattern {InternalName}_Count.
        /// </summary>
        public ICollection<VariableDefAttribute> GetDynamicVariables()
        {            
            ICollection<VariableDefAttribute> result = new List<VariableDefAttribute>();
            LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode)this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;
            foreach (Variable var in GetAuxiliarVariables(rootNode))
            {                
                result.Add(new VariableDefAttribute(var.Name, VariableVisibilityType_Enum.External, String.Format("{{InternalName}}_{0}", var.Name), false));
            }          
            return result;
        }

        /// <summary>
        /// Lazily yields clones of the layout's auxiliary variables made in varPart. When
        /// BasedOnSDT is set, it then yields a new variable typed on that SDT under the id
        /// SDTVariable declared on the class.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode)this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;
            foreach (Variable var in GetAuxiliarVariables(rootNode))
            {
                yield return new FormVariable(var.Clone(varPart), var.Name);
            }            
            if (this.BasedOnSDT != null)
            {
                Variable sdtVar = new Variable(varPart);
                Jalnora.Genexus.Common.Objects.SDT sdt = this.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
                sdtVar.SetPropertyValue("ATTCUSTOMTYPE", Jalnora.Genexus.Common.CustomTypes.AttCustomType.CreateFromObject(sdt, (Jalnora.Genexus.Common.eDBType) 254));
                yield return new FormVariable(sdtVar, "SDTVariable");
            }                        
        }
                
        /// <summary>
        /// Generated name of the SDTVariable declared on the class.
        /// </summary>
        internal string BasedOnSDTVariableName()
        {
            return this.GetVariableNameFromId("SDTVariable");
        }

        /// <summary>
        /// Only variable nodes without a slot may be deleted; nodes bound to a layout slot are
        /// created and removed by the synchronization.
        /// </summary>
        public bool CanDeleteChild(BaseDesignerNode child)
        {
            return (child is LayoutVariableNode) && string.IsNullOrEmpty((child as LayoutVariableNode).LayoutSlotName);
        }
        
        /// <summary>
        /// Like the other layout lookups, this resolves DynamicLayout through the model and casts
        /// its form root, so it needs DynamicLayout set to a panel whose root is a
        /// LayoutDefinitionRootNode.
        /// </summary>
        internal LayoutDefinitionUIElementsNode GetLayoutDefinitionUIElements()
        {
            return ((LayoutDefinitionRootNode)this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement).GetChildByType<LayoutDefinitionUIElementsNode>();            
        }
        
        /// <summary>
        /// Serializes the panel's pattern element under a new detail element in a new XmlDocument.
        /// Each call builds its own document, so in-place edits made to one result are not seen by
        /// the next call.
        /// </summary>
        private static XmlDocument GetDynamicLayoutFrom(object layout)
        {
            SDPanel patternParent = layout as SDPanel;                       
            XmlDocument result = new XmlDocument();
            XmlElement patternInstanceNode = result.CreateElement("detail");
            patternParent.PatternPart.PanelElement.ToXml(patternInstanceNode, Jalnora.Packages.Patterns.Objects.SerializationFormat.NewInstance);
            result.AppendChild(patternInstanceNode);
            return result;
        }

        /// <summary>
        /// Picks the layout element for the platform and orientation on layoutRoot and returns its
        /// user region. The pick starts at the first layout. An exact match on both values, where a
        /// missing attribute equals a missing one, ends the search. Otherwise a layout is
        /// compatible unless both sides define a platform or orientation and they differ, and each
        /// compatible layout replaces the pick, so the last one wins.
        /// </summary>
        private static XmlNode GetDynamicLayoutFormUserRegionRoot(object layout, object definitionRoot, object layoutRoot)
        {            
            XmlNode layoutRootNode = (XmlNode)layoutRoot;
            string platform = layoutRootNode.Attributes["Platform"] != null ? layoutRootNode.Attributes["Platform"].Value : null;
            string orientation = layoutRootNode.Attributes["Orientation"] != null ? layoutRootNode.Attributes["Orientation"].Value : null;

            XmlDocument layoutDocument = GetDynamicLayoutFrom(layout);
            XmlNode genericLayout = layoutDocument.SelectSingleNode("//layout");

            IEnumerator itor = layoutDocument.SelectNodes("//layout").GetEnumerator();

            try
            {
                while (itor.MoveNext())
                {
                    XmlNode node = (XmlNode)itor.Current;
                    string plat = node.Attributes["Platform"] != null ? node.Attributes["Platform"].Value : null;
                    string orient = node.Attributes["Orientation"] != null ? node.Attributes["Orientation"].Value : null;

                    // With layoutRoot platform P and orientation O, a layout carrying only
                    // Orientation O is compatible but not exact, because its missing platform is
                    // not equal to P.
                    if (plat == platform && orient == orientation)
                    {
                        genericLayout = node;
                        break;
                    }

                    bool found = true;
 
                    if (platform != null && plat != null)
                        found = plat == platform;
                    if (orientation != null && orient != null)
                        found = found && orient == orientation;
                    
                    if (found)
                        genericLayout = node;
                }
            }
            finally
            {
                // The enumerator is disposed only if it implements IDisposable.
                IDisposable disposable = itor as IDisposable;
                if (disposable != null)
                    disposable.Dispose();
            }

            return genericLayout.SelectSingleNode(((LayoutDefinitionRootNode)definitionRoot).UserRegionXpathSearchExpression);
        }

        /// <summary>
        /// Auxiliary variables are the layout panel's variables that are not standard and are not
        /// listed among the root's last generated variables. The result is a deferred query over
        /// the panel's variables.
        /// </summary>
        private static IEnumerable<Variable> GetAuxiliarVariables(object layoutRootNode)
        {
            IList<string> layoutGeneratedVariables = ((BaseDesignerRootNode)layoutRootNode).LastGeneratedVariables();
            return ((SDPanel)((LayoutDefinitionRootNode)layoutRootNode).FormDesignerPart.KBObject).GetPart().Variables.Where(var => !layoutGeneratedVariables.Contains(var.Name) && !var.IsStandard);
        }

        /// <summary>
        /// Setting DynamicLayout to a layout re-syncs the slots at once with the new value. The value is always
        /// accepted.
        /// </summary>
        public bool Validate(string propName, object value)
        {
            // Syncs with the incoming value rather than reading DynamicLayout; a null value skips
            // the sync.
            if (propName == "DynamicLayout" && value != null)
            {
                OnDynamicLayoutChanged(value as KBObjectReference);
            }
            return true;
        }
        
        public override int GetHelpPageId()
        {
            return 20896;
        }        
    }    
}
