using System;
using System.Linq;
using System.Xml;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Dialogs;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Objects.ObjectList;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Commands;
using Artech.Architecture.UI.Framework.Helpers;
using Artech.Architecture.UI.Framework.Items;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.UI.Framework.UserInterface;
using Artech.Common.Collections;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.Structures;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Variables;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Datasources;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.SDPanelBuilderGen.Properties;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// Node whose children are created by the layout sync and not picked by the user. The
    /// VariableDef below declares a hidden variable with id "SDTVariable", named
    /// "{InternalName}_SDT". GetVariables supplies it when BasedOnSDT is set, and
    /// BasedOnSDTVariableName resolves its final name.
    /// </summary>
    [NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", 
        typeof(LanviRa.Resources.Icons),
        CaptionProperties = "DynamicLayout",
        InternalNameVisible = false,
        ManagesChildrenSet = true)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.Hidden,
        "{InternalName}_SDT", true)]
    internal class LayoutContentNode : BaseDesignerNode, 
        IGetCommands,
        IDynamicMethodsGenerator,
        IMethodsGenerator,
        IVariablesGenerator,
        INodeUIValidator,
        IDynamicVariablesGenerator,
        INodeIsVisibleProperty,
        ISDLayoutGenerator,
        ICanDeleteChildNode
    {
        #region Properties

        /// <summary>
        /// With a layout set, the caption reads "Content (" plus the layout object's name plus ")".
        /// Otherwise it falls back to the internal name.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (DynamicLayout != null)
                {
                    return "Content (" + DynamicLayout.GetName(FormDesignerPart.Model) + ")";
                }
                else
                {
                    return this.InternalName;
                }
            }
        }

        /// <summary>
        /// Hard reference to the SD panel that holds the layout definition. The generation and
        /// mapping methods below read the panel through this reference and expect it to be set. A
        /// change made through the property grid reaches OnDynamicLayoutChanged by way of Validate.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeUIValidator]
        [KBObjectReferenceSettings(typeof(SDPanel), DeclareReferences = ReferenceType.Hard)]
        public KBObjectReference DynamicLayout
        {
            get
            {
                return base.GetPropertyValue<KBObjectReference>("DynamicLayout");
            }
            set
            {
                this.SetPropertyValue("DynamicLayout", value);
            }
        }

        /// <summary>
        /// Variable source used when the data source is a transaction or there is none; see
        /// GetLayoutVariableSourceFromDataSource. IsVisibleProperty always hides it from the
        /// property grid.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        public DynamicLayoutVariableSourceEnum DefaultSource
        {
            get
            {
                return base.GetPropertyValue<DynamicLayoutVariableSourceEnum>("DefaultSource");
            }
            set
            {
                this.SetPropertyValue("DefaultSource", value);
            }
        }


        /// <summary>
        /// Consulted by GetBaseKBObjectFromParent only when the parent is not a grid, and before
        /// DataProvider and BasedOnSDT.
        /// </summary>
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Transaction))]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public KBObjectReference BaseTrn
        {
            get
            {
                return base.GetPropertyValue<KBObjectReference>("BaseTrn");
            }
            set
            {
                this.SetPropertyValue("BaseTrn", value);
            }
        }

        /// <summary>
        /// Second in the lookup order of GetBaseKBObjectFromParent, so it is used only when BaseTrn
        /// is empty.
        /// </summary>
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(DataProvider))]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public KBObjectReference DataProvider
        {
            get
            {
                return base.GetPropertyValue<KBObjectReference>("DataProvider");
            }
            set
            {
                this.SetPropertyValue("DataProvider", value);
            }
        }

        /// <summary>
        /// Last in the lookup order of GetBaseKBObjectFromParent. When set, it also makes
        /// GetVariables add a collection variable of this SDT under the id "SDTVariable".
        /// </summary>
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(SDT))]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public KBObjectReference BasedOnSDT
        {
            get
            {
                return base.GetPropertyValue<KBObjectReference>("BasedOnSDT");
            }
            set
            {
                this.SetPropertyValue("BasedOnSDT", value);
            }
        }

        #endregion

        #region Visual

        /// <summary>
        /// The three data-source properties are hidden under a LayoutGridNode because the grid
        /// supplies the source there. DefaultSource is always hidden, and every other property is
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
        /// Rebuilds the children from the layout currently stored in DynamicLayout.
        /// </summary>
        public void OnDynamicLayoutChanged()
        {
            this.OnDynamicLayoutChanged(this.DynamicLayout);
        }

        /// <summary>
        /// A null reference leaves the children as they are. The slot and section updates run first
        /// and the reorder runs last, so children added here also take their place in layout order.
        /// </summary>
        private void OnDynamicLayoutChanged(KBObjectReference layoutRef)
        {
            if (layoutRef == null)
                return;

            // The referenced object's designer root must be a LayoutDefinitionRootNode, otherwise
            // this cast throws.
            var layoutElements = ((LayoutDefinitionRootNode)layoutRef.
                GetKBObject(base.FormDesignerPart.Model).
                Parts.Get<FormDesignerPart>().RootElement).
                GetChildByType<LayoutDefinitionUIElementsNode>();

            UpdateVariableSlotsInLayout(layoutElements);
            UpdateActionSlotsInLayout(layoutElements);
            UpdateTextblockSlotsInLayout(layoutElements);
            UpdateAttributesSectionsInLayout(layoutElements);
            UpdateActionsSectionsInLayout(layoutElements);
            ReorderContentNodes(layoutElements);
        }

        /// <summary>
        /// Pulls every IDynamicLayoutContentNode out of Children and appends them again in the
        /// order of the definition's elements, matched by LayoutSlotName. Other children keep their
        /// positions ahead of them. When several children share a slot name, only the first is put
        /// back.
        /// </summary>
        private void ReorderContentNodes(LayoutDefinitionUIElementsNode layoutElements)
        {
            List<BaseDesignerNode> dynamicLayoutContents = new List<BaseDesignerNode>();
            // The matches are copied into a list first because Children is changed right after.
            foreach (var layoutContent in this.Children.Where(n => n is IDynamicLayoutContentNode))
            {
                dynamicLayoutContents.Add(layoutContent);
            }

            this.Children.RemoveAll(dynamicLayoutContents);

            foreach (var layoutDefinitionNode in layoutElements.Children)
            {
                
                this.Children.Add(dynamicLayoutContents.
                    FirstOrDefault(n => (n as IDynamicLayoutContentNode).LayoutSlotName == layoutDefinitionNode.InternalName));
            }
        }
        /// <summary>
        /// Reads the candidate attributes of the current data source and picks the key, description
        /// and image attributes among them. It then creates nodes for variable slots that have none
        /// and drops variable nodes whose slot has left the layout. With no source, the list stays
        /// empty and all three attributes stay null.
        /// </summary>
        private void UpdateVariableSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            List<AbstractAttribute> candidateAttributes = new List<AbstractAttribute>();
            AbstractAttribute pkAtt = null, datt = null, iatt = null;

            var source = this.GetBaseKBObjectFromParent();
            if (source != null)
            {
                candidateAttributes = source.GetStructureInference().GetCandidateAttributes();
                if (candidateAttributes != null && candidateAttributes.Count > 0)
                {
                    GetSignificantAttributes(candidateAttributes,
                        out pkAtt, out datt, out iatt);
                }
            }

            UpdateVariableContents(candidateAttributes, layoutElements,
                pkAtt, datt, iatt);

            this.RemoveInvalidVariableNodes(layoutElements);
        }

        /// <summary>
        /// Adds a LayoutActionNode for each action definition that has none and lets it infer its
        /// properties from the definition. It then removes action nodes whose slot name no longer
        /// appears among the action definitions.
        /// </summary>
        private void UpdateActionSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            foreach (var actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionActionNode>())
            {
                // The negated All is true when some LayoutActionNode already carries this slot
                // name. For example, with a child on slot "Save", the definition "Save" is skipped
                // and "Delete" gets a new node.
                if (!this.Children.All(tv => !(tv is LayoutActionNode) || (tv as LayoutActionNode).LayoutSlotName != actionDefinition.InternalName))
                {
                    continue;
                }

                LayoutActionNode variableNode = new LayoutActionNode(this, (FormDesignerPart)base.FormDesignerPart);
                variableNode.LayoutSlotName = actionDefinition.InternalName;
                variableNode.InferPropertiesFromLayout(actionDefinition);
                this.AddNewChild(variableNode);
            }

            var toBeRemoved = new List<BaseDesignerNode>();
            // A lazy query, re-evaluated on each FirstOrDefault below against the current
            // definition children.
            var actionDefnitionNodes = layoutElements.Children.Where(v => v as LayoutDefinitionActionNode != null).Select(v => v as LayoutDefinitionActionNode);

            foreach (LayoutActionNode variableNode in this.GetChildrenByType<LayoutActionNode>())
            {
                var definitionNode = actionDefnitionNodes.FirstOrDefault(v => v.InternalName == variableNode.LayoutSlotName);
                if (definitionNode == null)
                {
                    toBeRemoved.Add(variableNode);
                }
            }

            this.Children.RemoveAll(toBeRemoved);
        }

        /// <summary>
        /// Same add-then-prune pass as for actions, applied to TextBlockNode children and textblock
        /// definitions.
        /// </summary>
        private void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            foreach (var txtDef in layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>())
            {
                if (!this.Children.All(layoutNode => !(layoutNode is TextBlockNode) || (layoutNode as TextBlockNode).LayoutSlotName != txtDef.InternalName))
                {
                    continue;
                }

                TextBlockNode txt = new TextBlockNode(this, (FormDesignerPart)base.FormDesignerPart);
                txt.LayoutSlotName = txtDef.InternalName;
                // The slot name also becomes the proposed internal name of the new textblock.
                txt.CandidateInternalName = txtDef.InternalName;
                AddNewChild(txt);
            }

            var toBeRemoved = new List<BaseDesignerNode>();
            var txtDefinitionNodes = layoutElements.Children.
                Where(v => v as LayoutDefinitionTextblockNode != null).
                Select(v => v as LayoutDefinitionTextblockNode);

            foreach (TextBlockNode txt in this.GetChildrenByType<TextBlockNode>())
            {
                var definitionNode = txtDefinitionNodes.
                    FirstOrDefault(v => v.InternalName == txt.LayoutSlotName);
                if (definitionNode == null)
                {
                    toBeRemoved.Add(txt);
                }
            }

            this.Children.RemoveAll(toBeRemoved);
        }

        /// <summary>
        /// For each attributes definition this adds an AttributesNode section and fills it with one
        /// child per attribute chosen by ExtractAttributesToInclude. The child type follows the
        /// variable source: an SDT field node, a variable based on the attribute, or an attribute
        /// node. All three take the attribute's proposed name and default visibility.
        /// </summary>
        private void UpdateAttributesSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            foreach (var attsNodes in layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>())
            {
                AttributesNode section = new AttributesNode(this, FormDesignerPart);
                section.CandidateInternalName = attsNodes.InternalName;
                section.LayoutSlotName = attsNodes.InternalName;
                this.AddNewChild(section);

                // The data source is resolved again for each definition. With none, the section is
                // added empty.
                KBObject datasource = GetBaseKBObjectFromParent();

                if (datasource != null)
                {
                    var candidateAtts = datasource.GetStructureInference().GetCandidateAttributes();

                    foreach (var att in this.ExtractAttributesToInclude(candidateAtts, attsNodes))
                    {
                        AttributeNode attNode;
                        VariableNode varNode;
                        SDTVariableNode sdtNode;
                        // Evaluated per attribute. GetSelectedSource throws for a source object of
                        // an unsupported type.
                        DynamicLayoutVariableSourceEnum source = this.GetLayoutVariableSourceFromDataSource();
                        switch(source)
                        {
                            case DynamicLayoutVariableSourceEnum.SDT:
                                sdtNode = new SDTVariableNode(section, (FormDesignerPart)base.FormDesignerPart);
                                sdtNode.CandidateInternalName = att.CandidateInternalName;
                                // SDT fields are bound by the attribute's name rather than by its
                                // key.
                                sdtNode.Field = att.Name;
                                sdtNode.Visible = att.VisibleDefault;
                                section.AddNewChild(sdtNode);
                                break;
                            case DynamicLayoutVariableSourceEnum.Variable:
                                varNode = new VariableNode(section, (FormDesignerPart)base.FormDesignerPart);
                                varNode.CandidateInternalName = att.CandidateInternalName;
                                // The variable is based on the attribute's object key.
                                varNode.BasedOn = new Common.Types.BasedOnReference(att.BasedOn.ObjKey);
                                varNode.Visible = att.VisibleDefault;
                                section.AddNewChild(varNode);
                                break;
                            case DynamicLayoutVariableSourceEnum.Attribute:
                                attNode = new AttributeNode(section, (FormDesignerPart)base.FormDesignerPart);
                                attNode.CandidateInternalName = att.CandidateInternalName;
                                // The attribute node refers to the same key directly.
                                attNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                                attNode.Visible = att.VisibleDefault;
                                section.AddNewChild(attNode);
                                break;
                        }
                    }
                }
            }

            // After the sections are added, any AttributesNode whose slot no longer matches an
            // attributes definition is removed.
            RemoveInvalidAttributesNodes(layoutElements);
        }

        /// <summary>
        /// Removes AttributesNode children whose LayoutSlotName equals no attributes definition's
        /// internal name.
        /// </summary>
        private void RemoveInvalidAttributesNodes(LayoutDefinitionUIElementsNode layoutElements)
        {
            var toBeRemoved = new List<BaseDesignerNode>();
            var attsDefinitionNodes = layoutElements.
                Children.Where(v => v as LayoutDefinitionAttributesNode != null).
                Select(v => v as LayoutDefinitionAttributesNode);

            foreach (AttributesNode variableNode in this.GetChildrenByType<AttributesNode>())
            {
                var definitionNode = attsDefinitionNodes.FirstOrDefault(v => v.InternalName == variableNode.LayoutSlotName);
                if (definitionNode == null)
                {
                    toBeRemoved.Add(variableNode);
                }
            }

            this.Children.RemoveAll(toBeRemoved);
        }

        /// <summary>
        /// Adds one ActionsNode section per actions definition, named and slotted after it.
        /// </summary>
        private void UpdateActionsSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            foreach (var actionsNodes in layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>())
            {
                ActionsNode section = new ActionsNode(this, FormDesignerPart);
                section.CandidateInternalName = actionsNodes.InternalName;
                section.LayoutSlotName = actionsNodes.InternalName;
                this.AddNewChild(section);
            }
        }

        /// <summary>
        /// Picks which candidate attributes fill a section. All returns them all, and None or any
        /// other value returns nothing. Unused leaves out attributes that a LayoutVariableNode
        /// child already uses, either as its Attribute or as its attribute BasedOn. For example,
        /// with candidates A, B and C, one node on A and another based on C, only B is returned.
        /// </summary>
        private IEnumerable<AbstractAttribute> ExtractAttributesToInclude(List<AbstractAttribute> candidateAtts, LayoutDefinitionAttributesNode attsNodes)
        {
            IEnumerable<AbstractAttribute> attsRes;
            switch (attsNodes.AttributeImportInference)
            {
                case AttributeImportInferenceEnum.All:
                    attsRes = candidateAtts;
                    break;
                case AttributeImportInferenceEnum.Unused:
                    // The used keys are collected eagerly here. Only the Where below is deferred
                    // until the caller enumerates it.
                    ICollection<EntityKey> usedAttsKeys = new BaseCollection<EntityKey>();
                    foreach (var varNode in this.GetChildrenByType<LayoutVariableNode>())
                    {
                        if (varNode.Attribute != null)
                        {
                            usedAttsKeys.Add(varNode.Attribute.EntityKey);
                        }

                        if (varNode.BasedOn != null && varNode.BasedOn.BasedOn == Common.Types.BasedOnType.Attribute)
                        {
                            usedAttsKeys.Add(varNode.BasedOn.ObjKey);
                        }
                    }
                    attsRes = candidateAtts.Where(att => !usedAttsKeys.Contains(att.BasedOn.ObjKey));
                    break;
                case AttributeImportInferenceEnum.None:
                default:
                    attsRes = Enumerable.Empty<AbstractAttribute>();
                    break;
            }

            return attsRes;
        }

        
        /// <summary>
        /// A grid parent takes precedence. In that case only the grid's BaseTrn, DataProvider and
        /// GridSDT are tried, in that order, and this node's own properties are ignored, so null is
        /// returned when the grid has none. Outside a grid, this node's BaseTrn, DataProvider and
        /// BasedOnSDT are tried in that order.
        /// </summary>
        public KBObject GetBaseKBObjectFromParent()
        {
            BaseGridNode g = this.Parent as BaseGridNode;

            if (g != null)
            {
                if (g.BaseTrn != null)
                {
                    return g.BaseTrn.GetKBObject(FormDesignerPart.Model);
                }
                if (g.DataProvider != null)
                {
                    return g.DataProvider.GetKBObject(FormDesignerPart.Model);
                }
                if (g.GridSDT != null)
                {
                    return g.GridSDT.GetKBObject(FormDesignerPart.Model);
                }
                return null;
            }

            if (this.BaseTrn != null)
            {
                return this.BaseTrn.GetKBObject(FormDesignerPart.Model);
            }

            if (this.DataProvider != null)
            {
                return this.DataProvider.GetKBObject(FormDesignerPart.Model);
            }

            if (this.BasedOnSDT != null)
            {
                return this.BasedOnSDT.GetKBObject(FormDesignerPart.Model);
            }

            return null;
        }


        /// <summary>
        /// Maps the source object's type to a Datasource_Enum. No source counts as Transaction. A
        /// source of any other type than the four checked throws an SDPanelDesignerException that
        /// carries the object's name.
        /// </summary>
        private Datasource_Enum GetSelectedSource()
        {
            KBObject baseKBObject = GetBaseKBObjectFromParent();

            if (baseKBObject == null)
            {
                return Datasource_Enum.Transaction;
            }
            else if (baseKBObject is Transaction)
            {
                return Datasource_Enum.Transaction;
            }
            else if (baseKBObject is DataProvider)
            {
                return Datasource_Enum.DataProvider;
            }
            else if (baseKBObject is SDT)
            {
                return Datasource_Enum.SDT;
            }
            else if (baseKBObject is Procedure)
            {
                return Datasource_Enum.Procedure;
            }

            throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.ObjectIsNotValidSourceForLayoutBasedRegion, baseKBObject.Name));
        }

        /// <summary>
        /// Drops LayoutVariableNode children whose LayoutSlotName matches no variable definition in
        /// the layout.
        /// </summary>
        private void RemoveInvalidVariableNodes(LayoutDefinitionUIElementsNode layoutElements)
        {
            var toBeRemoved = new List<BaseDesignerNode>();
            var varDefinitionNodes = layoutElements.Children.Where(v => v as LayoutDefinitionVariableNode != null).Select(v => v as LayoutDefinitionVariableNode);

            foreach (LayoutVariableNode variableNode in GetChildrenByType<LayoutVariableNode>())
            {
                var definitionNode = varDefinitionNodes.FirstOrDefault(v => v.InternalName == variableNode.LayoutSlotName);
                if (definitionNode == null)
                {
                    toBeRemoved.Add(variableNode);
                }
            }
            this.Children.RemoveAll(toBeRemoved);
        }

        /// <summary>
        /// Creates a LayoutVariableNode for each variable definition that no child holds yet. It
        /// sets the node's source and lets it infer its properties from the significant attributes,
        /// the candidates and the definition.
        /// </summary>
        private void UpdateVariableContents(List<AbstractAttribute> candidateAttributes, 
            LayoutDefinitionUIElementsNode layoutElements,
            AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt)
        {
            foreach (var varDefinition in layoutElements.GetChildrenByType<LayoutDefinitionVariableNode>())
            {
                // True only when no LayoutVariableNode child carries this definition's name as its
                // slot.
                if (this.Children.All(tv => !(tv is LayoutVariableNode) || (tv as LayoutVariableNode).LayoutSlotName != varDefinition.InternalName))
                {
                    LayoutVariableNode varNode = new LayoutVariableNode(this, base.FormDesignerPart);
                    varNode.LayoutSlotName = varDefinition.InternalName;
                    varNode.Source = this.GetLayoutVariableSourceFromDataSource();
                    varNode.InferPropertiesFromDatasource(pkAtt, datt, iatt, candidateAttributes, varDefinition);
                    this.AddNewChild(varNode);
                }
            }
        }

        /// <summary>
        /// Procedure and DataProvider sources give Variable, and an SDT gives SDT. A transaction,
        /// which also covers having no source, falls back to DefaultSource.
        /// </summary>
        private DynamicLayoutVariableSourceEnum GetLayoutVariableSourceFromDataSource()
        {
            DynamicLayoutVariableSourceEnum source;
            Datasource_Enum selectedSource = this.GetSelectedSource();
            switch (selectedSource)
            {
                case Datasource_Enum.Procedure:
                case Datasource_Enum.DataProvider:
                    source = DynamicLayoutVariableSourceEnum.Variable;
                    break;
                case Datasource_Enum.SDT:
                    source = DynamicLayoutVariableSourceEnum.SDT;
                    break;
                default:
                    source = this.DefaultSource;
                    break;
            }
            return source;
        }

        /// <summary>
        /// Each out value stays null unless found. The key attribute is set only when exactly one
        /// candidate is a key, so a two-attribute key gives null. For description and image, the
        /// loop keeps the last matching candidate.
        /// </summary>
        private static void GetSignificantAttributes(List<AbstractAttribute> candidateAttributes, out AbstractAttribute pkAtt, out AbstractAttribute datt, out AbstractAttribute iatt)
        {
            pkAtt = null;
            datt = null;
            iatt = null;

            if (candidateAttributes.Where(att => att.IsPrimaryKey).Count() == 1) // Primary key cannot be inferred if the transaction has more than one attribute as key
            {
                pkAtt = candidateAttributes.First(att => att.IsPrimaryKey);
            }

            foreach (var att in candidateAttributes)
            {
                if (att.IsDescriptionAttribute)
                    datt = att;

                if (att.IsImageAttribute)
                    iatt = att;
            }
        }
        #endregion

        #region Layout Transformation
        /// <summary>
        /// Loads the referenced panel and its definition root, takes the user region for the
        /// platform and orientation of layoutRoot, applies the grid edits to it and returns its XML
        /// text.
        /// </summary>
        internal string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
        {
            var obj = this.DynamicLayout.GetKBObject(base.FormDesignerPart.Model);
            LayoutDefinitionRootNode definitonRoot = (LayoutDefinitionRootNode)obj.
                Parts.Get<FormDesignerPart>().RootElement;

            XmlNode res = GetDynamicLayoutFormUserRegionRoot(obj, definitonRoot, layoutRoot);
            ApplyGridTransformations(res, definitonRoot, layoutRoot, s);
            return res.OuterXml;
        }

        /// <summary>
        /// Builds the control and variable maps, then locates the grid element with the
        /// definition's XPath and throws when it is missing. It applies the parent grid's height,
        /// name, default action and SDT collection. After that it renames variables inside the
        /// grid's custom-properties string and runs the auxiliary-variable, child and renaming
        /// steps in that order.
        /// </summary>
        public void ApplyGridTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, LayoutSize s)
        {
            LayoutDefinitionUIElementsNode layoutElements = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
            var modifiedNodes = new List<XmlNode>();
            var mapDictionary = new Dictionary<string, string>();
            var variableDictionary = new Dictionary<string, string>();

            GetControlsAndVariablesTransformationMap(mapDictionary, variableDictionary);

            XmlNode gridNode = node.SelectSingleNode(rootNode.GridXpathSearchExpression);
            if (gridNode == null)
            {
                throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, this.DynamicLayout.GetName(FormDesignerPart.Model), rootNode.GetControlNameFromId("Grid")));
            }

            // This path relies on the parent being a grid. Its scroll height, control name,
            // default action and grid type drive the edits below.
            BaseGridNode g = this.Parent as BaseGridNode;

            // Height is written only when it differs from "100%", so a full-height grid keeps
            // whatever the layout already had.
            if (g.ScrollHeight != "100%")
            {
                SDLayoutHelper.SetProperty(node, "height", g.ScrollHeight);
            }

            // The grid element must already carry a controlName attribute, which is overwritten
            // with the parent grid's control name.
            gridNode.Attributes["controlName"].Value = g.GetControlNameFromId("Grid");

            if (g.ShouldGenerateDefaultAction())
            {
                SDLayoutHelper.SetProperty(gridNode, "defaultAction", g.GetEventNameFromId("DefaultAction"));
            }

            if (g.GridType == GridType_Enum.SDTGrid)
            {
                // Only SDT grids are bound to a collection, taken from the parent grid.
                SDLayoutHelper.SetProperty(gridNode, "collection", g.GetSDTCollection());
            }

            if (gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
            {
                string patternProperties = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;

                // Each variable mapping is applied as a plain substring replacement over the whole
                // string, in dictionary order.
                foreach (var pair in variableDictionary)
                {
                    patternProperties = patternProperties.Replace(pair.Key, pair.Value);
                    // The custom-properties value can hold variable names with the '&' either raw
                    // or escaped as "&amp;", so each mapping is applied in both forms. For example
                    // "&Name" becomes "&Content1_Name", and "&amp;Name" becomes
                    // "&amp;Content1_Name".
                    patternProperties = patternProperties.Replace(pair.Key.Replace("&", "&amp;"), pair.Value.Replace("&", "&amp;"));
                }

                gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value = patternProperties;
            }

            // The grid element joins the shared modifiedNodes list, which the auxiliary-variable
            // and child transformations receive and add to.
            modifiedNodes.Add(gridNode);

            this.ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes, layoutRoot, s);
            this.ApplyChildrenTransformations(node, rootNode, layoutElements, modifiedNodes, layoutRoot, s);
            // Renaming runs last, using the maps built before any edits.
            this.AddNamespaceToControlNamesAndEvents(node, rootNode, mapDictionary, variableDictionary);
        }

        /// <summary>
        /// Same flow as GetGridLayout, with the detail edits instead of the grid edits.
        /// </summary>
        internal string GetDetailLayout(LayoutSize s, XmlNode layoutRoot)
        {
            var obj = this.DynamicLayout.GetKBObject(base.FormDesignerPart.Model);
            LayoutDefinitionRootNode definitonRoot = (LayoutDefinitionRootNode)obj.
                Parts.Get<FormDesignerPart>().RootElement;

            XmlNode res = GetDynamicLayoutFormUserRegionRoot(obj, definitonRoot, layoutRoot);
            ApplyDetailTransformations(res, definitonRoot, layoutRoot, s);
            return res.OuterXml;
        }

        /// <summary>
        /// Like ApplyGridTransformations but without the grid element. Auxiliary variables are
        /// renamed first, then each content child edits the XML, then control names and click
        /// events get their prefix.
        /// </summary>
        public void ApplyDetailTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, LayoutSize s)
        {
            var mapDictionary = new Dictionary<string, string>();
            var variableDictionary = new Dictionary<string, string>();
            var modifiedNodes = new List<XmlNode>();

            this.GetControlsAndVariablesTransformationMap(mapDictionary, variableDictionary);
            this.ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes, layoutRoot, s);
            LayoutDefinitionUIElementsNode layoutNotesRoot = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
            this.ApplyChildrenTransformations(node, rootNode, layoutNotesRoot, modifiedNodes, layoutRoot, s);
            this.AddNamespaceToControlNamesAndEvents(node, rootNode, mapDictionary, variableDictionary);
        }

        /// <summary>
        /// For each control mapping, every element in the owning document with that controlName is
        /// renamed. XPath "//" searches from the document root, not only under node. Then every
        /// onClickEvent equal to a layout event's name is replaced by this node's event name for
        /// that event's method.
        /// </summary>
        private void AddNamespaceToControlNamesAndEvents(XmlNode node, LayoutDefinitionRootNode rootNode, Dictionary<string,string> controlNameMap, Dictionary<string,string> variableNameMap)
        {
            foreach (var pair in controlNameMap)
            {
                // The map key is inserted into the XPath as a double-quoted literal.
                foreach (object item in node.SelectNodes(String.Format("//*[@controlName=\"{0}\"]", pair.Key)))
                {
                    SDLayoutHelper.SetProperty(item, "controlName", pair.Value);
                }
            }

            foreach (var eventDef in rootNode.GetLayoutDefinitionEventNodes())
            {
                foreach (object item in node.SelectNodes(String.Format("//*[@onClickEvent=\"{0}\"]", eventDef.GetLayoutEventName())))
                {
                    SDLayoutHelper.SetProperty(item, "onClickEvent", this.GetEventNameFromId(eventDef.MethodName));
                }
            }
        }


        /// <summary>
        /// For each auxiliary variable of the layout panel, data elements under node whose
        /// attribute equals "&amp;" plus the name are rewritten to this node's name for that
        /// variable. For example, "&amp;Total" becomes "&amp;" plus GetVariableNameFromId("Total").
        /// The ".//" path keeps the search inside node, and each changed element is added to
        /// modifiedNodes.
        /// </summary>
        private void ApplyAuxiliarVariableTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
        {
            var layoutVariables = LayoutContentNode.GetAuxiliarVariables(rootNode);
            foreach (var variable in layoutVariables)
            {
                foreach (XmlNode dataAttCandidate in node.SelectNodes(String.Format(".//data[@attribute=\"&{0}\"]", variable.Name)))
                {
                    dataAttCandidate.Attributes["attribute"].Value = "&" + this.GetVariableNameFromId(variable.Name);
                    modifiedNodes.Add(dataAttCandidate);
                }
            }
        }

        /// <summary>
        /// Hands the XML to each content child in its current child order, which follows the
        /// definition after ReorderContentNodes.
        /// </summary>
        private void ApplyChildrenTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
        {
            foreach (var child in this.Children.Where(n => n is IDynamicLayoutContentNode))
            {
                (child as IDynamicLayoutContentNode).ApplyTransformation(node, layoutNode, modifiedNodes, layoutRoot, s);
            }
        }


        /// <summary>
        /// Layout generation for this node always uses the detail form of the layout.
        /// </summary>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            return GetDetailLayout(s, layoutRoot);
        }

        /// <summary>
        /// Maps event names in the layout panel to the names used here. Events whose internal id
        /// the parent also defines map to the parent's event name, and each dynamic method maps the
        /// layout event's "Event" name to this node's event name. Dictionary.Add throws if two
        /// entries produce the same layout name.
        /// </summary>
        public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutRootNode)
        {
            var mapDictionary = new Dictionary<string, string>();
            var contentMap = this.Parent.GetMethodDefinitionDictionary();
            foreach (var eventDef in layoutRootNode.GetMethodDefinitionDictionary().Values)
            {
                if (contentMap.ContainsKey(eventDef.InternalId))
                {
                    mapDictionary.Add(layoutRootNode.GetEventNameFromId(eventDef.InternalId), this.Parent.GetEventNameFromId(eventDef.InternalId));
                }
            }

            var dynamicMethods = this.GetDynamicMethods();

            foreach (var eventDef in dynamicMethods)
            {
                var layoutRootEvent = layoutRootNode.GetLayoutDefinitionEventNode(eventDef.InternalId);
                mapDictionary.Add(layoutRootEvent.GetEventNameFromId("Event"), this.GetEventNameFromId(eventDef.InternalId));
            }
            return mapDictionary;
        }

        /// <summary>
        /// Fills the caller's two maps. Under a grid, the layout's grid control name maps to the
        /// parent grid's. Each content child adds its own controls and variables. Each auxiliary
        /// variable maps "&amp;Name" to "&amp;" plus this node's name for it. Every other named
        /// control in the panel is then prefixed; for example, "Button1" under a content node named
        /// "Content1" outside a grid becomes "Content1_Button1".
        /// </summary>
        public void GetControlsAndVariablesTransformationMap(Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            SDPanel sdPanel = this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model) as SDPanel;
            LayoutDefinitionRootNode sdPanelRootNode = sdPanel.Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;


            if (this.Parent is BaseGridNode)
            {
                // Add throws if the key is already present, so callers pass fresh dictionaries.
                controlNameMap.Add(sdPanelRootNode.GetControlNameFromId("Grid"), this.Parent.GetControlNameFromId("Grid"));
            }

            LayoutDefinitionUIElementsNode sdPanelUiElements = sdPanelRootNode.GetChildByType<LayoutDefinitionUIElementsNode>();

            foreach (var layoutContent in this.Children.Where(n => n is IDynamicLayoutContentNode))
            {
                (layoutContent as IDynamicLayoutContentNode).AddControlsToTransformationMap(sdPanelUiElements, controlNameMap, variableNameMap);
            }

            var layoutVariables = LayoutContentNode.GetAuxiliarVariables(sdPanelRootNode);
            foreach (var variable in layoutVariables)
            {
                variableNameMap["&" + variable.Name] = "&" + this.GetVariableNameFromId(variable.Name);
            }
            // Selects every element of the serialized panel that has a non-empty controlName.
            XmlNodeList nodes = GetDynamicLayoutFrom(sdPanel).SelectNodes("//*[@controlName][@controlName!=\"\"]");

            foreach (XmlNode dynNode in nodes)
            {
                // Names already mapped by the grid or by a content child keep that mapping. Only
                // the rest get the generic prefix.
                if (!controlNameMap.ContainsKey(dynNode.Attributes["controlName"].Value))
                {
                    controlNameMap[dynNode.Attributes["controlName"].Value] = (this.Parent is BaseGridNode ? this.Parent.InternalName : this.InternalName) + "_" + dynNode.Attributes["controlName"].Value;

                }
            }
        }
        #endregion
        #region IGetCommands Members

        /// <summary>
        /// Changing the layout is offered only outside a grid. Opening it is always offered.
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
        /// No child types are offered for manual adding. Children come from the layout sync.
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            return Enumerable.Empty<Type>();
        }

        #region IMethodsGenerator Members

        #region IDynamicMethodsGenerator Members

        /// <summary>
        /// Produces one hidden or visible method definition per event node of the layout
        /// definition. Each uses the event's method name, type and visibility, and an event-name
        /// pattern built through the current control and variable maps.
        /// </summary>
        public ICollection<MethodDefAttribute> GetDynamicMethods()
        {
            ICollection<MethodDefAttribute> methodDef = new BaseCollection<MethodDefAttribute>();
            var definitionRoot = GetLayoutDefinitionUIElements(); ;
            var layoutRoot = (LayoutDefinitionRootNode)definitionRoot.FormDesignerPart.RootElement;
            KBObject definitonRoot = definitionRoot.FormDesignerPart.KBObject;

            var definitionRootXml = new XmlDocument();
            XmlElement definitionRootNode = definitionRootXml.CreateElement("detail");
            (definitonRoot as SDPanel).PatternPart.PanelElement.ToXml(definitionRootNode, Packages.Patterns.Objects.SerializationFormat.NormalizedXml); ;
            definitionRootXml.AppendChild(definitionRootNode);

            var controlTransformation = new Dictionary<string, string>();
            var variableTransformation = new Dictionary<string, string>();

            this.GetControlsAndVariablesTransformationMap(controlTransformation, variableTransformation);

            foreach (var eventDef in layoutRoot.GetLayoutDefinitionEventNodes())
            {
                var mdAtt = new MethodDefAttribute(eventDef.MethodName, eventDef.MethodType, eventDef.MethodVisibilityTypeEnum, eventDef.GetFinalGenerationEventNamePattern(controlTransformation, variableTransformation), false);

                methodDef.Add(mdAtt);
            }
            return methodDef;
        }

        /// <summary>
        /// Looks up the layout event node for the method's internal id and returns its user-written
        /// source, renamed by GetMappedSource.
        /// </summary>
        public override string GetMethod(MethodDefAttribute method)
        {
            string methodId = method.InternalId;
            LayoutDefinitionUIElementsNode definitionElementsNode = this.GetLayoutDefinitionUIElements();
            var layoutEventNode = (definitionElementsNode.Parent as LayoutDefinitionRootNode).GetLayoutDefinitionEventNode(methodId);

            return this.GetMappedSource(layoutEventNode.GetUserDefinedEventSource(), definitionElementsNode);
        }

        /// <summary>
        /// Same as GetMethod, for a standard event taken from the definition root by id.
        /// </summary>
        public string GetStandardMethodSource(string eventId)
        {
            LayoutDefinitionUIElementsNode definitionElementsNode = this.GetLayoutDefinitionUIElements();
            LayoutDefinitionRootNode definitionRootNode = (LayoutDefinitionRootNode)definitionElementsNode.FormDesignerPart.RootElement;

            return this.GetMappedSource(definitionRootNode.GetStandardEventNameSourceFromId(eventId), definitionElementsNode);
        }

        /// <summary>
        /// Returns null for null source. Otherwise it rewrites the layout's event code in three
        /// regex passes, each replacement decided by a ControlMatchEvaluator over one map. The
        /// passes are, in order: words enclosed by non-word characters against the control map,
        /// "&amp;" names against the variable map, and Do calls against the event-name map.
        /// </summary>
        private string GetMappedSource(string layoutSource, LayoutDefinitionUIElementsNode layoutElements)
        {
            KBObject definitionRoot = null;
            LayoutDefinitionRootNode definitionRootNode = null;

            if (layoutSource != null)
            {
                definitionRoot = layoutElements.FormDesignerPart.KBObject;
                definitionRootNode = (LayoutDefinitionRootNode)layoutElements.FormDesignerPart.RootElement;
            }
            else
            {
                return null;
            }

            var controlDictionary = new Dictionary<string, string>();
            var variableDictionary = new Dictionary<string, string>();

            GetControlsAndVariablesTransformationMap(controlDictionary, variableDictionary);

            var methodDictionary = GetMethodNameTransformationMap(definitionRootNode);

            // "\W(\w+)\W" captures a word together with one delimiter on each side, for example
            // "(Name)" captures Name.
            var newSource = Regex.Replace(layoutSource,
                "\\W(\\w+)\\W",
                new MatchEvaluator(new ControlMatchEvaluator(controlDictionary).Evaluator));

            // Matches "&", a letter, then letters, digits or underscores, plus at most one
            // following non-word character, for example "&Total;".
            newSource = Regex.Replace(newSource,
                "(&[a-zA-Z][a-zA-Z_0-9]*)\\W?",
                new MatchEvaluator(new ControlMatchEvaluator(variableDictionary).Evaluator));

            // Matches Do, whitespace, then a quoted text from the first quote to the last one on
            // the line, since ".+" is greedy; for example, in Do 'Refresh' the group is 'Refresh'.
            newSource = Regex.Replace(newSource,
                "Do[\\s\\t]+([\\x27\\x22].+[\\x27\\x22])",
                new MatchEvaluator(new ControlMatchEvaluator(methodDictionary).Evaluator));

            newSource = this.RemoveUnneededSlots(newSource);

            return newSource;
        }

        private string RemoveUnneededSlots(String eventSource)
        {
            return eventSource;
        }


        /// <summary>
        /// Layout methods carry no generated parameter list, and user parameters are not kept.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        #endregion

        #endregion

        #region IVariablesGenerator members

        /// <summary>
        /// Declares one hidden variable per auxiliary variable of the layout. The doubled braces
        /// are String.Format escapes, so for a variable "Total" the name pattern is the literal
        /// "{InternalName}_Total".
        /// </summary>
        public ICollection<VariableDefAttribute> GetDynamicVariables()
        {
            ICollection<VariableDefAttribute> variableDef = new List<VariableDefAttribute>();

            var obj = DynamicLayout.GetKBObject(base.FormDesignerPart.Model);
            LayoutDefinitionRootNode definitonRoot = (LayoutDefinitionRootNode)obj.
                Parts.Get<FormDesignerPart>().RootElement;

            var layoutVariables = LayoutContentNode.GetAuxiliarVariables(definitonRoot);

            foreach (var variable in layoutVariables)
            {
                variableDef.Add(new VariableDefAttribute(variable.Name,
                    VariableVisibilityType_Enum.Hidden,
                    String.Format("{{InternalName}}_{0}", variable.Name),
                    false));
            }
            return variableDef;
        }

        /// <summary>
        /// Enumerated lazily. Each auxiliary variable of the layout is cloned into varPart under
        /// its own name as id. When BasedOnSDT is set, a collection variable of that SDT is added
        /// under the id "SDTVariable".
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            foreach (Variable var in LayoutContentNode.GetAuxiliarVariables((LayoutDefinitionRootNode)this.DynamicLayout.GetKBObject(base.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement))
            {
                yield return new FormVariable((Variable)var.Clone(varPart), var.Name);
            }

            if (this.BasedOnSDT != null)
            {
                Variable sdtVar = new Variable(varPart);
                SDT basedOnSDT = this.BasedOnSDT.GetKBObject(base.FormDesignerPart.Model) as SDT;
                // The custom type marks the variable as a collection of the SDT rather than a
                // single item.
                sdtVar.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(basedOnSDT, eDBType.COLLECTION));
                yield return new FormVariable(sdtVar, "SDTVariable");
            }
        }

        #endregion

        /// <summary>
        /// Final name of the variable declared by the class's VariableDef attribute.
        /// </summary>
        internal string BasedOnSDTVariableName()
        {
            return GetVariableNameFromId("SDTVariable");
        }

        #region ICanDeleteChildNode Members

        /// <summary>
        /// Only a LayoutVariableNode without a slot name may be deleted. Slot-bound children follow
        /// the layout definition.
        /// </summary>
        public bool CanDeleteChild(BaseDesignerNode child)
        {
            return child is LayoutVariableNode && string.IsNullOrEmpty((child as LayoutVariableNode).LayoutSlotName);
        }

        #endregion

        /// <summary>
        /// UI-elements child of the referenced panel's definition root. The caller needs
        /// DynamicLayout set.
        /// </summary>
        internal LayoutDefinitionUIElementsNode GetLayoutDefinitionUIElements()
        {
            var obj = this.DynamicLayout.GetKBObject(base.FormDesignerPart.Model);
            LayoutDefinitionRootNode definitonRoot = (LayoutDefinitionRootNode)obj.
                Parts.Get<FormDesignerPart>().RootElement;
            return definitonRoot.GetChildByType<LayoutDefinitionUIElementsNode>();
        }

        /// <summary>
        /// Serializes the panel's pattern part as normalized XML under a new "detail" root,
        /// building a fresh document on each call.
        /// </summary>
        private static XmlDocument GetDynamicLayoutFrom(object layout)
        {
            SDPanel sdPanel = layout as SDPanel;
            XmlDocument doc = new XmlDocument();
            XmlElement detailElement = (XmlElement)doc.CreateElement("detail");
            sdPanel.PatternPart.PanelElement.ToXml(detailElement, Packages.Patterns.Objects.SerializationFormat.NormalizedXml);
            doc.AppendChild(detailElement);
            return doc;
        }

        /// <summary>
        /// Reads the target Platform and Orientation from layoutRoot and starts from the first
        /// layout element. A candidate matches when, for each of the two attributes, either side
        /// lacks it or both values are equal, and the last matching candidate wins. For example,
        /// with target A/Portrait and layouts [none], [A, Landscape], [A, Portrait], the third is
        /// chosen. The user region is then selected inside it with the definition's XPath.
        /// </summary>
        private static XmlNode GetDynamicLayoutFormUserRegionRoot(object layout, object definitionRoot, object layoutRoot)
        {
            string platform=null, orientation=null;
            if (((XmlNode)layoutRoot).Attributes["Platform"] != null)
                platform = ((XmlNode)layoutRoot).Attributes["Platform"].Value;
            if (((XmlNode)layoutRoot).Attributes["Orientation"] != null)
                orientation = ((XmlNode)layoutRoot).Attributes["Orientation"].Value;

            XmlDocument layoutDocument = GetDynamicLayoutFrom(layout);
            XmlNode associatedLayout = layoutDocument.SelectSingleNode("//layout");

            foreach(XmlNode layoutCandidate in layoutDocument.SelectNodes("//layout"))
            {
                var p1 = (((XmlNode)layoutCandidate).Attributes["Platform"] != null) ? ((XmlNode)layoutCandidate).Attributes["Platform"].Value : null;
                var p2 = (((XmlNode)layoutCandidate).Attributes["Orientation"] != null) ? ((XmlNode)layoutCandidate).Attributes["Orientation"].Value : null;
                bool isBestMatch = true;
                if (platform != null && p1 != null)
                    isBestMatch = platform == p1;

                if (orientation != null && p2 != null)
                    isBestMatch = isBestMatch && orientation == p2;

                if (isBestMatch)
                {
                    associatedLayout = layoutCandidate;
                }
            }

            return associatedLayout.SelectSingleNode(((LayoutDefinitionRootNode)definitionRoot).UserRegionXpathSearchExpression);
        }

        /// <summary>
        /// User-declared variables of the layout panel: it drops those produced by the layout
        /// designer's last generation and the standard ones. The filter is lazy and runs when
        /// enumerated.
        /// </summary>
        private static IEnumerable<Variable> GetAuxiliarVariables(object layoutRootNode)
        {
            var layoutGeneratedVariables = ((BaseDesignerRootNode)layoutRootNode).LastGeneratedVariables();
            return (((BaseDesignerNode)layoutRootNode).FormDesignerPart.KBObject as SDPanel).GetPart().Variables.Where(var => !layoutGeneratedVariables.Contains(var.Name) && !var.IsStandard);
        }

        #region INodeUIValidator Members

        /// <summary>
        /// Never rejects a value. A new DynamicLayout triggers the child rebuild using the proposed
        /// value itself rather than the stored property.
        /// </summary>
        public bool Validate(string propName, object value)
        {
            if (propName == "DynamicLayout")
            {
                this.OnDynamicLayoutChanged(value as KBObjectReference);
            }
            
            return true;
        }

        #endregion

        public override int GetHelpPageId()
        {
            return 20896;
        }
    }

}
