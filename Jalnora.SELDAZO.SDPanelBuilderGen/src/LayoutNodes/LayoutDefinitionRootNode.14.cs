/*
 * Builds the layout XML for the panel behind this designer root node and supplies its caption,
 * validation, default values, generated method bodies and event lookups. GetLayout serializes the
 * panel's pattern element under a "detail" element and then rebuilds every "layout" element inside
 * it. Each rebuilt layout is a two-row root table. The first row holds the user region: either the
 * existing region, with its generated names mapped back to the designer's current names, or a new
 * region that gets an empty grid when the layout is responsive. The second row holds an
 * unused-items table that each UI element child node fills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Selection;
using Artech.Common.Framework.Services;
using Artech.Core.UI.Services;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Editors;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using System.Xml;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Architecture.Common.Collections;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
    [NodeDefinition("SDPanelDesignerDynamicLayout", false, "LanviRa.Resources.Icons, SDDynamicLayout", typeof(LanviRa.Resources.Icons), InternalNameVisible = false,CaptionProperties = "Title")]
    [ControlDef("UnusedItemsSection", ControlType_Enum.SDTable, ControlVisibilityType_Enum.Always, "UnusedItemsSection", true)]
    [ControlDef("UserRegion", ControlType_Enum.SDTable, ControlVisibilityType_Enum.Always, "UserRegion", true)]
    [ControlDef("Grid", ControlType_Enum.SDTable, ControlVisibilityType_Enum.Always, "Grid", true)]
    [ControlDef("GridInnerTable", ControlType_Enum.SDTable, ControlVisibilityType_Enum.Always, "GridInnerTable_{InternalName}", true)]
    [ControlDef("RootTable", ControlType_Enum.SDTable, ControlVisibilityType_Enum.Always, "RootTable_{InternalName}", true)] 
    [MethodDef("Load", MethodType_Enum.Generated, MethodVisibilityType_Enum.Always, "Load", true)]
    [MethodDef("Start", MethodType_Enum.Generated, MethodVisibilityType_Enum.Always, "Start", true)]
    [MethodDef("ClientStart", MethodType_Enum.Generated, MethodVisibilityType_Enum.Always, "ClientStart", true)]
    [MethodDef("Refresh", MethodType_Enum.Generated, MethodVisibilityType_Enum.Always, "Refresh", true)] 
    internal class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, ISDRootLayoutGenerator
    {
        #region Caption

        /// <summary>
        /// Uses the Title when it is non-empty; a null or empty Title falls back to the base
        /// caption.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (!string.IsNullOrEmpty(Title))
                    return Title;

                return base.InternalCaption;
            }
        }

        #endregion


        #region INodeGetDefaultValue Members

        /// <summary>
        /// Never returns false. Either the base implementation resolves the property, or an
        /// exception naming the property and this node's path is thrown.
        /// </summary>
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            //first try to see if the property can be processed by the base implementation
            if (base.GetDefaultValue(propertyName, properties, out value))
                return true;
            
            throw new SDPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }

        #endregion


        #region Overriden members

        /// <summary>
        /// The node is valid only when it has a UI elements child. Without one, an error is added
        /// to the output and false is returned. The layout methods below call GetChildByType for
        /// that child and use the result directly.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            //UI elements node required
            if (GetChildByType<LayoutDefinitionUIElementsNode>() == null)
            {
                output.Add(new OutputError(Messages.LayoutDefinitionMustContainComponents));
                return false;
            }

            return true;
        }

        #region Code parsing interface implementation

        /// <summary>
        /// The root element is appended to the document only after the panel element has been
        /// serialized into it. This gives the canonical panel XML a single "detail" document
        /// element, whose inner XML GetLayout returns.
        /// </summary>
        private XmlDocument GetAbstractXML()
        {
            SDPanel panel = FormDesignerPart.KBObject as SDPanel;
            XmlDocument doc = new XmlDocument();
            XmlElement rootElement = doc.CreateElement("detail");
            panel.PatternPart.PanelElement.ToXml(rootElement, Jalnora.Packages.Patterns.Objects.SerializationFormat.Canonical);
            doc.AppendChild(rootElement);
            return doc;            
        }

        /// <summary>
        /// Also sets the panel's "description" property to the Title before the XML is rebuilt, so
        /// calling this changes the panel object as well as returning text. Every "layout" element
        /// is replaced in place, then the content of the "detail" root is returned without the root
        /// tag itself.
        /// </summary>
        public string GetLayout()
        {  
            XmlDocument doc = GetAbstractXML();
            (FormDesignerPart.KBObject as SDPanel).SetPropertyValue("description", this.Title);

            foreach (XmlNode node in doc.SelectNodes("//layout"))
            {
                UpdateLayoutContent(node);
            }

            return doc.DocumentElement.InnerXml;
        }

        /// <summary>
        /// Discards the layout's existing inner XML and writes RootTable &gt; row &gt; cell &gt;
        /// user region, then a second row &gt; cell &gt; unused-items table. The user region is
        /// handed back through contentContainer so the unused-items pass can compare against it.
        /// When no user region existed, it comes back as null.
        /// </summary>
        private void UpdateLayoutContent(XmlNode layoutNode)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(global::Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.BeginTable(GetControlNameFromId("RootTable"), null, null));
            sb.Append(global::Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.BeginTableRow());
            sb.Append(global::Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.BeginTableCell());

            XmlNode contentContainer;
            AppendDynamicLayoutContent(sb, layoutNode, out contentContainer);

            sb.Append(global::Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.EndTableCell());
            sb.Append(global::Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.EndTableRow());

            sb.Append(global::Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.BeginTableRow());
            sb.Append(global::Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.BeginTableCell());

            AppendUnusedControlsContent(sb, contentContainer);

            sb.Append(global::Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.EndTableCell());
            sb.Append(global::Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.EndTableRow());
            sb.Append(global::Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.EndTable());

            layoutNode.InnerXml = sb.ToString();
        }

        /// <summary>
        /// The unused-items table has a single row with a collapse-space invisible mode. Only
        /// children of the UI elements node that implement IDynamicLayoutDefinitionNode contribute,
        /// in child order, and each writes its own cells into that row.
        /// </summary>
        private void AppendUnusedControlsContent(StringBuilder sb, XmlNode contentContainer)
        {
            sb.Append(global::Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.BeginTable(GetControlNameFromId("UnusedItemsSection"), null, true, InvisibleModeEnum.CollapseSpace, true, null));
            sb.Append(global::Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.BeginTableRow());

            foreach (IDynamicLayoutDefinitionNode layoutNode in GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where((node) => node is IDynamicLayoutDefinitionNode))
                layoutNode.AppendUnusedControlsAbtractLayoutContent(sb, contentContainer);

            sb.Append(global::Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.EndTableRow());
            sb.Append(global::Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.EndTable());
        }

        /// <summary>
        /// Relative ".//" search, so it finds the user region table only beneath the node it is
        /// evaluated on, matched on the current control name.
        /// </summary>
        public string UserRegionXpathSearchExpression
        {
            get
            {
                return String.Format(".//table[@controlName=\"{0}\"]", GetControlNameFromId("UserRegion"));
            }
        }

        /// <summary>
        /// Also relative, so it finds the grid only under the user region that was found.
        /// </summary>
        public string GridXpathSearchExpression
        {
            get
            {
                return String.Format(".//grid[@controlName=\"{0}\"]", GetControlNameFromId("Grid"));
            }
        }

        /// <summary>
        /// When the layout already has a user region, its names are updated and its XML is copied
        /// as is. A responsive layout must then contain the named grid inside that region, or an
        /// exception is thrown. Otherwise a new, empty region is written and node stays null.
        /// </summary>
        private void AppendDynamicLayoutContent(StringBuilder sb, XmlNode layoutNode, out XmlNode node)
        {
            node = layoutNode.SelectSingleNode(UserRegionXpathSearchExpression);
            if (node != null)
            {
                UpdateLayoutNames(node);
                if (LayoutType == DynamicLayoutTypeEnum.Responsive && node.SelectNodes(GridXpathSearchExpression).Count == 0)
                {
                    throw new SDPanelDesignerException(string.Format(Messages.GridNotFoundInLayout, GetControlNameFromId("Grid"))); 
                }

                sb.Append(node.OuterXml);
                return;
            }

            sb.Append(global::Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.BeginTable(GetControlNameFromId("UserRegion"), null, null));
            sb.Append(global::Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.BeginTableRow());
            sb.Append(global::Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.BeginTableCell());

            // For a responsive layout the new region gets a grid wrapping an inner table with one
            // empty row. Any other layout type gets an empty region cell.
            DynamicLayoutTypeEnum layoutType = LayoutType;
            if (layoutType == DynamicLayoutTypeEnum.Responsive)
            {
                sb.Append(global::Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), false, null, true, InvisibleModeEnum.CollapseSpace, true, null, ShowSelectorEnum.PlatformDefault, SelectionTypeEnum.PlatformDefault));
                sb.Append(global::Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.BeginTable(GetControlNameFromId("GridInnerTable"), null, null));
                sb.Append(global::Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.BeginTableRow());
                sb.Append(global::Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.EndTableRow());
                sb.Append(global::Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.EndTable());
                sb.Append(global::Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.EndGrid());
            }

            sb.Append(global::Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.EndTableCell());
            sb.Append(global::Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.EndTableRow());
            sb.Append(global::Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.EndTable());
        }

        /// <summary>
        /// Maps names from the last generation back to the designer's current names, so the copied
        /// region refers to renamed variables and controls. The "//" paths are absolute, so each
        /// search covers the whole owning document and not only the given node. Returns without
        /// changes when there is no UI elements child.
        /// </summary>
        private void UpdateLayoutNames(XmlNode node)
        {
            LayoutDefinitionUIElementsNode relementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();
            if (relementsNode == null)
                return;

            // Variables from the last generation. Only "data" attributes that name one of these
            // are remapped.
            List<string> lastIds = LastGeneratedVariables();

            foreach (XmlNode n in node.SelectNodes("//data"))
            {
                // "&" is stripped before the lookup and added back on write. For example, "&Name1"
                // is looked up as "Name1", and if the Variable node generated as "Name1" is now
                // called "Name", the attribute becomes "&Name". The first matching Variable node
                // wins.
                string controlName = n.Attributes["attribute"].Value.Replace("&", "");
                if (lastIds.Contains(controlName))
                {
                    foreach (var nc in base.SelectElements("//Variable"))
                    {
                        LayoutDefinitionVariableNode layoutNode = (LayoutDefinitionVariableNode)nc;
                        if (controlName == layoutNode.GetVariableNameUsedInGenerationFromId("Variable"))
                        {
                            n.Attributes["attribute"].Value = "&" + layoutNode.GetVariableNameFromId("Variable");
                            break;
                        }
                    }
                }
            }

            // Tables are matched first against attribute-group nodes and then, only if none
            // matched, against actions nodes. Both compare the "AttributesTable" control name as
            // generated with the current one. Unmatched names are left unchanged.
            foreach (XmlNode n in node.SelectNodes("//table"))
            {
                if (n.Attributes["controlName"] != null && n.Attributes["controlName"].Value != null)
                {
                    string controlName = (string)n.Attributes["controlName"].Value;
                    bool hasLayout = false;
                    foreach (LayoutDefinitionAttributesNode child in relementsNode.GetChildrenByType<LayoutDefinitionAttributesNode>())
                        if (controlName == child.GetControlNameUsedInGenerationFromId("AttributesTable"))
                        {
                            n.Attributes["controlName"].Value = child.GetControlNameFromId("AttributesTable"); hasLayout = true;
                            break;
                        }

                    if (!hasLayout) 
                        foreach (LayoutDefinitionActionsNode child in relementsNode.GetChildrenByType<LayoutDefinitionActionsNode>())
                            if (controlName == child.GetControlNameUsedInGenerationFromId("AttributesTable"))
                            {
                                n.Attributes["controlName"].Value = child.GetControlNameFromId("AttributesTable");
                                break;
                            }
                }
            }

            // Action controls are renamed from the generated "Action" control name of the first
            // matching action node.
            foreach (XmlNode n in node.SelectNodes("//action"))
            {
                if (n.Attributes["controlName"] != null && n.Attributes["controlName"].Value != null)
                {
                    string controlName = (string)n.Attributes["controlName"].Value;
                    foreach (LayoutDefinitionActionNode child in relementsNode.GetChildrenByType<LayoutDefinitionActionNode>())
                        if (controlName == child.GetControlNameUsedInGenerationFromId("Action"))
                        {
                            n.Attributes["controlName"].Value = child.GetControlNameFromId("Action");
                            break;
                        }
                }
            }
            
            // Textblock controls follow the same rule using the "Textblock" control id.
            foreach (var n in node.SelectNodes("//textblock"))
            {
                XmlNode layoutNode = (XmlNode)n;
                if (layoutNode.Attributes["controlName"] != null && layoutNode.Attributes["controlName"].Value != null )
                {
                    string controlName = (string)layoutNode.Attributes["controlName"].Value;
                    foreach (LayoutDefinitionTextblockNode child in relementsNode.GetChildrenByType<LayoutDefinitionTextblockNode>())
                        if (controlName == child.GetControlNameUsedInGenerationFromId("Textblock"))
                        {
                            layoutNode.Attributes["controlName"].Value = child.GetControlNameFromId("Textblock");
                            break;
                        }
                    
                }
            }
            
        }

        #endregion


        /// <summary>
        /// The root node contributes no variables of its own.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            return Enumerable.Empty<FormVariable>();
        }

        #region Subtypes code generators

        /// <summary>
        /// Start, ClientStart and Refresh always get a placeholder comment body. Load gets one only
        /// for responsive layouts and otherwise returns null. Any other method id is resolved by
        /// the base class.
        /// </summary>
        public override string GetMethod(MethodDefAttribute method)
        {
            string methodId = method.InternalId;

            if (methodId == "Start" || methodId == "ClientStart" || methodId == "Refresh")
            {
                return "// LanviRa - Code in this " + method.MethodType + " will be included in the final Web Panel. You should delete these comments";
            }

            if (methodId == "Load")
            {
                if (LayoutType == DynamicLayoutTypeEnum.Responsive)
                {
                    return "// LanviRa - Code in this " + method.MethodType + " will be included in the final Web Panel. You should delete this comment";
                }

                return null;
            }

            return base.GetMethod(method);
            
        }

        /// <summary>
        /// Parses the current event source of the object's virtual events part and maps it to
        /// generated method definitions. Returns the source of the first definition whose
        /// InternalId equals eventId, or null when none matches.
        /// </summary>
        internal string GetStandardEventNameSourceFromId(string eventId)
        {
            var source = Jalnora.SELDAZO.Common.CodeParseHelper.CodeFragment.GetParsedEventLines(FormDesignerPart.KBObject.Parts.Get<GarmeLin.WorkWithDevices.Parts.VirtualEventsPart>().Source);
            var keyMethodPairs = GetEventsPartGeneratedEvents(source);

            MethodDefAttribute foundDef = keyMethodPairs.Keys.FirstOrDefault(def => def.InternalId == eventId);
            if (foundDef != null)
            {
                return keyMethodPairs[foundDef].Source;
            }

            return null;
        }

        /// <summary>
        /// No parameters are generated, and user-edited parameters are not kept (KeepUserParameters
        /// returns false).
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


        #region ISDRootLayoutGenerator members

        /// <summary>
        /// Returns the internal name of every child of the UI elements node, in child order,
        /// including children that are not dynamic layout nodes.
        /// </summary>
        public override List<string> GetCustomizableContentFields()
        {
            var fields = new List<string>();
            foreach (BaseDesignerNode node in GetChildByType<LayoutDefinitionUIElementsNode>().Children)
            {
                fields.Add(node.InternalName);
            }

            return fields;
        }
                   

        /// <summary>
        /// Returns the first event node whose MethodName equals methodName, or null when none does.
        /// </summary>
        internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
        {
            return GetChildByType<LayoutDefinitionEventsNode>().Children.FirstOrDefault(n => n is LayoutDefinitionEventNode && (n as LayoutDefinitionEventNode).MethodName == methodName) as LayoutDefinitionEventNode;
        }

        /// <summary>
        /// Unlike the single-node lookup, this returns an empty sequence when there is no events
        /// node. The result is lazy, so it reflects the children at enumeration time.
        /// </summary>
        internal IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
        {
            LayoutDefinitionEventsNode parent = GetChildByType<LayoutDefinitionEventsNode>();
            if (parent == null)
            {
                return Enumerable.Empty<LayoutDefinitionEventNode>();
            }

            return parent.Children.Where(n => n is LayoutDefinitionEventNode).Select(n => n as LayoutDefinitionEventNode);
        }

        public override int GetHelpPageId()
        {
            return 20787;
        }
        #endregion

        #endregion
    }
}
