/*
 * Builds the XML layout of a dynamic-layout panel from its designer node tree, and supplies this
 * root node's generation hooks. GetLayout serializes the panel's pattern element into a "detail"
 * document and copies Title into the object's description. It then rewrites each layout element as
 * a RootTable: the first row holds the user region and the second holds an unused-items section
 * filled by the UI element children. An existing user region is kept, but its table, action, data
 * and textblock names are mapped from the names used in generation back to the current designer
 * names. A missing region is created fresh, with an empty grid when the layout is grid based.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework.Converters;
using Artech.Architecture.Common.Objects;
using LanviRa.Resources;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
    /// <summary>
    /// The ControlDef attributes declare the hidden non-UI controls whose names
    /// GetControlNameFromId resolves while the layout is built. RootTable and GridInnerTable carry
    /// a name pattern that includes the node's InternalName. The MethodDef attributes declare the
    /// four events for which GetMethod returns stub text.
    /// </summary>
    [NodeDefinition("SDPanelDesignerDynamicLayout", false, "LanviRa.Resources.Icons, SDDynamicLayout", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [ControlDef("UserRegion", ControlType_Enum.NonUIElement, ControlVisibilityType_Enum.Never)]
    [ControlDef("Grid", ControlType_Enum.NonUIElement, ControlVisibilityType_Enum.Never)]
    [ControlDef("UnusedItemsSection", ControlType_Enum.NonUIElement, ControlVisibilityType_Enum.Never)]
    [ControlDef("RootTable", ControlType_Enum.NonUIElement, ControlVisibilityType_Enum.Never, "RootTable_{InternalName}")]
    [ControlDef("GridInnerTable", ControlType_Enum.NonUIElement, ControlVisibilityType_Enum.Never, "GridInnerTable_{InternalName}")]
    [MethodDef("Load", MethodType_Enum.MethodNotAllowed, MethodVisibilityType_Enum.NotVisible)]
    [MethodDef("Refresh", MethodType_Enum.MethodNotAllowed, MethodVisibilityType_Enum.NotVisible)]
    [MethodDef("Start", MethodType_Enum.MethodNotAllowed, MethodVisibilityType_Enum.NotVisible)]
    [MethodDef("ClientStart", MethodType_Enum.MethodNotAllowed, MethodVisibilityType_Enum.NotVisible)]
    internal class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, ISDRootLayoutGenerator
    {
        /// <summary>
        /// Falls back to the base caption when Title is null or empty, so an untitled root still
        /// shows a caption.
        /// </summary>
        public override string InternalCaption
        {
            get { return string.IsNullOrEmpty(this.Title) ? base.InternalCaption : this.Title; }
        }

        /// <summary>
        /// Only properties the base class can default are supported. Any other name throws an
        /// exception naming the property and this node's Path instead of returning false.
        /// </summary>
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (base.GetDefaultValue(propertyName, properties, out value))
            {
                return true;
            }

            throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }

        /// <summary>
        /// Fails with a single error when the root has no UI elements child. The layout building
        /// and customizable-field code below reads that child directly.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (base.GetChildByType<LayoutDefinitionUIElementsNode>() == null)
            {
                output.Add(new OutputError(Messages.LayoutDefinitionMustContainComponents));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Serializes the SDPanel's pattern panel element in Definition format under a new "detail"
        /// root element, so GetLayout can search the result with XPath.
        /// </summary>
        private XmlDocument GetAbstractXML()
        {
            SDPanel sdPanel = (this.FormDesignerPart.KBObject as SDPanel);
            XmlDocument xmlDocument = new XmlDocument();
            XmlElement detailNode = (XmlElement)xmlDocument.CreateElement("detail");
            sdPanel.PatternPart.PanelElement.ToXml(detailNode, SerializationFormat.Definition);
            xmlDocument.AppendChild(detailNode);
            return xmlDocument;
        }

        /// <summary>
        /// Order matters here. The document is serialized first, then the object's description is
        /// set from Title as a side effect, then each layout element is rewritten in place. Only
        /// the inner XML of "detail" is returned, so the wrapper element is not part of the result.
        /// </summary>
        public string GetLayout()
        {
            XmlDocument doc = GetAbstractXML();

            SDPanel sdPanel = (this.FormDesignerPart.KBObject as SDPanel);
            sdPanel.SetPropertyValue("description", this.Title);

            // Each layout element found anywhere in the document is rewritten. When there are
            // none, the serialized element is returned unchanged.
            foreach (XmlNode layoutNode in doc.SelectNodes("//layout"))
            {
                UpdateLayoutContent(layoutNode);
            }

            return doc.DocumentElement.InnerXml;
        }

        /// <summary>
        /// Replaces the layout element's entire content with a RootTable of two single-cell rows.
        /// The node returned by AppendDynamicLayoutContent is the existing user region table, or
        /// null when a new one was generated. It is passed on as the container for the
        /// unused-controls section.
        /// </summary>
        private void UpdateLayoutContent(XmlNode layoutNode)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("RootTable"), null, null));
            sb.Append(SDLayoutHelper.BeginTableRow());
            sb.Append(SDLayoutHelper.BeginTableCell());

            XmlNode node;
            AppendDynamicLayoutContent(sb, layoutNode, out node);

            sb.Append(SDLayoutHelper.EndTableCell());
            sb.Append(SDLayoutHelper.EndTableRow());

            //we add a row for unused controls
            sb.Append(SDLayoutHelper.BeginTableRow());
            sb.Append(SDLayoutHelper.BeginTableCell());
            AppendUnusedControlsContent(sb, node);
            sb.Append(SDLayoutHelper.EndTableCell());
            sb.Append(SDLayoutHelper.EndTableRow());

            sb.Append(SDLayoutHelper.EndTable());

            // Assigning InnerXml discards the original children. The existing user region survives
            // only because its OuterXml was already appended to the builder.
            layoutNode.InnerXml = sb.ToString();
        }

        /// <summary>
        /// Opens a table with InvisibleModeEnum.CollapseSpace and a single shared row. Every UI
        /// element child that implements IDynamicLayoutDefinitionNode appends its own
        /// unused-control content into that row. Children of other types are skipped.
        /// </summary>
        private void AppendUnusedControlsContent(StringBuilder sb, XmlNode contentContainer)
        {
            sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("UnusedItemsSection"), null, true, InvisibleModeEnum.CollapseSpace, true));
            sb.Append(SDLayoutHelper.BeginTableRow());

            foreach (var nodeToProcess in GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where((node) => node is IDynamicLayoutDefinitionNode))
            {
                (nodeToProcess as IDynamicLayoutDefinitionNode).AppendUnusedControlsAbtractLayoutContent(sb, contentContainer);
            }

            sb.Append(SDLayoutHelper.EndTableRow());
            sb.Append(SDLayoutHelper.EndTable());
        }

        /// <summary>
        /// Uses ".//" so the search stays below the node it runs against, matching a table at any
        /// depth whose controlName equals the resolved UserRegion name.
        /// </summary>
        public string UserRegionXpathSearchExpression { get { return String.Format(".//table[@controlName=\"{0}\"]", GetControlNameFromId("UserRegion")); } }
        public string GridXpathSearchExpression { get { return String.Format(".//grid[@controlName=\"{0}\"]", GetControlNameFromId("Grid")); } }

        /// <summary>
        /// The out parameter receives the user region found in the existing layout, or null when
        /// none exists and a fresh region is written instead.
        /// </summary>
        private void AppendDynamicLayoutContent(StringBuilder sb, XmlNode layoutNode, out XmlNode node)
        {
            node = layoutNode.SelectSingleNode(UserRegionXpathSearchExpression);

            if (node != null)
            {
                UpdateLayoutNames(node);

                // In grid-based layouts, an existing user region that lacks the Grid control
                // raises SDPanelDesignerException rather than producing a layout without it.
                if (this.LayoutType == DynamicLayoutTypeEnum.GridBased)
                {
                    XmlNodeList gridNodes = node.SelectNodes(GridXpathSearchExpression);

                    if (gridNodes.Count == 0)
                    {
                        throw new SDPanelDesignerException(string.Format(Messages.GridNotFoundInLayout, GetControlNameFromId("Grid")));
                    }
                }

                sb.Append(node.OuterXml);
            }
            else
            {
                // A fresh user region is a one-cell table. Grid-based layouts get a grid holding a
                // GridInnerTable with one empty row. Other layout types leave the cell empty.
                sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("UserRegion"), null, null));
                sb.Append(SDLayoutHelper.BeginTableRow());
                sb.Append(SDLayoutHelper.BeginTableCell());

                var layoutType = this.LayoutType;
                if (layoutType == DynamicLayoutTypeEnum.GridBased)
                {
                    sb.Append(SDLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), autoGrow: false, visible: true, showSelector: ShowSelectorEnum.PlatformDefault, selectionType: SelectionTypeEnum.PlatformDefault));
                    sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("GridInnerTable"), null, null));
                    sb.Append(SDLayoutHelper.BeginTableRow());
                    sb.Append(SDLayoutHelper.EndTableRow());
                    sb.Append(SDLayoutHelper.EndTable());
                    sb.Append(SDLayoutHelper.EndGrid());
                }

                sb.Append(SDLayoutHelper.EndTableCell());
                sb.Append(SDLayoutHelper.EndTableRow());
                sb.Append(SDLayoutHelper.EndTable());
            }
        }

        /// <summary>
        /// Each stored name is compared with a designer node's name used in generation and replaced
        /// with that node's current name. The first match wins and unmatched names are left as they
        /// are. Tables are matched against Attributes nodes, then Actions nodes, using the
        /// AttributesTable id. Actions, textblocks and data variables are matched against their own
        /// node types. Nothing changes when there is no UI elements child.
        /// </summary>
        private void UpdateLayoutNames(XmlNode node)
        {
            LayoutDefinitionUIElementsNode uiRootNode = GetChildByType<LayoutDefinitionUIElementsNode>();
            if (uiRootNode != null)
            {
                List<string> lastGeneratedVariables = base.LastGeneratedVariables();

                foreach (XmlNode xmlNode in node.SelectNodes("//table"))
                {
                    //We are only interested in nodes with Control names
                    if (xmlNode.Attributes["controlName"] != null && xmlNode.Attributes["controlName"].Value != null)
                    {
                        string controlName = (string)xmlNode.Attributes["controlName"].Value;
                        // Actions nodes are searched only when no Attributes node matched, so an
                        // Attributes mapping takes precedence for the same table name.
                        bool found = false;

                        foreach (LayoutDefinitionAttributesNode nodeMapping in uiRootNode.GetChildrenByType<LayoutDefinitionAttributesNode>())
                        {
                            if (nodeMapping.GetControlNameUsedInGenerationFromId("AttributesTable") == controlName)
                            {
                                xmlNode.Attributes["controlName"].Value = nodeMapping.GetControlNameFromId("AttributesTable");
                                found = true;
                                break;
                            }
                        }

                        if (!found)
                        {
                            foreach (LayoutDefinitionActionsNode nodeMapping in uiRootNode.GetChildrenByType<LayoutDefinitionActionsNode>())
                            {
                                if (nodeMapping.GetControlNameUsedInGenerationFromId("AttributesTable") == controlName)
                                {
                                    xmlNode.Attributes["controlName"].Value = nodeMapping.GetControlNameFromId("AttributesTable");
                                    break;
                                }
                            }
                        }
                    }
                }

                foreach (XmlNode xmlNode in node.SelectNodes("//action"))
                {
                    //We are only interested in nodes with Control names
                    if (xmlNode.Attributes["controlName"] != null && xmlNode.Attributes["controlName"].Value != null)
                    {
                        string controlName = (string)xmlNode.Attributes["controlName"].Value;

                        foreach (LayoutDefinitionActionNode nodeMapping in uiRootNode.GetChildrenByType<LayoutDefinitionActionNode>())
                        {
                            if (nodeMapping.GetControlNameUsedInGenerationFromId("Action") == controlName)
                            {
                                xmlNode.Attributes["controlName"].Value = nodeMapping.GetControlNameFromId("Action");
                                break;
                            }
                        }
                    }
                }

                foreach (XmlNode xmlNode in node.SelectNodes("//data"))
                {
                    // remove the variable prefix to compare with the generated variable names
                    string attribute = ((string)xmlNode.Attributes["attribute"].Value).Replace("&", "");
                    // Only names listed in LastGeneratedVariables are looked up. Any other data
                    // attribute keeps its value.
                    if (lastGeneratedVariables.Contains(attribute))
                    {
                        // Walks every Variable element node and stops at the first one whose
                        // generation name equals the stripped attribute.
                        using (var variables = base.SelectElements<LayoutDefinitionVariableNode>("//Variable").GetEnumerator())
                            while (variables.MoveNext())
                            {
                                LayoutDefinitionVariableNode varNode = variables.Current as LayoutDefinitionVariableNode;

                                if (attribute == varNode.GetVariableNameUsedInGenerationFromId("Variable"))
                                {
                                    xmlNode.Attributes["attribute"].Value = "&" + varNode.GetVariableNameFromId("Variable");
                                    break;
                                }
                            }
                    }
                }

                foreach (XmlNode xmlNode in node.SelectNodes("//textblock"))
                {
                    //We are only interested in nodes with Control names
                    if (xmlNode.Attributes["controlName"] != null && xmlNode.Attributes["controlName"].Value != null)
                    {
                        string controlName = (string)xmlNode.Attributes["controlName"].Value;

                        foreach (LayoutDefinitionTextblockNode nodeMapping in uiRootNode.GetChildrenByType<LayoutDefinitionTextblockNode>())
                        {
                            if (nodeMapping.GetControlNameUsedInGenerationFromId("Textblock") == controlName)
                            {
                                xmlNode.Attributes["controlName"].Value = nodeMapping.GetControlNameFromId("Textblock");
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This root node contributes no form variables.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            return Enumerable.Empty<FormVariable>();
        }

        /// <summary>
        /// ClientStart, Start and Refresh always get a comment stub that includes the method's
        /// MethodType. Load gets a stub only in grid-based layouts. Any other id is handled by the
        /// base class.
        /// </summary>
        public override string GetMethod(Common.CodeParseHelper.MethodDefAttribute method)
        {
            if (method.InternalId == "ClientStart")
            {
                return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
            }

            if (method.InternalId == "Start")
            {
                return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
            }

            if (method.InternalId == "Refresh")
            {
                return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
            }

            if (method.InternalId == "Load")
            {
                // For layouts that are not grid based, Load returns null instead of a stub.
                if (this.LayoutType != DynamicLayoutTypeEnum.GridBased)
                {
                    return null;
                }

                return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete this comment", method.MethodType);
            }

            return base.GetMethod(method);
        }

        /// <summary>
        /// Returns the source of the event with the given id in the object's events part.
        /// </summary>
        /// <param name="eventId">The Id of the event</param>
        /// <returns>The event source or null in case the event is not found.</returns>
        internal string GetStandardEventNameSourceFromId(string eventId)
        {
            // Parses the current source of the virtual events part and lets the base class map the
            // parsed lines to event definitions. The first definition whose InternalId equals
            // eventId selects the source returned.
            var sb = FormDesignerPart.KBObject.Parts.Get<VirtualEventsPart>().Source;
            var events = base.GetEventsPartGeneratedEvents(CodeFragment.GetParsedEventLines(sb));
            var eventDef = events.Keys.FirstOrDefault((def) => def.InternalId == eventId);
            if (eventDef != null)
            {
                return events[eventDef].Source;
            }

            return null;
        }

        /// <summary>
        /// Returns no method parameters for any method.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        /// <summary>
        /// User-written parameters are never kept for any method.
        /// </summary>
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        /// <summary>
        /// Collects the InternalName of each direct child of the UI elements node, in child order.
        /// Duplicate names are kept.
        /// </summary>
        public override List<string> GetCustomizableContentFields()
        {
            var result = new List<string>();
            foreach (var nodeObject in GetChildByType<LayoutDefinitionUIElementsNode>().Children)
            {
                result.Add(nodeObject.InternalName);
            }

            return result;
        }

        internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
        {
            // Returns the first event child of the events node whose MethodName matches, or null
            // when none does.
            return GetChildByType<LayoutDefinitionEventsNode>().Children.FirstOrDefault((n) => n is LayoutDefinitionEventNode && (n as LayoutDefinitionEventNode).MethodName == methodName) as LayoutDefinitionEventNode;
        }

        internal IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
        {
            var eventsNode = GetChildByType<LayoutDefinitionEventsNode>();
            // Returns an empty sequence when there is no events node, so callers can enumerate the
            // result without a null check.
            return eventsNode?.Children.OfType<LayoutDefinitionEventNode>() ?? Enumerable.Empty<LayoutDefinitionEventNode>();
        }

        /// <summary>
        /// Returns a fixed help page id.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20787;
        }
    }
}
