/*
 * Builds the layout XML for the panel that this designer root node edits, and supplies the method
 * and event text the node contributes to generation. GetLayout serializes the panel element and
 * rebuilds every layout element in it as a RootTable of two rows. The first row holds the user
 * region: either the region already in the layout, with its control and variable names updated to
 * the current ones, or a new empty region that holds a grid in Grid mode. The second row holds a
 * collapsible unused-items table, which each dynamic child node fills in. Most members reach the
 * designer children through the LayoutDefinitionUIElementsNode child, whose presence
 * InternalValidateData checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using System.Xml;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Objects;
using System.Windows.Forms;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using LanviRa.Utils;
using Jalnora.SELDAZO.SDPanelBuilderGen;
using Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
    /// <summary>
    /// These attributes declare the method and control ids that this node offers; the control ids
    /// are the ones resolved below through GetControlNameFromId.
    /// </summary>
    [MethodDef("Load", MethodType_Enum.ClientSide, MethodVisibilityType_Enum.Protected, "Load", true)]
    [MethodDef("Refresh", MethodType_Enum.ClientSide, MethodVisibilityType_Enum.Protected, "Refresh", true)]
    [MethodDef("Start", MethodType_Enum.ClientSide, MethodVisibilityType_Enum.Protected, "Start", true)]
    [MethodDef("ClientStart", MethodType_Enum.ClientSide, MethodVisibilityType_Enum.Protected, "ClientStart", true)]
    [ControlDef("Grid", ControlType_Enum.Container, ControlVisibilityType_Enum.NonHideable, "Grid", true)]
    [ControlDef("GridInnerTable", ControlType_Enum.Container, ControlVisibilityType_Enum.NonHideable, "GridInnerTable_{InternalName}", true)]
    [ControlDef("UnusedItemsSection", ControlType_Enum.Container, ControlVisibilityType_Enum.NonHideable, "UnusedItemsSection", true)]
    [ControlDef("RootTable", ControlType_Enum.Container, ControlVisibilityType_Enum.NonHideable, "RootTable_{InternalName}", true)]
    [ControlDef("UserRegion", ControlType_Enum.Container, ControlVisibilityType_Enum.NonHideable, "UserRegion", true)]
    [NodeDefinition("SDPanelDesignerDynamicLayout", false, "LanviRa.Resources.Icons, SDDynamicLayout", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    internal class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, ISDRootLayoutGenerator
    {
        public override string InternalCaption
        {
            get
            {
                // An empty or null Title falls back to the base caption, so the caption is never
                // blank because of a missing title.
                return String.IsNullOrEmpty(this.Title) ? base.InternalCaption : this.Title;
            }
        }
           
        /// <summary>
        /// Only the base class resolves defaults here, so this never returns false: any property
        /// the base cannot resolve raises SDPanelDesignerException, naming the property and this
        /// node's path.
        /// </summary>
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (base.GetDefaultValue(propertyName, properties, out value))
            {
                return true;
            }

            throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }

        /// <summary>
        /// Validation fails with exactly one error when there is no LayoutDefinitionUIElementsNode
        /// child; AppendUnusedControlsContent and GetCustomizableContentFields dereference that
        /// child without a null check.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (this.GetChildByType<LayoutDefinitionUIElementsNode>() == null)
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.LayoutDefinitionMustContainComponents));
                return false;
            }

            return true;
        }

        private XmlDocument GetAbstractXML()
        {           
            // The designer part's KB object is expected to be an SDPanel, since its pattern part
            // supplies the panel element.
            SDPanel patternInstance = this.FormDesignerPart.KBObject as SDPanel;
            XmlDocument doc = new XmlDocument();
            XmlElement detailElement = (XmlElement)doc.CreateElement("detail");

            // Full serialization writes the whole panel element under a temporary "detail"
            // element, which GetLayout strips again by returning only its inner XML.
            patternInstance.PatternPart.PanelElement.ToXml(detailElement, SerializationFormat.Full);
            doc.AppendChild(detailElement);

            return doc;
        }

        public string GetLayout()
        {
            // Copying Title into the panel's "description" property is a side effect of every
            // layout request, not just of saving.
            XmlDocument doc = GetAbstractXML();

            ((SDPanel)this.FormDesignerPart.KBObject).SetPropertyValue("description", (this.Title));

            // Each layout element found anywhere in the document is rebuilt on its own, so every
            // layout gets its own RootTable.
            foreach (XmlNode node in doc.SelectNodes("//layout"))
            {
                UpdateLayoutContent(node);
            }

            return doc.DocumentElement.InnerXml;
        }

        /// <summary>
        /// Replaces the layout's whole content with RootTable &gt; row 1 (user region) and row 2
        /// (unused-items section); the new markup is built as a string and assigned only at the
        /// end.
        /// </summary>
        private void UpdateLayoutContent(XmlNode layoutNode)
        {
            StringBuilder sb = new StringBuilder();
            XmlNode userRegionNode;
            sb.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("RootTable"), null, null));
            sb.Append(SDLayoutHelper.BeginTableRow());
            sb.Append(SDLayoutHelper.BeginTableCell());
            // userRegionNode is left null when the layout has no user region table yet, and that
            // null is passed on to the unused-items step.
            AppendDynamicLayoutContent(sb, layoutNode, out userRegionNode);
            sb.Append(SDLayoutHelper.EndTableCell());
            sb.Append(SDLayoutHelper.EndTableRow());

            sb.Append(SDLayoutHelper.BeginTableRow());
            sb.Append(SDLayoutHelper.BeginTableCell());

            // This runs while the old content is still attached, so the child nodes can read the
            // existing user region before it is replaced.
            AppendUnusedControlsContent(sb, userRegionNode);

            sb.Append(SDLayoutHelper.EndTableCell());
            sb.Append(SDLayoutHelper.EndTableRow());

            sb.Append(SDLayoutHelper.EndTable());

            // Assigning InnerXml discards every previous child of the layout; only the user
            // region, copied through its OuterXml, survives the rebuild.
            layoutNode.InnerXml = sb.ToString();
        }        

        private void AppendUnusedControlsContent(StringBuilder sb, XmlNode contentContainer)
        {
            // The unused-items table uses CollapseSpace as its invisible mode and wraps a single
            // row that the dynamic child nodes fill.
            sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("UnusedItemsSection"), null, true, InvisibleModeEnum.CollapseSpace, true, null));
            sb.Append(SDLayoutHelper.BeginTableRow());
            // Children that don't implement IDynamicLayoutDefinitionNode are skipped; each one
            // that does appends its own markup and receives the existing user region node, which
            // may be null.
            foreach (BaseDesignerNode node in this.GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where(node => node is IDynamicLayoutDefinitionNode))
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
                // With ".//" the match is searched under the context node at any depth; for
                // example, a resolved name R gives .//table[@controlName="R"].
                return String.Format(".//table[@controlName=\"{0}\"]", this.GetControlNameFromId("UserRegion"));
            }
        }

        public string GridXpathSearchExpression
        {
            get
            {
                return String.Format(".//grid[@controlName=\"{0}\"]", this.GetControlNameFromId("Grid"));
            }
        }

        /// <summary>
        /// The out parameter returns the existing user region node, or null when a new empty region
        /// was written into sb instead.
        /// </summary>
        private void AppendDynamicLayoutContent(StringBuilder sb, XmlNode layoutNode, out XmlNode node)
        {
            DynamicLayoutTypeEnum layoutType;

            // SelectSingleNode returns only the first matching table in document order.
            node = layoutNode.SelectSingleNode(UserRegionXpathSearchExpression);

            if (node == null)
            {
                sb.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("UserRegion"), null, null));
                sb.Append(SDLayoutHelper.BeginTableRow());
                sb.Append(SDLayoutHelper.BeginTableCell());

                layoutType = this.LayoutType;

                // In Grid mode the new region gets a grid whose inner table has one empty row;
                // other layout types get an empty cell.
                if (layoutType == DynamicLayoutTypeEnum.Grid)
                {
                    sb.Append(SDLayoutHelper.BeginGrid(this.GetControlNameFromId("Grid"), false, null, true, InvisibleModeEnum.CollapseSpace, true, null, ShowSelectorEnum.PlatformDefault, SelectionTypeEnum.PlatformDefault));
                    sb.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("GridInnerTable"), null, null));
                    sb.Append(SDLayoutHelper.BeginTableRow());
                    sb.Append(SDLayoutHelper.EndTableRow());
                    sb.Append(SDLayoutHelper.EndTable());
                    sb.Append(SDLayoutHelper.EndGrid());
                }

                sb.Append(SDLayoutHelper.EndTableCell());
                sb.Append(SDLayoutHelper.EndTableRow());
                sb.Append(SDLayoutHelper.EndTable());
            }
            else
            {
                // The names are rewritten in place before OuterXml is taken, so the renamed values
                // are what reach the output.
                UpdateLayoutNames(node);

                layoutType = this.LayoutType;

                // An existing region with no grid of the expected name aborts generation in Grid
                // mode; a grid left in the region in other modes is not checked.
                if (layoutType == DynamicLayoutTypeEnum.Grid && node.SelectNodes(GridXpathSearchExpression).Count == 0)
                {
                    throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.GridNotFoundInLayout, this.GetControlNameFromId("Grid")));
                }

                sb.Append(node.OuterXml);
            }
        }

        /// <summary>
        /// Maps the names recorded at the last generation to the names the designer nodes use now,
        /// for variables in data elements and for control names on tables, actions and textblocks.
        /// Because every XPath here starts with "//", it selects across the whole owning document,
        /// not only under node.
        /// </summary>
        private void UpdateLayoutNames(XmlNode node)
        {
            BaseDesignerNode formNode;
            List<string> variablesNamesList;

            formNode = GetChildByType<LayoutDefinitionUIElementsNode>();
            // Without a UI elements child there are no nodes to map names against, so the XML is
            // left unchanged.
            if (formNode == null)
                return;

            // Only data elements whose variable appears in this list are candidates for renaming;
            // all other data elements keep their attribute.
            variablesNamesList = this.LastGeneratedVariables();

            /*update variables in data elements*/
            foreach (XmlNode duplicatedVarNode in node.SelectNodes("//data"))
            {
                // Every "&" is stripped before comparing; for example "&Var1", where Var1 was
                // generated and its node now names it Var2, becomes "&Var2".
                string varName = duplicatedVarNode.Attributes["attribute"].Value.Replace("&", "");
                if (variablesNamesList.Contains(varName))
                {
                    // The first Variable node whose generation-time name matches wins, and the
                    // loop stops there.
                    foreach (var varNode in this.SelectElements<LayoutDefinitionVariableNode>("//Variable"))
                    {
                        if (varName == varNode.GetVariableNameUsedInGenerationFromId("Variable"))
                        {
                            duplicatedVarNode.Attributes["attribute"].Value = "&" + varNode.GetVariableNameFromId("Variable");
                            break;
                        }
                    }
                }
            }

            foreach (XmlNode controlNode in node.SelectNodes("//table"))
            {
                // Tables without a controlName attribute are skipped; tables that match neither
                // group below keep their current name.
                if (controlNode.Attributes["controlName"] != null && controlNode.Attributes["controlName"].Value != null)
                {
                    string controlName = controlNode.Attributes["controlName"].Value;

                    bool foundMatch = false;
                    foreach (LayoutDefinitionAttributesNode attNode in formNode.GetChildrenByType<LayoutDefinitionAttributesNode>())
                    {
                        if (attNode.GetControlNameUsedInGenerationFromId("AttributesTable") == controlName)
                            {
                                controlNode.Attributes["controlName"].Value = attNode.GetControlNameFromId("AttributesTable");
                                foundMatch = true;
                                break;
                            }
                    }

                    // The actions groups are only searched when no attributes group matched, so an
                    // attributes match takes precedence even if an actions group has the same
                    // generation-time name.
                    if (!foundMatch)
                    {
                        foreach (LayoutDefinitionActionsNode actNode in formNode.GetChildrenByType<LayoutDefinitionActionsNode>())
                        {
                            if (actNode.GetControlNameUsedInGenerationFromId("AttributesTable") == controlName)
                            {
                                controlNode.Attributes["controlName"].Value = actNode.GetControlNameFromId("AttributesTable");
                                break;
                            }
                        }
                    }
                }
            }

            // Action elements are matched only against LayoutDefinitionActionNode children, using
            // the "Action" control id.
            foreach (XmlNode controlNode in node.SelectNodes("//action"))
            {
                if (controlNode.Attributes["controlName"] != null && controlNode.Attributes["controlName"].Value != null)
                {
                    string controlName = controlNode.Attributes["controlName"].Value;
                    foreach (LayoutDefinitionActionNode actNode in formNode.GetChildrenByType<LayoutDefinitionActionNode>())
                    {
                        if (actNode.GetControlNameUsedInGenerationFromId("Action") == controlName)
                        {
                            controlNode.Attributes["controlName"].Value = actNode.GetControlNameFromId("Action");
                            break;
                        }
                    }
                }
            }

            // Textblock elements are matched the same way, using the "Textblock" id.
            foreach (XmlNode controlNode in node.SelectNodes("//textblock"))
            {
                if (controlNode.Attributes["controlName"] != null && controlNode.Attributes["controlName"].Value != null)
                {
                    string controlName = controlNode.Attributes["controlName"].Value;
                    foreach (LayoutDefinitionTextblockNode varNode in formNode.GetChildrenByType<LayoutDefinitionTextblockNode>())
                    {
                        if (varNode.GetControlNameUsedInGenerationFromId("Textblock") == controlName)
                        {
                            controlNode.Attributes["controlName"].Value = varNode.GetControlNameFromId("Textblock");
                            break;
                        }
                    }
                }
            }
        }

        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            // This node contributes no variables of its own.
            return Enumerable.Empty<FormVariable>();
        }

        /// <summary>
        /// Start, ClientStart and Refresh always return a one-line comment that embeds the method's
        /// type; any other id is handled by the base class.
        /// </summary>
        public override string GetMethod(MethodDefAttribute method)
        {
            string mathodId;
            mathodId = method.InternalId;

            if (mathodId == "Start")
                return String.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
            else if (mathodId == "ClientStart")
                return String.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
            else if (mathodId == "Refresh")
                return String.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
            else if (mathodId == "Load")
            {
                // Load gets placeholder text only in Grid layout; otherwise null is returned and
                // Load gets no text from this node.
                if (LayoutType == DynamicLayoutTypeEnum.Grid)
                    return String.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete this comment", method.MethodType);
                else
                    return null;
            }

            return base.GetMethod(method);
        }

        /// <summary>
        /// Parses the virtual events part, asks the base which fragments belong to generated
        /// events, and returns the source of the first one whose InternalId equals eventId, or null
        /// when there is none.
        /// </summary>
        internal string GetStandardEventNameSourceFromId(string eventId)
        {
            BaseCollection<CodeFragment> eventSource = CodeFragment.GetParsedEventLines(this.FormDesignerPart.KBObject.Parts.Get<VirtualEventsPart>().Source);
            Dictionary<MethodDefAttribute, MethodCode> ret = base.GetEventsPartGeneratedEvents(eventSource);

            MethodDefAttribute gridEvent = ret.Keys.FirstOrDefault(def => def.InternalId == eventId);

            if (gridEvent != null)
                return ret[gridEvent].Source;

            return null;
        }

        public string GetMethodParameters(MethodDefAttribute method)
        {
            // No parameters are generated for any method.
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            // User-written parameters are never kept for any method.
            return false;
        }

        /// <summary>
        /// Returns the InternalName of every child of the UI elements node, in child order and
        /// including duplicates.
        /// </summary>
        public override List<string> GetCustomizableContentFields()
        {
            List<string> customizableControlNames = new List<string>();

            foreach (BaseDesignerNode control in GetChildByType<LayoutDefinitionUIElementsNode>().Children)
            {
                customizableControlNames.Add(control.InternalName);
            }

            return customizableControlNames;
        }        

        internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
        {
            // Returns the first event node whose MethodName equals methodName, or null when no
            // event node matches.
            return this.GetChildByType<LayoutDefinitionEventsNode>().Children.FirstOrDefault(n => n is LayoutDefinitionEventNode && (n as LayoutDefinitionEventNode).MethodName == methodName) as LayoutDefinitionEventNode;
        }

        internal IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
        {
            var tmp = this.GetChildByType<LayoutDefinitionEventsNode>();
            // A missing events child gives an empty sequence, so callers can enumerate the result
            // without a null check.
            return (tmp != null ? tmp.Children.OfType<LayoutDefinitionEventNode>() : null) ?? Enumerable.Empty<LayoutDefinitionEventNode>();
        }

        public override int GetHelpPageId()
        {
            // The help page id is fixed and does not depend on the node's state.
            return 20787;
        }
    }
}
