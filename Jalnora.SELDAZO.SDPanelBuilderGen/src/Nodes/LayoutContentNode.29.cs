/*
 * Keeps a designer node's children in step with a referenced layout-definition panel and rewrites
 * that panel's layout XML, event source and variables into names scoped to this node. When the
 * DynamicLayout reference changes, OnDynamicLayoutChanged reads the panel's UI elements node, adds
 * children for missing slots, drops children whose slots are gone, and reorders them to follow the
 * layout. At generation time, GetGridLayout or GetDetailLayout pick the layout XML that best
 * matches the target platform and orientation. They then rewrite the grid, auxiliary variables and
 * each content child, and rename controls and events through maps built by
 * GetControlsAndVariablesTransformationMap. The same maps, plus a method-name map, rewrite event
 * source text in GetMethod and GetStandardMethodSource. Almost every method resolves DynamicLayout
 * again on each call, so it must be set before they run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Udm.Framework;
using LanviRa.Resources;
using GenGlob = Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// Registers the node kind "LayoutContent" with its icon and declares a protected variable with
    /// id "SDTVariable" and name pattern "{InternalName}_SDT". GetVariables yields a variable under
    /// that id when BasedOnSDT is set, and BasedOnSDTVariableName resolves its generated name.
    /// </summary>
    [NodeDefinitionAttribute("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Layout", ManagesChildrenSet = true)]
    [VariableDefAttribute("SDTVariable", VariableVisibilityType_Enum.Protected, "{InternalName}_SDT", true)]
    class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, ISDLayoutGenerator, ICanDeleteChildNode
    {

        /// <summary>
        /// Once DynamicLayout is set, the caption embeds the referenced panel's name, so a layout
        /// named Orders shows as "Content (Orders)". Without a reference it falls back to
        /// InternalName.
        /// </summary>
        public override string InternalCaption 
        {
            get 
            {
                if (DynamicLayout != null)
                    return "Content (" + DynamicLayout.GetName(this.FormDesignerPart.Model) + ")";
                return this.InternalName;
            }
        }
        #region BaseDesignerNode members

        /// <summary>
        /// Reference to the panel that defines the layout. Most methods below cast that panel's
        /// designer root to LayoutDefinitionRootNode, so the reference must point to a panel whose
        /// form designer root is of that type.
        /// </summary>
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(SDPanel), DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.ReferenceAsSpecific)]
        [ReadOnly(true)]
        public KBObjectReference DynamicLayout
        {
            get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
            set { SetPropertyValue("DynamicLayout", value); }
        }
        
        /// <summary>
        /// Only read by GetLayoutVariableSourceFromDataSource, and only when the base object is a
        /// transaction or no base object is found. IsVisibleProperty always hides it.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("")]
        [NodePropertyDefinition]
        public DynamicLayoutVariableSourceEnum DefaultSource
        {
            get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("DefaultSource"); }
            set { SetPropertyValue("DefaultSource", value); }
        }

        /// <summary>
        /// One of three alternative data sources. GetBaseKBObjectFromParent checks them in the
        /// order BaseTrn, DataProvider, BasedOnSDT, and only when the parent is not a grid.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Transaction))]
        [NodePropertyDefinition]
        public KBObjectReference BaseTrn 
        {
            get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }
            set { SetPropertyValue("BaseTrn", value); } 
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.DataProvider))]
        public KBObjectReference DataProvider
        {
            get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
            set { SetPropertyValue("DataProvider", value); }
        }

        /// <summary>
        /// Besides acting as a data source, a non-null value makes GetVariables add a variable
        /// typed on this SDT under the id "SDTVariable".
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
        [NodePropertyDefinition]
        public KBObjectReference BasedOnSDT
        {
            get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
            set { SetPropertyValue("BasedOnSDT", value); }
        }

        /// <summary>
        /// Under a LayoutGridNode parent the three data-source properties are hidden, because the
        /// base object then comes from the grid. DefaultSource is hidden in every case, and any
        /// other property name is shown.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "DataProvider":
                case "BaseTrn":
                case "BasedOnSDT":
                    return !(this.Parent is LayoutGridNode);
                case "DefaultSource":
                    return false;
                default:
                    return true;
            }
        }
        
        /// <summary>
        /// Resolves DynamicLayout directly, so a null reference fails here. Every slot update reads
        /// the same layoutElements. Reordering comes last so that children created by the updates
        /// are placed too.
        /// </summary>
        public void OnDynamicLayoutChanged()
        {
            KBObject layout = DynamicLayout.GetKBObject(FormDesignerPart.Model);
            LayoutDefinitionRootNode layoutDefinitionRootNode = (LayoutDefinitionRootNode)layout.Parts.Get<FormDesignerPart>().RootElement;
            LayoutDefinitionUIElementsNode layoutElements = layoutDefinitionRootNode.GetChildByType<LayoutDefinitionUIElementsNode>();

            UpdateVariableSlotsInLayout(layoutElements);
            UpdateActionSlotsInLayout(layoutElements);
            UpdateTextblockSlotsInLayout(layoutElements);
            UpdateAttributesSectionsInLayout(layoutElements);
            UpdateActionsSectionsInLayout(layoutElements);

            ReorderContentNodes(layoutElements);
        }

        /// <summary>
        /// Children that are not IDynamicLayoutContentNode are never removed. After the re-add they
        /// therefore sit ahead of all layout-bound children. Example: children [P (plain), A (slot
        /// s2), B (slot s1), C (no slot)] with layout order s1, s2 become [P, B, A, C]. A child
        /// whose slot name is set but matches no layout element is removed and not added back.
        /// </summary>
        private void ReorderContentNodes(LayoutDefinitionUIElementsNode layoutElements)
        {
            List<BaseDesignerNode> return2bottomNodes = new List<BaseDesignerNode>();

            // Every layout-bound child is pulled out and then re-added in the order of the
            // layout's slot definitions. A slot with no matching child is skipped; children
            // without a slot name are re-added at the end.
            using(IEnumerator<BaseDesignerNode> enumer = this.Children.Where(n => n is IDynamicLayoutContentNode).GetEnumerator())
            {
                while (enumer.MoveNext())
                {
                    BaseDesignerNode content = enumer.Current;
                    return2bottomNodes.Add(content);
                }
            }

            this.Children.RemoveAll(return2bottomNodes);
            IEnumerator<BaseDesignerNode> enumerator = null;
            try
            {
                enumerator = layoutElements.Children.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    var layoutDefinitionNode = enumerator.Current;
                    // FirstOrDefault takes the first child claiming a slot. A second child with
                    // the same slot name is not re-added.
                    BaseDesignerNode slotNode = return2bottomNodes.FirstOrDefault(n => (n as IDynamicLayoutContentNode).LayoutSlotName == layoutDefinitionNode.InternalName);
                    if (slotNode != null)
                        this.Children.Add(slotNode);
                }
            }
            finally
            {
                if (enumerator != null)
                    enumerator.Dispose();
            }

            // The cast cannot give null here, because the list holds only nodes that passed the
            // same type test above.
            foreach (BaseDesignerNode userNode in return2bottomNodes.Where(n => String.IsNullOrEmpty((n as IDynamicLayoutContentNode).LayoutSlotName)))
                this.Children.Add(userNode);
        }

        /// <summary>
        /// When there is no base object, or it yields no candidate attributes, nothing changes. In
        /// that case even variable nodes whose slots have vanished are kept, because the removal
        /// step only runs inside this branch.
        /// </summary>
        private void UpdateVariableSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            var baseKBObject = GetBaseKBObjectFromParent();
            if (baseKBObject != null)
            {
                List<AbstractAttribute> candidateAttributes = ObjectStructureHelper.GetStructureInference(baseKBObject).GetCandidateAttributes();
                if (candidateAttributes != null && candidateAttributes.Count > 0)
                {
                    AbstractAttribute pkAtt, datt, iatt;
                    // The primary key, description and image attributes picked here are handed to
                    // every new variable node for property inference.
                    GetSignificantAttributes(candidateAttributes, out pkAtt, out datt, out iatt);

                    UpdateVariableContents(candidateAttributes, layoutElements, pkAtt, datt, iatt);
                    // Removal runs after the additions. Every node created above carries a slot
                    // name taken from a current definition, so none of them is removed again.
                    RemoveInvalidVariableNodes(layoutElements);
                }
            }
        }

        /// <summary>
        /// Runs two passes. First, a LayoutActionNode is created for each action definition that no
        /// existing action child claims by slot name. Then action children whose slot name matches
        /// no action definition are removed. Unlike RemoveInvalidVariableNodes, there is no
        /// exemption for an empty slot name here.
        /// </summary>
        private void UpdateActionSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            using (IEnumerator<LayoutDefinitionActionNode> enumer = layoutElements.GetChildrenByType<LayoutDefinitionActionNode>().GetEnumerator())
            {
                while (enumer.MoveNext())
                {
                    var actionDefinition = enumer.Current;
                    // All returns true on an empty sequence, so on a node with no children every
                    // definition gets a new action node.
                    if (this.Children.All(tv => !(tv is LayoutActionNode) || ((tv as LayoutActionNode).LayoutSlotName != actionDefinition.InternalName)))
                    {
                        LayoutActionNode actionNode = new LayoutActionNode(this, (FormDesignerPart)this.FormDesignerPart);
                        actionNode.LayoutSlotName = actionDefinition.InternalName;
                        // The slot name is assigned before InferPropertiesFromLayout is called
                        // with the matching definition.
                        actionNode.InferPropertiesFromLayout(actionDefinition);
                        this.AddNewChild(actionNode);

                    }
                }
            }

            List<BaseDesignerNode> return2bottomNodes = new List<BaseDesignerNode>();

            using (IEnumerator<LayoutActionNode> enumer = this.GetChildrenByType<LayoutActionNode>().GetEnumerator())
            {
                while (enumer.MoveNext())
                {
                    var @var = enumer.Current;
                    // The definitions query is rebuilt for each child. A count of zero means that
                    // no action definition uses this child's slot name.
                    var actionDefinitions = layoutElements.Children.Where(v => v is LayoutDefinitionActionNode).Select(v => v as LayoutDefinitionActionNode);
                    if (actionDefinitions.Count(a => a.InternalName == @var.LayoutSlotName) == 0)
                        return2bottomNodes.Add(@var);
                }
            }

            // Stale children are collected first and removed afterwards, so the children
            // collection is not changed while it is being enumerated.
            this.Children.RemoveAll(return2bottomNodes);
        }

        /// <summary>
        /// Follows the same add-then-remove pattern as the action slots. New textblocks also take
        /// the slot name as CandidateInternalName, so each is named after its slot.
        /// </summary>
        private void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            using (IEnumerator<LayoutDefinitionTextblockNode> enumer = layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>().GetEnumerator())
            {
                while (enumer.MoveNext())
                {
                    var actionDefinition = enumer.Current;
                    if (this.Children.All(layoutNode => !(layoutNode is TextBlockNode) || (((TextBlockNode)layoutNode).LayoutSlotName != actionDefinition.InternalName)))
                    {
                        TextBlockNode actionNode = new TextBlockNode(this, (FormDesignerPart)this.FormDesignerPart);
                        actionNode.LayoutSlotName = actionDefinition.InternalName;
                        actionNode.CandidateInternalName = actionDefinition.InternalName;
                        this.AddNewChild(actionNode);

                    }
                }
            }

            List<BaseDesignerNode> return2bottomNodes = new List<BaseDesignerNode>();

            using (IEnumerator<TextBlockNode> enumer = this.GetChildrenByType<TextBlockNode>().GetEnumerator())
            {
                while (enumer.MoveNext())
                {
                    var @var = enumer.Current;
                    var actionDefinitions = layoutElements.Children.Where(v => v is LayoutDefinitionTextblockNode).Select(v => v as LayoutDefinitionTextblockNode);
                    if (actionDefinitions.Count(a => a.InternalName == @var.LayoutSlotName) == 0)
                        return2bottomNodes.Add(@var);
                }
            }

            this.Children.RemoveAll(return2bottomNodes);
        }

        /// <summary>
        /// Each call creates one new AttributesNode per attributes definition in the layout and
        /// fills it with one child per attribute chosen by ExtractAttributesToInclude. The kind of
        /// child depends on the variable source. With no base object, nothing is added.
        /// </summary>
        private void UpdateAttributesSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            var baseKBObject = GetBaseKBObjectFromParent();
            if (baseKBObject != null)
            {
                List<AbstractAttribute> candidateAttributes = ObjectStructureHelper.GetStructureInference(baseKBObject).GetCandidateAttributes();

                using (IEnumerator<LayoutDefinitionAttributesNode> enumer = layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>().GetEnumerator())
                {
                    while (enumer.MoveNext())
                    {
                        var attsNodes = enumer.Current;

                        AttributesNode attsNode = new AttributesNode(this, (FormDesignerPart)this.FormDesignerPart);
                        attsNode.CandidateInternalName = attsNodes.InternalName;
                        attsNode.LayoutSlotName = attsNodes.InternalName;
                        
                        // The section is attached to this node before its children are built, and
                        // each child is constructed with attsNode as its parent.
                        this.AddNewChild(attsNode);

                        using (IEnumerator<AbstractAttribute> i = ExtractAttributesToInclude(candidateAttributes, attsNodes).GetEnumerator())
                        {
                            while (i.MoveNext())
                            {
                                var current = i.Current;

                                VariableNode varNode;
                                AttributeNode attNode;
                                SDTVariableNode sdtAttVarNode;
                                // The source is resolved again for each attribute. This goes
                                // through GetSelectedSource, which throws for an unsupported base
                                // object.
                                DynamicLayoutVariableSourceEnum valueSource = this.GetLayoutVariableSourceFromDataSource();
                                switch (valueSource)
                                {
                                    // Variable gives a VariableNode based on the attribute's key.
                                    // SDT gives an SDTVariableNode bound by field name. Attribute
                                    // gives an AttributeNode referencing the attribute. Any other
                                    // enum value adds nothing for that attribute.
                                    case DynamicLayoutVariableSourceEnum.Variable:
                                        varNode = new VariableNode(attsNode, (FormDesignerPart)this.FormDesignerPart);
                                        varNode.CandidateInternalName = current.CandidateInternalName;
                                        varNode.BasedOn = new BasedOnReference(current.BasedOn.ObjKey);
                                        varNode.Visible = current.VisibleDefault;
                                        attsNode.AddNewChild(varNode);
                                        break;
                                    case DynamicLayoutVariableSourceEnum.SDT:
                                        sdtAttVarNode = new SDTVariableNode(attsNode, (FormDesignerPart)this.FormDesignerPart);
                                        sdtAttVarNode.CandidateInternalName = current.CandidateInternalName;
                                        sdtAttVarNode.Field = current.Name;
                                        sdtAttVarNode.Visible = current.VisibleDefault;
                                        attsNode.AddNewChild(sdtAttVarNode);
                                        break;
                                    case DynamicLayoutVariableSourceEnum.Attribute:
                                        attNode = new AttributeNode(attsNode, (FormDesignerPart)this.FormDesignerPart);
                                        attNode.CandidateInternalName = current.CandidateInternalName;
                                        attNode.Attribute = new KBObjectReference(current.BasedOn.ObjKey);
                                        attNode.Visible = current.VisibleDefault;
                                        attsNode.AddNewChild(attNode);
                                        break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds one empty ActionsNode per actions definition on every call, named and slotted after
        /// the definition.
        /// </summary>
        private void UpdateActionsSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            using (IEnumerator<LayoutDefinitionActionsNode> enumer = layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>().GetEnumerator())
            {
                while (enumer.MoveNext())
                {
                    var actionDef = enumer.Current;
                    ActionsNode actionsNode = new ActionsNode(this, (FormDesignerPart)this.FormDesignerPart);
                    actionsNode.CandidateInternalName = actionDef.InternalName;
                    actionsNode.LayoutSlotName = actionDef.InternalName;
                    this.AddNewChild(actionsNode);
                }
            }
        }

        /// <summary>
        /// All returns the candidate list itself. Unused filters out attributes whose key is
        /// already bound by a direct LayoutVariableNode child, either through Attribute or through
        /// an attribute-typed BasedOn. Any other setting yields nothing. Example: candidates A, B,
        /// C with a variable child bound to B give A and C.
        /// </summary>
        private IEnumerable<AbstractAttribute> ExtractAttributesToInclude(List<AbstractAttribute> candidateAtts, LayoutDefinitionAttributesNode attsNodes)
        {
            switch (attsNodes.AttributeImportInference)
            {
                case AttributeImportInferenceEnum.All:
                    return candidateAtts;
                case AttributeImportInferenceEnum.Unused:
                    BaseCollection<EntityKey> usedAttsKeys = new BaseCollection<EntityKey>();

                    // Only direct LayoutVariableNode children of this node are inspected. Nodes
                    // inside attribute sections are not counted as used.
                    foreach (LayoutVariableNode child in this.GetChildrenByType<LayoutVariableNode>())
                    {
                        if (child.Attribute != null)
                            usedAttsKeys.Add(child.Attribute.EntityKey);

                        if ((child.BasedOn != null) && (child.BasedOn.BasedOn == BasedOnType.Attribute))
                            usedAttsKeys.Add(child.BasedOn.ObjKey);
                    }

                    // The key set is filled eagerly, but the Where is lazy and is evaluated when
                    // the caller enumerates it.
                    return candidateAtts.Where(att => !usedAttsKeys.Contains(att.BasedOn.ObjKey));
                default:
                    return Enumerable.Empty<AbstractAttribute>();
            }
        }

        /// <summary>
        /// Under a BaseGridNode parent, the grid's BaseTrn, DataProvider and GridSDT are tried in
        /// that order, and this node's own three properties are ignored even if set. Example: a
        /// grid with only a DataProvider, under which this node has BaseTrn set, yields the grid's
        /// data provider. Returns null when no applicable reference is set.
        /// </summary>
        public KBObject GetBaseKBObjectFromParent()
        {
            BaseGridNode grid = this.Parent as BaseGridNode;

            if (grid != null)
            {
                if (grid.BaseTrn != null)
                    return (KBObject)grid.BaseTrn.GetKBObject(FormDesignerPart.Model);
                else if (grid.DataProvider != null)
                    return (KBObject)grid.DataProvider.GetKBObject(FormDesignerPart.Model);
                else if (grid.GridSDT != null)
                    return (KBObject)grid.GridSDT.GetKBObject(FormDesignerPart.Model);
            }
            else if (BaseTrn != null)
                return (KBObject)BaseTrn.GetKBObject(FormDesignerPart.Model);
            else if (DataProvider != null)
                return (KBObject)DataProvider.GetKBObject(FormDesignerPart.Model);
            else if (BasedOnSDT != null)
                return (KBObject)BasedOnSDT.GetKBObject(FormDesignerPart.Model);
            return null;
        }

        /// <summary>
        /// Maps the base object's type to a data-source kind. No base object counts as Transaction,
        /// and a Procedure maps to Pattern. Any other object type throws SDPanelDesignerException
        /// with the object's name, which aborts any update that asks for the variable source.
        /// </summary>
        private Datasource_Enum GetSelectedSource()
        {
            KBObject baseKBObject = GetBaseKBObjectFromParent();
            if (baseKBObject == null)
                return Datasource_Enum.Transaction;
            if (baseKBObject is Transaction)
                return Datasource_Enum.Transaction;
            if (baseKBObject is Jalnora.Genexus.Common.Objects.DataProvider)
                return Datasource_Enum.DataProvider;
            if (baseKBObject is Procedure)
                return Datasource_Enum.Pattern;
            if (baseKBObject is SDT)
                return Datasource_Enum.SDT;

            throw new SDPanelDesignerException(String.Format(Messages.ObjectIsNotValidSourceForLayoutBasedRegion, baseKBObject.Name));
        }

        /// <summary>
        /// Only direct LayoutVariableNode children are checked against the layout's variable
        /// definitions.
        /// </summary>
        private void RemoveInvalidVariableNodes(LayoutDefinitionUIElementsNode layoutElements)
        {
            List<BaseDesignerNode> return2bottomNodes = new List<BaseDesignerNode>();

            using(IEnumerator<LayoutVariableNode> enumer = this.GetChildrenByType<LayoutVariableNode>().GetEnumerator())
            {
                while (enumer.MoveNext())
                {
                    LayoutVariableNode var = enumer.Current;
                    var varDefs = layoutElements.Children.Where(v => v is LayoutDefinitionVariableNode).Select(v => v as LayoutDefinitionVariableNode);
                    // Variables whose slot is gone from the layout are dropped. User-added
                    // variables have no slot name, so they are kept.
                    if (!String.IsNullOrEmpty(var.LayoutSlotName) && varDefs.Count(varDef => varDef.InternalName == var.LayoutSlotName) == 0)
                        return2bottomNodes.Add(var);
                }
            }

            this.Children.RemoveAll(return2bottomNodes);
        }

        /// <summary>
        /// Existing variable children keep their properties. Only definitions without a
        /// LayoutVariableNode already claiming their slot get a new node, whose Source is set from
        /// the current data source before properties are inferred.
        /// </summary>
        private void UpdateVariableContents(List<AbstractAttribute> candidateAttributes, LayoutDefinitionUIElementsNode layoutElements, AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt)
        {
            using(IEnumerator<LayoutDefinitionVariableNode> enumer = layoutElements.GetChildrenByType<LayoutDefinitionVariableNode>().GetEnumerator())
            {
                while (enumer.MoveNext())
                {
                    LayoutDefinitionVariableNode varDefinition = enumer.Current;

                    if (this.Children.All(tv => !(tv is LayoutVariableNode) || ((tv as LayoutVariableNode).LayoutSlotName != varDefinition.InternalName)))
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

        /// <summary>
        /// Transaction, which also covers the case where no base object is found, uses
        /// DefaultSource. Data providers and procedures force Variable, and SDTs force SDT. The
        /// initial assignment covers any enum value not listed.
        /// </summary>
        private DynamicLayoutVariableSourceEnum GetLayoutVariableSourceFromDataSource()
        {
            DynamicLayoutVariableSourceEnum sourceType = DefaultSource;
            
            Datasource_Enum selectedSourceType = this.GetSelectedSource();
            switch (selectedSourceType)
            {
                case Datasource_Enum.Transaction:
                    sourceType = DefaultSource;
                    break;
                case Datasource_Enum.DataProvider:
                case Datasource_Enum.Pattern:
                    sourceType = DynamicLayoutVariableSourceEnum.Variable;
                    break;
                case Datasource_Enum.SDT:
                    sourceType = DynamicLayoutVariableSourceEnum.SDT;
                    break;
            }
            return sourceType;
        }

        /// <summary>
        /// A primary key is returned only when exactly one candidate is marked as key, so a
        /// composite key of K1 and K2 gives null. For description and image the last marked
        /// attribute wins: with D1 then D2 marked as description, datt is D2.
        /// </summary>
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
        /// Works on the XML of a freshly serialized document from GetDynamicLayoutFrom, so the
        /// edits change only the returned string, not the referenced panel.
        /// </summary>
        internal string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
        {
            KBObject dynamicLayout = this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model);
            LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode)dynamicLayout.Parts.Get<FormDesignerPart>().RootElement;
            XmlNode node = GetDynamicLayoutFormUserRegionRoot(dynamicLayout, rootNode, layoutRoot);
            ApplyGridTransformations(node, rootNode, layoutRoot, s);

            return node.OuterXml;
        }

        /// <summary>
        /// Builds the control and variable maps, finds the grid element through the layout root's
        /// XPath, and throws with the layout and grid names if it is missing. It then rewrites the
        /// grid element, auxiliary variables and content children, and renames controls and events
        /// last. The parent is expected to be a BaseGridNode.
        /// </summary>
        public void ApplyGridTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, LayoutSize s)
        {
            LayoutDefinitionUIElementsNode layoutNode = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
            List<XmlNode> modifiedNodes = new List<XmlNode>();

            Dictionary<string, string> controlNameMap = new Dictionary<string,string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string,string>();

            GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);

            XmlNode gridNode = node.SelectSingleNode(rootNode.GridXpathSearchExpression);

            if (gridNode == null)
                throw new SDPanelDesignerException(String.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, this.DynamicLayout.GetName(this.FormDesignerPart.Model), rootNode.GetControlNameFromId("Grid")));

            BaseGridNode grid = this.Parent as BaseGridNode;

            // The grid element takes the parent grid's control name directly. The map also holds
            // this pairing, so later renaming by map treats the grid the same way.
            gridNode.Attributes["controlName"].Value = grid.GetControlNameFromId("Grid");

            //Grid transformators
            if (grid.ShouldGenerateDefaultAction())
                SDLayoutHelper.SetProperty(gridNode, "defaultAction", grid.GetEventNameFromId("DefaultAction"));

            if (grid.GridType == GridType_Enum.SDTGrid)
                SDLayoutHelper.SetProperty(gridNode, "collection", grid.GetSDTCollection());

            // Variable names inside this attribute's text are rewritten with the same mapping used
            // for variables elsewhere, applied as plain substring replacements.
            if (gridNode.Attributes[@"PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
            {
                string pePropertyValue = (string)gridNode.Attributes[@"PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
                foreach (var kvp in variableNameMap)
                {
                    pePropertyValue = pePropertyValue.Replace(kvp.Key, kvp.Value);
                    // The same value is replaced a second time in its escaped form, with "&"
                    // written as "&amp;", so the mapping also hits variable names that appear
                    // escaped inside the custom property text.
                    pePropertyValue = pePropertyValue.Replace(kvp.Key.Replace("&", "&amp;"), kvp.Value.Replace("&", "&amp;"));
                }
                gridNode.Attributes[@"PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value = pePropertyValue;
            }

            // The modified-node list starts with the grid element and is passed on to the
            // auxiliary-variable and children steps.
            modifiedNodes.Add(gridNode);

            ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes, layoutRoot, s);

            ApplyChildrenTransformations(node, rootNode, layoutNode, modifiedNodes, layoutRoot, s);

            // Renaming of control names and events runs last, after aux variables and content
            // children have made their changes.
            AddNamespaceToControlNamesAndEvents(node, rootNode, controlNameMap, variableNameMap);
        }

        /// <summary>
        /// Like GetGridLayout, but no grid element is required, so the parent need not be a grid.
        /// </summary>
        internal string GetDetailLayout(LayoutSize s, XmlNode layoutRoot)
        {
            KBObject dynamicLayout = this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model);
            LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode)dynamicLayout.Parts.Get<FormDesignerPart>().RootElement;
            XmlNode detailLayoutRoot = GetDynamicLayoutFormUserRegionRoot(dynamicLayout, rootNode, layoutRoot);
            ApplyDetailTransformations(detailLayoutRoot, rootNode, layoutRoot, s);

            return detailLayoutRoot.OuterXml;
        }

        /// <summary>
        /// The same steps as ApplyGridTransformations minus all grid-specific work. The
        /// modified-node list starts empty.
        /// </summary>
        public void ApplyDetailTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, LayoutSize s)
        {
            Dictionary<string, string> controlNameMap = new Dictionary<string,string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string,string>();

            GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);

            LayoutDefinitionUIElementsNode layoutNode = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
            List<System.Xml.XmlNode> modifiedNodes = new List<XmlNode>();

            ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes, layoutRoot, s);

            ApplyChildrenTransformations(node, rootNode, layoutNode, modifiedNodes, layoutRoot, s);
            AddNamespaceToControlNamesAndEvents(node, rootNode, controlNameMap, variableNameMap);
        }

        /// <summary>
        /// Each map entry renames every element whose controlName equals the key. Because the XPath
        /// starts with "//", the search covers the whole owner document, not just the subtree under
        /// node. Each layout event definition's click-event name is then replaced by this node's
        /// event name for the definition's MethodName.
        /// </summary>
        private void AddNamespaceToControlNamesAndEvents(XmlNode node, LayoutDefinitionRootNode rootNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            foreach (KeyValuePair<string, string> kvp in controlNameMap)
            {
                foreach (XmlNode modifiedNode in node.SelectNodes(String.Format("//*[@controlName=\"{0}\"]", kvp.Key)))
                    SDLayoutHelper.SetProperty(modifiedNode, "controlName", kvp.Value);
            }

            foreach (LayoutDefinitionEventNode eNode in rootNode.GetLayoutDefinitionEventNodes())
            {
                foreach (XmlNode modifiedNode in node.SelectNodes(String.Format("//*[@onClickEvent=\"{0}\"]", eNode.GetLayoutEventName())))
                    SDLayoutHelper.SetProperty(modifiedNode, "onClickEvent", this.GetEventNameFromId(eNode.MethodName));
            }
        }

        /// <summary>
        /// Searches relative to node with ".//". Each data element whose attribute is an aux
        /// variable reference gets the namespaced name: "&amp;Total" becomes "&amp;" followed by
        /// GetVariableNameFromId("Total").
        /// </summary>
        private void ApplyAuxiliarVariableTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
        {
            foreach (Variable v in GetAuxiliarVariables(rootNode))
            {
                foreach (XmlNode varNode in node.SelectNodes(String.Format(".//data[@attribute=\"&{0}\"]", v.Name)))
                {
                    // AUX VARS ARE NO LONGER GENERATED WITHOUT THE NAMESPACE SUFFIX
                    varNode.Attributes["attribute"].Value = "&" + this.GetVariableNameFromId(v.Name);

                    modifiedNodes.Add(varNode);
                }
            }
        }

        /// <summary>
        /// Each layout-bound child applies its own changes in child order, which
        /// ReorderContentNodes aligns with the layout's slot order.
        /// </summary>
        private void ApplyChildrenTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, LayoutDefinitionUIElementsNode layoutNode, List<System.Xml.XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
        {
            foreach (IDynamicLayoutContentNode child in this.Children.Where(n => n is IDynamicLayoutContentNode))
            {
                child.ApplyTransformation(node, layoutNode, modifiedNodes, layoutRoot, s);
            }
        }

        /// <summary>
        /// This generator entry point always produces the detail form through GetDetailLayout.
        /// </summary>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            return GetDetailLayout(s, layoutRoot);
        }

        /// <summary>
        /// Combines two sources of entries. Methods declared on the layout root whose InternalId
        /// also exists on this node's parent map the layout's event name to the parent's event
        /// name. Each dynamic method maps its event node's "Event" name to this node's event name.
        /// Dictionary.Add throws on a duplicate key.
        /// </summary>
        public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutRootNode)
        {
            Dictionary<string, string> methodNameMap = new Dictionary<string,string>();

            IDictionary<string, MethodDefAttribute> mdependingNodeDictionary = this.Parent.GetMethodDefinitionDictionary();

            foreach (MethodDefAttribute mdef in ((BaseDesignerNode)layoutRootNode).GetMethodDefinitionDictionary().Values)
            {
                if (mdependingNodeDictionary.ContainsKey(mdef.InternalId))
                    methodNameMap.Add(((BaseDesignerNode)layoutRootNode).GetEventNameFromId(mdef.InternalId), this.Parent.GetEventNameFromId(mdef.InternalId));
            }

            // GetDynamicMethods rebuilds the control and variable maps itself, so this loop
            // repeats that work.
            foreach (MethodDefAttribute mdef in GetDynamicMethods())
            {
                LayoutDefinitionEventNode eNode = layoutRootNode.GetLayoutDefinitionEventNode(mdef.InternalId);
                methodNameMap.Add(eNode.GetEventNameFromId("Event"), this.GetEventNameFromId(mdef.InternalId));
            }

            return methodNameMap;
        }

        /// <summary>
        /// Fills the caller's dictionaries in a fixed order: the grid name first, then entries from
        /// each content child, then aux variables, and finally a parent-prefixed default for any
        /// remaining control. The cast to SDPanel throws if the layout is another object type.
        /// </summary>
        public void GetControlsAndVariablesTransformationMap(Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            //Adds main grid control name transformations
            SDPanel layout = (SDPanel)this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model);
            LayoutDefinitionRootNode layoutDefinitionNode = (LayoutDefinitionRootNode)((BaseDesignerNode)layout.Parts.Get<FormDesignerPart>().RootElement);
            if (this.Parent is BaseGridNode)
            {
                // Uses Add, so the maps passed in must not already hold the layout's grid name.
                // Because this entry comes first, the fallback loop at the end leaves it
                // unchanged.
                controlNameMap.Add(layoutDefinitionNode.GetControlNameFromId("Grid"), this.Parent.GetControlNameFromId("Grid"));
            }
            LayoutDefinitionUIElementsNode layoutElements = layoutDefinitionNode.GetChildByType<LayoutDefinitionUIElementsNode>();

            foreach (IDynamicLayoutContentNode child in this.Children.Where(n => n is IDynamicLayoutContentNode))
            {
                child.AddControlsToTransformationMap(layoutElements, controlNameMap, variableNameMap);
            }

            //Adds variable name transforamtions between dynamic layout and base dynamic layout
            foreach (Variable v in LayoutContentNode.GetAuxiliarVariables(layoutDefinitionNode))
            {
                // AUX VARS ARE NO LONGER GENERATED WITHOUT THE NAMESPACE SUFFIX
                variableNameMap["&" + v.Name] = "&" + GetVariableNameFromId(v.Name);
            }

            //Adds naming transformations for every control encountered in the dynamic layoutm, even if there are no placeholders
            var dynamicLayoutXml = GetDynamicLayoutFrom (layout);
            // Only non-empty controlName attributes are selected. Names already mapped keep their
            // mapping, and the rest get the parent's InternalName as a prefix: with parent
            // "Grid1", control "Btn" maps to "Grid1_Btn".
            foreach (XmlNode controlNameAttribute in dynamicLayoutXml.SelectNodes("//*[@controlName][@controlName!=\"\"]"))
            {
                if (!controlNameMap.ContainsKey(controlNameAttribute.Attributes["controlName"].Value))
                    controlNameMap[controlNameAttribute.Attributes["controlName"].Value] = this.Parent.InternalName + "_" + controlNameAttribute.Attributes["controlName"].Value;
            }
        }

        /// <summary>
        /// Changing the layout is offered only outside a grid. Opening the layout is always
        /// offered.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            if (!(this.Parent is BaseGridNode))
            {
                yield return new CommandChangeLayout();
            }
            yield return new CommandOpenLayout();
        }

        #endregion

        /// <summary>
        /// Declares no supported child types. The slot-update methods in this class create the
        /// children directly.
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            return Enumerable.Empty<Type>();
        }

        /// <summary>
        /// Returns one method definition per layout event node, in the order
        /// GetLayoutDefinitionEventNodes returns them. Each definition's name pattern comes from
        /// the event's final generation pattern after the control and variable maps are applied.
        /// </summary>
        public ICollection<MethodDefAttribute> GetDynamicMethods()
        {
            ICollection<MethodDefAttribute> methodNames = new BaseCollection<MethodDefAttribute>();

            LayoutDefinitionUIElementsNode layoutElements = this.GetLayoutDefinitionUIElements();
            LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode)layoutElements.FormDesignerPart.RootElement;

            var layout = layoutElements.FormDesignerPart.KBObject;
            XmlDocument layoutXml = new XmlDocument();

            XmlElement layoutRoot = layoutXml.CreateElement("detail");
            (layout as SDPanel).PatternPart.PanelElement.ToXml(layoutRoot, Packages.Patterns.Objects.SerializationFormat.Internal);
            layoutXml.AppendChild(layoutRoot);

            var controlNameTransformations = new Dictionary<string, string>();
            var variableNameTransformations = new Dictionary<string, string>();
            // The maps are built from this node's current children, so a method pattern depends on
            // the slots those children fill.
            GetControlsAndVariablesTransformationMap(controlNameTransformations, variableNameTransformations);
            foreach (var eventDef in rootNode.GetLayoutDefinitionEventNodes())
            {
                MethodDefAttribute methodDef = new MethodDefAttribute(
                    eventDef.MethodName,
                    eventDef.MethodType,
                    eventDef.MethodVisibilityTypeEnum,
                    eventDef.GetFinalGenerationEventNamePattern(controlNameTransformations, variableNameTransformations),
                    false);
                methodNames.Add(methodDef);
            }

            return methodNames;
        }

        /// <summary>
        /// Looks up the layout event definition by the method's InternalId and maps its
        /// user-defined source to this node's names.
        /// </summary>
        public override string GetMethod(MethodDefAttribute method)
        {
            LayoutDefinitionEventNode node = null;

            LayoutDefinitionUIElementsNode layoutNode = GetLayoutDefinitionUIElements();
            string methodId = method.InternalId;
            node = (LayoutDefinitionEventNode)((LayoutDefinitionRootNode)layoutNode.Parent).GetLayoutDefinitionEventNode(methodId);
            return GetMappedSource(node.GetUserDefinedEventSource(), layoutNode);
        }

        

        /// <summary>
        /// Fetches the layout's standard event source for the id. A null source comes back as null
        /// from GetMappedSource.
        /// </summary>
        public string GetStandardMethodSource(string eventId)
        {
            var layoutElements = GetLayoutDefinitionUIElements();
            var rootNode = (LayoutDefinitionRootNode)layoutElements.FormDesignerPart.RootElement;
            return GetMappedSource(rootNode.GetStandardEventNameSourceFromId(eventId), layoutElements);
        }

        /// <summary>
        /// Builds the control and variable maps and the method-name map, then runs three regex
        /// passes over the layout source. A null source returns null before any map is built.
        /// </summary>
        private string GetMappedSource(string layoutSource, LayoutDefinitionUIElementsNode layoutElements)
        {
            if (layoutSource == null)
                return null;

            KBObject layoutDefinitionObject = layoutElements.FormDesignerPart.KBObject;
            LayoutDefinitionRootNode layoutDefinitionRoot = (LayoutDefinitionRootNode)layoutElements.FormDesignerPart.RootElement;
            GetDynamicLayoutFrom(layoutDefinitionObject);

            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameReplacements = new Dictionary<string, string>();

            GetControlsAndVariablesTransformationMap(controlNameMap, variableNameReplacements);
            Dictionary<string, string> actionMap = GetMethodNameTransformationMap(layoutDefinitionRoot);

            //We apply the control name transforamtions, so the user can refer to actions and methods directly via their wppically names
            string transformedEvent = Regex.Replace(layoutSource, @"\W(\w+)\W", new ControlMatchEvaluator(controlNameMap).Evaluator);
            // Matches "&", a letter, then letters, digits or underscores, optionally followed by
            // one non-word character. The evaluator uses the variable-name map.
            transformedEvent = Regex.Replace(transformedEvent, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new ControlMatchEvaluator(variableNameReplacements).Evaluator);
            // Matches "Do", whitespace, then text from a single or double quote up to the last
            // quote on the line, because ".+" is greedy. The evaluator uses the method-name map.
            transformedEvent = Regex.Replace(transformedEvent, @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new ControlMatchEvaluator(actionMap).Evaluator);

            transformedEvent = RemoveUnneededSlots(transformedEvent);
            return transformedEvent;
        }

        private string RemoveUnneededSlots (string eventSource)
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

        /// <summary>
        /// Produces one protected variable definition per aux variable of the layout. The doubled
        /// braces are String.Format escapes, so an aux variable "Total" gets the pattern
        /// "{InternalName}_Total".
        /// </summary>
        public ICollection<VariableDefAttribute> GetDynamicVariables()
        {
            ICollection<VariableDefAttribute> varList = new List<VariableDefAttribute>();
            KBObject dynamicLayout = this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model);
            var variableDefinitions = LayoutContentNode.GetAuxiliarVariables((LayoutDefinitionRootNode)dynamicLayout.Parts.Get<FormDesignerPart>().RootElement);
            foreach (Variable v in variableDefinitions)
            {
                // AUX VARS ARE NO LONGER GENERATED WITHOUT THE NAMESPACE SUFFIX
                varList.Add(new VariableDefAttribute(v.Name, VariableVisibilityType_Enum.Protected, String.Format("{{InternalName}}_{0}", v.Name), false));
            }
            return varList;
        }

        /// <summary>
        /// An iterator, so nothing runs until the result is enumerated. Each aux variable of the
        /// layout panel is cloned into varPart under its own name. A typed SDT variable is then
        /// added when BasedOnSDT is set.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            KBObject dynamicLayout = this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model);
            var variableDefinitions = LayoutContentNode.GetAuxiliarVariables((LayoutDefinitionRootNode)dynamicLayout.Parts.Get<FormDesignerPart>().RootElement);
            foreach (Variable definitionVariable in variableDefinitions)
            {
                // AUX VARS ARE NO LONGER GENERATED WITHOUT THE NAMESPACE SUFFIX
                yield return new FormVariable(definitionVariable.Clone(varPart), definitionVariable.Name);
            }

            if (this.BasedOnSDT != null)
            {
                GenGlob.Objects.SDT sdtObject = this.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model) as GenGlob.Objects.SDT;                    
                Variable var = new Variable(varPart);
                // The variable's type is set to the referenced SDT through ATTCUSTOMTYPE. The id
                // "SDTVariable" matches the class-level variable declaration.
                var.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(sdtObject, eDBType.GX_SDT));
                yield return new FormVariable(var, "SDTVariable");
            }
        }

        /// <summary>
        /// Resolves the generated name of the "SDTVariable" declaration, which follows the
        /// "{InternalName}_SDT" pattern.
        /// </summary>
        internal string BasedOnSDTVariableName()
        {
            return GetVariableNameFromId("SDTVariable");
        }

        /// <summary>
        /// Only user-added variable nodes, which carry no slot name, may be deleted. Every other
        /// child, including layout-bound variables, returns false.
        /// </summary>
        public bool CanDeleteChild(BaseDesignerNode child)
        {
            if (child is LayoutVariableNode)
            {
                LayoutVariableNode varChild = child as LayoutVariableNode;
                return String.IsNullOrEmpty(varChild.LayoutSlotName); //Only user defined nodes have no layout slot name
            }
            return false;
        }

        /// <summary>
        /// Resolves the referenced panel, its form designer root and the UI elements child in one
        /// chain. A missing link anywhere throws.
        /// </summary>
        internal LayoutDefinitionUIElementsNode GetLayoutDefinitionUIElements()
        {
            return ((LayoutDefinitionRootNode)(this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement)).GetChildByType<LayoutDefinitionUIElementsNode>();
        }

        /// <summary>
        /// Serializes the panel's pattern element into a new XmlDocument under a "detail" root.
        /// Each call builds a fresh document, so callers can edit its nodes without touching the
        /// panel.
        /// </summary>
        private static XmlDocument GetDynamicLayoutFrom (object layout)
        {
            var dynamicLayout = layout as SDPanel;
            XmlDocument dynamicLayoutXml = new XmlDocument();

            XmlElement dynamicLayoutRoot = dynamicLayoutXml.CreateElement("detail");
            (dynamicLayout.PatternPart.PanelElement).ToXml(dynamicLayoutRoot, Packages.Patterns.Objects.SerializationFormat.Internal);
            dynamicLayoutXml.AppendChild(dynamicLayoutRoot);

            return dynamicLayoutXml;
        }

        /// <summary>
        /// Reads Platform and Orientation from the target layout root and scans every "layout"
        /// element, starting from the first. A value missing on either side counts as a match, and
        /// the last matching element wins. Example: target platform P1 with no orientation, layouts
        /// L1 (P1), L2 (P2) and L3 (no platform): L1 and L3 match, so L3 is used. The user region
        /// under the chosen layout is found with the definition root's XPath.
        /// </summary>
        private static XmlNode GetDynamicLayoutFormUserRegionRoot(object layout, object definitionRoot, object layoutRoot)
        {
            XmlNode layoutRootNode = (XmlNode)layoutRoot;
            string platform = layoutRootNode.Attributes["Platform"] != null ? (string)layoutRootNode.Attributes["Platform"].Value : null;
            string orientation = layoutRootNode.Attributes["Orientation"] != null ? (string)layoutRootNode.Attributes["Orientation"].Value : null;

            XmlDocument dynamicLayoutXml = GetDynamicLayoutFrom(layout);
            XmlNode bestMatchingLayout = dynamicLayoutXml.SelectSingleNode("//layout");

            // XmlNodeList has a non-generic enumerator, so disposal goes through an IDisposable
            // check in the finally block.
            IEnumerator enumer = dynamicLayoutXml.SelectNodes("//layout").GetEnumerator();
            try
            {
                while (enumer.MoveNext())
                {
                    XmlNode current = (XmlNode)enumer.Current;

                    string currentPlatform = (current.Attributes["Platform"] != null) ? (string)current.Attributes["Platform"].Value : null;
                    string currentOrientation = (current.Attributes["Orientation"] != null) ? (string)current.Attributes["Orientation"].Value : null;

                    bool matches = true;
                    if (platform != null && currentPlatform != null)
                        matches = matches && currentPlatform == platform;
                    if (orientation != null && currentOrientation != null)
                        matches = matches && orientation == currentOrientation;
                    if (matches)
                        bestMatchingLayout = current;
                }
            }
            finally
            {
                IDisposable disposable = enumer as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }

            return bestMatchingLayout.SelectSingleNode(((LayoutDefinitionRootNode)definitionRoot).UserRegionXpathSearchExpression);
            
        }

        /// <summary>
        /// Aux variables are the layout panel's variables that are neither in its last-generated
        /// set nor standard. The filter is lazy and runs each time the result is enumerated.
        /// </summary>
        private static IEnumerable<Variable> GetAuxiliarVariables(object layoutRootNode)
        {
            HashSet<string> layoutGeneratedVariables = ((BaseDesignerRootNode)layoutRootNode).LastGeneratedVariables();
            return (((BaseDesignerNode)layoutRootNode).FormDesignerPart.KBObject as SDPanel).GetPart().Variables.Where(@var => !layoutGeneratedVariables.Contains(@var.Name) && !@var.IsStandard);
        }

        public override int GetHelpPageId()
        {
            return 20896;
        }
    }
}
