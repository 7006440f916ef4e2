/*
 * Keeps a layout content node's children in step with the dynamic layout web panel it points to,
 * reads grid settings from that layout and checks where it is placed. OnDynamicLayoutChanged
 * compares the layout root's VersionNumber with the stored
 * LastDynamicLayoutStructureVersionNumber. Only when they differ does it run the slot and section
 * updates, reorder the content nodes, and then store the new version. Several helpers resolve the
 * layout the same way: they cast DynamicLayout's KB object to WebPanel and take the root of its
 * FormDesignerPart. Validation fails unless this form's root node is that layout's root.
 */
using System;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using System.Collections.Generic;
using Artech.Architecture.Common.Entities;
using System.Linq;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Attributes;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Types;
using Artech.Common.Helpers.String;
using System.Xml;
using Artech.Core.Helpers;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons),
                    CaptionProperties = nameof(DynamicLayout),
                    ManagesChildrenSet = true,
                    InternalNameVisible = false)]
    [ControlDef("InvisibleControlsSection", ControlType_Enum.Local, ControlVisibilityType_Enum.Private, "{InternalName}_InvisibleControlsSection", true)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.Private, "{InternalName}_SDT", true)]
    internal partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator,
                                                             IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty,
                                                             IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode,
                                                             INodeGetDefaultValue, IContentPageProperties
    {

        /// <summary>
        /// Looks for propName among the custom properties of the layout's grid. It returns 1 when
        /// there is no layout, no grid element, no custom-properties attribute or no Property with
        /// that Name. On a match it returns the parsed Value, so "3" gives 3 and a Value that is
        /// not an integer gives 0.
        /// </summary>
        private int GetColumnsForScreenSize(string propName)
        {
            int defaultValue = 1;
            if (DynamicLayout != null)
            {
                // The web form definition arrives as an XML string; LoadXml throws if it is not
                // well-formed.
                string definitionXml = WebFormPart.GetDefinition(DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<WebFormPart>());
                XmlDocument patternXml = new XmlDocument();
                patternXml.LoadXml(definitionXml);
                // "//grid" takes the first grid element at any depth in the definition.
                object gridNode = patternXml.SelectSingleNode("//grid");
                object customDefinitions = null;
                if (gridNode != null)
                {
                    customDefinitions = ((XmlNode)gridNode).Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
                }
                // If there is no grid, customDefinitions is still null here, so the code falls
                // through to the default of 1.
                XmlAttribute patternAttribute = (XmlAttribute)customDefinitions;
                if (patternAttribute != null)
                {
                    string customPropertiesXml = patternAttribute.Value;
                    XmlDocument customPropertiesDocument = new XmlDocument();
                    customPropertiesDocument.LoadXml(customPropertiesXml);
                    // Finds the Name element whose text equals propName; its parent Property holds
                    // the Value sibling read below.
                    XmlNode xmlDefOfColumnsSetting = customPropertiesDocument.SelectSingleNode($"//Property/Name[text()='{propName}']");
                    if (xmlDefOfColumnsSetting != null)
                    {
                        // The TryParse result is not checked, so columns keeps whatever TryParse
                        // wrote to it, which is 0 on failure.
                        var tryParseRes = Int32.TryParse(xmlDefOfColumnsSetting.ParentNode.SelectSingleNode("./Value").InnerText, out int columns);
                        return columns;
                    }
                }
            }
            return defaultValue;
        }
        /******************************************************************************************************
        *************** Perform validation internally not using messages with Generator code ******************
        ******************************************************************************************************/
        protected override bool InternalValidateData(OutputMessages output)
        {
            // If the form root is not a WebFormNode, ParentSection is null and the
            // null-conditional comparison below fails. DynamicLayout is dereferenced without a
            // check, so it must be set before validating.
            WebFormNode ParentSection = FormDesignerPart.RootElement as WebFormNode;
            var rootLayout = ((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;
            // It is not the same to compare ParentSection.FullyQualifiedName with DynamicLayout, because WPBToCode has 
            // default as content page but testing generation: BuildConsole (Build command) has not this problem.
            if (ParentSection?.FullyQualifiedName != rootLayout.FullyQualifiedName)
            {
                // The expected layout name goes first in the format arguments and the actual
                // section name second.
                output.Add(new OutputError(String.Format(RES_DynamicLayoutUseInAWrongSectionFormat, rootLayout.FullyQualifiedName, ParentSection?.FullyQualifiedName)));
                return false;
            }

            return true;
        }
        public void OnDynamicLayoutChanged()
        {
            var rootLayout = ((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;

            // The version check makes repeated calls do nothing until the layout's structure
            // changes.
            if (rootLayout.VersionNumber != LastDynamicLayoutStructureVersionNumber)
            {
                // All update steps share one layout elements node, and the reorder runs last so it
                // sees the final set of children.
                LayoutDefinitionUIElementsNode layoutElements = rootLayout.GetChildByType<LayoutDefinitionUIElementsNode>();
                UpdateVariableSlotsInLayout(layoutElements);
                UpdateActionSlotsInLayout(layoutElements);
                UpdateTextblockSlotsInLayout(layoutElements);
                UpdateAttributesSectionsInLayout(layoutElements);
                UpdateActionsSectionsInLayout(layoutElements);
                ReorderContentNodes(layoutElements);
                // The version is stored only after every update has run.
                LastDynamicLayoutStructureVersionNumber = rootLayout.VersionNumber;
            }

        }
        /// <summary>
        /// Parent nodes of layout content are ordered to the order they have on the layout.
        /// </summary>
        /// <param name="layoutElements">Parent nodes of layout content</param>
        private void ReorderContentNodes(LayoutDefinitionUIElementsNode layoutElements)
        {
            // Content nodes are copied into a list before removal, so the lazy query over
            // GetChildren is not enumerated while the same children are being removed.
            List<BaseDesignerNode> nodesToMove = new List<BaseDesignerNode>();
            foreach (BaseDesignerNode node in GetChildren().Where(n => (n is IDynamicLayoutContentNode)))
            {
                nodesToMove.Add(node);
            }
            GetChildren().RemoveAll(nodesToMove);

            // Matched nodes are re-added in layout element order after the children that are not
            // content nodes. For example, elements A,B,C and content nodes C,A give A,C.
            foreach (BaseDesignerNode layoutDefinitionNode in layoutElements.GetChildren())
            {
                // Matching is by Description, and only the first match is used. A layout element
                // with no matching content node adds nothing; a content node whose Description
                // matches no element and that has a LayoutElementName is dropped.
                BaseDesignerNode matchingNode = nodesToMove.FirstOrDefault((x) => { return x.Description == layoutDefinitionNode.Description; });
                if (matchingNode != null)
                    GetChildren().Add(matchingNode);
            }

            // Content nodes with no LayoutElementName are appended after the ordered ones.
            GetChildren().AddRange(
                nodesToMove.Where(c => string.IsNullOrEmpty((c as IDynamicLayoutContentNode).LayoutElementName)));
        }

        /// <summary>
        /// Update the variable section nodes in the layout content according to SDT inference.
        /// </summary>
        /// <param name="layoutElements">Layout content elements container where to add variable sections.</param>
        private void UpdateVariableSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            // With no base KB object from the parent, the variable slots are left untouched.
            KBObject baseKBObj = GetBaseKBObjectFromParent();

            if (baseKBObj != null)
            {
                // The factory picks the structure inference that fits the base object.
                IStructureInference structInference = GenXPAParentHelper.Factory(baseKBObj);

                System.Collections.Generic.List<AbstractAttribute> baseNodeVariables = structInference.GetCandidateAttributes();

                // A null or empty candidate list skips both the update and the removal of invalid
                // variable nodes.
                if (baseNodeVariables != null && baseNodeVariables.Count > 0)
                {
                    System.Collections.Generic.List<AbstractAttribute> significantAttributes;

                    AbstractAttribute recordsCollectionProperty, keyOfStructureProperty;

                    // Fills in the significant attributes, the records-collection attribute and
                    // the structure key, all of which UpdateVariableContents needs.
                    structInference.GetSignificantAttributes(out significantAttributes, out recordsCollectionProperty, out keyOfStructureProperty);

                    UpdateVariableContents(baseNodeVariables, layoutElements, significantAttributes, recordsCollectionProperty, keyOfStructureProperty);

                    // Removal runs after the update, so it checks the nodes as they stand once the
                    // update is done.
                    RemoveInvalidVariableNodes(layoutElements);
                }

            }

        }
        internal object GetFreeStyleGridItemRootControlName()
        {
            var layoutDef = ((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;
            // The layout root receives this node so it can produce the control name for this
            // content's free-style grid item.
            return layoutDef.GetFreeStyleGridItemRootControlName(this);
        }
        internal IEnumerable<string> GetFreeStyleGridItemRootClasses()
        {
            var layoutDef = ((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;
            return layoutDef.GetFreeStyleGridItemRootClasses();
        }
        /// <summary>
        /// Update or create nodes for the layout actions in the content.
        /// </summary>
        /// <param name="layoutElements">The layout content top elements where to put the action nodes.</param>
        private void UpdateActionSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            List<BaseDesignerNode> previousContentSlots;
            // A new action node is created only when no child of any type already has that
            // Description. Duplicate descriptions therefore give a single node.
            foreach (var actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionActionNode>())
            {
                if (GetChildren().All(d => d.Description != actionDefinition.Description))
                {
                    DynamicLayoutActionNode newNode = new DynamicLayoutActionNode(this, FormDesignerPart);
                    newNode.Description = actionDefinition.Description;
                    newNode.ActionDefinition = actionDefinition;
                    AddChild(newNode);
                }
            }
            // The second pass collects action nodes whose Description no longer matches any action
            // definition in the layout.
            previousContentSlots = new List<BaseDesignerNode>();
            // The query is lazy and is evaluated again for each action node checked below.
            IEnumerable<LayoutDefinitionActionNode> definitionActionNodes =
                layoutElements.GetChildren().Where(v => v is LayoutDefinitionActionNode)
                                            .Select(v => v as LayoutDefinitionActionNode);
            foreach (var field in GetChildrenByType<DynamicLayoutActionNode>())
            {
                if (definitionActionNodes.Where(a => a.Description == field.Description).Count() == 0)
                {
                    previousContentSlots.Add(field);
                }
            }
            // Stale action nodes are removed only after the loop, so the child collection is not
            // changed while it is being enumerated.
            GetChildren().RemoveAll(previousContentSlots);
        }

    }
}
