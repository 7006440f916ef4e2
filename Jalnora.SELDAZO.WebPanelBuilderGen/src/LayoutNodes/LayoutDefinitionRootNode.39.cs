/*
 * Builds and transforms the layout of a dynamic layout definition. At design time it validates the
 * definition and builds an abstract web form whose main table holds the user region and a section
 * for unused controls. At generation time GetDynamicLayoutWebFormRoot reparses the stored web form
 * and selects the user region, and GetControlsAndVariablesTransformationMap builds name maps. The
 * grid and detail pipelines then rewrite the region and its embedded HTML forms with those maps,
 * and GetMappedSource rewrites event code text. Grid layouts also add a Boolean Selected variable,
 * a grid control and grid method stubs.
 */
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Managers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using LanviRa.Utils.PropertiesDefinition;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.ComponentModel;
using Artech.Genexus.Common;
using System.Text.RegularExpressions;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
    // The ids declared in these attributes, such as Grid, GridTable, UserRegion,
    // UnusedItemsSection, MainTable and Selected, are the ids this class passes to
    // GetControlNameFromId and GetVariableNameFromId. The method ids are the ones GetMethod
    // switches on.
    [MethodDefAttribute("HideMultipleActions", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'HideMultipleActions({InternalName})'", true)]
    [MethodDefAttribute("DisplayPersistentActions", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'DisplayPersistentActions({InternalName})'", true)]
    [MethodDefAttribute("RefreshGridPanelActions", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'RefreshGridActions({InternalName})'", true)]
    [MethodDefAttribute("DisplaySingleActions", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'DisplaySingleActions({InternalName})'", true)]
    [MethodDefAttribute("UpdatePagingControls", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'UpdatePagingControls({InternalName})'", true)]
    [MethodDefAttribute("Load", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "Load", true)]
    [MethodDefAttribute("Refresh", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "Refresh", true)]
    [MethodDefAttribute("LoadGridState", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'LoadGridState({InternalName})'", true)]
    [MethodDefAttribute("SaveGridState", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'SaveGridState({InternalName})'", true)]
    [MethodDefAttribute("SubGridSearch", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'U_Search({InternalName})'", true)]
    [MethodDefAttribute("HideSingleActions", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'HideSingleActions({InternalName})'", true)]
    [ControlDefAttribute("UserRegion", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "UserRegion", true)]
    [ControlDefAttribute("UnusedItemsSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "UnusedItemsSection", true)]
    [ControlDefAttribute("Grid", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "Grid", true)]
    [ControlDefAttribute("GridTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "GridTable", true)]
    [NodeDefinition("WebPanelDesignerDynamicLayout", false, "LanviRa.Resources.Icons, WebDynamicLayout", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [MethodDefAttribute("Start", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "Start", true)]
    [MethodDefAttribute("UserPagingPrevious", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'U_PagingPrevious({InternalName})'", true)]
    [MethodDefAttribute("UserPagingNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'U_PagingNext({InternalName})'", true)]
    [MethodDefAttribute("UserPagingFirst", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'U_PagingFirst({InternalName})'", true)]
    [VariableDefAttribute("Selected", VariableVisibilityType_Enum.Protected, "Selected_{InternalName}", true)]
    [ControlDefAttribute("MainTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Protected, "MainTable_{InternalName}", false)]
    [MethodDefAttribute("UserPagingLast", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'U_PagingLast({InternalName})'", true)]
    [MethodDefAttribute("MultirowItemSelectedSubroutine", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ProcessSelection({InternalName})'", true)]
    public class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IWebFormGenerator, ISelectWebFormGenerator, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty
    {
        // Uses Title as the caption whenever it has text. A null or empty Title falls back to the
        // base caption.
        public override string InternalCaption
        {
            get
            {
                if (String.IsNullOrEmpty(Title))
                    return base.InternalCaption;
                else
                    return Title;
            }
        }

        // The value is stored in the property bag under the name "WebFormGenerator".
        // IsVisibleProperty hides it, and GetDefaultValue supplies its default when it is unset.
        [BaseDesignerNodeVisibleResolverAttribute("")]
        [Category("Web Form Generation")]
        [DefaultValue(WebFormGenerators_Enum.Generator)]
        [NodePropertyDefinition]
        public WebFormGenerators_Enum WebFormGenerator
        {
            get { return GetPropertyValue<WebFormGenerators_Enum>("WebFormGenerator"); }
            set { SetPropertyValue("WebFormGenerator", value); }
        }

        // The base resolver is asked first, and only WebFormGenerator is resolved here. Any other
        // property the base cannot resolve throws a WebPanelDesignerException that carries the
        // property name and this node's path, so a new property with no default resolver fails at
        // this point.
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (base.GetDefaultValue(propertyName, properties, out value))
            {
                return true;
            }
            if (propertyName == "WebFormGenerator")
            {
                // The default follows the model's web form defaults. A responsive model gets
                // Generator and any other model gets Gxflow.
                bool isResponsiveLayout = WebFormDefaultsProperty.IsResponsive(this.FormDesignerPart.Model);
                value = (isResponsiveLayout ? WebFormGenerators_Enum.Generator : WebFormGenerators_Enum.Gxflow);
                return true;
            }

            throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }

        // Only WebFormGenerator is hidden. Every other property name, including unknown ones,
        // reports as visible.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "WebFormGenerator")
            {
                return false;
            }
            return true;
        }

        // The && short-circuits, so the location check runs only when the definition has
        // components. ValidateObjectLocation returns true in all cases, so the overall result
        // depends only on the components check. A location error is still added to the output.
        protected override bool InternalValidateData(OutputMessages output)
        {
            return ValidateComponentsPresence(output) && ValidateObjectLocation(output);
        }

        // Walks the Parent chain of the owning KB object until it meets the key of the
        // DesignerLayouts folder. Running off the top (null) means the object is outside that
        // folder and an error is reported. When the folder does not exist in the model, no check
        // is made.
        private bool ValidateObjectLocation(OutputMessages output)
        {
            KBObject kbObject = this.FormDesignerPart.KBObject;
            Folder dynamicLayoutsFolder = Folder.Get(kbObject.Model, new QualifiedName("DesignerLayouts"));
            if (dynamicLayoutsFolder != null)
            {
                while (kbObject != null && kbObject.Key != dynamicLayoutsFolder.Key)
                {
                    kbObject = kbObject.Parent;
                }
                if (kbObject == null)
                {
                    output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.LayoutOutsideDesignerLayoutsFolder, FormDesignerPart.KBObject.Name), MessageLevel.Error, new FormDesignerPosition(this)));
                }
            }
            return true;
        }

        // Fails when the UI elements container is missing or has no children. The message is only
        // a warning, yet the method returns false, so validation fails.
        private bool ValidateComponentsPresence(OutputMessages output)
        {
            LayoutDefinitionUIElementsNode elementsNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();
            if (elementsNode == null || elementsNode.Children.Count == 0)
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.DynamicLayoutMustContainComponents, MessageLevel.Warning, new FormDesignerPosition(this)));
                return false;
            }
            return true;
        }

        // Output shape: a GxMultiForm with root form 1 whose detail is MainTable. Row 1 holds the
        // user region and row 2 holds the unused-items section. After the detail come copies of
        // any Form elements that the region references. AppendDynamicLayoutContent must run first
        // because its out value feeds the two later steps. The out value is null when no region
        // has been authored yet.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            XmlNode userRegionNode;

            sb.Append("<GxMultiForm rootId=\"1\" version=\"html:1.0;layout:10.3.7\"><Form id=\"1\" type=\"layout\"><detail>");
            sb.Append(WebLayoutHelper.BeginLayout());
            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MainTable"), null));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            AppendDynamicLayoutContent(sb, webFormPart, out userRegionNode);
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            AppendUnusedControlsContent(sb, webFormPart, userRegionNode);
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
            sb.Append(WebLayoutHelper.EndLayout());
            sb.Append("</detail></Form>");
            AppendLayoutsUsedInUserRegion(sb, userRegionNode);
            sb.Append("</GxMultiForm>");
            return sb.ToString();
        }

        // Copies, as siblings of form 1, every Form element that an html placeholder inside the
        // region points to through its formId. The lookup runs against the document the region was
        // loaded from in AppendDynamicLayoutContent. A null region adds nothing.
        private void AppendLayoutsUsedInUserRegion(StringBuilder sb, XmlNode node)
        {
            if (node != null)
            {
                XmlNodeList usedLayouts = node.SelectNodes(".//html");
                foreach (XmlNode hf in usedLayouts)
                {
                    sb.Append(node.OwnerDocument.SelectSingleNode("//Form[@id=" + hf.Attributes["formId"].Value + "]").OuterXml);
                }
            }
        }

        // Builds the second MainTable row: a table named UnusedItemsSection holding one cell per
        // control that has not been placed. Each child layout definition node decides which of its
        // own controls to add. It receives the region and its HTML forms so it can check what is
        // already placed.
        private void AppendUnusedControlsContent(StringBuilder sb, WebFormPart webFormPart, XmlNode contentContainer)
        {
            sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("UnusedItemsSection"), null));
            sb.Append(WebLayoutHelper.BeginTableRow());

            List<XmlNode> htmlForms = GetHtmlForms(contentContainer);

            // The Selected variable is added only for grid layouts, and only when it appears
            // nowhere in the region. A region that does not exist yet always gets it. For example,
            // a grid layout whose region lacks a data element for &Selected and whose HTML forms
            // lack a matching gxAttribute gets the variable here.
            if (this.LayoutType == DynamicLayoutTypeEnum.Grid &&
                (contentContainer == null ||
                (contentContainer.SelectSingleNode(SelectedVariableXpathSearchExpression) == null &&
                !htmlForms.Any(hf => hf.SelectSingleNode(SelectedVariableHTMLXpathSearchExpression) != null))))
            {
                sb.Append(WebLayoutHelper.BeginTableCell());

                Dictionary<string, object> tableAttributes = new Dictionary<string, object>();
                // Shows the variable without a label.
                tableAttributes["labelPosition"] = "None";
                sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("Selected"), null, this.InternalName, null, tableAttributes));
                sb.Append(WebLayoutHelper.EndTableCell());
            }

            var elementsNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();
            // Only children that implement IDynamicLayoutDefinitionNode contribute unused
            // controls. Other element types are skipped.
            var childrenLayouts = elementsNode.Children.Where(node => node is IDynamicLayoutDefinitionNode);

            foreach (IDynamicLayoutDefinitionNode layout in childrenLayouts)
            {
                layout.AppendUnusedControlsAbtractLayoutContent(sb, contentContainer, htmlForms);
            }

            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
        }

        // Resolves each html placeholder in the container to the Form element with the same
        // formId, keeping placeholder order. A null container yields an empty list.
        private List<XmlNode> GetHtmlForms(XmlNode contentContainer)
        {
            List<XmlNode> htmlFormNodes = new List<XmlNode>();

            if (contentContainer != null)
            {
                XmlNodeList htmlNodes = contentContainer.SelectNodes(".//html");

                foreach (XmlNode hf in htmlNodes)
                {
                    htmlFormNodes.Add(contentContainer.OwnerDocument.SelectSingleNode("//Form[@id=\"" + hf.Attributes["formId"].Value + "\"]"));
                }
            }
            return htmlFormNodes;
        }

        // Variable references in the abstract form are data elements whose attribute value is the
        // variable name prefixed with "&". The HTML-form counterpart below matches gxAttribute
        // AttID with the same prefixed value.
        public string SelectedVariableXpathSearchExpression
        {
            get { return ".//data[@attribute=\"&" + this.GetVariableNameFromId("Selected") + "\"]"; }
        }
        public string SelectedVariableHTMLXpathSearchExpression
        {
            get { return ".//gxAttribute[@AttID=\"&" + this.GetVariableNameFromId("Selected") + "\"]"; }
        }
        // Locates the user region by its table controlName. Both AppendDynamicLayoutContent and
        // GetDynamicLayoutWebFormRoot use it.
        public string UserRegionXpathSearchExpression
        {
            get { return ".//table[@controlName=\"" + GetControlNameFromId("UserRegion") + "\"]"; }
        }
        // Matches the grid by controlName. It is evaluated relative to the region node in
        // AppendDynamicLayoutContent and ApplyGridSpecificTransformations.
        public string GridXpathSearchExpression
        {
            get { return ".//grid[@controlName=\"" + GetControlNameFromId("Grid") + "\"]"; }
        }

        // When the stored web form already has a user region, that region is copied verbatim, so
        // edits made by the user survive regeneration. The region is also returned for the later
        // steps. Otherwise a default region is emitted and node stays null. For grid layouts that
        // default is a grid holding a GridTable with one empty row.
        private void AppendDynamicLayoutContent(StringBuilder sb, WebFormPart webFormPart, out XmlNode node)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(webFormPart.EditableContent);
            node = document.SelectSingleNode(UserRegionXpathSearchExpression);

            if (node != null)
            {
                // A grid layout whose existing region no longer contains the grid control cannot
                // be regenerated, so the build stops with an error naming the expected grid
                // control.
                if (this.LayoutType == DynamicLayoutTypeEnum.Grid && node.SelectNodes(GridXpathSearchExpression).Count == 0)
                {
                    throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.GridNotFoundInLayout, GetControlNameFromId("Grid")));
                }
                sb.Append(node.OuterXml);
                return;
            }

            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("UserRegion"), null));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
            {
                sb.Append(WebLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), null));
                sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("GridTable"), null));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.EndTable());
                sb.Append(WebLayoutHelper.EndGrid());
            }
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
        }

        // This node contributes no concrete web form. Its content comes only from
        // GetAbstractWebForm.
        public string GetWebForm(WebFormPart webFormPart)
        {
            return string.Empty;
        }

        // Iterator: grid layouts yield a single Boolean variable with id Selected, and other
        // layout types yield nothing.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
                yield return new FormVariable(new Variable(varPart) { Type = eDBType.BOOLEAN }, "Selected");
        }

        // Supplies default bodies for declared methods. Refresh and Start always get a placeholder
        // comment, with {0} filled by the method type. Load gets one only for grid layouts. The
        // listed grid events get a stub for grid layouts and null otherwise. Ids not listed go to
        // the base implementation.
        public override string GetMethod(MethodDefAttribute method)
        {
            switch (method.InternalId)
            {
                case "Load":
                    if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
                        return String.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
                    else
                        return null;
                case "Refresh":
                case "Start":
                    return String.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
                case "UserPagingPrevious":
                case "UserPagingNext":
                case "UserPagingFirst":
                case "UserPagingLast":
                case "MultirowItemSelectedSubroutine":
                case "UMultirowItemSelected":
                case "HideMultipleActions":
                case "DisplayMultipleActions":
                case "DisplayPersistentActions":
                case "RefreshGridPanelActions":
                case "DisplaySingleActions":
                case "UpdatePagingControls":
                case "LoadGridState":
                case "SaveGridState":
                case "SaveGridSettings":
                case "SubGridSearch":
                case "HideSingleActions":
                    if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
                        return @"// LanviRa Method Stub - Will be replaced with full implementation in the final Web Panel";
                    else
                        return null;
            }
            return base.GetMethod(method);
        }

        // Parses the owning object's events part source. The dictionary from
        // GetEventsPartGeneratedEvents is keyed by method definition, and the source of the first
        // entry whose InternalId equals eventId is returned. Null means no generated event has
        // that id.
        public string GetStandardEventNameSourceFromId(string eventId)
        {
            var generatedEvents = GetEventsPartGeneratedEvents(CodeFragment.GetParsedEventLines(this.FormDesignerPart.KBObject.Parts.Get<EventsPart>().Source));
            MethodDefAttribute method = generatedEvents.Keys.FirstOrDefault(def => def.InternalId == eventId);
            if (method != null)
            {
                return generatedEvents[method].Source;
            }
            return null;
        }

        // Returns null for every method definition.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        // Returns false for every method definition.
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        // Lists the InternalName of every child of the UI elements container, in child order.
        public override List<string> GetCustomizableContentFields()
        {
            List<string> list = new List<string>();
            foreach (BaseDesignerNode node in GetChildByType<LayoutDefinitionUIElementsNode>().Children)
            {
                list.Add(node.InternalName);
            }
            return list;
        }

        // Returns the first event child whose MethodName equals methodName exactly (ordinal,
        // case-sensitive), or null. Children of other types are ignored.
        internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
        {
            return GetChildByType<LayoutDefinitionEventsNode>().Children.FirstOrDefault(n => n is LayoutDefinitionEventNode && ((LayoutDefinitionEventNode)n).MethodName == methodName) as LayoutDefinitionEventNode;
        }

        // Unlike GetLayoutDefinitionEventNode, this tolerates a missing events container and
        // returns an empty sequence. The result is lazy and keeps only LayoutDefinitionEventNode
        // children.
        public IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
        {
            LayoutDefinitionEventsNode eventsParentNode = GetChildByType<LayoutDefinitionEventsNode>();

            if (eventsParentNode == null)
                return System.Linq.Enumerable.Empty<LayoutDefinitionEventNode>();

            return eventsParentNode.Children.Where(n => n is LayoutDefinitionEventNode).Select(n => n as LayoutDefinitionEventNode);
        }

        // Works on a fresh parse of the stored region, so the transformations never alter the web
        // form part itself. Only the region's XML is returned. The rewritten HTML forms reach the
        // output through the processor, which assigns their new ids.
        public string GetGridAbstractWebForm(ILayoutContent content, IHTMLFormProcessor processor, string orders, string conditions, int maxRows, string sdtCollection, bool shouldIncludeRowSelection, Dictionary<string, string> methodNameMap)
        {
            XmlNode abstractForm = GetDynamicLayoutWebFormRoot();
            ApplyGridTransformations(abstractForm, sdtCollection, orders, conditions, maxRows, shouldIncludeRowSelection, methodNameMap, content, processor);
            return abstractForm.OuterXml;
        }

        // HTML forms are collected first, keyed by their original formId, before any renaming. The
        // grid name lookup requires content that implements a grid, because only then is that key
        // added to controlMap. UpdateHtmlForms serialises each form's inner XML, so it must follow
        // every step that edits those forms. AddInvisibleAttributes runs last, on the renamed grid
        // table.
        public void ApplyGridTransformations(XmlNode node, string gridSDTCollection, string orders, string conditions, int maxRows, bool shouldIncludeRowSelection, Dictionary<string, string> layoutEventsMap, ILayoutContent content, IHTMLFormProcessor processor)
        {
            Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);

            Dictionary<string, string> controlMap = new Dictionary<string, string>();
            Dictionary<string, string> variableMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlMap = new Dictionary<string, string>();
            Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();

            GetControlsAndVariablesTransformationMap(content,
                controlMap,
                variableMap,
                varAsControlMap,
                auxiliarVariablesMap);

            ApplyGridSpecificTransformations(node,
                controlMap[GetControlNameFromId("Grid")],
                gridSDTCollection,
                htmlFormNodes,
                orders,
                conditions,
                maxRows,
                shouldIncludeRowSelection,
                content.GetColumnsExtraSmall(),
                content.GetColumnsSmall(),
                content.GetColumnsMedium(),
                content.GetColumnsLarge(),
                variableMap);

            ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);
            ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
            RemoveWebFormForElementsMissingFromInstance(node, htmlFormNodes, content);
            AddNamespaceToControlNamesAndEvents(node, controlMap, layoutEventsMap, htmlFormNodes);
            UpdateHtmlForms(node, htmlFormNodes, processor);
            AddInvisibleAttributes(node, content);
        }

        // Drops the markup of attributes and action slots that the content instance does not fill.
        // A slot is kept when some content node's LayoutSlotName equals the slot's InternalName.
        // For example, with slots A and B and content filling only A, B's elements go from the
        // region and from every HTML form. Removal waits until collection ends so the node lists
        // are not changed while they are being enumerated.
        private void RemoveWebFormForElementsMissingFromInstance(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, ILayoutContent content)
        {
            List<XmlNode> nodesToRemove = new List<XmlNode>();
            foreach (var attsNode in GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionAttributesNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
            {
                foreach (XmlNode xmlNode in node.SelectNodes(attsNode.AttributesTableXpathSearchExpression))
                    nodesToRemove.Add(xmlNode);
                foreach (var item in htmlFormNodes.Values.ToList())
                    foreach (XmlNode xmlNode in item.SelectNodes(attsNode.AttributesTableHTMLXpathSearchExpression))
                        nodesToRemove.Add(xmlNode);
            }

            foreach (LayoutDefinitionActionNode actionNode in GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Where(actionsNode => content.GetContentNodes().All(cn => cn.LayoutSlotName != actionsNode.InternalName)))
            {
                foreach (XmlNode xmlNode in node.SelectNodes(actionNode.GetAbstractFormSearchExpression()))
                    nodesToRemove.Add(xmlNode);
                foreach (var item in htmlFormNodes.Values.ToList())
                    foreach (XmlNode xmlNode in item.SelectNodes(actionNode.GetHTMLFormSearchExpression()))
                        nodesToRemove.Add(xmlNode);
            }

            foreach (var nodeToRemove in nodesToRemove)
            {
                nodeToRemove.ParentNode.RemoveChild(nodeToRemove);
            }

        }

        // Places the attributes and variables the content reports as invisible into a section row
        // appended to the first table under a grid. Nothing is added when both lists are empty or
        // the region has no grid table. The row is built as text, parsed in a separate document
        // and imported, because a node from another document cannot be appended directly.
        private void AddInvisibleAttributes(XmlNode node, ILayoutContent content)
        {
            var variableSlotsInWebForm = GetVariableSlotsInWebForm();

            var invisibleAttributes = content.GetInvisibleAttributes(variableSlotsInWebForm);
            var invisibleVariables = content.GetInvisibleVariables(variableSlotsInWebForm);

            if (invisibleAttributes.IsEmpty() && invisibleVariables.IsEmpty())
                return;

            XmlNode mainTableWebForm = node.SelectSingleNode(".//grid/table");
            if (mainTableWebForm == null)
                return;

            StringBuilder sb = new StringBuilder();

            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            sb.Append(WebLayoutHelper.BeginSection(content.GetInvisibleControlsSectionName(), "Section_Invisible"));

            foreach (var item in invisibleAttributes.ToList())
            {
                sb.Append(WebLayoutHelper.BeginSectionItem());
                sb.Append(WebLayoutHelper.Attribute(item));
                sb.Append(WebLayoutHelper.EndSectionItem());
            }

            foreach (var item in invisibleVariables.ToList())
            {
                sb.Append(WebLayoutHelper.BeginSectionItem());
                sb.Append(WebLayoutHelper.Variable(item));
                sb.Append(WebLayoutHelper.EndSectionItem());
            }

            sb.Append(WebLayoutHelper.EndSection());
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());

            XmlDocument auxDocument = new XmlDocument();
            auxDocument.LoadXml(sb.ToString());
            mainTableWebForm.AppendChild(mainTableWebForm.OwnerDocument.ImportNode(auxDocument.DocumentElement, true));
        }

        // Yields the InternalName of each variable slot placed in the authored layout, either in
        // the region or in one of its HTML forms. The continue ensures each name is yielded once.
        // The source is a fresh parse of the stored part, so the result reflects the layout before
        // any removals.
        private IEnumerable<string> GetVariableSlotsInWebForm()
        {
            XmlNode node = GetDynamicLayoutWebFormRoot();
            Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);

            foreach (var namedVarNode in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionVariableNode>())
            {
                if (node.SelectSingleNode(namedVarNode.VariableXpathSearchExpression) != null)
                {
                    yield return namedVarNode.InternalName;
                    continue;
                }

                if (htmlFormNodes.Values.Any(hf => hf.SelectSingleNode(namedVarNode.VariableHTMLXpathSearchExpression) != null))
                {
                    yield return namedVarNode.InternalName;
                }
            }
        }

        // Each content node first transforms the abstract region, then every HTML form gets every
        // content node's HTML-form transformation. contentNodes is enumerated once for the region
        // and again for each form.
        private void ApplyInstanceTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IEnumerable<IDynamicLayoutContentNode> contentNodes)
        {
            LayoutDefinitionUIElementsNode elementsNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();
            foreach (IDynamicLayoutContentNode item in contentNodes)
            {
                item.ApplyTransformation(node, elementsNode);
            }
            foreach (XmlNode item in htmlFormNodes.Values)
            {
                foreach (IDynamicLayoutContentNode content in contentNodes)
                {
                    content.ApplyTransformationToHtmlForm(item, elementsNode);
                }
            }
        }

        // A region without the grid throws. Otherwise the grid is renamed to gridControlName and
        // bound to the collection when one is given. Its custom-property XML is rebuilt, then
        // written back with the row limit, and the selection variable is updated last.
        private void ApplyGridSpecificTransformations(XmlNode node,
            string gridControlName,
            string gridSDTCollection,
            Dictionary<string, XmlNode> htmlFormNodes,
            string orders,
            string conditions,
            int maxRows,
            bool shouldIncludeRowSelection,
            int columnsExtraSmall,
            int columnsSmall,
            int columnsMedium,
            int columnsLarge,
            Dictionary<String, string> variableNameMap)
        {
            XmlNode gridNode = node.SelectSingleNode(GridXpathSearchExpression);
            if (gridNode == null)
                throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, this.FormDesignerPart.KBObject.Name, GetControlNameFromId("Grid")));

            gridNode.Attributes["controlName"].Value = gridControlName;
            if (gridSDTCollection != null)
            {
                WebLayoutHelper.SetProperty(gridNode, "collection", gridSDTCollection);
            }

            XmlDocument customPropertiesXmlDoc = new XmlDocument();
            // When custom properties already exist, variables are renamed in their text, then the
            // four column counts are set or added. Without them an empty Properties root is used
            // and no column counts are written.
            if (gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
            {
                string customProperties = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
                // Variable names are replaced both raw and with the ampersand escaped as &amp;,
                // because the custom properties are stored as XML text in an attribute. For
                // example "&Sel" becomes "&Gen", and "&amp;Sel" becomes "&amp;Gen".
                foreach (var pair in variableNameMap)
                {
                    customProperties = customProperties.Replace(pair.Key, pair.Value);
                    customProperties = customProperties.Replace(pair.Key.Replace("&", "&amp;"), pair.Value.Replace("&", "&amp;"));
                }

                XmlDocument customPropertiesAuxDoc = new XmlDocument();
                customPropertiesAuxDoc.LoadXml(customProperties);
                SetCustomProperty(customPropertiesAuxDoc, "multi_columns_xs", columnsExtraSmall.ToString());
                SetCustomProperty(customPropertiesAuxDoc, "multi_columns_sm", columnsSmall.ToString());
                SetCustomProperty(customPropertiesAuxDoc, "multi_columns_md", columnsMedium.ToString());
                SetCustomProperty(customPropertiesAuxDoc, "multi_columns_lg", columnsLarge.ToString());
                // The parsed and edited properties are copied into customPropertiesXmlDoc so the
                // later SetProperty calls and the serialisation work on a single document.
                customPropertiesXmlDoc.InnerXml = customPropertiesAuxDoc.OuterXml;
            }
            else
            {
                customPropertiesXmlDoc.InnerXml = "<Properties></Properties>";
            }

            // ControlOrder is written only for a non-empty orders value. ControlWhere is written
            // on every call with whatever conditions holds.
            if (!String.IsNullOrEmpty(orders))
            {
                SetProperty(customPropertiesXmlDoc, "ControlOrder", orders);
            }

            SetProperty(customPropertiesXmlDoc, "ControlWhere", conditions);

            SetXmlProperty(gridNode, "PATTERN_ELEMENT_CUSTOM_PROPERTIES", customPropertiesXmlDoc.OuterXml);
            // For example, maxRows 10 gives rows="10", and the attribute is created when missing.
            SetXmlProperty(gridNode, "rows", maxRows.ToString());
            UpdateMultirowSelectVariable(gridNode, htmlFormNodes, shouldIncludeRowSelection, variableNameMap);
        }

        // Finds the Name element whose text equals propName and overwrites its sibling Value. When
        // none exists, it appends a new Property element to the Properties element. For example,
        // setting multi_columns_md to "3" on an empty set adds
        // <Property><Name>multi_columns_md</Name><Value>3</Value></Property>.
        private void SetCustomProperty(XmlDocument customPropDoc, string propName, string value)
        {
            XmlNode propNode = customPropDoc.SelectSingleNode("//Property/Name[text()='" + propName + "']");

            if (propNode == null)
            {
                XmlNode containerNode = (XmlNode)customPropDoc.CreateElement("Property");
                XmlNode customPropertiesNode = (XmlNode)customPropDoc.CreateElement("Name");
                XmlNode customPropertyValueNode = (XmlNode)customPropDoc.CreateElement("Value");

                customPropertiesNode.InnerText = propName;
                customPropertyValueNode.InnerText = value;

                containerNode.AppendChild(customPropertiesNode);
                containerNode.AppendChild(customPropertyValueNode);

                customPropDoc.SelectSingleNode("//Properties").AppendChild(containerNode);

                return;
            }

            propNode.ParentNode.SelectSingleNode("./Value").InnerText = value;
        }

        // With row selection, every Selected reference inside the grid and in all HTML forms is
        // pointed at the mapped name. That value keeps its "&" prefix, so a map entry "&A" to "&B"
        // yields attribute="&B". Finding no reference throws, because selection needs a place to
        // display the variable. Without selection, every reference is removed.
        private void UpdateMultirowSelectVariable(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, bool shouldIncludeRowSelection, Dictionary<string, string> variableNameMap)
        {
            if (shouldIncludeRowSelection)
            {
                // This key exists only when AddControlTransformationsForGrids ran for content that
                // implements a grid. Otherwise the lookup throws.
                string generatedVariableName = variableNameMap["&" + this.GetVariableNameFromId("Selected")];

                bool foundSelectedVariable = false;
                foreach (XmlNode subNode in node.SelectNodes(this.SelectedVariableXpathSearchExpression))
                {
                    subNode.Attributes["attribute"].Value = generatedVariableName;
                    foundSelectedVariable = true;
                }

                foreach (XmlNode htmlForm in htmlFormNodes.Values)
                {
                    foreach (XmlNode subNode in htmlForm.SelectNodes(this.SelectedVariableHTMLXpathSearchExpression))
                    {
                        subNode.Attributes["AttID"].Value = generatedVariableName;
                        foundSelectedVariable = true;
                    }
                }

                if (!foundSelectedVariable)
                {
                    throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECDynamicLayoutDoesNotSupportItemSelectionNoSelectedVariable, this.FormDesignerPart.KBObject.Name));
                }
            }
            else
            {
                foreach (XmlNode subNode in node.SelectNodes(this.SelectedVariableXpathSearchExpression))
                {
                    subNode.ParentNode.RemoveChild(subNode);
                }

                foreach (XmlNode htmlForm in htmlFormNodes.Values)
                {
                    foreach (XmlNode subNode in htmlForm.SelectNodes(this.SelectedVariableHTMLXpathSearchExpression))
                    {
                        subNode.ParentNode.RemoveChild(subNode);
                    }
                }
            }
        }

        // Detail counterpart of GetGridAbstractWebForm. The web form node serves as the processor
        // that registers the rewritten HTML forms.
        public string GetDetailAbstractWebForm(Dictionary<string, string> methodNameMap, ILayoutContent layoutContentNode, Nodes.WebFormNode webFormNode)
        {
            XmlNode abstractForm = GetDynamicLayoutWebFormRoot();
            ApplyDetailTransformations(layoutContentNode, webFormNode, abstractForm, methodNameMap);
            return abstractForm.OuterXml;
        }

        // Same sequence as the grid pipeline, without the grid-specific rewrite, slot removal or
        // invisible-attribute row. Collecting the HTML forms after building the maps is harmless
        // here, because the maps are built from a separate parse of the stored part.
        public void ApplyDetailTransformations(ILayoutContent content, IHTMLFormProcessor processor, XmlNode node, Dictionary<string, string> layoutEventsMap)
        {
            LayoutDefinitionUIElementsNode elementsNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();

            Dictionary<string, string> controlMap = new Dictionary<string, string>();
            Dictionary<string, string> variableMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlMap = new Dictionary<string, string>();
            Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();

            GetControlsAndVariablesTransformationMap(content,
                controlMap,
                variableMap,
                varAsControlMap,
                auxiliarVariablesMap);

            Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);

            ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);
            ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
            AddNamespaceToControlNamesAndEvents(node, controlMap, layoutEventsMap, htmlFormNodes);
            UpdateHtmlForms(node, htmlFormNodes, processor);
        }

        // The map keys and values carry the "&" prefix, for example "&Aux" to "&Gen_Aux". Data
        // references in the region and gxAttribute references in each HTML form are renamed by
        // exact match on the key.
        private void ApplyAuxiliarVariableTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, Dictionary<string, string> auxiliarVariablesMap)
        {
            foreach (var item in auxiliarVariablesMap)
            {
                foreach (XmlNode subNode in node.SelectNodes(String.Format(".//data[@attribute=\"{0}\"]", item.Key)))
                {
                    subNode.Attributes["attribute"].Value = item.Value;
                }
            }
            foreach (XmlNode htmlForm in htmlFormNodes.Values)
            {
                foreach (var item in auxiliarVariablesMap)
                {
                    foreach (XmlNode subNode in htmlForm.SelectNodes(String.Format(".//gxAttribute[@AttID=\"{0}\"]", item.Key)))
                    {
                        subNode.Attributes["AttID"].Value = item.Value;
                    }
                }
            }
        }

        // Renames by exact match on the original name. In the abstract form it renames controlName
        // and onClickEvent values. In HTML forms it renames eventGX, Event, ControlName and id
        // values. The control map supplies names and the events map supplies event names.
        private void AddNamespaceToControlNamesAndEvents(XmlNode node, Dictionary<string, string> controlNameMap, Dictionary<string, string> layoutEventsMap, Dictionary<string, XmlNode> htmlFormNodes)
        {
            foreach (var item in controlNameMap)
            {
                foreach (XmlNode subNode in node.SelectNodes(String.Format("//*[@controlName=\"{0}\"]", item.Key)))
                {
                    WebLayoutHelper.SetProperty(subNode, "controlName", item.Value);
                }
            }
            foreach (var item in layoutEventsMap)
            {
                foreach (XmlNode subNode in node.SelectNodes(String.Format("//*[@onClickEvent=\"{0}\"]", item.Key)))
                {
                    WebLayoutHelper.SetProperty(subNode, "onClickEvent", item.Value);
                }
            }

            foreach (XmlNode htmlForm in htmlFormNodes.Values)
            {
                foreach (var item in layoutEventsMap)
                {
                    foreach (XmlNode subNode in htmlForm.SelectNodes(String.Format("//*[@eventGX=\"{0}\"]", item.Key)))
                    {
                        WebLayoutHelper.SetProperty(subNode, "eventGX", item.Value);
                    }
                    foreach (XmlNode subNode in htmlForm.SelectNodes(String.Format("//*[@Event=\"{0}\"]", item.Key)))
                    {
                        WebLayoutHelper.SetProperty(subNode, "Event", item.Value);
                    }
                }
                foreach (var item in controlNameMap)
                {
                    foreach (XmlNode subNode in htmlForm.SelectNodes(String.Format("//*[@ControlName=\"{0}\"]", item.Key)))
                    {
                        WebLayoutHelper.SetProperty(subNode, "ControlName", item.Value);
                    }
                }

                foreach (var item in controlNameMap)
                {
                    foreach (XmlNode subNode in htmlForm.SelectNodes(String.Format("//*[@id=\"{0}\"]", item.Key)))
                    {
                        WebLayoutHelper.SetProperty(subNode, "id", item.Value);
                    }
                }
            }
        }

        // Each collected form's inner XML is registered with the processor, which returns a new
        // form id. The placeholder in the region that still holds the original id, which is the
        // dictionary key, is then pointed at the new one.
        private void UpdateHtmlForms(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IHTMLFormProcessor processor)
        {
            foreach (var item in htmlFormNodes)
            {
                XmlNode hfNode = node.SelectSingleNode(".//html[@formId=\"" + item.Key + "\"]");

                int formId = processor.AddHTMLFormSection(item.Value.InnerXml);
                hfNode.Attributes["formId"].Value = formId.ToString();
            }
        }

        // Maps each placeholder's formId string to the Form element with that id in the same
        // document. Two placeholders with the same formId make Dictionary.Add throw.
        private Dictionary<string, XmlNode> GetHTMLFormNodes(XmlNode node)
        {
            Dictionary<string, XmlNode> htmlFormNodes = new Dictionary<string, XmlNode>();

            foreach (XmlNode hf in node.SelectNodes(".//html"))
            {
                htmlFormNodes.Add(hf.Attributes["formId"].Value, node.OwnerDocument.SelectSingleNode("//Form[@id=\"" + hf.Attributes["formId"].Value + "\"]"));
            }
            return htmlFormNodes;
        }

        // Rewrites layout event code for a content instance. Four regex passes run in order, each
        // handing matches to a ControlMatchEvaluator built over one map. Control names are renamed
        // on whole words, then variable-as-control property uses, then plain variable references,
        // then quoted names after Do. Auxiliary variables are covered because the map builder
        // merges them into variableMap.
        public string GetMappedSource(string layoutSource, ILayoutContent content)
        {
            Dictionary<string, string> controlMap = new Dictionary<string, string>();
            Dictionary<string, string> variableMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlMap = new Dictionary<string, string>();

            GetControlsAndVariablesTransformationMap(content, controlMap, variableMap, varAsControlMap);

            Dictionary<string, string> eventsMap = content.GetMethodNameTransformationMap(this);

            // Matches every maximal run of word characters, so any identifier in the text can be
            // looked up in controlMap.
            string generatedLayoutSource = Regex.Replace(layoutSource, @"(?<!\w)(\w+)(?!\w)", new ControlMatchEvaluator(controlMap).Evaluator);
            // Matches a variable name beginning with "&", one character, then one of the
            // webControlProperties names ignoring case, plus an optional trailing non-word
            // character.
            generatedLayoutSource = Regex.Replace(generatedLayoutSource, @"(&[a-zA-Z][a-zA-Z_0-9]*).(" + String.Join("|", webControlProperties) + @")\W?", new ControlMatchEvaluator(varAsControlMap).Evaluator, RegexOptions.IgnoreCase);
            generatedLayoutSource = Regex.Replace(generatedLayoutSource, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new ControlMatchEvaluator(variableMap).Evaluator);
            // Matches Do, whitespace and a quoted run, which is greedy up to the last quote on the
            // line.
            generatedLayoutSource = Regex.Replace(generatedLayoutSource, @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new ControlMatchEvaluator(eventsMap).Evaluator);

            generatedLayoutSource = RemoveUnneededSlots(generatedLayoutSource, content);

            return generatedLayoutSource;
        }

        // Conditional slots are stripped only for content that implements a grid. Any other source
        // is returned unchanged.
        private string RemoveUnneededSlots(string eventSource, ILayoutContent content)
        {
            if (content.ImplementsGrid())
                return RemoveUnneddedSlotsForGrids(eventSource, content);

            return eventSource;
        }

        // Both removals can apply in turn. Content with neither row selection nor actions loses
        // both slots.
        private string RemoveUnneddedSlotsForGrids(string eventSource, ILayoutContent content)
        {
            string finalSource = eventSource;

            if (!content.HasRowSelection())
                finalSource = DynamicLayoutConditionalSlotHelper.RemoveSlot("GridHasRowSelection", finalSource);

            if (!content.HasActions())
                finalSource = DynamicLayoutConditionalSlotHelper.RemoveSlot("GridHasGridAssociatedActions", finalSource);

            return finalSource;
        }

        // Overload for callers that do not need the auxiliary map separately. Those entries still
        // end up in variableNameMap.
        public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            Dictionary<string, string> intAuxiliarVariablesMap = new Dictionary<string, string>();
            this.GetControlsAndVariablesTransformationMap(
                content,
                controlNameMap,
                variableNameMap,
                varAsControlNameMap,
                intAuxiliarVariablesMap);
        }

        // Explicit mappings are added first: the user region, the grid and Selected, then each
        // content node's entries. Auxiliary variables follow and are also merged into
        // variableNameMap. The last two steps only fill names not yet mapped, so they must stay
        // last. Add throws when a key already exists, so callers pass fresh dictionaries.
        public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap, Dictionary<string, string> auxiliarVariablesMap)
        {
            LayoutDefinitionUIElementsNode elementsNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();

            controlNameMap.Add(GetControlNameFromId("UserRegion"), content.GetUserRegionControlName());

            AddControlTransformationsForGrids(content, controlNameMap, variableNameMap);
            AddControlTransformationsForChildren(content, controlNameMap, variableNameMap, varAsControlNameMap);
            AddControlTransformationsForAuxiliaryVariables(content, auxiliarVariablesMap);

            foreach (KeyValuePair<string, string> var in auxiliarVariablesMap)
            {
                // Add, unlike the indexer, throws if a child already mapped the same variable key.
                variableNameMap.Add(var.Key, var.Value);
            }

            XmlNode dynLayoutForm = GetDynamicLayoutWebFormRoot();
            AddControlTransformationsForAbstractForms(content, controlNameMap, dynLayoutForm);
            AddControlTransformationsForHTMLForms(content, controlNameMap, dynLayoutForm);
        }

        // Only for grid content. The Selected key and value both carry "&", and the indexer
        // overwrites any earlier entry.
        private void AddControlTransformationsForGrids(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            if (content.ImplementsGrid())
            {
                controlNameMap.Add(GetControlNameFromId("Grid"), content.GetGridControlName());
                variableNameMap["&" + this.GetVariableNameFromId("Selected")] = "&" + content.GetMultirowIsSelectedVariableName();
            }
        }

        private void AddControlTransformationsForChildren(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionUIElementsNode elementsNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();

            foreach (IDynamicLayoutContentNode item in content.GetContentNodes())
            {
                item.AddControlsToTransformationMap(elementsNode, controlNameMap, variableNameMap, varAsControlNameMap);
            }
        }

        // Each auxiliary variable maps "&Name" to "&" plus the generated name that the content
        // supplies for it.
        private void AddControlTransformationsForAuxiliaryVariables(ILayoutContent content, Dictionary<string, string> variableNameMap)
        {
            foreach (Variable variable in GetAuxiliarVariables())
            {
                variableNameMap["&" + variable.Name] = "&" + content.GetGeneratedPanelAuxiliarVariableNameFromId(variable.Name);
            }
        }

        // The "//" path searches the whole document the region was loaded from, taking every
        // element with a non-empty controlName. Names already mapped keep their explicit target.
        private void AddControlTransformationsForAbstractForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
        {
            var controlsWithName = dynLayoutForm.SelectNodes("//*[@controlName][@controlName!=\"\"]");

            foreach (XmlNode node in controlsWithName)
            {
                if (!controlNameMap.ContainsKey(node.Attributes["controlName"].Value))
                {
                    controlNameMap[node.Attributes["controlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(node.Attributes["controlName"].Value);
                }
            }
        }

        // The queries do not depend on hfNode, so each iteration repeats the same lookups. The
        // ContainsKey guard makes repeats add nothing, and no html placeholders means nothing is
        // added. An unmapped id becomes the parent's InternalName, "_" and the id. For example,
        // parent P and id btn give P_btn.
        private void AddControlTransformationsForHTMLForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
        {
            var hfNodes = dynLayoutForm.SelectNodes(".//html");

            foreach (XmlNode hfNode in hfNodes)
            {
                var controlsWithControlName = dynLayoutForm.SelectNodes("//*[@ControlName][@ControlName!=\"\"]");

                foreach (XmlNode node in controlsWithControlName)
                {
                    if (!controlNameMap.ContainsKey(node.Attributes["ControlName"].Value))
                    {
                        controlNameMap[node.Attributes["ControlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(node.Attributes["ControlName"].Value);
                    }
                }

                var controlsWithId = dynLayoutForm.SelectNodes("//*[@id][@id!=\"\"]");

                foreach (XmlNode node in controlsWithId)
                {
                    if (!controlNameMap.ContainsKey(node.Attributes["id"].Value))
                    {
                        controlNameMap[node.Attributes["id"].Value] = this.Parent.InternalName + "_" + node.Attributes["id"].Value;
                    }
                }
            }
        }

        // Splits the class attribute of the first grid table on spaces, trims the parts and drops
        // blanks. For example, " a  b " yields a and b. A missing table or attribute yields an
        // empty sequence.
        public IEnumerable<string> GetFreeStyleGridItemRootClasses()
        {
            var gridNode = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");

            if (gridNode != null && gridNode.Attributes != null && gridNode.Attributes["class"] != null)
            {
                string itemClassAttributeValue = gridNode.Attributes["class"].Value;
                if (!string.IsNullOrEmpty(itemClassAttributeValue))
                {
                    return itemClassAttributeValue.Split(' ').Select(c => c.Trim()).Where(c => !string.IsNullOrEmpty(c));
                }
            }

            return System.Linq.Enumerable.Empty<string>();
        }

        // Maps the grid table's layout controlName to its generated name using a full map build
        // for the content. A non-empty name is always present, because
        // AddControlTransformationsForAbstractForms maps every one. A missing name makes the
        // indexer throw ArgumentNullException, and an empty one throws KeyNotFoundException.
        public string GetFreeStyleGridItemRootControlName(ILayoutContent content)
        {
            string rootControlName = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table")?.Attributes["controlName"]?.Value;
            Dictionary<string, string> controlNameMap, variableMap, varAsControlMap;

            GetControlsAndVariablesTransformationMap(content,
                controlNameMap = new Dictionary<string, string>(),
                variableMap = new Dictionary<string, string>(),
                varAsControlMap = new Dictionary<string, string>());
            return controlNameMap[rootControlName];
        }

        // Auxiliary variables are the object's non-standard variables whose names are not among
        // those returned by LastGeneratedVariables.
        public IEnumerable<Variable> GetAuxiliarVariables()
        {
            var layoutGeneratedVariables = LastGeneratedVariables();
            return this.FormDesignerPart.KBObject.Parts.Get<VariablesPart>().Variables.Where(var => !layoutGeneratedVariables.Contains(var.Name) && !var.IsStandard);
        }

        // Reparses the stored editable content on each call, so every caller gets an independent
        // document that it may change freely. Returns null when the form has no user region.
        public XmlNode GetDynamicLayoutWebFormRoot()
        {
            XmlDocument layoutDocument = new XmlDocument();
            layoutDocument.LoadXml(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>().EditableContent);
            XmlNode dynLayoutForm = layoutDocument.SelectSingleNode(this.UserRegionXpathSearchExpression);
            return dynLayoutForm;
        }


        // Arguments are cast, so doc must be an XmlDocument and the name and value strings. An
        // existing Property with a matching Name has its Value overwritten. Otherwise a new
        // Property is appended under the root element, which must be Properties.
        private static void SetProperty(object doc, object propName, object propValue)
        {
            XmlNode propValueNode = ((XmlDocument)doc).SelectSingleNode(String.Format("//Name[text() = '{0}']/parent::Property/Value", propName));

            if (propValueNode != null)
            {
                propValueNode.InnerText = (string)propValue;
                return;
            }

            var container = (XmlNode)((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Property", null);
            ((XmlNode)((XmlDocument)doc).SelectSingleNode("/Properties")).AppendChild(container);

            var propNode = (XmlNode)((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Name", null);
            propNode.InnerText = (string)propName;
            container.AppendChild(propNode);

            var customPropertyValueNode = (XmlNode)((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Value", null);
            customPropertyValueNode.InnerText = (string)propValue;
            container.AppendChild(customPropertyValueNode);
        }
        // Creates the attribute when missing, then sets its value, so the call works whether or
        // not the node already has it.
        private void SetXmlProperty(XmlNode node, string name, string value)
        {
            if (node.Attributes[name] == null)
            {
                XmlAttribute auxAttr = ((XmlDocument)node.OwnerDocument).CreateAttribute(name);
                node.Attributes.Append(auxAttr);
            }
            node.Attributes[name].Value = value;
        }

        public override int GetHelpPageId()
        {
            return 20787;
        }
    }
}
