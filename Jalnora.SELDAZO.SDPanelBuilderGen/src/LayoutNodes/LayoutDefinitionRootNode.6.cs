/*
 * Builds the layout XML for a dynamic-layout panel node and supplies its generated event stubs.
 * GetLayout serializes the panel's pattern element into a temporary document, stores the node's
 * Title as the object's description, and rewrites every layout element as a root table with two
 * rows. The first row holds the user region: either the existing region, copied after its control
 * and variable names are remapped, or a freshly built one with an optional grid. The second row
 * holds a collapsible section where each UI element child appends its unused controls. Validation,
 * default values and method bodies come from the overrides further down.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Common.Framework.Variables;
using Artech.Common.Diagnostics;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Models;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Helpers.Caching;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Artech.Common.Properties;
using Jalnora.SELDAZO.SDPanelBuilderGen.GridLayout;
using Jalnora.SELDAZO.SDPanelBuilderGen.ContentLayout;
using System.Windows.Forms;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Objects;
using System.Xml;
using LanviRa.Resources;
using Artech.Common.Collections;
using Artech.Architecture.Common.Collections;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
    /// <summary>
    /// The ControlDef ids below are the keys later passed to GetControlNameFromId; the RootTable
    /// and GridInnerTable templates carry an {InternalName} placeholder, while the other names are
    /// fixed.
    /// </summary>
    [NodeDefinition("SDPanelDesignerDynamicLayout", false, "LanviRa.Resources.Icons, SDDynamicLayout", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [MethodDef("Load", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Load")]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Refresh")]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Start")]
    [MethodDef("ClientStart", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "ClientStart")]
    [ControlDef("Grid", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "Grid")]
    [ControlDef("GridInnerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "GridInnerTable_{InternalName}")]
    [ControlDef("UnusedItemsSection", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "UnusedItemsSection")]
    [ControlDef("RootTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "RootTable_{InternalName}")]
    [ControlDef("UserRegion", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "UserRegion")]


    internal class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, ISDRootLayoutGenerator
    {
        #region Properties

    

        public override string InternalCaption
        {
            get
            {
                // The "as string" cast yields null for a non-string Title, so a null, empty or
                // non-string Title all fall back to the base caption.
                if (string.IsNullOrEmpty(this.Title as string))
                    return base.InternalCaption;
                return this.Title as string;
            }
        }

        #endregion

        #region Overrides Methods

        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Only the base resolvers are consulted; any property they cannot resolve raises an
            // exception, so this override never returns false.
            if (base.GetDefaultValue(propertyName, properties, out value))
                return true;
            throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, (object)propertyName, (object)this.Path));
        }

        protected override bool InternalValidateData(OutputMessages output)
        {
            // Layout generation and GetCustomizableContentFields dereference this child without a
            // null check, so validation rejects a definition that lacks it.
            if (this.GetChildByType<LayoutDefinitionUIElementsNode>() == null)
            {
                output.Add((BaseMessage)new OutputError(Messages.LayoutDefinitionMustContainComponents));
                return false;
            }
            return true;
        }

        #endregion


        #region ISDRootLayoutGenerator
        private XmlDocument GetAbstractXML()
        {
            // The KBObject is assumed to be an SDPanel; any other type leaves kbObject null and
            // the next call fails.
            SDPanel kbObject = this.FormDesignerPart.KBObject as SDPanel;
            XmlDocument doc = new XmlDocument();
            // Wrapping the panel element under a new "detail" root gives XPath a document to
            // search and lets GetLayout return just the element content through InnerXml.
            XmlElement detailXml = (XmlElement)doc.CreateElement("detail");
            kbObject.PatternPart.PanelElement.ToXml(detailXml, SerializationFormat.Standard);
            doc.AppendChild(detailXml);
            return doc;
        }

        public string GetLayout()
        {
            XmlDocument xmlDocument = GetAbstractXML();
            (this.FormDesignerPart.KBObject as SDPanel).SetPropertyValue("description", (object)this.Title);
            // Every layout element anywhere in the serialized panel is rebuilt independently with
            // the same root table structure.
            foreach (XmlNode layoutNode in (IEnumerable)xmlDocument.SelectNodes("//layout"))
                this.UpdateLayoutContent(layoutNode);
            // InnerXml drops the temporary "detail" wrapper, returning only the serialized panel
            // element.
            return xmlDocument.DocumentElement.InnerXml;
        }

        /// <summary>
        /// The result is RootTable &gt; row 1 cell (user region) &gt; row 2 cell (unused items
        /// section), replacing whatever the layout element held before.
        /// </summary>
        private void UpdateLayoutContent(XmlNode layoutNode)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("RootTable"), (object)null, (Dictionary<string, object>)null));

            sb.Append(SDLayoutHelper.BeginTableRow());

            sb.Append(SDLayoutHelper.BeginTableCell());

            XmlNode contentContainer;
            // This call must come first: it sets contentContainer to the existing user-region
            // table, or to null when a fresh region is built, and the unused section below depends
            // on that value.
            AppendDynamicLayoutContent(sb, layoutNode, out contentContainer);

            sb.Append(SDLayoutHelper.EndTableCell());

            sb.Append(SDLayoutHelper.EndTableRow());

            sb.Append(SDLayoutHelper.BeginTableRow());

            sb.Append(SDLayoutHelper.BeginTableCell());

            AppendUnusedControlsContent(sb, contentContainer);

            sb.Append(SDLayoutHelper.EndTableCell());

            sb.Append(SDLayoutHelper.EndTableRow());

            sb.Append(SDLayoutHelper.EndTable());

            // Assigning InnerXml discards the previous children, including the original user
            // region whose OuterXml was already copied into sb.
            layoutNode.InnerXml = sb.ToString();
        }

        private void AppendUnusedControlsContent(
          StringBuilder sb,
          XmlNode contentContainer)
        {
            // The unused items table uses CollapseSpace as its invisible mode, so the section
            // takes no room when it is not shown.
            sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("UnusedItemsSection"), (object)null, true, InvisibleModeEnum.CollapseSpace, true, (Dictionary<string, object>)null));

            sb.Append(SDLayoutHelper.BeginTableRow());

            // Only children implementing IDynamicLayoutDefinitionNode contribute; each appends
            // into the same single row and receives the same, possibly null, container.
            foreach (IDynamicLayoutDefinitionNode dynamicLayoutDefinitionNode in GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where((Func<BaseDesignerNode, bool>)(node => node is IDynamicLayoutDefinitionNode)))
                dynamicLayoutDefinitionNode.AppendUnusedControlsAbtractLayoutContent(sb, contentContainer);

            sb.Append(SDLayoutHelper.EndTableRow());

            sb.Append(SDLayoutHelper.EndTable());
        }

        public string UserRegionXpathSearchExpression
        {
            get
            {
                // The leading ".//" makes this relative to the context node, matching a table at
                // any depth whose controlName equals the resolved UserRegion name.
                return string.Format(".//table[@controlName=\"{0}\"]", GetControlNameFromId("UserRegion"));
            }
        }

        public string GridXpathSearchExpression
        {
            get
            {
                return string.Format(".//grid[@controlName=\"{0}\"]", GetControlNameFromId("Grid"));
            }
        }

        private void AppendDynamicLayoutContent(
          StringBuilder sb,
          XmlNode layoutNode,
          out XmlNode node)
        {
            // Only the first matching user-region table under the layout element is used.
            node = (XmlNode)layoutNode.SelectSingleNode(this.UserRegionXpathSearchExpression);

            if (node != null)
            {
                // The existing region is renamed in place before it is copied, so the appended XML
                // carries the current names.
                this.UpdateLayoutNames(node);
                // In Grid mode a preserved region must still contain a grid with the resolved Grid
                // name; if it has none, the exception aborts the whole GetLayout call.
                if (this.LayoutType == DynamicLayoutTypeEnum.Grid && node.SelectNodes(this.GridXpathSearchExpression).Count == 0)
                    throw new SDPanelDesignerException(string.Format(Messages.GridNotFoundInLayout, (object)this.GetControlNameFromId("Grid")));
                sb.Append(node.OuterXml);
                return;
            }

            // Fresh region: one table with one row and one cell; the cell stays empty unless the
            // layout type is Grid.
            sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("UserRegion"), (object)null, (Dictionary<string, object>)null));

            sb.Append(SDLayoutHelper.BeginTableRow());

            sb.Append(SDLayoutHelper.BeginTableCell());

            if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
            {
                sb.Append(SDLayoutHelper.BeginGrid(this.GetControlNameFromId("Grid"), false, (object)null, true, InvisibleModeEnum.CollapseSpace, true, (object)null, ShowSelectorEnum.PlatformDefault, SelectionTypeEnum.PlatformDefault));

                // The new grid wraps an inner table holding a single empty row.
                sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("GridInnerTable"), (object)null, (Dictionary<string, object>)null));

                sb.Append(SDLayoutHelper.BeginTableRow());

                sb.Append(SDLayoutHelper.EndTableRow());

                sb.Append(SDLayoutHelper.EndTable());

                sb.Append(SDLayoutHelper.EndGrid());
            }

            sb.Append(SDLayoutHelper.EndTableCell());

            sb.Append(SDLayoutHelper.EndTableRow());

            sb.Append(SDLayoutHelper.EndTable());
        }

        /// <summary>
        /// Maps names recorded at the last generation to the current names of the matching
        /// definition nodes. XPath paths starting with "//" select from the document root, so these
        /// four queries visit matching elements anywhere in the owner document, not only under
        /// node.
        /// </summary>
        private void UpdateLayoutNames(XmlNode node)
        {
            BaseDesignerNode dynamicLayoutDefinitionNode = GetChildByType<LayoutDefinitionUIElementsNode>();
            // Without a UI elements child there is nothing to map, so the layout is copied
            // unchanged.
            if (dynamicLayoutDefinitionNode == null)
                return;
            // The last generated variable names are fetched once and reused for every data element
            // below.
            List<string> generatedVariables = this.LastGeneratedVariables();
            foreach (XmlNode xmlNode in (IEnumerable)node.SelectNodes("//table"))
            {
                if (xmlNode.Attributes["controlName"] != null && xmlNode.Attributes["controlName"].Value != null)
                {
                    string str = (string)xmlNode.Attributes["controlName"].Value;
                    bool flag = false;
                    // Attributes nodes are checked first; for example, a table whose controlName
                    // equals an attributes node's generation-time AttributesTable name takes that
                    // node's current name, and flag then skips the actions nodes.
                    foreach (LayoutDefinitionAttributesNode definitionAttributesNode in dynamicLayoutDefinitionNode.GetChildrenByType<LayoutDefinitionAttributesNode>())
                    {
                        if (str == definitionAttributesNode.GetControlNameUsedInGenerationFromId("AttributesTable"))
                        {
                            xmlNode.Attributes["controlName"].Value = definitionAttributesNode.GetControlNameFromId("AttributesTable");
                            flag = true;
                            break;
                        }
                    }
                    if (!flag)
                    {
                        // Actions nodes are matched through the same "AttributesTable" id as
                        // attributes nodes; the first match wins.
                        foreach (LayoutDefinitionActionsNode definitionActionsNode in dynamicLayoutDefinitionNode.GetChildrenByType<LayoutDefinitionActionsNode>())
                        {
                            if (str == definitionActionsNode.GetControlNameUsedInGenerationFromId("AttributesTable"))
                            {
                                xmlNode.Attributes["controlName"].Value = definitionActionsNode.GetControlNameFromId("AttributesTable");
                                break;
                            }
                        }
                    }
                }
            }
            foreach (XmlNode xmlNode in (IEnumerable)node.SelectNodes("//action"))
            {
                if (xmlNode.Attributes["controlName"] != null && xmlNode.Attributes["controlName"].Value != null)
                {
                    string str = (string)xmlNode.Attributes["controlName"].Value;
                    // Action elements are matched only against LayoutDefinitionActionNode
                    // children, using the "Action" id.
                    foreach (LayoutDefinitionActionNode definitionActionNode in dynamicLayoutDefinitionNode.GetChildrenByType<LayoutDefinitionActionNode>())
                    {
                        if (str == definitionActionNode.GetControlNameUsedInGenerationFromId("Action"))
                        {
                            xmlNode.Attributes["controlName"].Value = definitionActionNode.GetControlNameFromId("Action");
                            break;
                        }
                    }
                }
            }
            foreach (XmlNode node1 in (IEnumerable)node.SelectNodes("//data"))
            {
                // Every "&" is removed before comparing, so "&Total" is compared as "Total", and
                // the new value is written back with a single leading "&".
                string str = ((string)node1.Attributes["attribute"].Value).Replace("&", "");
                // Data bound to names not in the last generated list are left as they are.
                if (generatedVariables.Contains(str))
                {
                    // Variable nodes come from an XPath search over this node's own tree rather
                    // than from the UI elements children used above.
                    foreach (LayoutDefinitionVariableNode definitionVariableNode in this.SelectElements<LayoutDefinitionVariableNode>("//Variable"))
                    {
                        if (str == definitionVariableNode.GetVariableNameUsedInGenerationFromId("Variable"))
                        {
                            node1.Attributes["attribute"].Value = "&" + definitionVariableNode.GetVariableNameFromId("Variable");
                            break;
                        }
                    }
                }
            }
            foreach (XmlNode xmlNode in (IEnumerable)node.SelectNodes("//textblock"))
            {
                if (xmlNode.Attributes["controlName"] != null && xmlNode.Attributes["controlName"].Value != null)
                {
                    string str = (string)xmlNode.Attributes["controlName"].Value;
                    // Textblocks follow the same pattern with the "Textblock" id; a name that
                    // matches no node keeps its value.
                    foreach (LayoutDefinitionTextblockNode definitionTextblockNode in dynamicLayoutDefinitionNode.GetChildrenByType<LayoutDefinitionTextblockNode>())
                    {
                        if (str == definitionTextblockNode.GetControlNameUsedInGenerationFromId("Textblock"))
                        {
                            xmlNode.Attributes["controlName"].Value = definitionTextblockNode.GetControlNameFromId("Textblock");
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This root node contributes no form variables of its own.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            return Enumerable.Empty<FormVariable>();
        }

        #endregion


        public override string GetMethod(MethodDefAttribute method)
        {
            // Start, ClientStart and Refresh always get a placeholder comment built from the
            // method type. Load gets one only in Grid mode and null otherwise. Any other id is
            // left to the base class.
            string internalId = (string)method.InternalId;
            if (internalId == "Start" || internalId == "ClientStart" || internalId == "Refresh")
                return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", (object)method.MethodType);
            if (internalId == "Load")
            {
                if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
                    return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete this comment", (object)method.MethodType);
                return (string)null;
            }
            return base.GetMethod(method);
        }

        internal string GetStandardEventNameSourceFromId(string eventId)
        {
            // The current VirtualEventsPart source is parsed on every call, then
            // GetEventsPartGeneratedEvents matches the parsed fragments to method definitions.
            BaseCollection<CodeFragment> parsedEventLines = CodeFragment.GetParsedEventLines(this.FormDesignerPart.KBObject.Parts.Get<VirtualEventsPart>().Source);
            Dictionary<MethodDefAttribute, MethodCode> eventsPartGeneratedEvents = this.GetEventsPartGeneratedEvents(parsedEventLines);
            // The keys are scanned in order and the first one whose InternalId equals eventId
            // supplies its source; null means no generated event has that id.
            foreach (MethodDefAttribute key in eventsPartGeneratedEvents.Keys)
            {
                if (key.InternalId == eventId)
                    return eventsPartGeneratedEvents[key].Source;
            }
            return (string)null;
        }

        internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
        {
            // Returns the first event child whose MethodName matches, or null; the events child
            // itself is dereferenced without a null check.
            return this.GetChildByType<LayoutDefinitionEventsNode>().Children.FirstOrDefault<BaseDesignerNode>((node => { return node is LayoutDefinitionEventNode && (node as LayoutDefinitionEventNode).MethodName == methodName; })) as LayoutDefinitionEventNode;
        }

        internal IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
        {
            // Unlike the lookup above, a missing events child yields an empty sequence rather than
            // an exception.
            LayoutDefinitionEventsNode child = this.GetChildByType<LayoutDefinitionEventsNode>();
            IEnumerable<LayoutDefinitionEventNode> definitionEventNodes;
            if (child == null)
                definitionEventNodes = (IEnumerable<LayoutDefinitionEventNode>)null;
            else
                definitionEventNodes = child.Children.OfType<LayoutDefinitionEventNode>();
            return definitionEventNodes ?? Enumerable.Empty<LayoutDefinitionEventNode>();
        }

        

        /// <summary>
        /// Returns null, and KeepUserParameters below returns false, for every method.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return (string)null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        public override List<string> GetCustomizableContentFields()
        {
            List<string> stringList = new List<string>();
            // The customizable fields are the internal names of every direct child of the UI
            // elements node, in child order.
            foreach (BaseDesignerNode child in (BaseCollection<BaseDesignerNode>)this.GetChildByType<LayoutDefinitionUIElementsNode>().Children)
                stringList.Add(child.InternalName);
            return stringList;
        }

        public override int GetHelpPageId()
        {
            return 20787;
        }
    }
}
