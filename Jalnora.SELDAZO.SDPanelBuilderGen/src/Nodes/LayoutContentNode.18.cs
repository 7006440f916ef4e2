/*
 * Keeps a designer node in step with a referenced layout panel and rewrites that panel's form so
 * it can be placed inside the hosting panel. When the DynamicLayout reference is validated,
 * OnDynamicLayoutChanged adds and removes child nodes so that each variable, action, textblock,
 * attributes and actions slot in the layout definition has a matching child, then reorders the
 * content children to follow the layout. At generation time the layout panel is serialized to XML,
 * one layout element is chosen by platform and orientation, and its user region is rewritten by
 * grid or detail transformations. Event sources, dynamic methods and variables come from the same
 * layout, with names taken from the maps that GetControlsAndVariablesTransformationMap and
 * GetMethodNameTransformationMap build. Nearly every path resolves DynamicLayout, so it must be
 * set before generation or re-sync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Nodes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Manager;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using GarmeLin.WorkWithDevices.Nodes;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// Declares an SDTVariable whose generated name follows the "{InternalName}_SDT" pattern;
    /// GetVariables yields a variable with that id when BasedOnSDT is set, and
    /// BasedOnSDTVariableName resolves its final name. The node manages its own children set, so
    /// its children are created and removed by the layout sync below rather than offered to the
    /// user.
    /// </summary>
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.BasedOnSDTVariable, "{InternalName}_SDT", true)]
    [NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
    internal class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, INodeUIValidator, IDynamicVariablesGenerator, INodeIsVisibleProperty, ISDLayoutGenerator, ICanDeleteChildNode
    {
        #region properties

        #region Caption overrides
        

        /// <summary>
        /// Shows which layout the node holds. For a layout named CardLayout the caption is "Content
        /// (CardLayout)"; with no layout chosen it falls back to InternalName.
        /// </summary>
        public override string InternalCaption
        {
            get { return (DynamicLayout != null) ? "Content (" + DynamicLayout.GetName(FormDesignerPart.Model) + ")" : InternalName; }
        }
        #endregion


        /// <summary>
        /// Reference to the SDPanel that defines the layout and its slots. When it changes in the
        /// UI, Validate re-syncs the child nodes with the new layout before anything else reads it.
        /// </summary>
        [BaseDesignerNodeUIValidator]
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(SDPanel), DeclareReferences = ReferenceType.Hard)]
        public KBObjectReference DynamicLayout
        {

            get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
            set { SetPropertyValue("DynamicLayout", value); }
        }

        /// <summary>
        /// Variable source used when the data source is a Transaction or when no data source is
        /// set, as chosen in GetLayoutVariableSourceFromDataSource. IsVisibleProperty always hides
        /// it.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        public DynamicLayoutVariableSourceEnum DefaultSource
        {
            get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("DefaultSource"); }
            set { SetPropertyValue("DefaultSource", value); }
        }

        /// <summary>
        /// One of three possible data sources. GetBaseKBObjectFromParent checks them in the order
        /// BaseTrn, DataProvider, BasedOnSDT, and only when the parent is not a grid.
        /// </summary>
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

        /// <summary>
        /// Controls which properties the property grid shows for this node.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "BaseTrn":
                case "DataProvider":
                case "BasedOnSDT":
                    // Under a LayoutGridNode parent the three data source properties are hidden.
                    return !(Parent is LayoutGridNode);
                case "DefaultSource":
                    // DefaultSource is never shown, whatever the parent.
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Re-syncs the children with the layout that is currently stored, for callers that have no
        /// new reference to pass.
        /// </summary>
        public void OnDynamicLayoutChanged()
        {
            OnDynamicLayoutChanged(DynamicLayout);
        }

        /// <summary>
        /// Runs the sync steps for one layout reference. Each kind of slot is added and pruned
        /// first, and ReorderContentNodes runs last so that newly added children also end up in
        /// layout order. The layout's designer root must be a LayoutDefinitionRootNode, or the cast
        /// throws.
        /// </summary>
        private void OnDynamicLayoutChanged(KBObjectReference layoutRef)
        {
            LayoutDefinitionUIElementsNode layoutElements = ((LayoutDefinitionRootNode)layoutRef.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement).GetChildByType<LayoutDefinitionUIElementsNode>();
            UpdateVariableSlotsInLayout(layoutElements);
            UpdateActionSlotsInLayout(layoutElements);
            UpdateTextblockSlotsInLayout(layoutElements);
            UpdateAttributesSectionsInLayout(layoutElements);
            UpdateActionsSectionsInLayout(layoutElements);
            ReorderContentNodes(layoutElements);
        }
        #endregion

        #region layout processing

        /// <summary>
        /// Moves every IDynamicLayoutContentNode child into the order of the layout's UI elements.
        /// Because the moved nodes are appended again, children of other kinds end up ahead of
        /// them. Example: layout elements A, B and content children B-node, A-node become A-node,
        /// B-node.
        /// </summary>
        private void ReorderContentNodes(LayoutDefinitionUIElementsNode layoutElements)
        {
            List<BaseDesignerNode> attsNodes = new List<BaseDesignerNode>();
            // get existing attributes
            foreach (var n in Children.Where(n => n is IDynamicLayoutContentNode))
            {
                attsNodes.Add(n);
            }
            // The nodes are collected first and removed afterwards, so Children is not changed
            // while the query over it is being enumerated.
            Children.RemoveAll(attsNodes);
            // add them in order
            foreach (var layoutDefinitionNode in layoutElements.Children)
            {
                // Each layout element is matched by comparing its InternalName with a child's
                // LayoutSlotName; the first matching child is used.
                Children.Add(attsNodes.Where(n => (n as IDynamicLayoutContentNode).LayoutSlotName == layoutDefinitionNode.InternalName).FirstOrDefault());
            }
        }

        /// <summary>
        /// Adds a LayoutVariableNode for each new variable slot and removes variable nodes whose
        /// slot is gone. Candidate attributes come from the structure of the base transaction, data
        /// provider or SDT. With no base object the list is empty and the key, description and
        /// image attributes all stay null.
        /// </summary>
        private void UpdateVariableSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            List<AbstractAttribute> candidateAttributes = null;
            AbstractAttribute pkAtt = null, datt = null, iatt = null;
            KBObject baseTableOrSDT = GetBaseKBObjectFromParent();
            if (baseTableOrSDT != null)
            {
                candidateAttributes = ObjectStructureHelper.GetStructureInference(baseTableOrSDT).GetCandidateAttributes();
            }
            else
            {
                candidateAttributes = new List<AbstractAttribute>();
            }

            // Significant attributes are only looked up when there is at least one candidate.
            if (candidateAttributes != null && candidateAttributes.Count > 0)
            {
                GetSignificantAttributes(candidateAttributes, out pkAtt, out datt, out iatt);
            }

            UpdateVariableContents(candidateAttributes, layoutElements, pkAtt, datt, iatt);
            RemoveInvalidVariableNodes(layoutElements);
        }

        /// <summary>
        /// Adds a LayoutActionNode for each action definition that has no action child with the
        /// same slot name, then drops action children whose slot no longer exists. Children that
        /// already exist are left untouched, so their settings survive a re-sync.
        /// </summary>
        private void UpdateActionSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            foreach (var actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionActionNode>())
            {
                // True when no LayoutActionNode child uses this slot name, including when there
                // are no children at all.
                if (Children.All(tv => !(tv is LayoutActionNode) || (tv as LayoutActionNode).LayoutSlotName != actionDefinition.InternalName))
                {
                    LayoutActionNode v = new LayoutActionNode(this, FormDesignerPart);
                    v.LayoutSlotName = actionDefinition.InternalName;
                    v.InferPropertiesFromLayout(actionDefinition);
                    AddNewChild(v);
                }
            }

            // remove non-configured actions
            List<BaseDesignerNode> attsNodes = new List<BaseDesignerNode>();
            // This query is lazy and is evaluated again for each action child checked below.
            var layoutActionsDefinitions = layoutElements.Children.Where(v => v is LayoutDefinitionActionNode).Select(v => v as LayoutDefinitionActionNode);
            foreach (var actionNode in GetChildrenByType<LayoutActionNode>())
            {
                if (layoutActionsDefinitions.Where(tv => tv.InternalName == actionNode.LayoutSlotName).Count() == 0)
                {
                    attsNodes.Add(actionNode);
                }
            }
            Children.RemoveAll(attsNodes);
        }

        /// <summary>
        /// Does the same as the action sync for textblock slots. A new TextBlockNode takes the slot
        /// name both as its LayoutSlotName and as its candidate internal name.
        /// </summary>
        private void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            foreach (var txtDef in layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>())
            {
                // Skips the slot when some TextBlockNode child already uses its name.
                if (!Children.All(layoutNode => !(layoutNode is TextBlockNode) || (layoutNode as TextBlockNode).LayoutSlotName != txtDef.InternalName))
                {
                    continue;
                }
                TextBlockNode txt = new TextBlockNode(this, FormDesignerPart);
                txt.LayoutSlotName = txtDef.InternalName;
                txt.CandidateInternalName = txtDef.InternalName;
                AddNewChild(txt);
            }

            // remove non-configured text blocks
            List<BaseDesignerNode> attsNodes = new List<BaseDesignerNode>();
            var layoutTextblockDefinitions = layoutElements.Children.Where(v => v is LayoutDefinitionTextblockNode).Select(v => v as LayoutDefinitionTextblockNode);
            foreach (var textBlockNode in base.GetChildrenByType<TextBlockNode>())
            {
                if (layoutTextblockDefinitions.Where(tv => tv.InternalName == textBlockNode.LayoutSlotName).Count() == 0)
                {
                    attsNodes.Add(textBlockNode);
                }
            }
            Children.RemoveAll(attsNodes);
        }

        /// <summary>
        /// Creates one AttributesNode per attributes definition in the layout. When a base object
        /// exists, it fills the node with one child per attribute that the definition's import
        /// setting selects, and then prunes attributes nodes whose slot is gone.
        /// </summary>
        private void UpdateAttributesSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            foreach (LayoutDefinitionAttributesNode layoutAttsDefinition in layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>())
            {
                AttributesNode newNode = new AttributesNode(this, FormDesignerPart);
                newNode.CandidateInternalName = layoutAttsDefinition.InternalName;
                newNode.LayoutSlotName = layoutAttsDefinition.InternalName;
                AddNewChild(newNode);
                KBObject baseTableOrSDT = GetBaseKBObjectFromParent();
                if (baseTableOrSDT != null)
                {
                    List<AbstractAttribute> candidateAttributes = ObjectStructureHelper.GetStructureInference(baseTableOrSDT).GetCandidateAttributes();
                    foreach (var att in ExtractAttributesToInclude(candidateAttributes, layoutAttsDefinition))
                    {
                        AttributeNode attNode = null;
                        SDTVariableNode sdtNode = null;
                        VariableNode variableNode = null;

                        // The kind of child depends on the data source: Attribute adds an
                        // AttributeNode that references the attribute, Variable adds a
                        // VariableNode based on it, SDT adds an SDTVariableNode whose Field is the
                        // attribute name, and Layout adds nothing. The source is worked out again
                        // for each attribute, and GetSelectedSource throws for an unsupported base
                        // object.
                        switch (GetLayoutVariableSourceFromDataSource())
                        {
                            case DynamicLayoutVariableSourceEnum.Attribute:
                                attNode = new AttributeNode(newNode, FormDesignerPart);
                                attNode.CandidateInternalName = att.CandidateInternalName;
                                attNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                                attNode.Visible = att.VisibleDefault;
                                newNode.AddNewChild(attNode);
                                break;
                            case DynamicLayoutVariableSourceEnum.Variable:
                                variableNode = new VariableNode(newNode, FormDesignerPart);
                                variableNode.CandidateInternalName = att.CandidateInternalName;
                                variableNode.BasedOn = new BasedOnReference(att.BasedOn.ObjKey);
                                variableNode.Visible = att.VisibleDefault;
                                newNode.AddNewChild(variableNode);
                                break;
                            case DynamicLayoutVariableSourceEnum.SDT:
                                sdtNode = new SDTVariableNode(newNode, FormDesignerPart);
                                sdtNode.CandidateInternalName = att.CandidateInternalName;
                                sdtNode.Field = att.Name;
                                sdtNode.Visible = att.VisibleDefault;
                                newNode.AddNewChild(sdtNode);
                                break;
                            case DynamicLayoutVariableSourceEnum.Layout:
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            // Runs after the loop so the pruning sees the full set of attributes definitions.
            RemoveInvalidAttributesNodes(layoutElements);
        }

        /// <summary>
        /// Removes AttributesNode children whose LayoutSlotName matches no attributes definition in
        /// the layout.
        /// </summary>
        private void RemoveInvalidAttributesNodes(LayoutDefinitionUIElementsNode layoutElements)
        {
            List<BaseDesignerNode> attsNodes = new List<BaseDesignerNode>();
            var layoutAttributesDefinitions = layoutElements.Children.Where(v => v is LayoutDefinitionAttributesNode).Select(v => v as LayoutDefinitionAttributesNode);
            // remove non-configured attributes
            foreach (var attNode in GetChildrenByType<AttributesNode>())
            {
                if (layoutAttributesDefinitions.Where(tv => tv.InternalName == attNode.LayoutSlotName).Count() == 0)
                {
                    attsNodes.Add(attNode);
                }
            }
            Children.RemoveAll(attsNodes);
        }

        /// <summary>
        /// Adds one ActionsNode per actions definition, named after the definition's InternalName.
        /// </summary>
        private void UpdateActionsSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            foreach (LayoutDefinitionActionsNode layoutActionsDefinition in layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>())
            {
                ActionsNode actionsNode = new ActionsNode(this, FormDesignerPart);
                actionsNode.CandidateInternalName = layoutActionsDefinition.InternalName;
                actionsNode.LayoutSlotName = layoutActionsDefinition.InternalName;
                AddNewChild(actionsNode);
            }
        }

        /// <summary>
        /// Chooses the attributes that an attributes slot imports. All returns every candidate.
        /// Unused leaves out attributes already bound by a LayoutVariableNode child, either
        /// directly or through an attribute-based BasedOn. None, and any other value, returns
        /// nothing. Example: candidates Id, Name, Photo with a variable slot bound to Name give Id
        /// and Photo under Unused.
        /// </summary>
        private IEnumerable<AbstractAttribute> ExtractAttributesToInclude(List<AbstractAttribute> candidateAtts, LayoutDefinitionAttributesNode attsNodes)
        {
            IEnumerable<AbstractAttribute> attsToInclude;
            switch (attsNodes.AttributeImportInference)
            {
                case AttributeImportInferenceEnum.All:
                    attsToInclude = candidateAtts;
                    break;
                case AttributeImportInferenceEnum.Unused:
                    BaseCollection<EntityKey> usedAttsKeys = new BaseCollection<EntityKey>();

                    foreach (var varNode in base.GetChildrenByType<LayoutVariableNode>())
                    {
                        if (varNode.Attribute != null)
                        {
                            usedAttsKeys.Add(varNode.Attribute.EntityKey);
                        }
                        if (varNode.BasedOn != null && varNode.BasedOn.BasedOn == BasedOnType.Attribute)
                        {
                            usedAttsKeys.Add(varNode.BasedOn.ObjKey);
                        }
                    }

                    // Candidates are compared by the key of the attribute they are based on.
                    attsToInclude = candidateAtts.Where(att => !usedAttsKeys.Contains(att.BasedOn.ObjKey));

                    break;

                case AttributeImportInferenceEnum.None:
                default:
                    attsToInclude = Enumerable.Empty<AbstractAttribute>();
                    break;
            }
            return attsToInclude;
        }
        #endregion

        #region variable processing
        /// <summary>
        /// Finds the object that supplies data to this content. Under a BaseGridNode it uses the
        /// grid's BaseTrn, then its DataProvider, then its GridSDT. In that case the node's own
        /// properties are not consulted, even if the grid has none of the three set. Otherwise it
        /// checks the node's own three properties in the same order. It returns null when nothing
        /// is set.
        /// </summary>
        public KBObject GetBaseKBObjectFromParent()
        {
            if (this.Parent is BaseGridNode)
            {
                BaseGridNode parentGrid = Parent as BaseGridNode;
                if (parentGrid.BaseTrn != null)
                    return parentGrid.BaseTrn.GetKBObject(FormDesignerPart.Model);
                else if (parentGrid.DataProvider != null)
                    return parentGrid.DataProvider.GetKBObject(FormDesignerPart.Model);
                else if (parentGrid.GridSDT != null)
                    return parentGrid.GridSDT.GetKBObject(FormDesignerPart.Model);
            }
            else if (BaseTrn != null)
                return BaseTrn.GetKBObject(FormDesignerPart.Model);
            else if (DataProvider != null)
                return DataProvider.GetKBObject(FormDesignerPart.Model);
            else if (BasedOnSDT != null)
                return BasedOnSDT.GetKBObject(FormDesignerPart.Model);
            return null;
        }

        /// <summary>
        /// Classifies the base object. No object counts as Transaction, and an object of any other
        /// kind than the four listed raises SDPanelDesignerException with that object's name.
        /// </summary>
        private Datasource_Enum GetSelectedSource()
        {
            KBObject selectedObject = GetBaseKBObjectFromParent();
            if (selectedObject == null)
                return Datasource_Enum.Transaction;
            if (selectedObject is Transaction)
                return Datasource_Enum.Transaction;
            else if (selectedObject is DataProvider)
                return Datasource_Enum.DataProvider;
            else if (selectedObject is SDT)
                return Datasource_Enum.SDT;
            else if (selectedObject is Procedure)
                return Datasource_Enum.Procedure;

            throw new SDPanelDesignerException(string.Format(Messages.ObjectIsNotValidSourceForLayoutBasedRegion, selectedObject.Name));
        }

        /// <summary>
        /// Removes LayoutVariableNode children whose LayoutSlotName matches no variable definition
        /// in the layout.
        /// </summary>
        private void RemoveInvalidVariableNodes(LayoutDefinitionUIElementsNode layoutElements)
        {
            // remove invalid SD variables
            List<BaseDesignerNode> toRemove = new List<BaseDesignerNode>();
            var layoutVariablesNodes = layoutElements.Children.Where(v => v is LayoutDefinitionVariableNode).Select(v => v as LayoutDefinitionVariableNode);

            foreach (LayoutVariableNode var in GetChildrenByType<LayoutVariableNode>())
            {
                if (layoutVariablesNodes.Where(tv => tv.InternalName == var.LayoutSlotName).Count() == 0)
                {
                    toRemove.Add(var);
                }
            }
            Children.RemoveAll(toRemove);
        }

        /// <summary>
        /// Creates a LayoutVariableNode only for variable slots that have no variable child yet.
        /// Its source comes from the data source, and its other properties are inferred from the
        /// key, description and image attributes and from the slot definition.
        /// </summary>
        private void UpdateVariableContents(List<AbstractAttribute> candidateAttributes, LayoutDefinitionUIElementsNode layoutElements, AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt)
        {
            foreach (var varDefinition in layoutElements.GetChildrenByType<LayoutDefinitionVariableNode>())
            {
                if (Children.All(tv => !(tv is LayoutVariableNode) || (tv as LayoutVariableNode).LayoutSlotName != varDefinition.InternalName))
                {
                    LayoutVariableNode layoutVarNode = new LayoutVariableNode(this, base.FormDesignerPart);
                    layoutVarNode.LayoutSlotName = varDefinition.InternalName;
                    layoutVarNode.Source = GetLayoutVariableSourceFromDataSource();
                    layoutVarNode.InferPropertiesFromDatasource(pkAtt, datt, iatt, candidateAttributes, varDefinition);
                    AddNewChild(layoutVarNode);
                }
            }
        }

        /// <summary>
        /// Maps the data source to a variable source. Procedure and DataProvider always give
        /// Variable, SDT gives SDT, and Transaction, which includes the case with no source, keeps
        /// DefaultSource. Example: with a DataProvider base, slots become Variable regardless of
        /// DefaultSource.
        /// </summary>
        private DynamicLayoutVariableSourceEnum GetLayoutVariableSourceFromDataSource()
        {
            DynamicLayoutVariableSourceEnum variableSource = DefaultSource;
            switch (GetSelectedSource())
            {
                case Datasource_Enum.Procedure:
                case Datasource_Enum.DataProvider:
                    variableSource = DynamicLayoutVariableSourceEnum.Variable;
                    break;
                case Datasource_Enum.SDT:
                    variableSource = DynamicLayoutVariableSourceEnum.SDT;
                    break;
                case Datasource_Enum.Transaction:
                    variableSource = DefaultSource;
                    break;
                default:
                    break;
            }
            return variableSource;
        }

        /// <summary>
        /// Picks the attributes that slot inference uses. The key attribute is set only when
        /// exactly one candidate is a primary key, so a two-attribute key leaves it null. For
        /// description and image, the last matching candidate in list order wins.
        /// </summary>
        private static void GetSignificantAttributes(List<AbstractAttribute> candidateAttributes, out AbstractAttribute pkAtt, out AbstractAttribute datt, out AbstractAttribute iatt)
        {
            pkAtt = null;
            datt = null;
            iatt = null;
            if (candidateAttributes.Where(att => att.IsPrimaryKey).Count() == 1)
            {
                pkAtt = candidateAttributes.Where(att => att.IsPrimaryKey).First();
            }
            foreach (var att in candidateAttributes)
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
        #endregion layout processing

        #region IDynamicLayoutGenerator members

        /// <summary>
        /// Serializes the SDPanel's pattern panel element into a new document under a "detail"
        /// root, so the layout can be searched and rewritten with XPath. The argument must be an
        /// SDPanel.
        /// </summary>
        private static XmlDocument GetDynamicLayoutFrom(object layout)
        {
            SDPanel layoutPart = layout as SDPanel;

            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("detail");

            layoutPart.PatternPart.PanelElement.ToXml(root, SerializationFormat.Internalization);
            doc.AppendChild(root);
            return doc;
        }

        /// <summary>
        /// Chooses which layout element of the panel to use for the target layout node, then
        /// returns the node found by the definition's user region XPath inside it. The first layout
        /// is the default; after that, the last layout that passes the platform and orientation
        /// check wins. Example: layouts L1 with Platform "A", L2 with Platform "B", and L3 with no
        /// attributes, for a target with Platform "B", give L3, since L2 and L3 both pass and L3
        /// comes later.
        /// </summary>
        private static XmlNode GetDynamicLayoutFormUserRegionRoot(KBObject layout, LayoutDefinitionRootNode definitionRoot, XmlNode layoutRoot)
        {
            string platform;
            string orientation;
            if (layoutRoot.Attributes["Platform"] != null)
            {
                platform = layoutRoot.Attributes["Platform"].Value;
            }
            else
            {
                platform = null;
            }
            if (layoutRoot.Attributes["Orientation"] != null)
            {
                orientation = layoutRoot.Attributes["Orientation"].Value;
            }
            else
            {
                orientation = null;
            }
            XmlDocument layoutDoc = GetDynamicLayoutFrom(layout);
            XmlNode result = layoutDoc.SelectSingleNode("//layout");

            foreach (XmlNode node in layoutDoc.SelectNodes("//layout"))
            {
                string nodePlatform;
                string nodeOrientation;
                bool esApto;
                if (node.Attributes["Platform"] != null)
                {
                    nodePlatform = node.Attributes["Platform"].Value;
                }
                else
                {
                    nodePlatform = null;
                }
                if (node.Attributes["Orientation"] != null)
                {
                    nodeOrientation = node.Attributes["Orientation"].Value;
                }
                else
                {
                    nodeOrientation = null;
                }
                // Starts as a match. An attribute only rules a layout out when both sides set it
                // and the values differ.
                esApto = true;
                if (platform != null && nodePlatform != null)
                {
                    esApto = esApto && (nodePlatform == platform);
                }
                if (orientation != null && nodeOrientation != null)
                {
                    esApto = esApto && (orientation == nodeOrientation);
                }
                if (esApto)
                {
                    result = node;
                }
            }
            return result.SelectSingleNode(definitionRoot.UserRegionXpathSearchExpression);
        }

        #endregion

        #region IGetCommands members

        /// <summary>
        /// The change-layout command is offered only outside a grid, where the node picks its own
        /// layout; the open-layout command is always offered.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            if (!(Parent is BaseGridNode))
            {
                yield return new CommandChangeLayout();
            }
            yield return new CommandOpenLayout();
        }

        #endregion

        #region IChildNodesGenerator

        /// <summary>
        /// Offers no child types, since children come only from the layout's slots.
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            return Enumerable.Empty<Type>();
        }

        #endregion

        #region IDynamicMethodsGenerator members

        /// <summary>
        /// Declares one dynamic method per event node of the layout definition. Each method takes
        /// its name, type and visibility from the event node and its generated event name from the
        /// current control and variable name maps, so those maps must reflect the current children.
        /// </summary>
        public ICollection<MethodDefAttribute> GetDynamicMethods()
        {

            ICollection<MethodDefAttribute> dynMethodDefinitions = new Jalnora.Common.Collections.BaseCollection<MethodDefAttribute>();
            LayoutDefinitionUIElementsNode layoutNode = GetLayoutDefinitionUIElements();
            LayoutDefinitionRootNode layoutDefinitionRoot = (LayoutDefinitionRootNode)layoutNode.FormDesignerPart.RootElement;
            KBObject layoutObject = layoutNode.FormDesignerPart.KBObject;

            XmlDocument layoutDoc = new XmlDocument();
            XmlElement layoutRoot = layoutDoc.CreateElement("detail");
            ((layoutObject as SDPanel).PatternPart.PanelElement).ToXml(layoutRoot, SerializationFormat.Internalization);
            layoutDoc.AppendChild(layoutRoot);

            // get custom events in layout
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);

            foreach (var layoutEventNode in layoutDefinitionRoot.GetLayoutDefinitionEventNodes())
            {
                MethodDefAttribute mdef = new MethodDefAttribute(layoutEventNode.MethodName, layoutEventNode.MethodType, layoutEventNode.MethodVisibilityTypeEnum, layoutEventNode.GetFinalGenerationEventNamePattern(controlNameMap, variableNameMap), false);
                dynMethodDefinitions.Add(mdef);
            }

            return dynMethodDefinitions;
        }

        /// <summary>
        /// Treats the method's InternalId as the layout event id, fetches that event's user-written
        /// source from the layout definition, and returns it with names rewritten for this node.
        /// </summary>
        public override string GetMethod(MethodDefAttribute method)
        {
            string generatedSource = method.InternalId;
            LayoutDefinitionUIElementsNode layoutElements = GetLayoutDefinitionUIElements();
            LayoutDefinitionRootNode layoutDefinitionRoot = layoutElements.Parent as LayoutDefinitionRootNode;
            LayoutDefinitionEventNode eventNode = layoutDefinitionRoot.GetLayoutDefinitionEventNode(generatedSource);
            return GetMappedSource(eventNode.GetUserDefinedEventSource(), layoutElements);
        }

        
        /// <summary>
        /// Returns the layout's source for the standard event with this id, with names rewritten in
        /// the same way as user events.
        /// </summary>
        public string GetStandardMethodSource(string eventId)
        {
            LayoutDefinitionUIElementsNode layoutElements = GetLayoutDefinitionUIElements();
            LayoutDefinitionRootNode layoutDefinitionRoot = ((LayoutDefinitionRootNode)layoutElements.FormDesignerPart.RootElement);
            return GetMappedSource(layoutDefinitionRoot.GetStandardEventNameSourceFromId(eventId), layoutElements);
        }

        /// <summary>
        /// Rewrites layout event code so it refers to the names used in the hosting panel. A null
        /// source returns null. Three passes run in order: control names, then variables, then "Do"
        /// calls. Each match goes to a ControlMatchEvaluator built over the matching map.
        /// </summary>
        private string GetMappedSource(string layoutSource, LayoutDefinitionUIElementsNode layoutElements)
        {
            var layoutKbo = layoutElements.FormDesignerPart.KBObject;
            var layoutRoot = layoutElements.FormDesignerPart.RootElement;
            if (layoutSource != null)
            {
                GetDynamicLayoutFrom(layoutKbo);

                // replace controls
                Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
                Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
                GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);
                Dictionary<string, string> methodNameMap = this.GetMethodNameTransformationMap((LayoutDefinitionRootNode)layoutRoot);

                // Matches each run of word characters bounded by a non-word character or the
                // string ends. For example, "Grid1" in "Grid1.Refresh()" is a match, and so is
                // "Name" in "&Name", because "&" is a non-word character.
                layoutSource = System.Text.RegularExpressions.Regex.Replace(layoutSource, @"(?<=\W|^)(\w+)(?=\W|$)", new ControlMatchEvaluator(controlNameMap).Evaluator);

                // Matches an ampersand variable together with at most one following non-word
                // character. In "&Total = 0" the match is "&Total " and the captured group is
                // "&Total".
                layoutSource = System.Text.RegularExpressions.Regex.Replace(layoutSource, "(&[a-zA-Z][a-zA-Z_0-9]*)\\W?", new ControlMatchEvaluator(variableNameMap).Evaluator);

                // Matches "Do" followed by whitespace and a quoted name. Because ".+" is greedy, a
                // line that holds two quoted names is matched from the first quote to the last.
                layoutSource = System.Text.RegularExpressions.Regex.Replace(layoutSource, "Do[\\s\\t]+([\\x27\\x22].+[\\x27\\x22])", new ControlMatchEvaluator(methodNameMap).Evaluator);
                layoutSource = RemoveUnneededSlots(layoutSource);
                return layoutSource;
            }
            return null;
        }

        private string RemoveUnneededSlots(string eventSource)
        {
            return eventSource;
        }

        /// <summary>
        /// No parameters are generated for layout methods.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        /// <summary>
        /// Parameters the user typed are not kept when methods are generated again.
        /// </summary>
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        #endregion

        #region IVariablesGenerator members

        /// <summary>
        /// Declares one variable per auxiliar variable of the layout. Double braces escape the
        /// literal braces, so a variable Total gives the pattern "{InternalName}_Total".
        /// </summary>
        public ICollection<VariableDefAttribute> GetDynamicVariables()
        {
            ICollection<VariableDefAttribute> variableDefinitions = new List<VariableDefAttribute>();
            LayoutDefinitionRootNode layoutRoot = (LayoutDefinitionRootNode)DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;

            foreach (var var in GetAuxiliarVariables(layoutRoot))
            {
                variableDefinitions.Add(new VariableDefAttribute(var.Name, VariableVisibilityType_Enum.BasedOnSDTVariable, string.Format("{{InternalName}}_{0}", var.Name), false));
            }

            return variableDefinitions;
        }

        /// <summary>
        /// Yields a copy of each auxiliar variable of the layout, cloned into the given part and
        /// keyed by its original name. When BasedOnSDT is set it also yields a variable typed with
        /// that SDT under the id "SDTVariable", which the class-level VariableDef declares. As an
        /// iterator it runs only when enumerated.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            LayoutContentNode parentNode = this;
            foreach (var var in GetAuxiliarVariables(((LayoutDefinitionRootNode)((KBPartCollection<KBObject, KBObjectPart>)parentNode.DynamicLayout.GetKBObject(((KBObjectPart)parentNode.FormDesignerPart).Model).Parts).Get<FormDesignerPart>().RootElement)))
            {
                yield return new FormVariable((Variable)var.Clone(varPart), (string)var.Name);
            }
            if (parentNode.BasedOnSDT != null)
            {
                var newVar = new Variable(varPart);
                SDT sdt;
                sdt = parentNode.BasedOnSDT.GetKBObject(parentNode.FormDesignerPart.Model) as SDT;
                // Types the new variable as the referenced SDT through its custom-type property.
                newVar.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(sdt, eDBType.GX_SDT));
                yield return new FormVariable(newVar, "SDTVariable");
            }
        }
#endregion

#region private methods
        /// <summary>
        /// Resolves the generated name of the variable declared as SDTVariable.
        /// </summary>
        internal string BasedOnSDTVariableName()
        {
            return GetVariableNameFromId("SDTVariable");
        }

        /// <summary>
        /// Only layout variable nodes with no slot name can be deleted; slot-bound children are
        /// managed by the layout sync.
        /// </summary>
        public bool CanDeleteChild(BaseDesignerNode child)
        {
            return child is LayoutVariableNode && string.IsNullOrEmpty((child as LayoutVariableNode).LayoutSlotName);
        }
    #endregion
        #region Transformations

        /// <summary>
        /// Resolves the layout reference to the UI elements node of its definition root, the node
        /// whose children are the slot definitions.
        /// </summary>
        internal LayoutDefinitionUIElementsNode GetLayoutDefinitionUIElements()
        {
            LayoutDefinitionRootNode definitionRoot = (LayoutDefinitionRootNode)((KBPartCollection<KBObject, KBObjectPart>)DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts).Get<FormDesignerPart>().RootElement;
            LayoutDefinitionUIElementsNode layoutNode = definitionRoot.GetChildByType<LayoutDefinitionUIElementsNode>();
            return layoutNode;
        }

        #region Grid Generation
        /// <summary>
        /// Produces the grid form for this content as an XML string: it picks the user region of
        /// the matching layout element and applies the grid transformations to it in place.
        /// </summary>
        internal string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
        {
            KBObject layout = DynamicLayout.GetKBObject(FormDesignerPart.Model);
            LayoutDefinitionRootNode definitionRoot = (LayoutDefinitionRootNode)layout.Parts.Get<FormDesignerPart>().RootElement;
            XmlNode root = GetDynamicLayoutFormUserRegionRoot(layout, definitionRoot, layoutRoot);
            ApplyGridTransformations(root, definitionRoot, layoutRoot, s);
            return root.OuterXml;
        }

        /// <summary>
        /// Rewrites the grid region. It requires a grid element, found by the definition's grid
        /// XPath, and a BaseGridNode parent. It sets the region height unless the parent's
        /// ScrollHeight is "100%", renames the grid and sets its default action and SDT collection.
        /// It also maps variables in the grid's custom properties, then runs the auxiliar-variable,
        /// child and renaming steps that detail generation also uses.
        /// </summary>
        public void ApplyGridTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, LayoutSize s)
        {
            LayoutDefinitionUIElementsNode layoutNode = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
            List<XmlNode> modifiedNodes = new List<XmlNode>();
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);

            XmlNode gridXmlNode = node.SelectSingleNode(rootNode.GridXpathSearchExpression);
            if (gridXmlNode == null)
            {
                // The message names the layout and the grid control name that the layout
                // definition expects.
                throw new SDPanelDesignerException(string.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, DynamicLayout.GetName(FormDesignerPart.Model), rootNode.GetControlNameFromId("Grid")));
            }

            BaseGridNode gridNode = this.Parent as BaseGridNode;
            if (gridNode.ScrollHeight != "100%")
            {
                // The height is set on the region root, not on the grid element.
                SDLayoutHelper.SetProperty(node, "height", gridNode.ScrollHeight);
            }
            // The grid takes the control name of the parent grid node.
            gridXmlNode.Attributes["controlName"].Value = gridNode.GetControlNameFromId("Grid");
            if (gridNode.ShouldGenerateDefaultAction())
            {
                SDLayoutHelper.SetProperty(gridXmlNode, "defaultAction", gridNode.GetEventNameFromId("DefaultAction"));
            }
            if (gridNode.GridType == GridType_Enum.SDTGrid)
            {
                // Only SDT grids are bound to a collection, taken from the parent grid.
                SDLayoutHelper.SetProperty(gridXmlNode, "collection", gridNode.GetSDTCollection());
            }
            // The custom properties attribute stores variable references both raw and XML-escaped,
            // so each mapping is applied in both forms. For example, "&Name" is also replaced as
            // "&amp;Name".
            if (gridXmlNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
            {
                string controlsAndVariablesChildNodes = gridXmlNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;

                foreach (var item in variableNameMap)
                {
                    controlsAndVariablesChildNodes = controlsAndVariablesChildNodes.Replace(item.Key, item.Value);
                    controlsAndVariablesChildNodes = controlsAndVariablesChildNodes.Replace(item.Key.Replace("&", "&amp;"), item.Value.Replace("&", "&amp;"));
                }
                gridXmlNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value = controlsAndVariablesChildNodes;
            }
            modifiedNodes.Add(gridXmlNode);

            ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes, layoutRoot, s);
            ApplyChildrenTransformations(node, rootNode, layoutNode, modifiedNodes, layoutRoot, s);
            AddNamespaceToControlNamesAndEvents(node, rootNode, controlNameMap, variableNameMap);
        }
        #endregion

        #region Detail Generation
        /// <summary>
        /// Same as GetGridLayout but applies the detail transformations, which have no
        /// grid-specific steps.
        /// </summary>
        internal string GetDetailLayout(LayoutSize s, XmlNode layoutRoot)
        {
            KBObject layout = DynamicLayout.GetKBObject(FormDesignerPart.Model);
            LayoutDefinitionRootNode definitionRoot = (LayoutDefinitionRootNode)layout.Parts.Get<FormDesignerPart>().RootElement;
            XmlNode root = GetDynamicLayoutFormUserRegionRoot(layout, definitionRoot, layoutRoot);
            ApplyDetailTransformations(root, definitionRoot, layoutRoot, s);
            return root.OuterXml;
        }

        /// <summary>
        /// The maps are built before any rewriting, so they hold the layout's original names. The
        /// modifiedNodes list collects the nodes that each step has changed and is passed on to the
        /// child transformations.
        /// </summary>
        public void ApplyDetailTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, LayoutSize s)
        {
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);
            LayoutDefinitionUIElementsNode layoutNode = ((LayoutDefinitionRootNode)rootNode).GetChildByType<LayoutDefinitionUIElementsNode>();
            List<XmlNode> modifiedNodes = new List<XmlNode>();
            ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes, layoutRoot, s);
            ApplyChildrenTransformations(node, rootNode, layoutNode, modifiedNodes, layoutRoot, s);
            AddNamespaceToControlNamesAndEvents(node, rootNode, controlNameMap, variableNameMap);
        }
        #endregion

        /// <summary>
        /// Renames every element whose controlName is a key of the control map, then points every
        /// onClickEvent that names a layout event at this node's event for that method. The XPath
        /// expressions start with "//", so they search the whole document that holds node, not just
        /// the subtree under node. Example: a key "Button1" mapped to "Content1_Button1" renames
        /// every control called Button1.
        /// </summary>
        private void AddNamespaceToControlNamesAndEvents(XmlNode node, LayoutDefinitionRootNode rootNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            foreach (var item in controlNameMap)
            {
                foreach (XmlNode controlNode in node.SelectNodes(string.Format(@"//*[@controlName=""{0}""]", item.Key)))
                {
                    SDLayoutHelper.SetProperty(controlNode, "controlName", item.Value);
                }
            }
            foreach (LayoutDefinitionEventNode item in rootNode.GetLayoutDefinitionEventNodes())
            {
                foreach (XmlNode controlNode in node.SelectNodes(string.Format(@"//*[@onClickEvent=""{0}""]", item.GetLayoutEventName())))
                {
                    SDLayoutHelper.SetProperty(controlNode, "onClickEvent", GetEventNameFromId(item.MethodName));
                }
            }
        }

        #region abastract node transformations

        /// <summary>
        /// Rewrites data elements bound to a layout auxiliar variable so they use the name
        /// generated in this node. For example "&amp;Total" becomes "&amp;" plus the generated name
        /// for Total. Unlike the renaming step, the search here is relative to node.
        /// </summary>
        private void ApplyAuxiliarVariableTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
        {
            foreach (var var in GetAuxiliarVariables(rootNode))
            {
                foreach (XmlNode customPropertyNode in node.SelectNodes(string.Format(@".//data[@attribute=""&{0}""]", var.Name)))
                {
                    string internalName = GetVariableNameFromId(var.Name);
                    customPropertyNode.Attributes["attribute"].Value = "&" + internalName;

                    modifiedNodes.Add(customPropertyNode);
                }
            }
        }

        /// <summary>
        /// Hands the region to each content child in turn, so each slot can rewrite its own part of
        /// the XML.
        /// </summary>
        private void ApplyChildrenTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
        {
            foreach (var contentNode in Children.Where(n => n is IDynamicLayoutContentNode))
            {
                (contentNode as IDynamicLayoutContentNode).ApplyTransformation(node, layoutNode, modifiedNodes, layoutRoot, s);
            }
        }

        /// <summary>
        /// Always produces the detail form.
        /// </summary>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {

            return GetDetailLayout(s, layoutRoot);
        }

        /// <summary>
        /// Builds the event-name map for "Do" calls. A layout user method is mapped to the parent's
        /// event name only when the parent defines a method with the same InternalId. Each dynamic
        /// method maps the layout event's "Event" name to this node's event for that method.
        /// Dictionary.Add throws if two entries share a key.
        /// </summary>
        public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutRootNode)
        {
            Dictionary<String, String> methodNameMap = new Dictionary<string, string>();

            // Get layout user methods
            var parentMethods = this.Parent.GetMethodDefinitionDictionary();
            foreach (var layoutUserMethod in layoutRootNode.GetMethodDefinitionDictionary().Values)
            {
                if (parentMethods.ContainsKey(layoutUserMethod.InternalId))
                {
                    methodNameMap.Add(layoutRootNode.GetEventNameFromId(layoutUserMethod.InternalId), Parent.GetEventNameFromId(layoutUserMethod.InternalId));
                }
            }

            // Add dynamic methods
            foreach (var dynamicMethod in GetDynamicMethods())
            {
                // Get methodName suppose that there is only one event per dynamic methodd
                LayoutDefinitionEventNode layoutEventNode = layoutRootNode.GetLayoutDefinitionEventNode(dynamicMethod.InternalId);
                methodNameMap.Add( layoutEventNode.GetEventNameFromId("Event"), GetEventNameFromId(dynamicMethod.InternalId) );
            }
            return methodNameMap;
        }


        /// <summary>
        /// Fills the caller's maps from layout names to final names. Order matters: the grid
        /// mapping comes first, then each content child adds its own entries, then auxiliar
        /// variables, then a fallback for every other named control. The indexer writes allow later
        /// steps to overwrite earlier entries, while the fallback only fills keys not yet mapped.
        /// </summary>
        public void GetControlsAndVariablesTransformationMap(Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            SDPanel layout = DynamicLayout.GetKBObject(base.FormDesignerPart.Model) as SDPanel;
            LayoutDefinitionRootNode layoutDefinitionRoot = layout.Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;

            if (Parent is BaseGridNode)
            {
                // Under a grid, the layout's grid control name maps to the parent grid's control
                // name.
                controlNameMap.Add(layoutDefinitionRoot.GetControlNameFromId("Grid"), Parent.GetControlNameFromId("Grid"));
            }
            var layoutNode = layoutDefinitionRoot.GetChildByType<LayoutDefinitionUIElementsNode>();
            foreach (var contentNode in Children.Where(n => n is IDynamicLayoutContentNode))
            {
                (contentNode as IDynamicLayoutContentNode).AddControlsToTransformationMap(layoutNode, controlNameMap, variableNameMap);
            }
            foreach (var item in GetAuxiliarVariables(layoutDefinitionRoot))
            {
                // Example: auxiliar variable Total maps "&Total" to "&" plus the name generated
                // for Total in this node.
                variableNameMap["&" + item.Name] = "&" + GetVariableNameFromId(item.Name);
            }

            // add remaining nodes
            string parentName;
            if (Parent is BaseGridNode)
            {
                // Inside a grid the prefix is the grid's name, so all controls of the row share
                // it.
                parentName = Parent.InternalName;
            }
            else
            {
                parentName = InternalName;
            }

            // Selects every element with a non-empty controlName across all layouts of the
            // serialized panel.
            foreach (XmlNode node in GetDynamicLayoutFrom(layout).SelectNodes(@"//*[@controlName][@controlName!=""""]"))
            {
                if (!controlNameMap.ContainsKey(node.Attributes["controlName"].Value))
                {
                    // Example: with prefix "MyGrid", an unmapped control "Title" becomes
                    // "MyGrid_Title".
                    controlNameMap[node.Attributes["controlName"].Value] = parentName + "_" + node.Attributes["controlName"].Value;
                }
            }
        }

        #endregion
        #endregion

        #region private methods
        /// <summary>
        /// Returns the variables of the layout panel that are neither standard nor among the names
        /// the layout itself last generated, meaning the layout's own declared variables. The
        /// filter is lazy and reads the panel's variables when enumerated.
        /// </summary>
        private static IEnumerable<Variable> GetAuxiliarVariables(LayoutDefinitionRootNode layoutRootNode)
        {
            var layoutGeneratedVariables = layoutRootNode.LastGeneratedVariables();
            return ((SDPanel)layoutRootNode.FormDesignerPart.KBObject).GetPart().Variables.Where(var => !layoutGeneratedVariables.Contains(var.Name) && !var.IsStandard);
        }

        public override int GetHelpPageId()
        {
            return 20896;
        }
        #endregion

        #region INodeUIValidator members
        /// <summary>
        /// Validation never rejects a value, since it always returns true; it uses the check on
        /// DynamicLayout to re-sync the children as soon as a layout reference is entered. Other
        /// properties, and values that are not KBObjectReference, cause no action.
        /// </summary>
        public bool Validate(string propName, object value)
        {
            switch (propName)
            {
                case "DynamicLayout":
                    if (value is KBObjectReference)
                        OnDynamicLayoutChanged(value as KBObjectReference);
                    break;
                default:
                    break;
            }
            return true;
        }

        #endregion
    }
}
