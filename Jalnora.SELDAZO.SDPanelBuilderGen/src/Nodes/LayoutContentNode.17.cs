/*
 * Keeps a designer node's children in step with a referenced layout panel, and turns that panel's
 * XML, event code and variables into output bound to this node. When the layout reference is set,
 * the node reads the layout's UI-element definitions and creates, removes and reorders child nodes
 * so that each layout slot has a matching child. The data source comes either from a parent grid
 * or from the node's own transaction, data provider or SDT reference. Output methods serialize the
 * layout panel to XML and pick the layout that matches the requested platform and orientation.
 * Each content child then transforms its slot, and controls, variables and events are renamed
 * using maps built from the children and the layout's own variables. Event source is rewritten
 * with the same maps plus a method-name map, so the generated code uses names owned by this node
 * and not by the layout.
 */
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Design;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Design;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Packages.Patterns.UI;
using GarmeLin.WorkWithDevices.Objects;
using Jalnora.Udm.Framework;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.Collections;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The VariableDef attribute declares the internal "SDTVariable", whose name is built from the
    /// node's internal name. GetVariables supplies its SDT type and BasedOnSDTVariableName resolves
    /// its final name.
    /// </summary>
    [NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(LanviRa.Resources.Icons),
                 CaptionProperties = "DynamicLayout", InternalNameVisible = false, ManagesChildrenSet = true)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.Internal, "{InternalName}_SDT", true)]
    class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, INodeUIValidator, IDynamicVariablesGenerator, INodeIsVisibleProperty, ISDLayoutGenerator, ICanDeleteChildNode
    {
        /// <summary>
        /// Shows "Content (&lt;layout name&gt;)" once a layout is chosen, and falls back to the
        /// internal name while DynamicLayout is null.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (DynamicLayout != null)
                {
                    return "Content (" + DynamicLayout.GetName(FormDesignerPart.Model) + ")";
                }
                return InternalName;
            }
        }

        /// <summary>
        /// Reference to the layout panel that drives every slot and every output method. Many
        /// methods below read it without a null check, so they assume it has been set.
        /// </summary>
        [NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(SDPanel), DeclareReferences = Udm.Framework.References.ReferenceType.Linked)]
		[BaseDesignerNodeUIValidator]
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
		/// Decides between attribute, variable and SDT bindings only when the data source is a
		/// transaction or is missing; other source types force their own choice in
		/// GetLayoutVariableSourceFromDataSource. IsVisibleProperty always hides it from the
		/// property grid.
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
		/// GetBaseKBObjectFromParent checks BaseTrn, DataProvider and BasedOnSDT in that order, so
		/// the first one that is set wins. All three are ignored when the parent is a BaseGridNode.
		/// </summary>
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Transaction))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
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

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(DataProvider))]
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

		/// <summary>
		/// Besides acting as a data source, a set BasedOnSDT makes GetVariables emit an extra
		/// variable of this SDT type.
		/// </summary>
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(SDT))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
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

		/// <summary>
		/// Always hides DefaultSource, and hides the three data-source references when the parent
		/// is a LayoutGridNode; every other property stays visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "DefaultSource":
					return false;
				case "DataProvider":
				case "BaseTrn":
				case "BasedOnSDT":
					return !(this.Parent is LayoutGridNode);
			}
			return true;
		}

        /// <summary>
        /// Public entry point that resyncs the children against the DynamicLayout value currently
        /// stored.
        /// </summary>
        public void OnDynamicLayoutChanged()
        {            
            OnDynamicLayoutChanged(DynamicLayout);
        }                

        /// <summary>
        /// Resolves the layout panel's UI-element definitions and runs the slot updates in a fixed
        /// order. Variable slots run before attribute sections because the "Unused" import mode in
        /// ExtractAttributesToInclude skips attributes already bound by LayoutVariableNode
        /// children. Reordering runs last so that nodes added by the earlier steps are also placed
        /// in layout order.
        /// </summary>
        private void OnDynamicLayoutChanged(KBObjectReference layoutRef)
        {
            LayoutDefinitionUIElementsNode layoutElements;            
            // The cast assumes the referenced object's form root is a LayoutDefinitionRootNode;
            // any other root type throws InvalidCastException here.
            layoutElements = ((LayoutDefinitionRootNode)layoutRef
                .GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement).GetChildByType<LayoutDefinitionUIElementsNode>();                
            UpdateVariableSlotsInLayout(layoutElements);
            UpdateActionSlotsInLayout(layoutElements);
            UpdateTextblockSlotsInLayout(layoutElements);
            UpdateAttributesSectionsInLayout(layoutElements);            
            UpdateActionsSectionsInLayout(layoutElements);
            ReorderContentNodes(layoutElements);            
        }

        /// <summary>
        /// Detaches every content child and re-appends the children in the order of the layout's
        /// definitions. For each definition it takes the first saved node whose LayoutSlotName
        /// equals the definition's InternalName. Children that are not content nodes end up before
        /// the re-added ones. Example: definitions [Title, Save] with saved nodes [Save, Title]
        /// come back as [Title, Save].
        /// </summary>
        private void ReorderContentNodes(LayoutDefinitionUIElementsNode layoutElements)
        {
            List<BaseDesignerNode> nodesToSave = new List<BaseDesignerNode>();

            foreach (var child in Children.Where(n => n is IDynamicLayoutContentNode))
            {
                nodesToSave.Add(child);
            }

            // Removal comes before re-adding so that each content node appears once in the final
            // list.
            this.Children.RemoveAll(nodesToSave);

            foreach (var layoutDefinitionNode in layoutElements.Children)
            {
                this.Children.Add(nodesToSave.FirstOrDefault(v => ((v as IDynamicLayoutContentNode).LayoutSlotName == layoutDefinitionNode.InternalName)));
            }                 
        }

        /// <summary>
        /// Builds the candidate attributes of the current data source and picks the key,
        /// description and image attributes from them. It then adds a variable node for each new
        /// variable slot and drops variable nodes whose slot is gone. With no data source the list
        /// stays empty and all three significant attributes stay null.
        /// </summary>
        private void UpdateVariableSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            List<AbstractAttribute> candidateAttributes = new List<AbstractAttribute>();
            AbstractAttribute pkAtt = null, datt = null, iatt = null;

            KBObject dataSource = GetBaseKBObjectFromParent();
            if (dataSource != null)
            {
                candidateAttributes = dataSource.GetStructureInference().GetCandidateAttributes();

                // GetSignificantAttributes is skipped for a null or empty list, which leaves
                // pkAtt, datt and iatt null.
                if (candidateAttributes != null && candidateAttributes.Count > 0)
                {
                    GetSignificantAttributes(candidateAttributes, out pkAtt, out datt, out iatt);
                }
            }
                       
            UpdateVariableContents(candidateAttributes, layoutElements, pkAtt, datt, iatt);
            RemoveInvalidVariableNodes(layoutElements);
        }               

        /// <summary>
        /// Adds a LayoutActionNode for each action definition that no existing action child is
        /// bound to. It then removes action children whose slot name no longer appears among the
        /// definitions. Existing children are kept as they are and are not inferred again.
        /// </summary>
        private void UpdateActionSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            IEnumerable<LayoutDefinitionActionNode> actionsDefinitions;

            foreach (LayoutDefinitionActionNode actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionActionNode>())
            {
                // True when no child is a LayoutActionNode with this slot name, meaning the slot
                // is unbound; children of other types never block it.
                if (this.Children.All(tv => !(tv is LayoutActionNode) || (tv as LayoutActionNode).LayoutSlotName != actionDefinition.InternalName))
                {
                    LayoutActionNode actionNode = new LayoutActionNode(this, FormDesignerPart);

                    actionNode.LayoutSlotName = actionDefinition.InternalName;
                    // Properties are inferred from the definition before the node is attached.
                    actionNode.InferPropertiesFromLayout(actionDefinition);
                    this.AddNewChild(actionNode);
                }
            }

            List<BaseDesignerNode> actionNodesToRemove = new List<BaseDesignerNode>();
            actionsDefinitions = layoutElements.Children.Where(v => v is LayoutDefinitionActionNode)
                .Select(v => v as LayoutDefinitionActionNode);
            foreach (LayoutActionNode actionNode in GetChildrenByType<LayoutActionNode>())
            {
                // actionsDefinitions is a lazy query, so each Count scans layoutElements.Children
                // again. A zero count means the node's slot has left the layout.
                if (actionsDefinitions.Count(v => v.InternalName == actionNode.LayoutSlotName) == 0)
                {
                    actionNodesToRemove.Add(actionNode);
                }
            }

            // Removal waits until the loop ends, so Children is not changed while the
            // GetChildrenByType result is being enumerated.
            Children.RemoveAll(actionNodesToRemove);
        }

        /// <summary>
        /// Runs the same add-missing, then remove-stale pass as for actions, here on textblock
        /// slots. Each new TextBlockNode takes the slot name both as LayoutSlotName and as its
        /// candidate internal name.
        /// </summary>
        private void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            IEnumerable<LayoutDefinitionTextblockNode> txtsDefinitions = layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>();
            TextBlockNode txt;

            foreach (LayoutDefinitionTextblockNode txtDef in txtsDefinitions)
            {
                // Skips definitions that already have a TextBlockNode bound to the same slot name.
                if (!this.Children.All(layoutNode => !(layoutNode is TextBlockNode) || (layoutNode as TextBlockNode).LayoutSlotName != txtDef.InternalName))
                {
                    continue;
                }

                txt = new TextBlockNode(this, this.FormDesignerPart);
                txt.LayoutSlotName = txtDef.InternalName;
                txt.CandidateInternalName = txtDef.InternalName;
                AddNewChild(txt);
            }

            List<BaseDesignerNode> textNodesToRemove = new List<BaseDesignerNode>();
            var textControlNodes = layoutElements.Children.Where(v =>
                v is LayoutDefinitionTextblockNode).Select(v => v as LayoutDefinitionTextblockNode);
            foreach (TextBlockNode textNode in GetChildrenByType<TextBlockNode>())
            {
                if (textControlNodes.Count(v => v.InternalName == textNode.LayoutSlotName) == 0)
                {
                    textNodesToRemove.Add(textNode);
                }
            }

            Children.RemoveAll(textNodesToRemove);
        }

        /// <summary>
        /// Creates one AttributesNode per attributes definition and adds a child for each attribute
        /// that ExtractAttributesToInclude returns, then removes sections whose slot is gone. The
        /// child type follows the variable source: Attribute gives an AttributeNode that references
        /// the attribute, Variable gives a VariableNode based on it, and SDT gives an
        /// SDTVariableNode. Without a data source the section is added empty.
        /// </summary>
        private void UpdateAttributesSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            foreach (LayoutDefinitionAttributesNode attsNodes in layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>())
            {
                AttributesNode aSection = new AttributesNode(this, FormDesignerPart);
                aSection.CandidateInternalName = attsNodes.InternalName;
                aSection.LayoutSlotName = attsNodes.InternalName;
                AddNewChild(aSection);

                // The base object is looked up again for every section, inside the loop.
                KBObject baseObject = GetBaseKBObjectFromParent();
                if (baseObject != null)
                {
                    List<AbstractAttribute> candidateAttributes = baseObject.GetStructureInference().GetCandidateAttributes();

                    foreach (var att in this.ExtractAttributesToInclude(candidateAttributes, attsNodes))
                    {                            
                        VariableNode v;
                        SDTVariableNode sdtv;
                        AttributeNode p;                            
                        // Resolved per attribute; the value depends only on the data source type
                        // and DefaultSource.
                        DynamicLayoutVariableSourceEnum layoutVariableSource = 
                            GetLayoutVariableSourceFromDataSource();

                        switch(layoutVariableSource)
                        {
                            case DynamicLayoutVariableSourceEnum.Attribute:
                                {
                                    p = new AttributeNode(aSection, FormDesignerPart);                                        
                                    p.CandidateInternalName = att.CandidateInternalName;
                                    p.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                                    p.Visible = att.VisibleDefault;                                        
                                    aSection.AddNewChild(p);
                                    break;
                                }
                            case DynamicLayoutVariableSourceEnum.Variable:
                                {
                                    v = new VariableNode(aSection, FormDesignerPart);
                                    v.CandidateInternalName = att.CandidateInternalName;
                                    v.BasedOn = new BasedOnReference(att.BasedOn.ObjKey);
                                    v.Visible = att.VisibleDefault;
                                    aSection.AddNewChild(v);
                                    break;
                                }
                            case DynamicLayoutVariableSourceEnum.SDT:
                                {
                                    sdtv = new SDTVariableNode(aSection, FormDesignerPart);
                                    sdtv.CandidateInternalName = att.CandidateInternalName;
                                    // SDT bindings use the attribute's name as the SDT field name.
                                    sdtv.Field = att.Name;
                                    sdtv.Visible = att.VisibleDefault;
                                    aSection.AddNewChild(sdtv);
                                    break;
                                }                                
                        }                            
                    }
                }
            }

            RemoveInvalidAttributesNodes(layoutElements);
        }

        /// <summary>
        /// Drops AttributesNode children whose LayoutSlotName matches no attributes definition in
        /// the layout.
        /// </summary>
        private void RemoveInvalidAttributesNodes(LayoutDefinitionUIElementsNode layoutElements)
        {
            List<BaseDesignerNode> attributeSectionNodesToRemove = new List<BaseDesignerNode>();
            var attributeSectionDefinitions = layoutElements.Children.Where(v =>
                        v is LayoutDefinitionAttributesNode).Select(v => v as LayoutDefinitionAttributesNode);
            foreach (AttributesNode attributeSectionNode in base.GetChildrenByType<AttributesNode>())
            {
                if (attributeSectionDefinitions.Count(v => v.InternalName == attributeSectionNode.LayoutSlotName) == 0)
                {
                    attributeSectionNodesToRemove.Add(attributeSectionNode);
                }
            }

            Children.RemoveAll(attributeSectionNodesToRemove);
        }

        /// <summary>
        /// Adds one ActionsNode per actions-section definition and names it after the definition,
        /// both as candidate internal name and as slot name.
        /// </summary>
        private void UpdateActionsSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            ActionsNode actionsNode;

            foreach (LayoutDefinitionActionsNode layoutDefinitionActionsNode in layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>())
            {
                actionsNode = new ActionsNode(this, FormDesignerPart);
                actionsNode.CandidateInternalName = layoutDefinitionActionsNode.InternalName;
                actionsNode.LayoutSlotName = layoutDefinitionActionsNode.InternalName;
                AddNewChild(actionsNode);
            }
        }

        /// <summary>
        /// Chooses which candidate attributes an attributes section imports, based on the
        /// definition's AttributeImportInference. All returns the list unchanged, Unused leaves out
        /// attributes already referenced by a LayoutVariableNode child, and None or any other value
        /// returns nothing.
        /// </summary>
        private IEnumerable<AbstractAttribute> ExtractAttributesToInclude(List<AbstractAttribute> candidateAtts,
            LayoutDefinitionAttributesNode attsNodes)
        {
            IEnumerable<AbstractAttribute> atts;

            switch (attsNodes.AttributeImportInference)
            {
                case AttributeImportInferenceEnum.All:
                    atts = candidateAtts;
                    break;
                case AttributeImportInferenceEnum.Unused:
                    {
                        // Keys are collected from both binding forms a variable node can carry: a
                        // direct attribute reference, and a BasedOn that points at an attribute.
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

                        // The filter runs lazily when the caller enumerates it, but usedAttsKeys
                        // is already complete by then. Example: candidates CustomerId and
                        // CustomerName, with a variable node bound to CustomerName, leave only
                        // CustomerId.
                        atts = candidateAtts.Where(att => !usedAttsKeys.Contains(att.BasedOn.ObjKey));
                        break;
                    }
                case AttributeImportInferenceEnum.None:
                default:
                    atts = Enumerable.Empty<AbstractAttribute>();
                    break;
            }

            return atts;
        }

        /// <summary>
        /// Finds the object whose structure feeds the slots. Under a BaseGridNode parent, only the
        /// grid's BaseTrn, DataProvider and GridSDT are tried, in that order, and null is returned
        /// if none is set, even when this node has its own references. Otherwise this node's
        /// BaseTrn, DataProvider and BasedOnSDT are tried in the same order.
        /// </summary>
        public KBObject GetBaseKBObjectFromParent()
        {
            BaseGridNode parentGrid = Parent as BaseGridNode;
            if (Parent is BaseGridNode)
            {
                if (parentGrid.BaseTrn != null)
                {
                    return parentGrid.BaseTrn.GetKBObject(this.FormDesignerPart.Model);
                }
                else if (parentGrid.DataProvider != null)
                {
                    return parentGrid.DataProvider.GetKBObject(this.FormDesignerPart.Model);
                }
                else if (parentGrid.GridSDT != null)
                {
                    return parentGrid.GridSDT.GetKBObject(this.FormDesignerPart.Model);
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
        /// Maps the data source's type to a Datasource_Enum value. A missing source counts as
        /// Transaction, and a source of any other type throws SDPanelDesignerException naming the
        /// object.
        /// </summary>
        private SELDAZO.ObjectDesigner.Datasource_Enum GetSelectedSource()
        {            
            KBObject dataSource = GetBaseKBObjectFromParent();

            if (dataSource == null)
            {
                return SELDAZO.ObjectDesigner.Datasource_Enum.Transaction;
            }
            else if (dataSource is Transaction)
            {
                return SELDAZO.ObjectDesigner.Datasource_Enum.Transaction;
            }
            else if (dataSource is DataProvider)
            {
                return SELDAZO.ObjectDesigner.Datasource_Enum.DataProvider;
            }
            else if (dataSource is SDT)
            {
                return SELDAZO.ObjectDesigner.Datasource_Enum.SDT;
            }
            else if (dataSource is Procedure)
            {
                return SELDAZO.ObjectDesigner.Datasource_Enum.Procedure;
            }
            else
            {
                throw new SDPanelDesignerException(string.Format(Messages.ObjectIsNotValidSourceForLayoutBasedRegion,
                    dataSource.Name));
            }
        }        
                

        /// <summary>
        /// Drops LayoutVariableNode children whose LayoutSlotName matches no variable definition in
        /// the layout.
        /// </summary>
        private void RemoveInvalidVariableNodes(LayoutDefinitionUIElementsNode layoutElements)
        {
            List<BaseDesignerNode> variablesSectionsToRemove = new List<BaseDesignerNode>();
            IEnumerable<LayoutDefinitionVariableNode> variablesDefinitions;
            
            variablesDefinitions = layoutElements.Children.Where(v =>
                v is LayoutDefinitionVariableNode).Select(v => v as LayoutDefinitionVariableNode);
            foreach (LayoutVariableNode variableNode in GetChildrenByType<LayoutVariableNode>())
            {
                if (variablesDefinitions.Count(layoutNode => layoutNode.InternalName == variableNode.LayoutSlotName) == 0)
                {
                    variablesSectionsToRemove.Add(variableNode);
                }                
            }

            Children.RemoveAll(variablesSectionsToRemove);
        }        

        /// <summary>
        /// Adds a LayoutVariableNode for each variable definition that has no bound
        /// LayoutVariableNode child, and sets its Source before inference runs. The key,
        /// description and image attributes passed on may be null when the source has none or no
        /// source exists.
        /// </summary>
        private void UpdateVariableContents(List<AbstractAttribute> candidateAttributes,
                    LayoutDefinitionUIElementsNode layoutElements, AbstractAttribute pkAtt, AbstractAttribute datt, 
            AbstractAttribute iatt)
        {
            foreach (LayoutDefinitionVariableNode varDefinition in layoutElements.GetChildrenByType<LayoutDefinitionVariableNode>())
            {
                if (this.Children.All(tv => !(tv is LayoutVariableNode) || (tv as LayoutVariableNode).LayoutSlotName != varDefinition.InternalName))
                {
                    LayoutVariableNode v = new LayoutVariableNode(this, this.FormDesignerPart);
                    v.LayoutSlotName = varDefinition.InternalName;
                    v.Source = GetLayoutVariableSourceFromDataSource();
                    v.InferPropertiesFromDatasource(pkAtt, datt, iatt, candidateAttributes, varDefinition);
                    AddNewChild(v);
                }
            }
        }

        /// <summary>
        /// Picks the binding kind for new slot content from the data source type. Example: a data
        /// provider or procedure source gives Variable, an SDT source gives SDT, and a transaction,
        /// or no source at all, falls back to DefaultSource.
        /// </summary>
        private DynamicLayoutVariableSourceEnum GetLayoutVariableSourceFromDataSource()
        {
            DynamicLayoutVariableSourceEnum defaultSource = DefaultSource;
            Datasource_Enum selectedSource = GetSelectedSource();
            switch (selectedSource)
            {
                case SELDAZO.ObjectDesigner.Datasource_Enum.Transaction:
                    return DefaultSource;
                case SELDAZO.ObjectDesigner.Datasource_Enum.DataProvider:
                case SELDAZO.ObjectDesigner.Datasource_Enum.Procedure:                    
                    return DynamicLayoutVariableSourceEnum.Variable;
                case SELDAZO.ObjectDesigner.Datasource_Enum.SDT:
                    return DynamicLayoutVariableSourceEnum.SDT;
                default:
                    defaultSource = DefaultSource;
                    break;
            }

            return defaultSource;
        }

        /// <summary>
        /// Sets pkAtt only when exactly one candidate is a primary key, so a composite key leaves
        /// it null. The description and image attributes are the last matches in list order.
        /// Example: [Id key, Name description, Photo image, Title description] gives pkAtt Id, datt
        /// Title and iatt Photo.
        /// </summary>
        private static void GetSignificantAttributes(List<AbstractAttribute> candidateAttributes,
            out AbstractAttribute pkAtt, out AbstractAttribute datt, out AbstractAttribute iatt)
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
        /// Builds the grid form's XML: it picks the layout region that matches layoutRoot, applies
        /// the grid transformations to it in place and returns the region's outer XML.
        /// </summary>
        internal string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // The layout is resolved from the model on each call, so the output follows the
            // panel's current state.
            var model = DynamicLayout.GetKBObject(this.FormDesignerPart.Model);
            LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode)model.Parts.Get<FormDesignerPart>().RootElement;
            XmlNode xmlLayoutNode = GetDynamicLayoutFormUserRegionRoot(model, rootNode, layoutRoot);
            this.ApplyGridTransformations(xmlLayoutNode, rootNode, layoutRoot, s);
            return xmlLayoutNode.OuterXml;
        }

        /// <summary>
        /// Builds the control and variable renaming maps first, then edits node in place. It
        /// locates the grid, applies the parent grid's settings to it, rewrites variable names in
        /// its custom properties, and lets auxiliary variables and content children transform their
        /// parts. Controls and events are renamed last, so the earlier steps see the layout's
        /// original names. The parent must be a BaseGridNode, since its properties are read without
        /// a check.
        /// </summary>
        public void ApplyGridTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, LayoutSize s)
        {
            XmlNode gridNode;
            List<XmlNode> controlsContainingVariables;
            Dictionary<string, string> controlMap = null;
            Dictionary<string, string> variableMap = null;

            LayoutDefinitionUIElementsNode userRegionDefinitions = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
            controlsContainingVariables = new List<XmlNode>();
            controlMap = new Dictionary<string, string>();
            variableMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(controlMap, variableMap);                        

            // The grid must exist in the region; otherwise an SDPanelDesignerException names the
            // layout and the expected grid control.
            gridNode = node.SelectSingleNode(rootNode.GridXpathSearchExpression);
            if (gridNode == null)
            {
                throw new SDPanelDesignerException(string.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, 
                    DynamicLayout.GetName(FormDesignerPart.Model), rootNode.GetControlNameFromId("Grid")));
            }
            var baseGridNode = this.Parent as BaseGridNode;
            // A scroll height of exactly "100%" leaves the region's height property untouched.
            if (baseGridNode.ScrollHeight != "100%")
            {
                SDLayoutHelper.SetProperty(node, "height", baseGridNode.ScrollHeight);
            }

            XmlNode userRegionNode = gridNode;
            // The grid from the layout takes the parent grid's control name.
            userRegionNode.Attributes["controlName"].Value = baseGridNode.GetControlNameFromId("Grid");
            if (baseGridNode.ShouldGenerateDefaultAction())
            {
                SDLayoutHelper.SetProperty(userRegionNode, "defaultAction", baseGridNode.GetEventNameFromId("DefaultAction"));
            }
            if (baseGridNode.GridType == GridType_Enum.SDTGrid)
            {
                SDLayoutHelper.SetProperty(userRegionNode, "collection", baseGridNode.GetSDTCollection());
            }
            if (userRegionNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
            {
                string customProp = (string)userRegionNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
                // Each variable name is replaced both in plain form and in its XML-escaped form,
                // where "&" is written "&amp;". Example: the pair "&Qty" to "&X" also turns
                // "&amp;Qty" into "&amp;X".
                foreach (var pair in variableMap)
                {
                    customProp = customProp.Replace(pair.Key, pair.Value);
                    customProp = customProp.Replace(pair.Key.Replace("&", "&amp;"), pair.Value.Replace("&", "&amp;"));
                }
                userRegionNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value = customProp;
            }

            // The grid node joins the list of modified nodes that is passed to the
            // auxiliary-variable step and to each content child.
            controlsContainingVariables.Add(userRegionNode);
            ApplyAuxiliarVariableTransformations(node, rootNode, controlsContainingVariables, layoutRoot, s);            
            ApplyChildrenTransformations(node, rootNode, userRegionDefinitions, controlsContainingVariables, layoutRoot, s);

            AddNamespaceToControlNamesAndEvents(node, rootNode, controlMap, variableMap);
        }

        /// <summary>
        /// Detail-form counterpart of GetGridLayout: the same region selection, without the
        /// grid-only steps.
        /// </summary>
        internal string GetDetailLayout(LayoutSize s, XmlNode layoutRoot)
        {
            var model = DynamicLayout.GetKBObject(this.FormDesignerPart.Model);
            LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode)model.Parts.Get<FormDesignerPart>().RootElement;
            XmlNode xmlNode = GetDynamicLayoutFormUserRegionRoot(model, rootNode, layoutRoot);
            this.ApplyDetailTransformations(xmlNode, rootNode, layoutRoot, s);
            return xmlNode.OuterXml;
        }
       
        /// <summary>
        /// Runs the same sequence as ApplyGridTransformations without the grid lookup and the
        /// parent-grid settings, so it needs neither a grid parent nor a grid in the region.
        /// </summary>
        public void ApplyDetailTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, LayoutSize s)
        {
            List<XmlNode> controlsContainingVariables;
            Dictionary<string, string> controlMap = null;
            Dictionary<string, string> variableMap = null;
            LayoutDefinitionUIElementsNode userRegionDefinitions;

            controlMap = new Dictionary<string, string>();
            variableMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(controlMap, variableMap);
            userRegionDefinitions = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
            controlsContainingVariables = new List<XmlNode>();
            ApplyAuxiliarVariableTransformations(node, rootNode, controlsContainingVariables, layoutRoot, s);
            ApplyChildrenTransformations(node, rootNode, userRegionDefinitions, controlsContainingVariables, layoutRoot, s);
            AddNamespaceToControlNamesAndEvents(node, rootNode, controlMap, variableMap);
        }


        /// <summary>
        /// Applies the control renaming map to the XML. Because each XPath starts with "//", each
        /// search covers the whole document that owns node, not only its subtree. Each onClickEvent
        /// that names a layout event is rewritten to this node's event name for that event's
        /// method.
        /// </summary>
        private void AddNamespaceToControlNamesAndEvents(XmlNode node, LayoutDefinitionRootNode rootNode, 
            Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            foreach (var pair in controlNameMap)
            {
                var nodes = node.SelectNodes(string.Format("//*[@controlName=\"{0}\"]", pair.Key));
                foreach (XmlNode propertyNode in nodes)
                {
                    SDLayoutHelper.SetProperty(propertyNode, "controlName", pair.Value);
                }
            }
            
            var eventNodes = rootNode.GetLayoutDefinitionEventNodes();
            foreach (LayoutDefinitionEventNode eventNode in eventNodes)
            {
                var nodes = node.SelectNodes(string.Format("//*[@onClickEvent=\"{0}\"]", eventNode.GetLayoutEventName()));
                foreach (XmlNode propertyNode in nodes)
                {
                    SDLayoutHelper.SetProperty(propertyNode, "onClickEvent", this.GetEventNameFromId(eventNode.MethodName));
                }
            }
        }

        /// <summary>
        /// Points every data element bound to one of the layout's auxiliary variables at this
        /// node's own variable, and adds each rewritten element to modifiedNodes. Example:
        /// attribute "&amp;Total" becomes "&amp;" followed by the name GetVariableNameFromId
        /// returns for "Total".
        /// </summary>
        private void ApplyAuxiliarVariableTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, 
            List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
        {
            foreach (Variable var in GetAuxiliarVariables(rootNode))
            {
                // The leading "." keeps the search below node, and only data elements whose
                // attribute is exactly "&" plus the variable name match.
                var nodes = node.SelectNodes(string.Format(".//data[@attribute=\"&{0}\"]", var.Name));
                foreach (XmlNode varUsage in nodes)
                {
                    varUsage.Attributes["attribute"].Value = '&' + this.GetVariableNameFromId(var.Name);
                    modifiedNodes.Add(varUsage);
                }
            }            
        }

        /// <summary>
        /// Hands the region to each content child in child order; every child receives the same
        /// layout definitions and the shared modifiedNodes list.
        /// </summary>
        private void ApplyChildrenTransformations(XmlNode node, LayoutDefinitionRootNode rootNode,
            LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
        {
            foreach (BaseDesignerNode child in Children.Where(n => n is IDynamicLayoutContentNode))
            {
                (child as IDynamicLayoutContentNode).ApplyTransformation(node, layoutNode, modifiedNodes, layoutRoot, s);
            }
        }

        /// <summary>
        /// Serializes the panel's element, as stored in the model, under a new "detail" root in a
        /// new document, so edits to the result do not change the panel.
        /// </summary>
        private static XmlDocument GetDynamicLayoutFrom(object layout)
        {
            SDPanel dynamicLayoutForm = layout as SDPanel;

            XmlDocument finalLayout = new XmlDocument();

            XmlElement layoutElement = finalLayout.CreateElement("detail");
            var serializationFormat = Packages.Patterns.Objects.SerializationFormat.AsInModel;
            dynamicLayoutForm.PatternPart.PanelElement.ToXml(layoutElement, serializationFormat);
            
            finalLayout.AppendChild(layoutElement);

            return finalLayout;
        }

        /// <summary>
        /// Returns the user region of the layout that matches layoutRoot's Platform and
        /// Orientation. A side without the attribute matches anything, and the last matching layout
        /// wins. Example: with layoutRoot Platform "Phone" and layouts marked "Tablet", unmarked
        /// and "Phone", the "Phone" layout is chosen, since the unmarked one also matches but comes
        /// earlier.
        /// </summary>
        private static XmlNode GetDynamicLayoutFormUserRegionRoot(object layout, object definitionRoot, object layoutRoot)
        {
            XmlAttributeCollection layoutRootAttributes = ((XmlNode)layoutRoot).Attributes;
            string customPlatform = layoutRootAttributes["Platform"] != null ? (string)layoutRootAttributes["Platform"].Value : null;
            string customOrientation = layoutRootAttributes["Orientation"] != null ? (string)layoutRootAttributes["Orientation"].Value : null;

            XmlDocument dynamicLayout = GetDynamicLayoutFrom(layout);
            // The first layout in document order is the fallback when no layout matches.
            XmlNode unregisteredUserRegion = dynamicLayout.SelectSingleNode("//layout");
            IEnumerator layoutEnumerator = dynamicLayout.SelectNodes("//layout").GetEnumerator();
            bool shouldUse = false;

            while (layoutEnumerator.MoveNext())
            {
                XmlNode node = (XmlNode)layoutEnumerator.Current;
                string platform = node.Attributes["Platform"] != null ? (string)node.Attributes["Platform"].Value : null;
                string orientation = node.Attributes["Orientation"] != null ? (string)node.Attributes["Orientation"].Value : null;
                // shouldUse is reset for each layout. An orientation mismatch can only turn it
                // off, never back on.
                shouldUse = true;
                if (customPlatform != null && platform != null)
                {
                    shouldUse = platform == customPlatform;
                }
                if (customOrientation != null && orientation != null)
                {
                    shouldUse = shouldUse && orientation == customOrientation;
                }
                if (shouldUse == false)
                {
                    continue;
                }
                unregisteredUserRegion = node;
            }

            // The region inside the chosen layout is found with the definition root's own XPath
            // expression.
            return (XmlNode)unregisteredUserRegion.SelectSingleNode(((LayoutDefinitionRootNode)definitionRoot).UserRegionXpathSearchExpression);
        }

        /// <summary>
        /// Lists the layout panel's own variables, meaning those that are not standard and were not
        /// produced by the layout's last generation. These are the variables this node copies and
        /// renames.
        /// </summary>
        private static IEnumerable<Variable> GetAuxiliarVariables(object layoutRootNode)
        {
            SDPanel dynamicLayoutForm = ((LayoutDefinitionRootNode)layoutRootNode).FormDesignerPart.KBObject as SDPanel;
            List<string> layoutGeneratedVariables = ((LayoutDefinitionRootNode)layoutRootNode).LastGeneratedVariables();

            // The filter is lazy, so the panel's variables are filtered again each time the result
            // is enumerated.
            return dynamicLayoutForm.GetPart().Variables.Where
                (var => !layoutGeneratedVariables.Contains(var.Name) && !var.IsStandard);
        }

        public bool Validate(string propName, object value)
        {
            if (propName == "DynamicLayout")
            {
                // Setting a layout resyncs slots immediately with the new reference, before the
                // property value is stored. The change is always accepted.
                if (value is KBObjectReference)
                {
                    OnDynamicLayoutChanged(value as KBObjectReference);
                }
            }

            return true;
        }

        public override int GetHelpPageId()
        {
            return 20896;
        }

        /// <summary>
        /// Always returns the detail form; GetGridLayout produces the grid form.
        /// </summary>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            return GetDetailLayout(s, layoutRoot);
        }

        /// <summary>
        /// Maps layout event names to the names the generated code should call. Methods that the
        /// parent also defines, matched by InternalId, map to the parent's event name. Each dynamic
        /// method maps the layout event node's "Event" name to this node's event name.
        /// Dictionary.Add throws if two entries yield the same layout event name.
        /// </summary>
        public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutRootNode)
        {
            Dictionary<string, string> methodMap = new Dictionary<string, string>();
            var parentMethods = this.Parent.GetMethodDefinitionDictionary();
            foreach (var method in ((BaseDesignerNode)layoutRootNode).GetMethodDefinitionDictionary().Values)
            {
                if (parentMethods.ContainsKey(method.InternalId))
                {
                    methodMap.Add(((BaseDesignerNode)layoutRootNode).GetEventNameFromId(method.InternalId), this.Parent.GetEventNameFromId(method.InternalId));
                }
            }
            foreach (var dynamicMethod in GetDynamicMethods())
            {
                LayoutDefinitionEventNode node = layoutRootNode.GetLayoutDefinitionEventNode(dynamicMethod.InternalId);
                methodMap.Add(node.GetEventNameFromId("Event"), this.GetEventNameFromId(dynamicMethod.InternalId));
            }            
            return methodMap;
        }

        /// <summary>
        /// Fills both maps in a fixed order: the grid control under a grid parent, then each
        /// content child's entries, then the layout's auxiliary variables, then every other named
        /// control in the layout. The last step fills only names that are still missing, so earlier
        /// entries win. Example: an unmapped control "Button1" under a grid parent named "Grid1"
        /// maps to "Grid1_Button1"; without a grid parent the prefix is this node's internal name.
        /// </summary>
        public void GetControlsAndVariablesTransformationMap(Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            // Controls
            SDPanel dynamicLayoutform = DynamicLayout.GetKBObject(FormDesignerPart.Model) as SDPanel;
            // The as-cast yields null when the layout's root is not a LayoutDefinitionRootNode.
            LayoutDefinitionRootNode rootNode = dynamicLayoutform.Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;

            if (Parent is BaseGridNode)
            {
                // Add throws if the map already holds this key, so the callers shown pass new,
                // empty dictionaries.
                controlNameMap.Add(rootNode.GetControlNameFromId("Grid"), this.Parent.GetControlNameFromId("Grid"));
            }
            LayoutDefinitionUIElementsNode userRegionDefinitions = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();

            foreach (var child in Children.Where(n => n is IDynamicLayoutContentNode))
            {
                (child as IDynamicLayoutContentNode).AddControlsToTransformationMap(userRegionDefinitions, controlNameMap, variableNameMap);
            }
            
            // Variables
            foreach (Variable var in GetAuxiliarVariables(rootNode))
            {
                // The indexer assignment lets a variable entry overwrite one that a child already
                // added for the same name.
                variableNameMap["&" + var.Name] = '&' + this.GetVariableNameFromId(var.Name);
            }

            // UnNamedControls
            foreach (XmlNode control in GetDynamicLayoutFrom(dynamicLayoutform).SelectNodes("//*[@controlName][@controlName!=\"\"]"))
            {
                // The XPath already skips empty control names; this check keeps the mappings set
                // by the grid step or by the children.
                if (!controlNameMap.ContainsKey(control.Attributes["controlName"].Value))
                {
                    controlNameMap[control.Attributes["controlName"].Value] = (this.Parent is BaseGridNode ? this.Parent.InternalName : this.InternalName) + "_" + control.Attributes["controlName"].Value;
                }
            }
        }

        /// <summary>
        /// Changing the layout is offered only outside a grid; opening it is always offered.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            if (!(this.Parent is BaseGridNode))
            {
                yield return new CommandChangeLayout();
            }
            yield return new CommandOpenLayout();
        }

        /// <summary>
        /// No child types can be added by type; in this class, children come from the layout-sync
        /// methods.
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            return Enumerable.Empty<Type>();
        }

        /// <summary>
        /// Declares one method per event node of the layout. Each method's name pattern is built
        /// from the current control and variable maps.
        /// </summary>
        public ICollection<MethodDefAttribute> GetDynamicMethods()
        {
            ICollection<MethodDefAttribute> methodDefinitions = new BaseCollection<MethodDefAttribute>();
            var uiElementsNode = GetLayoutDefinitionUIElements();
            var rootNode = (LayoutDefinitionRootNode)uiElementsNode.FormDesignerPart.RootElement;
            KBObject layout = uiElementsNode.FormDesignerPart.KBObject;
            XmlDocument solelyGridLayout = new XmlDocument();
            var layoutElement = solelyGridLayout.CreateElement("detail");
            (layout as SDPanel).PatternPart.PanelElement.ToXml(layoutElement, SerializationFormat.AsInModel);
            solelyGridLayout.AppendChild(layoutElement);

            Dictionary<string, string> controlMap = new Dictionary<string, string>();
            Dictionary<string, string> variableMap = new Dictionary<string, string>();
            this.GetControlsAndVariablesTransformationMap(controlMap, variableMap);
            foreach (var eventNode in rootNode.GetLayoutDefinitionEventNodes())
            {
                var method = new MethodDefAttribute(eventNode.MethodName,
                    eventNode.MethodType, eventNode.MethodVisibilityTypeEnum,
                    eventNode.GetFinalGenerationEventNamePattern(controlMap,variableMap), false);
                methodDefinitions.Add(method);
            }

            return methodDefinitions;
        }

        /// <summary>
        /// Fetches the layout's user-written source for the event with this method's InternalId and
        /// rewrites its names for this node.
        /// </summary>
        public override string GetMethod(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
        {
            string eventId = method.InternalId;
            LayoutDefinitionUIElementsNode layoutNode = GetLayoutDefinitionUIElements();
            LayoutDefinitionEventNode eventDef =
                (LayoutDefinitionEventNode)(layoutNode.Parent as LayoutDefinitionRootNode)
                .GetLayoutDefinitionEventNode(eventId);
            var eventUserDefinedSource = eventDef.GetUserDefinedEventSource();
            return GetMappedSource(eventUserDefinedSource, layoutNode);            
        }

        /// <summary>
        /// Applies the same rewriting to a standard event's source; a null source is returned as
        /// null.
        /// </summary>
        public string GetStandardMethodSource(string eventId)
        {
            var layoutNode = GetLayoutDefinitionUIElements();
            LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode)layoutNode.FormDesignerPart.RootElement;
            var layoutSource = rootNode.GetStandardEventNameSourceFromId(eventId);
            return GetMappedSource(layoutSource, layoutNode);
        }

        /// <summary>
        /// Rewrites layout event code with maps rebuilt on every call, in three regex passes:
        /// controls, then variables, then Do calls. The first pass sees only words that have a
        /// non-word character on each side. The second sees "&amp;" followed by a letter and then
        /// letters, digits or underscores. The third captures a quoted name after "Do" and
        /// whitespace. Each match goes to a ControlMatchEvaluator that holds the map for that pass.
        /// </summary>
        private string GetMappedSource(string layoutSource, LayoutDefinitionUIElementsNode layoutElements)
        {
            if (layoutSource == null)
            {
                return null;
            }
            var model = layoutElements.FormDesignerPart.KBObject;
            LayoutDefinitionRootNode definitionRootNode = (LayoutDefinitionRootNode)layoutElements.FormDesignerPart.RootElement;
            GetDynamicLayoutFrom(model);
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);
            Dictionary<string, string> methodNameMap = GetMethodNameTransformationMap(definitionRootNode);

            var mixedSource = Regex.Replace(layoutSource, @"\W(\w+)\W", new MatchEvaluator(new ControlMatchEvaluator(controlNameMap).Evaluator));
            // The optional trailing non-word character is part of each match, so the evaluator
            // receives it together with the variable name.
            mixedSource = Regex.Replace(mixedSource, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new MatchEvaluator(new ControlMatchEvaluator(variableNameMap).Evaluator));
            // Because .+ is greedy and does not cross line breaks, the captured name runs to the
            // last quote on the same line.
            mixedSource = Regex.Replace(mixedSource, "Do[\\s\\t]+([\\x27\\x22].+[\\x27\\x22])", new MatchEvaluator(new ControlMatchEvaluator(methodNameMap).Evaluator));
            mixedSource = RemoveUnneededSlots(mixedSource);
            return mixedSource;
        }

        /// <summary>
        /// Returns the source unchanged.
        /// </summary>
        private string RemoveUnneededSlots(string eventSource)
        {
            return eventSource;
        }

        /// <summary>
        /// Returns null for every method, so no parameter list is produced here.
        /// </summary>
        public string GetMethodParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute methodDef)
        {
            return false;
        }

        /// <summary>
        /// Produces one internal variable definition per auxiliary layout variable, named from the
        /// node's internal name. Example: an auxiliary variable "Count" gets the pattern
        /// "{InternalName}_Count", since the doubled braces in the format string produce literal
        /// braces.
        /// </summary>
        public ICollection<VariableDefAttribute> GetDynamicVariables()
        {
            ICollection<VariableDefAttribute> variableDefinitions = new List<VariableDefAttribute>();

            KBObject layoutForm = DynamicLayout.GetKBObject(FormDesignerPart.Model);
            LayoutDefinitionRootNode layoutRootNode = (LayoutDefinitionRootNode)layoutForm.Parts.Get<FormDesignerPart>().RootElement;

            foreach (var auxVar in GetAuxiliarVariables(layoutRootNode))
            {
                variableDefinitions.Add(new VariableDefAttribute(auxVar.Name, VariableVisibilityType_Enum.Internal, string.Format("{{InternalName}}_{0}", auxVar.Name), false));
            }

            return variableDefinitions;
        }

        /// <summary>
        /// Lazy iterator, so the layout is resolved on the first enumeration. It yields each
        /// auxiliary variable cloned into varPart. When BasedOnSDT is set, it then yields a
        /// variable typed by that SDT under the "SDTVariable" id declared on the class.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            KBObject layoutForm = DynamicLayout.GetKBObject(FormDesignerPart.Model);
            LayoutDefinitionRootNode layoutRootNode = (LayoutDefinitionRootNode)layoutForm.Parts.Get<FormDesignerPart>().RootElement;

            foreach (Variable auxVar in GetAuxiliarVariables(layoutRootNode))
            {
                yield return new FormVariable(auxVar.Clone(varPart), auxVar.Name);
            }
            
            if (this.BasedOnSDT != null)
            {
                Variable sdtVariable = new Variable(varPart);
                var sdt = this.BasedOnSDT.GetKBObject(FormDesignerPart.Model) as SDT;
                // The variable's type is set through its ATTCUSTOMTYPE property, built from the
                // SDT object.
                sdtVariable.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(sdt, eDBType.INVALID_DBTYPE));
                
                yield return new FormVariable(sdtVariable, "SDTVariable");
            }
        }

        /// <summary>
        /// Resolves the final name of the "SDTVariable" declared on the class, whose pattern is
        /// "{InternalName}_SDT".
        /// </summary>
        internal string BasedOnSDTVariableName()
        {
            return (string)this.GetVariableNameFromId("SDTVariable");                
        }

        /// <summary>
        /// Only variable nodes that are not bound to a layout slot can be deleted; slot-bound
        /// children are created and removed by the layout sync.
        /// </summary>
        public bool CanDeleteChild(BaseDesignerNode child)
        {
            return child is LayoutVariableNode && string.IsNullOrEmpty((child as LayoutVariableNode).LayoutSlotName);
        }

        /// <summary>
        /// Reads the UI-element definitions of the DynamicLayout panel. Like
        /// OnDynamicLayoutChanged, it assumes DynamicLayout is set and the panel's root is a
        /// LayoutDefinitionRootNode.
        /// </summary>
        internal LayoutDefinitionUIElementsNode GetLayoutDefinitionUIElements()
        {
            return ((LayoutDefinitionRootNode)DynamicLayout.
                GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement).GetChildByType<LayoutDefinitionUIElementsNode>();
        }
    }
}
