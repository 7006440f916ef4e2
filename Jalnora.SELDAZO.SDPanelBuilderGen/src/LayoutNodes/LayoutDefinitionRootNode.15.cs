/*
 * Builds the layout XML and the event code stubs for a dynamic-layout panel from a tree of
 * designer nodes rooted here. GetLayout serializes the panel's pattern element under a temporary
 * "detail" element and sets the panel description from Title. It then rewrites every "layout"
 * element as a root table with two rows. The first row holds the user region: either an existing
 * user-region table, copied after generated names are mapped back to current names, or a newly
 * built one. The second row holds an unused-items table filled by the UI-elements children. The
 * node also validates its children, supplies method stubs and looks up event child nodes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Jalnora.Common.Collections;
using Jalnora.Common.Diagnostics;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
    [NodeDefinitionAttribute( "SDPanelDesignerDynamicLayout", false, "LanviRa.Resources.Icons, SDFlexibleLayout", typeof( LanviRa.Resources.Resources ), InternalNameVisible = false, CaptionProperties = "Title" )]
    [MethodDefAttribute( "Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Start", true )]
    [MethodDefAttribute( "Load", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Load", true )]
    [MethodDefAttribute( "Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Refresh", true )]
    [MethodDefAttribute( "ClientStart", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ClientStart", true )]
    [ControlDefAttribute( "RootTable", ControlType_Enum.Java, ControlVisibilityType_Enum.Private, "RootTable_{InternalName}", true )]
    [ControlDefAttribute( "GridInnerTable", ControlType_Enum.Java, ControlVisibilityType_Enum.Private, "GridInnerTable_{InternalName}", true )]
    [ControlDefAttribute( "Grid", ControlType_Enum.Java, ControlVisibilityType_Enum.Private, "Grid", true )]
    [ControlDefAttribute( "UnusedItemsSection", ControlType_Enum.Java, ControlVisibilityType_Enum.Private, "UnusedItemsSection", true )]
    [ControlDefAttribute( "UserRegion", ControlType_Enum.Java, ControlVisibilityType_Enum.Private, "UserRegion", true )]
    internal class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, ISDRootLayoutGenerator
    {
        public override string InternalCaption
        {
            get
            {
                // An empty or null Title falls back to the base caption, so the caption is never
                // blank because of an unset title.
                return string.IsNullOrEmpty( Title ) ? base.InternalCaption : Title;
            }
        }

        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Only the base resolver is tried, so this method never returns false: any property
            // the base cannot resolve raises an exception carrying the property name and this
            // node's path.
            if (base.GetDefaultValue(propertyName, properties, out value))
                return true;

            throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }

        protected override bool InternalValidateData(OutputMessages output)
        {
            // Layout generation needs a UI-elements child for renaming and for the unused-items
            // section, so validation fails without one.
            if (this.GetChildByType<LayoutDefinitionUIElementsNode>() == null)
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.LayoutDefinitionMustContainComponents));
                return false;
            }

            return true;
        }

        private XmlDocument GetAbstractXML()
        {
            SDPanel sdPanel = this.FormDesignerPart.KBObject as SDPanel;
            XmlDocument xml = new XmlDocument();
            // The pattern element is serialized into this wrapper before the wrapper is attached,
            // and callers read only its inner XML, so the wrapper name never reaches the output.
            XmlElement detailElement = (XmlElement)xml.CreateElement("detail");
            sdPanel.PatternPart.PanelElement.ToXml(detailElement, Jalnora.Packages.Patterns.Objects.SerializationFormat.Current);
            xml.AppendChild(detailElement);
            return xml;
        }

        public string GetLayout()
        {
            XmlDocument xml = this.GetAbstractXML();

            SDPanel sdPanel = this.FormDesignerPart.KBObject as SDPanel;
            // The description is written to the panel object before the layouts are rebuilt, so it
            // is set even if a later step throws.
            sdPanel.SetPropertyValue("description", this.Title);

            // The path starts with "//", so every layout element anywhere in the serialized panel
            // is rewritten, however deeply it is nested.
            foreach (XmlNode layout in xml.SelectNodes("//layout"))
            {
                this.UpdateLayoutContent(layout);
            }

            // InnerXml drops the temporary "detail" wrapper and returns only the serialized panel
            // content.
            return xml.DocumentElement.InnerXml;
        }

        private void UpdateLayoutContent(XmlNode layoutNode)
        {
            StringBuilder sb = new StringBuilder();

            // The resulting shape is RootTable, then row one holding the user region, then row two
            // holding the UnusedItemsSection table.
            sb.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("RootTable"), null));
            sb.Append(SDLayoutHelper.BeginTableRow());
            sb.Append(SDLayoutHelper.BeginTableCell());

            XmlNode node;
            // This must run first: it sets node to the existing user-region table, or to null, and
            // that value is the content container handed to the unused-items children.
            AppendDynamicLayoutContent(sb, layoutNode, out node);

            sb.Append(SDLayoutHelper.EndTableCell());
            sb.Append(SDLayoutHelper.EndTableRow());

            sb.Append(SDLayoutHelper.BeginTableRow());
            sb.Append(SDLayoutHelper.BeginTableCell());

            this.AppendUnusedControlsContent(sb, node);

            sb.Append(SDLayoutHelper.EndTableCell());
            sb.Append(SDLayoutHelper.EndTableRow());
            sb.Append(SDLayoutHelper.EndTable());

            // Replacing the inner XML removes the old layout content, but the user region survives
            // because its OuterXml was already appended to the builder.
            layoutNode.InnerXml = sb.ToString();

        }

        private void AppendUnusedControlsContent(StringBuilder sb, XmlNode contentContainer)
        {
            sb.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("UnusedItemsSection"), null, true, InvisibleModeEnum.CollapseSpace, true, null));

            sb.Append(SDLayoutHelper.BeginTableRow());

            // Only children that implement IDynamicLayoutDefinitionNode add content, and all of
            // them write into the same single row, in child order.
            foreach (var node in GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where(node => node is IDynamicLayoutDefinitionNode))
            {
                ((IDynamicLayoutDefinitionNode)node).AppendUnusedControlsAbtractLayoutContent(sb, contentContainer);
            }

            sb.Append(SDLayoutHelper.EndTableRow());

            sb.Append(SDLayoutHelper.EndTable());
        }

        public string UserRegionXpathSearchExpression
        {
            get
            {
                // Builds a relative XPath. For example, if the control name resolves to X, the
                // result is .//table[@controlName="X"], which matches only tables below the node
                // it is run against.
                return string.Format(".//table[@controlName=\"{0}\"]", this.GetControlNameFromId("UserRegion"));
            }    
        }

        public string GridXpathSearchExpression
        {
            get
            {
                return string.Format(".//grid[@controlName=\"{0}\"]", this.GetControlNameFromId("Grid"));
            }
        }

        private void AppendDynamicLayoutContent(StringBuilder sb, XmlNode layoutNode, out XmlNode node)
        {
            // If a user-region table already exists inside the layout, it is reused. Otherwise an
            // empty one is generated further down.
            node = layoutNode.SelectSingleNode(this.UserRegionXpathSearchExpression);

            if (node != null)
            {
                // Names are rewritten before the OuterXml is copied, so the copied region carries
                // the current control and variable names.
                UpdateLayoutNames(node);

                // Only the Default layout type requires a grid inside an existing user region.
                // Other layout types accept a region without one.
                if (LayoutType == DynamicLayoutTypeEnum.Default && node.SelectNodes(this.GridXpathSearchExpression).Count == 0)
                {
                    throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.GridNotFoundInLayout, this.GetControlNameFromId("Grid")));
                }

                sb.Append(node.OuterXml);
                return;
            }

            // This is the fallback when no user region exists: an empty region table is built, and
            // it holds a grid only for the Default layout type.
            sb.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("UserRegion")));
                sb.Append(SDLayoutHelper.BeginTableRow());
                    sb.Append(SDLayoutHelper.BeginTableCell());

                    if (LayoutType == DynamicLayoutTypeEnum.Default)
                    {
                        sb.Append(SDLayoutHelper.BeginGrid(this.GetControlNameFromId("Grid"), false, null, true, InvisibleModeEnum.CollapseSpace, true, null, ShowSelectorEnum.PlatformDefault, SelectionTypeEnum.PlatformDefault));
                            // The grid wraps an inner table with one empty row.
                            sb.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("GridInnerTable")));
                                sb.Append(SDLayoutHelper.BeginTableRow());
                                sb.Append(SDLayoutHelper.EndTableRow());
                            sb.Append(SDLayoutHelper.EndTable());
                        sb.Append(SDLayoutHelper.EndGrid());
                    }

                    sb.Append(SDLayoutHelper.EndTableCell());
                sb.Append(SDLayoutHelper.EndTableRow());
            sb.Append(SDLayoutHelper.EndTable());
        }

        private void UpdateLayoutNames(XmlNode node)
        {
            // If the UI-elements child is missing, nothing is renamed and the region is copied as
            // it is.
            LayoutDefinitionUIElementsNode uiElementsNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();
            if (uiElementsNode != null)
            {
                // Only data attributes whose names appear in the most recently generated variable
                // list are considered for renaming.
                List<string> variables = LastGeneratedVariables();

                //Change names on variables
                foreach (XmlNode attribute in node.SelectNodes("//data"))
                {
                    // The "&" prefix is removed before comparing. For example, "&Foo" becomes
                    // "Foo"; if Foo was generated and a Variable node reports Foo as its
                    // generation name, the value becomes "&" followed by that node's current
                    // variable name.
                    string attributeAttribute = attribute.Attributes["attribute"].Value.Replace("&", "");
                    if (variables.Contains(attributeAttribute))
                    {
                        foreach (LayoutDefinitionVariableNode uiElement in this.SelectElements("//Variable"))
                        {
                            // The first Variable node whose generation name matches wins, and
                            // later nodes are not checked.
                            if (attributeAttribute == uiElement.GetVariableNameUsedInGenerationFromId("Variable"))
                            {
                                attribute.Attributes["attribute"].Value = "&" + uiElement.GetVariableNameFromId("Variable");
                                break;
                            }
                        }
                    }
                }

                //Change names on tables
                foreach (XmlNode data in node.SelectNodes("//table"))
                {
                    if (data.Attributes["controlName"] != null && data.Attributes["controlName"].Value != null)
                    {
                        string attribute = data.Attributes["controlName"].Value;
                        bool firstAttributeDetected = false;
                        // Attribute groups are tried first. The flag is needed because break
                        // leaves only the inner loop, and it stops the actions groups from being
                        // tried after a match.
                        foreach (LayoutDefinitionAttributesNode uiElement in uiElementsNode.GetChildrenByType<LayoutDefinitionAttributesNode>())
                        {
                            if (uiElement.GetControlNameUsedInGenerationFromId("AttributesTable") == attribute)
                            {
                                data.Attributes["controlName"].Value = uiElement.GetControlNameFromId("AttributesTable");
                                firstAttributeDetected = true;
                                break;
                            }
                        }

                        if (!firstAttributeDetected)
                        {
                            // Actions groups share the "AttributesTable" control id, so a table
                            // not claimed by an attributes group may belong to an actions group.
                            foreach (LayoutDefinitionActionsNode actions in uiElementsNode.GetChildrenByType<LayoutDefinitionActionsNode>())
                            {
                                if (actions.GetControlNameUsedInGenerationFromId("AttributesTable") == attribute)
                                {
                                    data.Attributes["controlName"].Value = actions.GetControlNameFromId("AttributesTable");
                                    break;
                                }
                            }
                        }
                    }
                }

                //Change names on actions
                foreach (XmlNode action in node.SelectNodes("//action"))
                {
                    // Elements without a controlName are skipped. Otherwise the first action node
                    // whose generation name equals the value supplies the current name.
                    if (action.Attributes["controlName"] != null && action.Attributes["controlName"].Value != null)
                    {
                        string actionId = action.Attributes["controlName"].Value;
                        foreach (LayoutDefinitionActionNode uiElement in uiElementsNode.GetChildrenByType<LayoutDefinitionActionNode>())
                        {
                            if (uiElement.GetControlNameUsedInGenerationFromId("Action") == actionId)
                            {
                                action.Attributes["controlName"].Value = uiElement.GetControlNameFromId("Action");
                                break;
                            }
                        }
                    }
                }

                // Change names on textblocks
                foreach (XmlNode textblockNode in node.SelectNodes("//textblock"))
                {
                    // Works the same way as the action pass: the value is replaced by the first
                    // textblock node whose generation name matches, and unmatched names are left
                    // as they are.
                    if (textblockNode.Attributes["controlName"] != null && textblockNode.Attributes["controlName"].Value != null)
                    {
                        string textblockId = textblockNode.Attributes["controlName"].Value;
                        foreach (LayoutDefinitionTextblockNode uiElement in uiElementsNode.GetChildrenByType<LayoutDefinitionTextblockNode>())
                        {
                            if (uiElement.GetControlNameUsedInGenerationFromId("Textblock") == textblockId)
                            {
                                textblockNode.Attributes["controlName"].Value = uiElement.GetControlNameFromId("Textblock");
                                break;
                            }
                        }
                    }
                }
            }
        }

        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            // This node adds no variables of its own to the panel.
            return Enumerable.Empty<FormVariable>();
        }

        public override string GetMethod(MethodDefAttribute method)
        {
            // Start, ClientStart and Refresh always get a comment-only stub. Load gets one only
            // for the Default layout type. Every other method is left to the base class.
            string m = method.InternalId;
            if (m == "Start" || m == "ClientStart" || m == "Refresh")
                return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);

            else if (m == "Load")
            {
                if (LayoutType == DynamicLayoutTypeEnum.Default)
                    return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete this comment", method.MethodType);
            }
            else
                return base.GetMethod(method);

            // This is reached only for Load with a layout type other than Default, so that event
            // gets no generated body.
            return null;
        }

        internal string GetStandardEventNameSourceFromId( string eventId )
        {
            // The panel's virtual events source is parsed into fragments, and the events generated
            // from it are keyed by their method definitions.
            BaseCollection<CodeFragment> parsedCode = CodeFragment.GetParsedEventLines(this.FormDesignerPart.KBObject.Parts.Get<VirtualEventsPart>().Source);
            Dictionary<MethodDefAttribute, MethodCode> methods = this.GetEventsPartGeneratedEvents(parsedCode);
            // The first definition whose InternalId equals eventId is used. If none matches, null
            // is returned instead of source code.
            MethodDefAttribute stdMethod = methods.Keys.FirstOrDefault(def => def.InternalId == eventId);

            if (stdMethod == null)
                return null;

            return methods[stdMethod].Source;
        }

        public string GetMethodParameters(MethodDefAttribute method)
        {
            // No parameter list is produced for any method.
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            // User-written parameters are never kept for any method.
            return false;
        }

        /// <summary>
        /// Returns the name of all control that might contain code created by the user.
        /// This name will be used to match the controls in the final design.
        /// </summary>
        public override List<string> GetCustomizableContentFields()
        {
            // Adds one entry per direct child of the UI-elements node, in child order, using
            // InternalName. Duplicates are not removed.
            List<string> controlList = new List<string>();

            LayoutDefinitionUIElementsNode layoutDefinitionUIElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();
            foreach (BaseDesignerNode child in layoutDefinitionUIElementsNode.Children)
            {
                controlList.Add(child.InternalName);
            }

            return controlList;
        }

        internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
        {
            // Returns the first event child whose MethodName equals methodName, or null when none
            // matches.
            return GetChildByType<LayoutDefinitionEventsNode>().Children.FirstOrDefault(n => n is LayoutDefinitionEventNode && (n as LayoutDefinitionEventNode).MethodName == methodName) as LayoutDefinitionEventNode;
        }

        internal IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
        {
            // A missing events child yields an empty sequence instead of null.
            LayoutDefinitionEventsNode layoutDefinitionEventsNode = GetChildByType<LayoutDefinitionEventsNode>();
            if (layoutDefinitionEventsNode == null)
            {
                return Enumerable.Empty<LayoutDefinitionEventNode>();
            }

            // The query runs lazily, so it reflects the children present when it is enumerated.
            return layoutDefinitionEventsNode.Children.Where(n => n is LayoutDefinitionEventNode).Select( n => n as LayoutDefinitionEventNode);
        }

        public override int GetHelpPageId()
        {
            // Returns a fixed help page identifier for this node type.
            return 20787;
        }

    }
}
