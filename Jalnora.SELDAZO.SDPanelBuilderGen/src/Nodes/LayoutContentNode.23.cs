using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Architecture.Common.Objects;
using LanviRa.Resources;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using System.Text.RegularExpressions;
using LanviRa.Utils;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons)
            , InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.All, "{InternalName}_SDT", true)]
    class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator,
                                INodeUIValidator, IDynamicVariablesGenerator, INodeIsVisibleProperty, ISDLayoutGenerator, ICanDeleteChildNode
    {
        [NodePropertyDefinition]
        [BaseDesignerNodeUIValidator]
        [KBObjectReferenceSettings(typeof(SDPanel), DeclareReferences = Udm.Framework.References.ReferenceType.Applied)]
        public KBObjectReference DynamicLayout
        {
            get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
            set { SetPropertyValue("DynamicLayout", value); }
        }

        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Transaction))]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public KBObjectReference BaseTrn
        {
            get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }
            set { SetPropertyValue("BaseTrn", value); }
        }

        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(DataProvider))]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public KBObjectReference DataProvider
        {
            get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
            set { SetPropertyValue("DataProvider", value); }
        }

        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(SDT))]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public KBObjectReference BasedOnSDT
        {
            get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
            set { SetPropertyValue("BasedOnSDT", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        public DynamicLayoutVariableSourceEnum DefaultSource
        {
            get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("DefaultSource"); }
            set { SetPropertyValue("DefaultSource", value); }
        }

        public override string InternalCaption
        {
            get
            {
                if (DynamicLayout != null)
                {
                    return String.Concat("Content (", DynamicLayout.GetName(this.FormDesignerPart.Model), ")");
                }
                return this.InternalName;
            }
        }

        #region Property Validation 

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "BaseTrn":
                case "DataProvider":
                case "BasedOnSDT":
                    return !(Parent is LayoutGridNode);
                case "DefaultSource":
                    return false;
            }
            return true;
        }
        #endregion // Property Validation

        [MethodImpl(MethodImplOptions.NoInlining)]
		public void OnDynamicLayoutChanged()
        {
            this.OnDynamicLayoutChanged(this.DynamicLayout);
        }

        /// <summary>
        /// The parameter is needed since BaseTrn value is not yet assigned when the layout property is changed
        /// </summary>
        /// <param name="layoutRef"></param>
        private void OnDynamicLayoutChanged(KBObjectReference layoutRef)
        {
            if (layoutRef == null)
                return;
            // Loads the layout's UI element definitions from the referenced panel. The later steps
            // depend on this order: the slot nodes are added or removed first, and
            // ReorderContentNodes runs last so it reorders the final set of children.
            LayoutDefinitionUIElementsNode definitionElements = ((LayoutDefinitionRootNode)layoutRef.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement).GetChildByType<LayoutDefinitionUIElementsNode>();

            UpdateVariableSlotsInLayout(definitionElements);
            UpdateActionSlotsInLayout(definitionElements);
            UpdateTextblockSlotsInLayout(definitionElements);
            UpdateAttributesSectionsInLayout(definitionElements);
            UpdateActionsSectionsInLayout(definitionElements);
            // This has to run after every Update step. It rebuilds Children in the order of the
            // layout's slots, so running it earlier would leave later-added nodes out of that
            // order.
            ReorderContentNodes(definitionElements);
        }

        #region Update Layout Methods

        /// <summary>
        /// The purpose of this method is  to place the  grid ( or any other dynamic layout content node) of the
        /// new content base pattern instance layout , if there is such grid, in the position of the current content node
        /// </summary>
        /// <param name="layoutElements">UI elements node of the new content pattern instance layout </param>
        private void ReorderContentNodes(LayoutDefinitionUIElementsNode layoutElements)
        {
            // Only the children that implement IDynamicLayoutContentNode take part in the reorder.
            // Any other children stay in place.
            IList<BaseDesignerNode> dynamicContentNodes = new List<BaseDesignerNode> ();

            //Extract the dynamic content nodes, in this case grids, from the list of children
            foreach (BaseDesignerNode node  in Children.Where( n=>n is IDynamicLayoutContentNode))
                   dynamicContentNodes.Add(node);
            // All dynamic content children are taken out first. They are then appended again in the
            // order their slots appear in the layout definition, followed by any without a matching slot.
            Children.RemoveAll(dynamicContentNodes);

            //Placed the extracted dynamic content nodes in the new content base pattern instance layout first position
            foreach (BaseDesignerNode layoutDefinitionNode in layoutElements.Children)
            {
                // Every extracted child whose slot name matches is put back, and slots with no
                // matching child add nothing.
                foreach (BaseDesignerNode matched in dynamicContentNodes.Where(n => ((IDynamicLayoutContentNode)n).LayoutSlotName == layoutDefinitionNode.InternalName && !Children.Contains(n)).ToList())
                    Children.Add(matched);
            }
            foreach (BaseDesignerNode remaining in dynamicContentNodes.Where(n => !Children.Contains(n)).ToList())
                Children.Add(remaining);
           
        }

        private void UpdateVariableSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            List<AbstractAttribute> candidateAttributes = new List<AbstractAttribute>();
            // These stay null when the data source gives no candidates. UpdateVariableContents is
            // still called and then receives nulls.
            AbstractAttribute pkAtt = null, datt = null, iatt = null;
            KBObject baseKBObject = GetBaseKBObjectFromParent();

            // When no base object is found, the list stays empty rather than null, so the variable
            // slots are still created, just without inferred data.
            if (baseKBObject != null)
                candidateAttributes = ObjectStructureHelper.GetStructureInference(baseKBObject).GetCandidateAttributes();

            if (candidateAttributes != null && candidateAttributes.Count > 0)
            {
                GetSignificantAttributes(candidateAttributes, out pkAtt, out datt, out iatt);
            }

            UpdateVariableContents(candidateAttributes, layoutElements, pkAtt, datt, iatt);

            // Slots that were removed from the layout are pruned after new ones are added. A node
            // survives only if its LayoutSlotName still matches a variable slot definition.
            this.RemoveInvalidVariableNodes(layoutElements);
        }

        private void UpdateActionSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            //Add new action slots nodes if necessary
            foreach (LayoutDefinitionActionNode actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionActionNode>())
            {
                //the new slot to add doesn't exist yet
                if (this.Children.All(tv => !(tv is LayoutActionNode) || ((LayoutActionNode)tv).LayoutSlotName != actionDefinition.InternalName))
                {
                    LayoutActionNode action = new LayoutActionNode(this, (FormDesignerPart)this.FormDesignerPart);
                    action.LayoutSlotName = actionDefinition.InternalName;
                    action.InferPropertiesFromLayout(actionDefinition);
                    this.AddNewChild(action);
                }
            }

            IList<BaseDesignerNode> nodesToRemove = new List<BaseDesignerNode>();
            // This is a lazy query, so it is evaluated again for every child checked in the loop
            // below.
            IEnumerable<LayoutDefinitionActionNode> existingActions = from v in layoutElements.Children.Where(n => n is LayoutDefinitionActionNode) select v as LayoutDefinitionActionNode;
            //eliminate the children action slot nodes that don't exist anymore in the layout
            foreach (LayoutActionNode node in this.GetChildrenByType<LayoutActionNode>())
            {
                // Each match is compared by slot name. A child whose slot is no longer in the
                // layout is marked for removal.
                if (existingActions.Count(actionDefinition => actionDefinition.InternalName == node.LayoutSlotName) == 0)
                {
                    nodesToRemove.Add(node);
                }
            }

            // Removal happens after the loop so that Children is not changed while
            // GetChildrenByType is being enumerated.
            this.Children.RemoveAll(nodesToRemove);
        }

        private void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            //Create new textblocks that correspond with new slots in the layout
            foreach (LayoutDefinitionTextblockNode txtDef in layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>())
            {
                // This uses the same rule as action slots: one TextBlockNode per textblock slot
                // name. Existing nodes are reused.
                if (this.Children.All(layoutNode => !(layoutNode is TextBlockNode) || ((TextBlockNode)layoutNode).LayoutSlotName != txtDef.InternalName))
                {
                    TextBlockNode textBlock = new TextBlockNode(this, (FormDesignerPart)this.FormDesignerPart);
                    textBlock.LayoutSlotName = txtDef.InternalName;
                    // The slot name also serves as the candidate internal name, so a new textblock
                    // is named after its slot.
                    textBlock.CandidateInternalName = txtDef.InternalName;
                    this.AddNewChild(textBlock);
                }
            }
            //Eliminate the textblocks could be deleted if the associated slot doesn't exist anymore

            IList<BaseDesignerNode> nodesToRemove = new List<BaseDesignerNode> ();
            IEnumerable<LayoutDefinitionTextblockNode> existingTxts = from v in layoutElements.Children.Where(n => n is LayoutDefinitionTextblockNode) select v as LayoutDefinitionTextblockNode;
            foreach (TextBlockNode txt in this.GetChildrenByType<TextBlockNode>())
            {
                if (existingTxts.Count(v => v.InternalName == txt.LayoutSlotName) == 0)
                {
                    nodesToRemove.Add(txt);
                }
            }
            this.Children.RemoveAll(nodesToRemove);
            
        }

        /// <summary>
        /// As with the variable, action and textblock slots, a new AttributesNode is added only
        /// for an attributes slot that has no existing node.
        /// </summary>
        private void UpdateAttributesSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            foreach (LayoutDefinitionAttributesNode atts in layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>())
            {
                if (this.Children.Any(n => n is AttributesNode && ((AttributesNode)n).LayoutSlotName == atts.InternalName))
                    continue;
                AttributesNode attributes = new AttributesNode(this, (FormDesignerPart)this.FormDesignerPart);
                attributes.CandidateInternalName = atts.InternalName;
                attributes.LayoutSlotName = atts.InternalName;
                this.AddNewChild(attributes);

                // The base object is looked up again for each slot rather than once for the whole
                // method. If there is no data source, the section node is still added, but it has
                // no attribute children.
                KBObject selectedKbObject = this.GetBaseKBObjectFromParent();

                if (selectedKbObject != null)
                {
                    List<AbstractAttribute> candidateAttributes = ObjectStructureHelper.GetStructureInference(selectedKbObject).GetCandidateAttributes();
                    foreach (AbstractAttribute att in ExtractAttributesToInclude(candidateAttributes, atts))
                    {
                        AttributeNode attNode = null;
                        SDTVariableNode sdtNode = null;
                        VariableNode varNode = null;
                        // The kind of child node, whether SDT field, attribute or variable,
                        // follows the data source. The value is the same for every attribute in
                        // this loop.
                        DynamicLayoutVariableSourceEnum vsource = this.GetLayoutVariableSourceFromDataSource();
                        switch (vsource)
                        {
                            case DynamicLayoutVariableSourceEnum.SDT:
                                sdtNode = new SDTVariableNode(attributes, (FormDesignerPart)this.FormDesignerPart);
                                sdtNode.CandidateInternalName = att.CandidateInternalName;
                                sdtNode.Field = att.Name;
                                sdtNode.Visible = att.VisibleDefault;
                                attributes.AddNewChild(sdtNode);
                                break;
                            case DynamicLayoutVariableSourceEnum.Attribute:
                                attNode = new AttributeNode(attributes, (FormDesignerPart)this.FormDesignerPart);
                                attNode.CandidateInternalName = att.CandidateInternalName;
                                attNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                                attNode.Visible = att.VisibleDefault;
                                attributes.AddNewChild(attNode);
                                break;
                            case DynamicLayoutVariableSourceEnum.Variable:
                                varNode = new VariableNode(attributes, (FormDesignerPart)this.FormDesignerPart);
                                varNode.CandidateInternalName = att.CandidateInternalName;
                                varNode.BasedOn = new BasedOnReference(att.BasedOn.ObjKey);
                                varNode.Visible = att.VisibleDefault;
                                attributes.AddNewChild(varNode);
                                break;
                        }
                    }
                }
            }
            // This only prunes sections whose slot has gone from the layout. The sections added
            // above are not deduplicated here.
            this.RemoveInvalidAttributesNodes(layoutElements);
        }

        /// <summary>
        /// This method  eliminates the children attribute nodes as nodes that don't exist anymore in the layout 
        /// </summary>
        /// <param name="layoutElements">The layout's UI elements where to check if the slots exits</param>
        private void RemoveInvalidAttributesNodes(LayoutDefinitionUIElementsNode layoutElements)
        {
            IList<BaseDesignerNode> nodesToRemove = new List<BaseDesignerNode>();
            IEnumerable<LayoutDefinitionAttributesNode> existingAttributeSlots = from v in layoutElements.Children.Where(n => n is LayoutDefinitionAttributesNode) select v as LayoutDefinitionAttributesNode;

            //eliminate the children attributes slot nodes that don't exist anymore in the layout
            foreach (AttributesNode node in this.GetChildrenByType<AttributesNode>())
            {
                if (existingAttributeSlots.Count(attsDefinition => attsDefinition.InternalName == node.LayoutSlotName) == 0)
                {
                    nodesToRemove.Add(node);
                }
            }
            this.Children.RemoveAll(nodesToRemove);
        }

        /// <summary>
        /// As with attributes sections, a new ActionsNode is added only for an actions slot that
        /// has no existing node, and ActionsNodes whose slot is gone are removed.
        /// </summary>
        private void UpdateActionsSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            foreach (LayoutDefinitionActionsNode atts in layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>())
            {
                if (this.Children.Any(n => n is ActionsNode && ((ActionsNode)n).LayoutSlotName == atts.InternalName))
                    continue;
                ActionsNode actions = new ActionsNode(this, (FormDesignerPart)this.FormDesignerPart);
                actions.CandidateInternalName = atts.InternalName;
                actions.LayoutSlotName = atts.InternalName;
                this.AddNewChild(actions);
            }

            IList<BaseDesignerNode> nodesToRemove = new List<BaseDesignerNode>();
            foreach (ActionsNode node in this.GetChildrenByType<ActionsNode>())
            {
                if (!layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>().Any(actionsDefinition => actionsDefinition.InternalName == node.LayoutSlotName))
                {
                    nodesToRemove.Add(node);
                }
            }
            this.Children.RemoveAll(nodesToRemove);
        }

        /// <summary>
        ///  This method is intended to extract the attributes of the datasource object necessary for generate de attribute 
        ///  slots of the dynamic layout based in the attribute import setting(attribute import inference property 
        ///  value of the layout attribute slot definition)
        /// </summary>
        /// <param name="candidateAtts">list of candidate attributes of the data source object</param>
        /// <param name="attsNodes">the attribute slot definition node of the dynamic layout</param>
        /// <returns>the  datasource attribute's list necessary for generate the attributes slot</returns>
        private IEnumerable<AbstractAttribute> ExtractAttributesToInclude(List<AbstractAttribute> candidateAtts, LayoutDefinitionAttributesNode attsNodes)
        {
            IEnumerable<AbstractAttribute> attsToInclude;
            AttributeImportInferenceEnum importInferenceSetting = attsNodes.AttributeImportInference;
            switch (importInferenceSetting)
            {
                case AttributeImportInferenceEnum.All:
                    attsToInclude = candidateAtts;
                    break;
                // "Unused" leaves out any attribute that a LayoutVariableNode child already shows,
                // whether directly or through an attribute-based BasedOn. For example, if a
                // variable slot already shows CustomerId, CustomerId is not imported again into
                // this section.
                case AttributeImportInferenceEnum.Unused:
                    BaseCollection<EntityKey> usedAttsKeys = new BaseCollection<EntityKey>();
                    foreach (LayoutVariableNode varNode in base.GetChildrenByType<LayoutVariableNode>())
                    {
                        if (varNode.Attribute != null)
                            usedAttsKeys.Add(varNode.Attribute.EntityKey);
                        if (varNode.BasedOn != null && varNode.BasedOn.BasedOn == Jalnora.SELDAZO.Common.Types.BasedOnType.Attribute)
                            usedAttsKeys.Add(varNode.BasedOn.ObjKey);
                    }
                    // The result is lazy, so usedAttsKeys is read when the caller enumerates it,
                    // not when this line runs.
                    attsToInclude = candidateAtts.Where(att => !usedAttsKeys.Contains(att.BasedOn.ObjKey));
                    break;
                case AttributeImportInferenceEnum.None:
                default:
                    // Unknown settings are treated as None, so nothing is imported.
                    attsToInclude = Enumerable.Empty<AbstractAttribute>();
                    break;
            }

            return attsToInclude;
        }

        #endregion


        #region Private Methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        public KBObject GetBaseKBObjectFromParent()
        {
            BaseGridNode parentNode;
            // Inside a grid, the grid's data source takes priority and this node's own BaseTrn,
            // DataProvider and BasedOnSDT are ignored. IsVisibleProperty hides those properties
            // under a LayoutGridNode.
            if (Parent is BaseGridNode)
            {
                parentNode = (BaseGridNode)Parent;
                // The priority order is Transaction, then Data Provider, then SDT. The first one
                // set is used, and if none is set the result is null.
                if (parentNode.BaseTrn != null)
                {
                    return parentNode.BaseTrn.GetKBObject(this.FormDesignerPart.Model);
                }
                if (parentNode.DataProvider != null)
                {
                    return parentNode.DataProvider.GetKBObject(this.FormDesignerPart.Model);
                }
                else if (parentNode.GridSDT != null)
                {
                    return parentNode.GridSDT.GetKBObject(this.FormDesignerPart.Model);
                }
            }
            else
            {
                if (BaseTrn != null)
                {
                    return BaseTrn.GetKBObject(this.FormDesignerPart.Model);
                }
                else if (DataProvider != null)
                {
                    return DataProvider.GetKBObject(this.FormDesignerPart.Model);
                }
                else if (this.BasedOnSDT != null)
                {
                    return this.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model);
                }
            }

            return null;

        }

        /// <summary>
        ///  This method is intended to get the data source selected for generation 
        /// </summary>
        /// <returns>
        ///  an enum value that represents  the kind of data source selected for generation: 
        ///  Transaction, Data Provider, SDT or Procedure
        /// </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Datasource_Enum GetSelectedSource()
        {
            KBObject baseKBObject = this.GetBaseKBObjectFromParent();

            // When there is no data source, the result falls back to Transaction, which makes the
            // slots use DefaultSource.
            if (baseKBObject == null)
                return Datasource_Enum.Transaction;
            else
                if (baseKBObject is Transaction)
                    return Datasource_Enum.Transaction;
                else if (baseKBObject is DataProvider)
                    return Datasource_Enum.DataProvider;
                else if (baseKBObject is SDT)
                    return Datasource_Enum.SDT;
                else if (baseKBObject is Procedure)
                    return Datasource_Enum.Procedure;
                else
                    throw new SDPanelDesignerException(string.Format(Messages.ObjectIsNotValidSourceForLayoutBasedRegion,
                        baseKBObject.Name));
        }

        /// <summary>
        /// Returns the kind of variable source to use for the slots, based on the selected data source
        /// </summary>
        private DynamicLayoutVariableSourceEnum GetLayoutVariableSourceFromDataSource()
        {
            // Only a Transaction source honours DefaultSource. Data Providers and Procedures
            // always produce variables, and an SDT always produces SDT fields.
            DynamicLayoutVariableSourceEnum source = this.DefaultSource;
            switch (this.GetSelectedSource())
            {
                case Datasource_Enum.Transaction:
                    source = this.DefaultSource;
                    break;
                case Datasource_Enum.DataProvider:
                case Datasource_Enum.Procedure:
                    source = DynamicLayoutVariableSourceEnum.Variable;
                    break;
                case Datasource_Enum.SDT:
                    source = DynamicLayoutVariableSourceEnum.SDT;
                    break;
            }
            return source;
        }


        /// <summary>
        /// This method is intended to eliminate the invalid  variable slot children nodes 
        /// </summary>
        /// <param name="layoutElements">The new dynamic layout  to check</param>
        private void RemoveInvalidVariableNodes(LayoutDefinitionUIElementsNode layoutElements)
        {
            IList<BaseDesignerNode> nodesToRemove = new List<BaseDesignerNode> ();
            IEnumerable<LayoutDefinitionVariableNode> existingSlots = from v in layoutElements.Children.Where(n => n is LayoutDefinitionVariableNode) select v as LayoutDefinitionVariableNode;
            foreach (LayoutVariableNode var in this.GetChildrenByType<LayoutVariableNode>())
            {
                if (existingSlots.Count(v => v.InternalName == var.LayoutSlotName) == 0)
                {
                    nodesToRemove.Add(var);
                }
            }
            this.Children.RemoveAll(nodesToRemove);
        }

        /// <summary>
        /// This methods adds the variable children nodes for the new variable slots of the layout
        /// </summary>
        /// <param name="candidateAttributes"> The data source attributes</param>
        /// <param name="layoutElements">The new dynamic layout's UI elements</param>
        /// <param name="pkAtt"> The primary key attribute</param>
        /// <param name="datt">The description attribute</param>
        /// <param name="iatt">The image attribute</param>
        private void UpdateVariableContents(List<AbstractAttribute> candidateAttributes, 
                                            LayoutDefinitionUIElementsNode layoutElements,
                                            AbstractAttribute pkAtt, 
                                            AbstractAttribute datt, 
                                            AbstractAttribute iatt)
        {
            foreach (LayoutDefinitionVariableNode varDefinition in layoutElements.GetChildrenByType<LayoutDefinitionVariableNode>())
            {
                //The new slot to add  is not already in the list
                if (this.Children.All(tv => !(tv is LayoutVariableNode) || ((LayoutVariableNode)tv).LayoutSlotName != varDefinition.InternalName))
                {
                    LayoutVariableNode var = new LayoutVariableNode(this, this.FormDesignerPart);
                    var.LayoutSlotName = varDefinition.InternalName;
                    var.Source = this.GetLayoutVariableSourceFromDataSource();
                    var.InferPropertiesFromDatasource(pkAtt, datt, iatt, candidateAttributes, varDefinition);
                    this.AddNewChild(var);
                }
            }
        }

        /// <summary>
        /// This method  extracts from the datasource object the significants attributes
        /// </summary>
        /// <param name="candidateAttributes"> Candidate datasource object attributes</param>
        /// <param name="pkAtt">The primary key attribute</param>
        /// <param name="datt">The description attribute</param>
        /// <param name="iatt">The image attribute</param>
        static private void GetSignificantAttributes(List<AbstractAttribute> candidateAttributes, 
                                                     out AbstractAttribute pkAtt, 
                                                     out AbstractAttribute datt, 
                                                     out AbstractAttribute iatt)
        {
            pkAtt = null;
            datt = null;
            iatt = null;

            //exist just one primary key
            if (candidateAttributes.Where(att => att.IsPrimaryKey).Count() == 1)
            {
                pkAtt = candidateAttributes.First(att => att.IsPrimaryKey);
            }

            // If several attributes are marked as description or image, the last one in the list
            // wins.
            foreach (AbstractAttribute att in candidateAttributes)
            {
                if (att.IsDescriptionAttribute)
                    datt = att;
                if (att.IsImageAttribute)
                    iatt = att;
            }       
        }

        /// <summary>
        /// Return the dynamic layout of the content slot
        /// </summary>
        /// <param name="s" cref="Artech.K2B.ObjectDesigner.Interop.LayoutSize"> The size to get the grid layout</param>
        /// <param name="layoutRoot" cref="XmlNode">The root node of the Layout Declarations</param>
        /// <returns>The dynamic layout of the content slot XML string generated</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // DynamicLayout must be set here. The cast assumes the referenced object's root
            // element is a LayoutDefinitionRootNode.
            KBObject userRegionDynLayout = this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model);
            LayoutDefinitionRootNode definitionRoot = (LayoutDefinitionRootNode)(userRegionDynLayout).Parts
                .Get<FormDesignerPart>().RootElement;
            XmlNode node = GetDynamicLayoutFormUserRegionRoot(userRegionDynLayout, definitionRoot, layoutRoot);

            ApplyGridTransformations(node, definitionRoot, layoutRoot, s);

            return node.OuterXml;
        }

        /// <summary>
        ///Gets the xml node of the dynamic layout associated to the user region, given the matching platform and orientation
        /// </summary>
        /// <param name="layout" cref="SDPanel">Pattern instance</param>
        /// <param name="definitionRoot"> Associated layout definition </param>
        /// <param name="layoutRoot">Layout Declarations root </param>
        /// <returns> xml node of the dynamic layout associated to the user region based on the platform and orientation consulted
        /// </returns>
        private static XmlNode GetDynamicLayoutFormUserRegionRoot(object layout, object definitionRoot, object layoutRoot)
        {
            // Platform and Orientation are optional on both sides. A missing value on either side
            // is not used as a filter.
            string contentPlatform = ((XmlNode)layoutRoot).Attributes["Platform"]?.Value;
            string contentOrientation = ((XmlNode)layoutRoot).Attributes["Orientation"]?.Value;
            XmlDocument dynamicLayout = GetDynamicLayoutFrom(layout);
            // The first layout is the fallback when no layout matches. When several match, the
            // last one in document order wins because the loop keeps overwriting retNode.
            XmlNode retNode = dynamicLayout.SelectSingleNode("//layout");
            foreach (XmlNode node in dynamicLayout.SelectNodes("//layout"))
            {
                string formPlatform = node.Attributes["Platform"]?.Value;
                string formOrientation = node.Attributes["Orientation"]?.Value;
                var affected = true;
                if (contentPlatform != null && formPlatform != null)
                    affected = affected && formPlatform == contentPlatform;
                if (contentOrientation != null && formOrientation != null)
                    affected = affected && contentOrientation == formOrientation;
                if (!affected) continue;

                retNode = node;
            }
            // The result is the user-region element inside the chosen layout, or null if the XPath
            // finds nothing.
            return retNode.SelectSingleNode(((LayoutDefinitionRootNode)definitionRoot).UserRegionXpathSearchExpression);
        }

        /// <summary>
        /// Applies the transformations necessary for the layout
        /// </summary>
        /// <param name="node" cref="XmlNode"> The Layout generated </param>
        /// <param name="rootNode" cref="LayoutDefinitionRootNode"> The Layout definitions root </param>
        /// <param name="layoutRoot" cref="XmlNode">The Layout Declarations root </param>
        /// <param name="s" cref="Artech.K2B.ObjectDesigner.Interop.LayoutSize"> The size to get the grid layout</param>
        public void ApplyGridTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, LayoutSize s)
        {
            LayoutDefinitionUIElementsNode layoutNode = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
            List<XmlNode> modifiedNodes = new List<XmlNode>();
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            this.GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);
            XmlNode gridNode = node.SelectSingleNode(rootNode.GridXpathSearchExpression);
            // A grid layout must contain a grid control. Otherwise the designer reports the layout
            // name and the expected grid control name.
            if (gridNode == null)
            {
                throw new SDPanelDesignerException(string.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid,
                    this.DynamicLayout.GetName(this.FormDesignerPart.Model), rootNode.GetControlNameFromId("Grid")));
            }

            // This assumes the parent is a BaseGridNode, because grid is dereferenced without a
            // null check.
            BaseGridNode grid = this.Parent as BaseGridNode;
            // A height is written only when the scroll height is not "100%", which leaves the
            // layout's own height in place for that value.
            if (grid.ScrollHeight != "100%")
            {
                SDLayoutHelper.SetProperty(node, "height", grid.ScrollHeight);
            }
            gridNode.Attributes["controlName"].Value = grid.GetControlNameFromId("Grid");
            if (grid.ShouldGenerateDefaultAction())
            {
                SDLayoutHelper.SetProperty(gridNode, "defaultAction", grid.GetEventNameFromId("DefaultAction"));
            }
            if (grid.GridType == GridType_Enum.SDTGrid)
            {
                SDLayoutHelper.SetProperty(gridNode, "collection", grid.GetSDTCollection());
            }

            //Update custom properties slot
            if (gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
            {
                string customProps = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
                // The variable names are replaced both raw and with "&" escaped as "&amp;". For
                // example, "&Name" is replaced and so is "&amp;Name", because the custom
                // properties text can hold either form.
                foreach (KeyValuePair<string, string> de in variableNameMap)
                {
                    customProps = customProps.Replace(de.Key, de.Value);
                    customProps = customProps.Replace(de.Key.Replace("&", "&amp;"), de.Value.Replace("&", "&amp;"));
                }
                gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value = customProps;
            }
            modifiedNodes.Add(gridNode);

            // The order matters. Auxiliary variables and slot children rewrite their own nodes
            // first, and then the bulk control and event renaming runs over the whole fragment.
            ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes, layoutRoot, s);
            ApplyChildrenTransformations(node, rootNode, layoutNode, modifiedNodes, layoutRoot, s);
            this.AddNamespaceToControlNamesAndEvents(node, rootNode, controlNameMap, variableNameMap);
        }

        /// <summary>
        /// Return the dynamic layout of the content slot
        /// </summary>
        /// <param name="s" cref="Artech.K2B.ObjectDesigner.Interop.LayoutSize"> The size to get the detail layout</param>
        /// <param name="layoutRoot" cref="XmlNode">The root node of the Layout Declarations</param>
        /// <returns>The dynamic layout of the content slot XML string generated</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GetDetailLayout(LayoutSize s, XmlNode layoutRoot)
        {

            KBObject userRegionDynLayout = this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model);
            LayoutDefinitionRootNode definitionRoot = (LayoutDefinitionRootNode)(userRegionDynLayout).Parts
                .Get<FormDesignerPart>().RootElement;
            XmlNode node = GetDynamicLayoutFormUserRegionRoot(userRegionDynLayout, definitionRoot, layoutRoot);

            ApplyDetailTransformations(node, definitionRoot, layoutRoot, s);

            return node.OuterXml;
        }

        /// <summary>
        /// Applies the transformations necessary for the layout
        /// </summary>
        /// <param name="node" cref="XmlNode"> The Layout generated </param>
        /// <param name="rootNode" cref="LayoutDefinitionRootNode"> The Layout's definitions root </param>
        /// <param name="layoutRoot" cref="XmlNode">The Layout Declarations root </param>
        /// <param name="s" cref="Artech.K2B.ObjectDesigner.Interop.LayoutSize"> The screen size </param>
        public void ApplyDetailTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, LayoutSize s)
        {
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            // The maps are built before the children transform, so that they reflect the layout's
            // original control names.
            this.GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);
            LayoutDefinitionUIElementsNode layoutNode = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
            List<XmlNode> modifiedNodes = new List<XmlNode>();

            ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes, layoutRoot, s);
            ApplyChildrenTransformations(node, rootNode, layoutNode, modifiedNodes, layoutRoot, s);
            this.AddNamespaceToControlNamesAndEvents(node, rootNode, controlNameMap, variableNameMap);
        }

        /// <summary>
        /// Modify the namespace of the variables and controls that have names in 
        /// the layout to the content node's names 
        /// </summary>
        /// <param name="node" cref="XmlNode"> The Layout generated </param>
        /// <param name="rootNode" cref="LayoutDefinitionRootNode"> The Layout's definitions root </param>
        /// <param name="controlNameMap" cref="Dictionary<string, string>" cref="controlNameMap">A key/value
        /// pair of layout's name to new name of the content node</param>
        /// <param name="variableNameMap" initonly cref="variableNameMap"> A key/value pair of layout's variable 
        /// name to new name of the content node</param>
        private void AddNamespaceToControlNamesAndEvents(XmlNode node, LayoutDefinitionRootNode rootNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            foreach (KeyValuePair<string, string> d in controlNameMap)
            {
                // The XPath starts at the document root ("//"), so it matches controls anywhere in
                // the owning document, not only under the node passed in.
                foreach (XmlNode transformableNode in node.SelectNodes(string.Format("//*[@controlName=\"{0}\"]", d.Key)))
                {
                    SDLayoutHelper.SetProperty(transformableNode, "controlName", d.Value);
                }
            }

            foreach (LayoutDefinitionEventNode eventNode in rootNode.GetLayoutDefinitionEventNodes())
            {
                // Click events declared by the layout are renamed from the layout's event name to
                // this node's event name for the same method.
                foreach (XmlNode transformableNode in node.SelectNodes(string.Format("//*[@onClickEvent=\"{0}\"]", eventNode.GetLayoutEventName())))
                {
                    SDLayoutHelper.SetProperty(transformableNode, "onClickEvent", GetEventNameFromId(eventNode.MethodName));
                }
            }
        }

        
        /// <summary>
        /// Applies the transformations for the auxiliar variables in the layout
        /// </summary>
        /// <param name="node" cref="XmlNode"> The Layout generated </param>
        /// <param name="rootNode" cref="LayoutDefinitionRootNode"> The Layout's definitions root </param>
        /// <param name="modifiedNodes" cref="ModifiedNodes"> All the nodes that were removed and added</param>
        /// <param name="layoutRoot" cref="XmlNode">The Layout Declarations root </param>
        /// <param name="s" cref="Artech.K2B.ObjectDesigner.Interop.LayoutSize"> the size to apply the transformations</param>
        private void ApplyAuxiliarVariableTransformations(XmlNode node, LayoutDefinitionRootNode rootNode,
            List<XmlNode> modifiedNodes,
            XmlNode layoutRoot, 
            LayoutSize s)
        {
            IEnumerable<Variable> variables = GetAuxiliarVariables(rootNode);

            foreach (Variable auxiliarVariable in variables)
            {
                // Auxiliary variables are matched by their "&Name" data attribute and renamed
                // through GetVariableNameFromId. For example, "&Total" becomes this node's
                // generated name for Total.
                foreach (XmlNode transformableNode in node.SelectNodes(string.Format(".//data[@attribute=\"&{0}\"]", auxiliarVariable.Name)))
                {
                    transformableNode.Attributes["attribute"].Value = "&" + GetVariableNameFromId(auxiliarVariable.Name);
                    modifiedNodes.Add(transformableNode);
                }
            }
        }

        /// <summary>
        /// Applies the transformations for the common child nodes in the layout
        /// </summary>
        /// <param name="node" cref="XmlNode"> The Layout generated </param>
        /// <param name="rootNode" cref="LayoutDefinitionRootNode"> The Layout's  definitions root </param>
        /// <param name="layoutNode" cref="LayoutDefinitionUIElementsNode"> The Layout's UI elements node</param>
        /// <param name="modifiedNodes" cref="ModifiedNodes"> All the nodes that were removed and added</param>
        /// <param name="layoutRoot" cref="XmlNode">The Layout Declarations root </param>
        /// <param name="s" cref="Artech.K2B.ObjectDesigner.Interop.LayoutSize"> the size to apply the transformations</param>
        private void ApplyChildrenTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, LayoutDefinitionUIElementsNode layoutNode,
            List<XmlNode> modifiedNodes,
            XmlNode layoutRoot, 
            LayoutSize s)
        {
            //Calls the layout transformations for every children node
            foreach (BaseDesignerNode child in this.Children.Where(n => n is IDynamicLayoutContentNode))
            {
                ((IDynamicLayoutContentNode)child).ApplyTransformation(node, layoutNode, modifiedNodes, layoutRoot, s);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // ISDLayoutGenerator always gets the detail layout from here. Grid rendering goes
            // through GetGridLayout instead.
            return this.GetDetailLayout(s, layoutRoot);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutRootNode)
        {
            //return the dictionary with the standard action standard names
            Dictionary<string, string> methodNameTransformationMap =  new Dictionary<string, string>();
            IDictionary<string, MethodDefAttribute> genExEventsdictionary = this.Parent.GetMethodDefinitionDictionary();
            foreach (MethodDefAttribute methodDef in layoutRootNode.GetMethodDefinitionDictionary().Values)
            {
                // A layout method is mapped only when the parent defines a method with the same
                // internal id, and it is renamed to the parent's event name.
                if (genExEventsdictionary.ContainsKey(methodDef.InternalId))
                {
                    methodNameTransformationMap.Add (layoutRootNode.GetEventNameFromId(methodDef.InternalId),
                                                                  this.Parent.GetEventNameFromId(methodDef.InternalId));
                }
            }
            //add dynamic methods name transformation
            foreach (MethodDefAttribute methodDef in this.GetDynamicMethods())
            {
                LayoutDefinitionEventNode dynamicMethodNode = layoutRootNode.GetLayoutDefinitionEventNode(methodDef.InternalId);
                // Dictionary.Add throws if two methods produce the same layout event name.
                methodNameTransformationMap.Add(dynamicMethodNode.GetEventNameFromId("Event"), this.GetEventNameFromId(methodDef.InternalId));
            }

            return methodNameTransformationMap;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetControlsAndVariablesTransformationMap(Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            SDPanel panel = this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model) as SDPanel;
            // Add the Grid name used in the layout to the transformation map
            LayoutDefinitionRootNode layoutRootNode = panel.Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;
            // In a grid, the layout's grid control takes the parent grid's control name, so grid
            // events bind to the real grid.
            if (this.Parent is BaseGridNode)
            {
                controlNameMap.Add(layoutRootNode.GetControlNameFromId("Grid"), this.Parent.GetControlNameFromId("Grid"));
            }
            LayoutDefinitionUIElementsNode layoutNode = layoutRootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
            foreach (BaseDesignerNode child in this.Children.Where(n => n is IDynamicLayoutContentNode))
            {
                ((IDynamicLayoutContentNode)child).AddControlsToTransformationMap(layoutNode, controlNameMap, variableNameMap);
            }
            //Add auxiliar variables added in the layout
            foreach (Variable var in GetAuxiliarVariables(layoutRootNode))
            {
                // An indexer is used here so that a duplicate variable name overwrites the
                // existing entry instead of throwing.
                variableNameMap["&" + var.Name] = "&" + this.GetVariableNameFromId(var.Name);
            }
            // Any control not already mapped by a slot child gets a prefix: the grid's
            // InternalName inside a grid, otherwise this node's InternalName. For example, "Title"
            // becomes "Content1_Title". This keeps names unique when the same layout is used more
            // than once.
            foreach (XmlNode node in GetDynamicLayoutFrom(panel).SelectNodes("//*[@controlName][@controlName!=\"\"]"))
            {
                if (!controlNameMap.ContainsKey(node.Attributes["controlName"].Value))
                    controlNameMap[node.Attributes["controlName"].Value] =
                        (((this.Parent is BaseGridNode) ? this.Parent.InternalName : this.InternalName) + "_" + node.Attributes["controlName"].Value);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal LayoutDefinitionUIElementsNode GetLayoutDefinitionUIElements()
        {
            return ((LayoutDefinitionRootNode)this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement).GetChildByType<LayoutDefinitionUIElementsNode>();
        }

        private static XmlDocument GetDynamicLayoutFrom(object layout)
        {
            // The panel's pattern element is serialized under a new "detail" root, so later XPath
            // queries work on a copy and do not touch the panel itself.
            SDPanel pattern = layout as SDPanel;

            XmlDocument clonedSource = new XmlDocument();
            XmlElement root = (XmlElement)clonedSource.CreateElement("detail");
            pattern.PatternPart.PanelElement.ToXml(root, Packages.Patterns.Objects.SerializationFormat.Normal);
            clonedSource.AppendChild(root);
            return clonedSource;
        }

        private static IEnumerable<Variable> GetAuxiliarVariables(object layoutRootNode)
        {
            // Auxiliary variables are the layout panel's variables that are neither standard nor
            // produced by the layout's last generation. These are the ones the user added by hand.
            var layoutGeneratedVariables = ((LayoutDefinitionRootNode)layoutRootNode).LastGeneratedVariables();
            return (((BaseDesignerNode)layoutRootNode).FormDesignerPart.KBObject as SDPanel).GetPart().Variables.Where(var =>
                        !layoutGeneratedVariables.Contains(var.Name) && !var.IsStandard);
        }


        #endregion


        #region IBaseDesignerNode Members

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Changing the layout is offered only outside a grid. Opening the layout is always
            // offered.
            if (!(Parent is BaseGridNode))
                yield return new CommandChangeLayout();

            yield return new CommandOpenLayout();
        }

        #endregion

        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // No child types can be added by the user, because children are managed only through
            // the layout's slots.
            return Enumerable.Empty<Type>();
        }

        #region IDynamicMethodsGenerator Members

        public ICollection<MethodDefAttribute> GetDynamicMethods()
        {
            ICollection<MethodDefAttribute> methods = new BaseCollection<MethodDefAttribute>();
            LayoutDefinitionUIElementsNode detailElementsNode = GetLayoutDefinitionUIElements();
            LayoutDefinitionRootNode layoutRootNode = (LayoutDefinitionRootNode)detailElementsNode.FormDesignerPart.RootElement;
            KBObject patternKBObject = (KBObject)detailElementsNode.FormDesignerPart.KBObject;
            XmlDocument clonedSource = new XmlDocument();
            XmlElement root = clonedSource.CreateElement("detail");
            (patternKBObject as SDPanel).PatternPart.PanelElement.ToXml(root, Packages.Patterns.Objects.SerializationFormat.Normal);
            clonedSource.AppendChild(root);  
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>(); 
            GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);

            // Each layout event becomes a dynamic method whose generated name already uses the
            // renamed controls and variables.
            foreach (LayoutDefinitionEventNode layoutEventNode in layoutRootNode.GetLayoutDefinitionEventNodes())
            {
                MethodDefAttribute methodDefinition = new MethodDefAttribute(layoutEventNode.MethodName, layoutEventNode.MethodType, layoutEventNode.MethodVisibilityTypeEnum, layoutEventNode.GetFinalGenerationEventNamePattern(controlNameMap, variableNameMap), false);
                methods.Add(methodDefinition);
            }

            return methods;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetMethod(MethodDefAttribute method)
        {
            string id = method.InternalId;
            LayoutDefinitionUIElementsNode detailElementsNode = GetLayoutDefinitionUIElements();
            LayoutDefinitionRootNode layoutRootNode = detailElementsNode.Parent as LayoutDefinitionRootNode;

            LayoutDefinitionEventNode layoutDefinition = layoutRootNode.GetLayoutDefinitionEventNode(id);
            // The user-defined event source is returned with control, variable and event names
            // changed to this node's names.
            return GetMappedSource(layoutDefinition.GetUserDefinedEventSource(), detailElementsNode);
        }

        public string GetStandardMethodSource(string eventId)
        {
            LayoutDefinitionUIElementsNode detailLayoutNode = GetLayoutDefinitionUIElements();
            LayoutDefinitionRootNode layoutRootNode = (LayoutDefinitionRootNode)((detailLayoutNode.FormDesignerPart).RootElement);

            return GetMappedSource(layoutRootNode.GetStandardEventNameSourceFromId(eventId), detailLayoutNode);
        }

        private string GetMappedSource(string layoutSource, LayoutDefinitionUIElementsNode layoutElements)
        {
            // A null source stays null, so nothing is generated for events that have no source.
            if (layoutSource == null)
                return null;

            KBObject patternKBObject = (KBObject)layoutElements.FormDesignerPart.KBObject;
            LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode)layoutElements.FormDesignerPart.RootElement;
            GetDynamicLayoutFrom(patternKBObject);
            var controlTransformationMap = new Dictionary<string, string>();
            var variableTransformationMap = new Dictionary<string, string>();
            var methodTransformationMap = new Dictionary<string, string>();

            //Controls and variables transformation
            this.GetControlsAndVariablesTransformationMap(controlTransformationMap, variableTransformationMap);
            //Event transformation
            methodTransformationMap = GetMethodNameTransformationMap(rootNode);
            // Control names are replaced only where they are surrounded by non-word characters, so
            // a name at the very start or end of the source is not matched by this pattern.
            layoutSource = Regex.Replace(layoutSource, @"\W(\w+)\W"
                    , new MatchEvaluator(new ControlMatchEvaluator(controlTransformationMap).Evaluator));

            // Variables ("&" followed by a letter and then letters, digits or "_") are renamed
            // through the variable map.
            layoutSource = Regex.Replace(layoutSource, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?"
                    , new MatchEvaluator(new ControlMatchEvaluator(variableTransformationMap).Evaluator));

            // Calls of the form Do 'Name' or Do "Name" are rewritten to this node's event names.
            layoutSource = Regex.Replace(layoutSource,
                 @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new MatchEvaluator(new ControlMatchEvaluator(methodTransformationMap).Evaluator));

            layoutSource = RemoveUnneededSlots(layoutSource);

            return layoutSource;
        }

        /// <summary>
        /// Returns the method source unchanged
        /// </summary>
        /// <param name="eventSource">the method source </param>
        /// <returns>the method source</returns>
        private string RemoveUnneededSlots(string eventSource)
        {
            return eventSource;
        }

        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        #endregion

        #region INodeUIValidator Members

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Validate(string propName, object value)
        {
            if (propName == "DynamicLayout")
            {
                // The new reference is passed in because Validate runs before the property value
                // is stored.
                this.OnDynamicLayoutChanged(value as KBObjectReference);
            }
            return true;
        }
        #endregion

        #region IDynamicVariablesGenerator Members


        public ICollection<VariableDefAttribute> GetDynamicVariables()
        {
            ICollection<VariableDefAttribute> variables = new List<VariableDefAttribute>();

            foreach (Variable var in GetAuxiliarVariables(
                (LayoutDefinitionRootNode)this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement))
            {
                variables.Add(new VariableDefAttribute(var.Name, VariableVisibilityType_Enum.All, string.Format("{{InternalName}}_{0}", var.Name), false));
            }
            return variables;                
        }


        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            foreach (Variable var in GetAuxiliarVariables(
            (LayoutDefinitionRootNode)this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement))
            {
                 // The auxiliary variables are cloned into the host's variables part under their
                 // original names, which the InternalName prefix pattern then renames.
                 yield return new FormVariable(var.Clone(varPart), var.Name);
            }

            // With BasedOnSDT set, an extra variable of that SDT type is exposed under the
            // "SDTVariable" id.
            if(BasedOnSDT!=null)
            {
                Variable var = new Variable(varPart);
                SDT sdt = this.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
                var.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(sdt, eDBType.GX_SDT));
                yield return  new FormVariable(var,"SDTVariable");
            }           
        }

        internal string BasedOnSDTVariableName()
        {
            return GetVariableNameFromId("SDTVariable");
        }


        #endregion

        #region IHelpContextProvider Members

        public override int GetHelpPageId()
        {
            return 20896;
        }

        #endregion

        #region ICanDeleteChildNode Members

        public bool CanDeleteChild(BaseDesignerNode child)
        {
            // Only variable nodes with no slot can be deleted. Nodes that are bound to a slot are
            // kept in step with the layout.
            return ((child is LayoutVariableNode) && string.IsNullOrEmpty(((LayoutVariableNode)child).LayoutSlotName));
        }

        #endregion
    }
}
