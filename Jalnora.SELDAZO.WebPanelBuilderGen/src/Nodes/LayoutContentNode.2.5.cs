/*
 * Keeps this node's child content nodes in step with the web panel that DynamicLayout refers to,
 * whose designer root is a LayoutDefinitionRootNode. When that root's structure version number
 * differs from the one last recorded, OnDynamicLayoutChanged runs the slot and section updates
 * against the root's UI elements node, then reorders the children to match it. It then stores the
 * new version so the work is skipped until the layout structure changes again. Validation checks
 * that the form and the layout declare the same screen sizes, and a helper reads per-screen-size
 * column counts from XML stored on the layout's grid element.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Artech.Common.Diagnostics;
    using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
    using Commands;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Commands;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using LanviRa.Resources;
    using Artech.Genexus.Common.Objects;
    using Artech.Genexus.Common.Parts;
    using Artech.Architecture.Common.Objects;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Artech.Genexus.Common;
    using System.Xml;

    [ControlDef("InvisibleControlsSection", ControlType_Enum.ThemeClass, ControlVisibilityType_Enum.BeginCode, "{InternalName}_InvisibleControlsSection", true)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.BeginCode, "{InternalName}_SDT", true)]
    [NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons), CaptionProperties = "DynamicLayout", InternalNameVisible=false, ManagesChildrenSet=true)]
    [CustomCreationProcess(typeof(LayoutContentNodeCreationProcess))]
    internal partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator,
        IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue,
        IContentPageProperties
    {
        /// <summary>
        /// Parses the layout web form XML and takes the first grid element anywhere in it. Its
        /// PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute holds a second XML document of Property
        /// elements with Name and Value children. Returns 1 when there is no DynamicLayout, no
        /// grid, no such attribute, or no Property whose Name matches propName.
        /// </summary>
        private int GetColumnsForScreenSize(string propName)
        {
            if (DynamicLayout != null)
            {
                string layout = DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<WebFormPart>().Layout;
                XmlDocument document = new XmlDocument();
                document.LoadXml(layout);
                XmlNode gridNode = document.SelectSingleNode("//grid");
                XmlAttribute xmlAttribute = gridNode != null ? gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] : null;

                if (xmlAttribute != null)
                {
                    string propertyValue = xmlAttribute.Value;
                    XmlDocument document2 = new XmlDocument();
                    document2.LoadXml(propertyValue);
                    // propName is placed directly in the XPath, so only a Name element whose text
                    // equals it exactly is matched.
                    XmlNode xmlNode = document2.SelectSingleNode("//Property/Name[text()='" + propName + "']");

                    if (xmlNode != null)
                    {
                        // Reads the Value sibling of the matched Name, so a Value text of "3"
                        // returns 3. int.Parse throws if that text is not an integer.
                        return int.Parse(xmlNode.ParentNode.SelectSingleNode("./Value").InnerText);
                    }
                }
            }
            return 1;
        }

        /// <summary>
        /// Fails with a single error when the form root and the layout definition root report
        /// different ScreenSizes. The message receives the layout's sizes first and the form's
        /// sizes second.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            var layoutRootNode = this.FormDesignerPart.RootElement as WebFormNode;
            var layoutDefinitionRootNode = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(this.FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;

            if (layoutRootNode.ScreenSizes != layoutDefinitionRootNode.ScreenSizes)
            {
                output.AddError(new OutputError(string.Format(Messages.ScreenSizesMismatch, layoutDefinitionRootNode.ScreenSizes, layoutRootNode.ScreenSizes)));
                return false;
            }
            else
            {
                return true;
            }
        }

        public void OnDynamicLayoutChanged()
        {
            var layoutRootNode = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(this.FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;

            // All computed structure validations shall be interested in the current layout version number to run
            if (layoutRootNode.StructureVersionNumber != LastDynamicLayoutStructureVersionNumber)
            {
                // The update steps run before ReorderContentNodes so that nodes they add are
                // included in the final ordering.
                LayoutDefinitionUIElementsNode layoutElements = layoutRootNode.GetChildByType<LayoutDefinitionUIElementsNode>();

                UpdateVariableSlotsInLayout(layoutElements);
                UpdateActionSlotsInLayout(layoutElements);
                UpdateTextblockSlotsInLayout(layoutElements);
                UpdateImageSlotsInLayout(layoutElements);
                UpdateAttributesSectionsInLayout(layoutElements);
                UpdateActionsSectionsInLayout(layoutElements);
                ReorderContentNodes(layoutElements);

                // Recorded only after every step has run, so the next call with an unchanged
                // structure does nothing.
                LastDynamicLayoutStructureVersionNumber = layoutRootNode.StructureVersionNumber;
            }
        }

        /// <summary>
        /// Takes out every IDynamicLayoutContentNode child, leaving the other children in front. It
        /// re-adds one node per layout element in the layout's order, then appends the nodes that
        /// have no LayoutDefinitionNode yet.
        /// </summary>
        private void ReorderContentNodes(LayoutDefinitionUIElementsNode layoutElements)
        {
            List<BaseDesignerNode> otherNodes = new List<BaseDesignerNode>();

            // collect the dynamic layout content nodes
            foreach (var gridItem in ChildNodes.Where(n => n is IDynamicLayoutContentNode))
            {
                otherNodes.Add(gridItem);
            }

            // remove all after reference
            ChildNodes.RemoveAll(otherNodes);

            // reorder
            foreach (BaseDesignerNode element in layoutElements.ChildNodes)
            {
                // For each layout element, picks the first collected node whose
                // LayoutDefinitionNode is that same element instance.
                ChildNodes.Add(otherNodes.FirstOrDefault(n => ((IDynamicLayoutContentNode)n).LayoutDefinitionNode == element));
            }

            // add new after reference
            ChildNodes.AddRange(otherNodes.Where(n => (n as IDynamicLayoutContentNode).LayoutDefinitionNode == null));
        }

        /// <summary>
        /// Asks structure inference, built from the base KB object found through the parent, for
        /// candidate attributes. Significant, title and media attributes are requested only when
        /// candidates exist; otherwise empty lists and null title and media are passed on. Contents
        /// are updated before invalid variable nodes are removed.
        /// </summary>
        private void UpdateVariableSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            List<AbstractAttribute> significantAttributes = new List<AbstractAttribute>();
            AbstractAttribute titleAttribute = null;
            AbstractAttribute mediaAttribute = null;
            List<AbstractAttribute> candidateAttributes = new List<AbstractAttribute>();

            // check for a valid predefined structure
            KBObject baseObject = GetBaseKBObjectFromParent();

            if (baseObject != null)
            {
                var structureInference = (IStructureInference)StructureInferenceHelper.GetStructureInference(baseObject);
                candidateAttributes = structureInference.GetCandidateAttributes();

                if (candidateAttributes != null && candidateAttributes.Count > 0)
                {
                    structureInference.GetSignificantAttributes(out significantAttributes, out titleAttribute, out mediaAttribute);
                }
            }

            // search and update the structured content
            UpdateVariableContents(candidateAttributes, layoutElements, significantAttributes, titleAttribute, mediaAttribute);

            // remove invalid nodes
            RemoveInvalidVariableNodes(layoutElements);
        }

        /// <summary>
        /// Delegates to the layout definition root and passes this node so the root can resolve the
        /// name for it.
        /// </summary>
        internal object GetFreeStyleGridItemRootControlName()
        {
            return ((LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(this.FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement)
                .GetFreeStyleGridItemRootControlName(this);
        }
        /// <summary>
        /// Delegates to the layout definition root, which returns the classes without needing this
        /// node.
        /// </summary>
        internal IEnumerable<string> GetFreeStyleGridItemRootClasses()
        {
            return ((LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(this.FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement)
                .GetFreeStyleGridItemRootClasses();
        }

        /// <summary>
        /// Makes two passes over the children. The first adds an action node for each layout action
        /// definition that has none. The second removes action nodes whose definition is no longer
        /// among the layout's action children.
        /// </summary>
        private void UpdateActionSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            // create new action nodes based on the layout definition
            foreach (var actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionActionNode>())
            {
                // The All test is true only when no DynamicLayoutActionNode child already points
                // to this definition, so a definition that is already represented is skipped.
                if (!ChildNodes.All(var => !(var is DynamicLayoutActionNode) || ((DynamicLayoutActionNode)var).LayoutDefinitionNode != actionDefinition))
                    continue;

                // The new node copies the definition's InternalName and keeps a reference to the
                // definition, which the later passes and ReorderContentNodes match on.
                DynamicLayoutActionNode dynamicActionNode = new DynamicLayoutActionNode(this, (FormDesignerPart)this.FormDesignerPart);
                dynamicActionNode.InternalName = actionDefinition.InternalName;
                dynamicActionNode.LayoutDefinitionNode = actionDefinition;

                Add(dynamicActionNode);
            }

            List<BaseDesignerNode> invalidChildren = new List<BaseDesignerNode>();
            // The query is deferred, so each child's check below re-reads the layout's current
            // action children.
            IEnumerable<LayoutDefinitionActionNode> actionDefinitions = layoutElements.ChildNodes.Where(v => v is LayoutDefinitionActionNode).Select(v => v as LayoutDefinitionActionNode);

            foreach (DynamicLayoutActionNode variable in GetChildrenByType<DynamicLayoutActionNode>())
            {
                var actionDefinition = actionDefinitions.Where(a => a == variable.LayoutDefinitionNode);

                // Stale nodes are only collected here and are removed once the loop has finished,
                // so ChildNodes is not changed while its children are still being enumerated.
                if (actionDefinition.Count() == 0)
                {
                    invalidChildren.Add(variable);
                }
            }

            // remove nodes with invalid structure
            ChildNodes.RemoveAll(invalidChildren);
        }
    }
}
