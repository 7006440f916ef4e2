/*
 * Defines the designer root node for a dynamic layout. It checks that the layout has components
 * and sits under the DesignerLayouts folder, and it builds an abstract web form that wraps the
 * user region and an unused-items section. It also declares the controls, the Selected variable
 * and the method stubs the layout contributes. At generation time, GetGridAbstractWebForm and
 * GetDetailAbstractWebForm reload the user-region table from the stored web form part and rewrite
 * it for one layout content instance. GetControlsAndVariablesTransformationMap first maps layout
 * names to generated names, and the Apply* steps then rename grid settings, variables, controls
 * and events and register each embedded HTML form with a processor. GetMappedSource applies the
 * same maps to event source text through regular expressions. GetDynamicLayoutWebFormRoot parses
 * the stored part afresh on each call, so these XML edits work on a new document and never change
 * the part's stored text.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Windows.Forms;
using LanviRa.Utils.PropertiesDefinition;
using Jalnora.Common.Properties;
using Jalnora.Common.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

using Jalnora.Udm.Framework;
using Jalnora.Common.Location;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Genexus.Common.Helpers;
using System.Xml;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.Common;
using System.Text.RegularExpressions;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Generator.GeneratedContent;
using Jalnora.Architecture.Common.Framework;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
    // The ids declared in these attributes are the ones this class passes to GetControlNameFromId
    // and GetVariableNameFromId. They include Grid, GridTable, MainTable, UnusedItemsSection,
    // UserRegion and Selected, and the method ids are the ones GetMethod switches on. The quoted
    // display names, such as 'U_Search({InternalName})', have the same quoted form that the Do
    // pattern in GetMappedSource captures.
    [MethodDef("UpdatePagingControls", MethodType_Enum.Normal, MethodVisibilityType_Enum.Private, "'UpdatePagingControls({InternalName})'", true)]
    [MethodDef("SubGridSearch", MethodType_Enum.Normal, MethodVisibilityType_Enum.Private, "'U_Search({InternalName})'", true)]
    [MethodDef("SaveGridState", MethodType_Enum.Normal, MethodVisibilityType_Enum.Private, "'SaveGridState({InternalName})'", true)]
    [MethodDef("Load", MethodType_Enum.Unknown, MethodVisibilityType_Enum.DefaultProperty, "Load", true)]
    [NodeDefinition("WebPanelDesignerDynamicLayout", false, "LanviRa.Resources.Icons, WebDynamicLayout", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [MethodDef("Start", MethodType_Enum.Unknown, MethodVisibilityType_Enum.DefaultProperty, "Start", true)]
    [MethodDef("Refresh", MethodType_Enum.Unknown, MethodVisibilityType_Enum.DefaultProperty, "Refresh", true)]
    [ControlDef("Grid", ControlType_Enum.DynamicLayoutGenerated, ControlVisibilityType_Enum.PublicForTheme, "Grid", true)]
    [ControlDef("MainTable", ControlType_Enum.DynamicLayoutGenerated, ControlVisibilityType_Enum.Private, "MainTable_{InternalName}", false)]
    [ControlDef("GridTable", ControlType_Enum.DynamicLayoutGenerated, ControlVisibilityType_Enum.PublicForTheme, "GridTable", true)]
    [ControlDef("UnusedItemsSection", ControlType_Enum.DynamicLayoutGenerated, ControlVisibilityType_Enum.PublicForTheme, "UnusedItemsSection", true)]
    [ControlDef("UserRegion", ControlType_Enum.DynamicLayoutGenerated, ControlVisibilityType_Enum.PublicForTheme, "UserRegion", true)]
    [MethodDef("UserPagingNext", MethodType_Enum.Normal, MethodVisibilityType_Enum.Private, "'U_PagingNext({InternalName})'", true)]
    [MethodDef("UserPagingPrevious", MethodType_Enum.Normal, MethodVisibilityType_Enum.Private, "'U_PagingPrevious({InternalName})'", true)]
    [MethodDef("UserPagingLast", MethodType_Enum.Normal, MethodVisibilityType_Enum.Private, "'U_PagingLast({InternalName})'", true)]
    [VariableDef("Selected", VariableVisibilityType_Enum.Private, "Selected_{InternalName}", true)]
    [MethodDef("MultirowItemSelectedSubroutine", MethodType_Enum.Normal, MethodVisibilityType_Enum.Private, "'ProcessSelection({InternalName})'", true)]
    [MethodDef("DisplaySingleActions", MethodType_Enum.Normal, MethodVisibilityType_Enum.Private, "'DisplaySingleActions({InternalName})'", true)]
    [MethodDef("DisplayPersistentActions", MethodType_Enum.Normal, MethodVisibilityType_Enum.Private, "'DisplayPersistentActions({InternalName})'", true)]
    [MethodDef("LoadGridState", MethodType_Enum.Normal, MethodVisibilityType_Enum.Private, "'LoadGridState({InternalName})'", true)]
    [MethodDef("RefreshGridPanelActions", MethodType_Enum.Normal, MethodVisibilityType_Enum.Private, "'RefreshGridActions({InternalName})'", true)]
    [MethodDef("UserPagingFirst", MethodType_Enum.Normal, MethodVisibilityType_Enum.Private, "'U_PagingFirst({InternalName})'", true)]
    [MethodDef("HideMultipleActions", MethodType_Enum.Normal, MethodVisibilityType_Enum.Private, "'HideMultipleActions({InternalName})'", true)]
    [MethodDef("HideSingleActions", MethodType_Enum.Normal, MethodVisibilityType_Enum.Private, "'HideSingleActions({InternalName})'", true)]
    public class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IWebFormGenerator, ISelectWebFormGenerator, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty
    {
        // The caption shown for the node is the Title when it has text; a null or empty Title
        // falls back to the base caption.
        public override string InternalCaption
        {
            get
            {
                if (string.IsNullOrEmpty(this.Title))
                    return base.InternalCaption;

                return this.Title;
            }
        }

        // Stored in the node's property bag. IsVisibleProperty hides it from the property grid,
        // and GetDefaultValue supplies its value when none is stored.
        [BaseDesignerNodeVisibleResolver("")]
        [Category("Web Form Generation")]
        [NodePropertyDefinition]
        [DefaultValue(WebFormGenerators_Enum.StandardGXHTMLFormGenerator)]
        public WebFormGenerators_Enum WebFormGenerator
        {
            get { return GetPropertyValue<WebFormGenerators_Enum>("WebFormGenerator"); }
            set { SetPropertyValue("WebFormGenerator", value); }
        }

        // Lets the base resolver try first, and only WebFormGenerator is resolved here. A
        // responsive model defaults to the standard generator and any other model to the classic
        // one. For example, when IsResponsive returns false the default is
        // ClassicGXHTMLFormGenerator.
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (base.GetDefaultValue(propertyName, properties, out value))
                return true;

            if (propertyName == "WebFormGenerator")
            {
                bool isResponsive = WebFormDefaultsProperty.IsResponsive((IPropertyBag)FormDesignerPart.Model);
                value = isResponsive ? WebFormGenerators_Enum.StandardGXHTMLFormGenerator : WebFormGenerators_Enum.ClassicGXHTMLFormGenerator;

                return true;
            }

            // A property that neither the base nor this method can resolve raises an exception
            // instead of returning false, so callers get no silent fallback for unknown names.
            throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
        }

        // WebFormGenerator is the only property this node hides; every other name is reported
        // visible.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "WebFormGenerator")
                return false;

            return true;
        }

        // The `&=` always runs the components check, but `&&` short-circuits. The location check
        // therefore runs only when components are present. For example, an empty layout reports
        // just the missing-components warning and returns false, without a location message.
        protected override bool InternalValidateData(OutputMessages output)
        {
            bool valid = true;

            valid &= ValidateComponentsPresence(output);
            valid = valid && ValidateObjectLocation(output);

            return valid;
        }

        // Walks up the Parent chain from the layout's object until it meets the DesignerLayouts
        // folder by key. If no such folder exists, the check is skipped. An object outside the
        // folder gets an error message. The method returns true on every path, so it reports only
        // through output and never turns InternalValidateData false.
        private bool ValidateObjectLocation(OutputMessages output)
        {
            KBObject obj = FormDesignerPart.KBObject;
            Folder definitionsFolder = Folder.Get(FormDesignerPart.Model, new Jalnora.Architecture.Common.Objects.QualifiedName("DesignerLayouts"));
            if (definitionsFolder == null)
                return true;

            // Keys are compared rather than references. The loop ends either at the folder or when
            // Parent runs out and obj becomes null.
            while (obj != null && obj.Key != definitionsFolder.Key)
            {
                obj = obj.Parent;
            }

            // A null obj here means the chain reached the top without passing through the folder.
            if (obj == null)
                output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutOutsideDesignerLayoutsFolder, FormDesignerPart.KBObject.Name), MessageLevel.Error, new FormDesignerPosition(this)));

            return true;
        }

        // A missing UI elements child and one with no children are treated the same way. Both add
        // a warning and make validation fail.
        private bool ValidateComponentsPresence(OutputMessages output)
        {
            LayoutDefinitionUIElementsNode components = base.GetChildByType<LayoutDefinitionUIElementsNode>();
            if (components == null || components.Children.Count == 0)
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.DynamicLayoutMustContainComponents, MessageLevel.Warning, new FormDesignerPosition(this)));
                return false;
            }

            return true;
        }

        // Builds a multi-form XML document whose form 1 is a layout. Its main table has two rows:
        // the first holds the user region (stored or default) and the second holds the
        // unused-items section. The `content` node that AppendDynamicLayoutContent returns is
        // reused by the next two steps, so it must be produced first. It is null when the stored
        // form has no user region, and then those steps add nothing that depends on it.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            XmlNode content;

            sb.Append("<GxMultiForm rootId=\"1\" version=\"html:1.0;layout:10.3.7\"><Form id=\"1\" type=\"layout\"><detail>");
            sb.Append(WebLayoutHelper.BeginLayout());
            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MainTable"), null));

            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            AppendDynamicLayoutContent(sb, webFormPart, out content);
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());

            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            AppendUnusedControlsContent(sb, webFormPart, content);
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());

            sb.Append(WebLayoutHelper.EndTable());
            sb.Append(WebLayoutHelper.EndLayout());
            sb.Append("</detail></Form>");

            // The HTML forms referenced inside the user region are written as sibling Form
            // elements after the layout form closes. This keeps each html element's formId
            // pointing at a Form in the same multi-form document.
            AppendLayoutsUsedInUserRegion(sb, content);
            sb.Append("</GxMultiForm>");
            return sb.ToString();
        }

        // For each html element inside the region, copies the Form whose id equals its formId. The
        // search starts with `//`, so it runs over the whole document the region was loaded from
        // and not only the region. A null node adds nothing.
        private void AppendLayoutsUsedInUserRegion(StringBuilder sb, XmlNode node)
        {
            if (node != null)
                foreach (XmlNode htmlNode in node.SelectNodes(".//html"))
                {
                    sb.Append(node.SelectSingleNode("//Form[@id=" + htmlNode.Attributes["formId"].Value + "]").OuterXml);
                }
        }

        // Emits a one-row table for items the user region does not place. For List layouts a
        // Selected variable cell is added only when neither the region nor any of its HTML forms
        // already holds that variable. After that, each UI element that implements
        // IDynamicLayoutDefinitionNode appends its own unused content, given the region and its
        // HTML forms. A null region is handled by `?.` and by GetHtmlForms returning an empty
        // list.
        private void AppendUnusedControlsContent(StringBuilder sb, WebFormPart webFormPart, XmlNode contentContainer)
        {
            sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("UnusedItemsSection"), null));
            sb.Append(WebLayoutHelper.BeginTableRow());

            List<XmlNode> htmlFormNodes = GetHtmlForms(contentContainer);

            if (LayoutType == DynamicLayoutTypeEnum.List)
            {
                bool sdSelectedVariableFound = contentContainer?.SelectSingleNode(SelectedVariableXpathSearchExpression) != null;
                // Because of the leading `!sdSelectedVariableFound &&`, the HTML forms are
                // searched only when the region itself lacks the variable.
                var hasSelectedVarInHtmlForms = !sdSelectedVariableFound && htmlFormNodes.Any((hf) =>
                {
                    return hf.SelectSingleNode(SelectedVariableHTMLXpathSearchExpression) != null;
                });

                if (!sdSelectedVariableFound && !hasSelectedVarInHtmlForms)
                {
                    Dictionary<string, object> attributes = new Dictionary<string, object>();
                    // The variable is emitted without a label.
                    attributes["labelPosition"] = "None";

                    sb.Append(WebLayoutHelper.BeginTableCell());
                    sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("Selected"), null, InternalName, null, attributes));
                    sb.Append(WebLayoutHelper.EndTableCell());
                }
            }

            // The UI elements child must exist here, because its Children are read without a null
            // check. Children that do not implement IDynamicLayoutDefinitionNode are skipped.
            IEnumerable<BaseDesignerNode> contents = GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where((node) => node is IDynamicLayoutDefinitionNode);

            foreach (IDynamicLayoutDefinitionNode cNode in contents)
                cNode.AppendUnusedControlsAbtractLayoutContent(sb, contentContainer, htmlFormNodes);

            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
        }

        // Returns the Form elements referenced by html elements in document order, searching from
        // the owner document's root. A null container gives an empty list. The result is a list,
        // so a formId referenced twice appears twice, unlike GetHTMLFormNodes.
        private List<XmlNode> GetHtmlForms(XmlNode contentContainer)
        {
            List<XmlNode> htmlForms = new List<XmlNode>();

            if (contentContainer != null)
                foreach (XmlNode htmlNode in contentContainer.SelectNodes(".//html"))
                {
                    htmlForms.Add(contentContainer.OwnerDocument.SelectSingleNode("//Form[@id=\"" + htmlNode.Attributes["formId"].Value + "\"]"));
                }

            return htmlForms;
        }

        // Matches abstract-form data elements that bind the Selected variable; variable references
        // there carry a leading "&". For example, if the resolved name were Selected_L1, the
        // expression would be `.//data[@attribute="&Selected_L1"]`.
        public string SelectedVariableXpathSearchExpression
        {
            get
            {
                return ".//data[@attribute=\"&" + GetVariableNameFromId("Selected") + "\"]";
            }
        }
        // The same lookup for HTML forms, where a variable reference sits in a gxAttribute
        // element's AttID attribute.
        public string SelectedVariableHTMLXpathSearchExpression
        {
            get
            {
                return ".//gxAttribute[@AttID=\"&" + GetVariableNameFromId("Selected") + "\"]";
            }
        }

        // Locates the user-region table by its generated control name. This is the element every
        // transformation starts from.
        public string UserRegionXpathSearchExpression
        {
            get
            {
                return ".//table[@controlName=\"" + GetControlNameFromId("UserRegion") + "\"]";
            }
        }

        // Locates the grid inside the user region by its generated control name.
        public string GridXpathSearchExpression
        {
            get
            {
                return ".//grid[@controlName=\"" + GetControlNameFromId("Grid") + "\"]";
            }
        }

        // Parses the stored web form part. If it already has a user-region table, that table is
        // copied verbatim and returned through `node`. A List layout's region must then contain
        // the grid, otherwise an exception is thrown. If there is no region, a default skeleton is
        // emitted instead and `node` stays null.
        private void AppendDynamicLayoutContent(StringBuilder sb, WebFormPart webFormPart, out XmlNode node)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(webFormPart.EditableContent);
            node = doc.SelectSingleNode(UserRegionXpathSearchExpression);

            if (node != null)
            {
                if (LayoutType == DynamicLayoutTypeEnum.List && node.SelectNodes(GridXpathSearchExpression).Count == 0)
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.GridNotFoundInLayout, GetControlNameFromId("Grid")));

                // The stored region is reused unchanged, so anything designed by hand in it
                // survives regeneration.
                sb.Append(node.OuterXml);
                return;
            }

            // The default region is a responsive table with one cell. For List layouts that cell
            // holds an empty grid wrapping an empty GridTable; other layout types get an empty
            // cell.
            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("UserRegion"), null));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());

            switch (LayoutType)
            {
                case DynamicLayoutTypeEnum.List:
                    sb.Append(WebLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), null));
                    sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("GridTable"), null));
                    sb.Append(WebLayoutHelper.BeginTableRow());
                    sb.Append(WebLayoutHelper.EndTableRow());
                    sb.Append(WebLayoutHelper.EndTable());
                    sb.Append(WebLayoutHelper.EndGrid());
                    break;

                default:
                    break;
            }

            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
        }

        // Returns an empty string for every web form part.
        public string GetWebForm(WebFormPart webFormPart)
        {
            return string.Empty;
        }

        // List layouts yield one Boolean variable under the id Selected, and other layout types
        // yield nothing. Because this is an iterator, the variable is created only when the
        // sequence is enumerated.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (LayoutType == DynamicLayoutTypeEnum.List)
            {
                Jalnora.Genexus.Common.Variable variable = new Jalnora.Genexus.Common.Variable(varPart);
                variable.Type = eDBType.Boolean;
                yield return new FormVariable(variable, "Selected");
            }
        }

        // Returns the body text for each declared method. Start and Refresh always get a
        // placeholder comment, and Load gets one only for List layouts. The listed grid and paging
        // ids get a stub line only for List layouts. Null is returned for those ids in other
        // layouts, and any other id is resolved by the base class.
        public override string GetMethod(MethodDefAttribute method)
        {
            string id = (string)method.InternalId;
            switch (id)
            {
                case "Start":
                case "Refresh":
                    return "// LanviRa - Code in this " + method.MethodType + " will be included in the final Web Panel. You should delete these comments";
                case "Load":
                    if (LayoutType == DynamicLayoutTypeEnum.List)
                        return "// LanviRa - Code in this " + method.MethodType + " will be included in the final Web Panel. You should delete these comments";
                    else
                        return null;
                case "UMultirowItemSelected":
                case "MultirowItemSelectedSubroutine":
                case "UserPagingNext":
                case "SubGridSearch":
                case "SaveGridState":
                case "UserPagingPrevious":
                case "UserPagingLast":
                case "UserPagingFirst":
                case "DisplayMultipleActions":
                case "DisplaySingleActions":
                case "DisplayPersistentActions":
                case "HideMultipleActions":
                case "HideSingleActions":
                case "LoadGridState":
                case "RefreshGridPanelActions":
                case "SaveGridSettings":
                case "UpdatePagingControls":
                    if (LayoutType == DynamicLayoutTypeEnum.List)
                        return "// LanviRa Method Stub - Will be replaced with full implementation in the final Web Panel";
                    else
                        return null;
                default:
                    return base.GetMethod(method);
            }
        }

        // Parses the events part source into lines and asks the base class for the events it
        // generated from them, keyed by method definition. It returns the source of the first
        // definition whose InternalId equals eventId, or null when none matches. The object must
        // have an events part.
        public string GetStandardEventNameSourceFromId(string eventId)
        {
            var eventsPart = FormDesignerPart.KBObject.Parts.Get<EventsPart>();

            var eventLines = CodeFragment.GetParsedEventLines(eventsPart.Source);

            var generatedEvents = base.GetEventsPartGeneratedEvents(eventLines);

            var method = generatedEvents.Keys.FirstOrDefault(def => (string)def.InternalId == eventId);

            if (method != null)
            {
                return generatedEvents[method].Source;
            }

            return null;
        }

        // Reports null parameters for every method.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        // User-written parameters are never kept for any method.
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        // Lists the internal name of each UI element child in child order; each one is a
        // customizable content field.
        public override List<string> GetCustomizableContentFields()
        {
            List<string> customizableNodes = new List<string>();

            foreach (BaseDesignerNode uiElementsNode in GetChildByType<LayoutDefinitionUIElementsNode>().Children)
            {
                customizableNodes.Add(uiElementsNode.InternalName);
            }

            return customizableNodes;
        }

        // Returns the first event node whose MethodName matches, or null if none does. Unlike
        // GetLayoutDefinitionEventNodes, this method expects the events child to exist.
        internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
        {
            IEnumerable<BaseDesignerNode> eventNodes = GetChildByType<LayoutDefinitionEventsNode>().Children;

            BaseDesignerNode node = eventNodes.FirstOrDefault(n => n is LayoutDefinitionEventNode && (n as LayoutDefinitionEventNode).MethodName == methodName);

            return node as LayoutDefinitionEventNode;
        }

        public IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
        {
            LayoutDefinitionEventsNode eventsNode = GetChildByType<LayoutDefinitionEventsNode>();

            // A layout without an events child yields an empty sequence instead of failing.
            if (eventsNode == null)
            {
                return System.Linq.Enumerable.Empty<LayoutDefinitionEventNode>();
            }
            else
            {
                // The query is deferred, so it reflects the children present when it is
                // enumerated.
                return from n in eventsNode.Children where (n is LayoutDefinitionEventNode) select (n as LayoutDefinitionEventNode);
            }

        }

        // Applies the grid transformations to a fresh copy of the stored user region and returns
        // the resulting XML. The processor collects the HTML form sections, and methodNameMap is
        // used as the event rename map.
        public string GetGridAbstractWebForm(ILayoutContent content, IHTMLFormProcessor processor, string orders, string conditions, int maxRows, string sdtCollection, bool shouldIncludeRowSelection, Dictionary<string, string> methodNameMap)
        {
            XmlNode node = GetDynamicLayoutWebFormRoot();
            ApplyGridTransformations(node, sdtCollection, orders, conditions, maxRows, shouldIncludeRowSelection, methodNameMap, content, processor);
            return node.OuterXml;
        }

        // The order matters. HTML forms are collected first, keyed by their original formIds. The
        // grid lookup `controlNameMap[...]` needs an entry for the grid, which is added only when
        // the content implements a grid, so non-grid content would fail here. UpdateHtmlForms
        // hands each form's XML to the processor as a string snapshot and rewrites formIds, so it
        // has to come after every rename. Invisible attributes are appended last, into the grid's
        // item table.
        public void ApplyGridTransformations(XmlNode node, string gridSDTCollection, string orders, string conditions, int maxRows, bool shouldIncludeRowSelection, Dictionary<string, string> layoutEventsMap, ILayoutContent content, IHTMLFormProcessor processor)
        {
            Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);

            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();

            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);

            ApplyGridSpecificTransformations(node, controlNameMap[GetControlNameFromId("Grid")], gridSDTCollection, htmlFormNodes, orders, conditions, maxRows, shouldIncludeRowSelection, content.GetColumnsExtraSmall(), content.GetColumnsSmall(), content.GetColumnsMedium(), content.GetColumnsLarge(), variableNameMap);
            ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);
            ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
            RemoveWebFormForElementsMissingFromInstance(node, htmlFormNodes, content);
            AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);
            UpdateHtmlForms(node, htmlFormNodes, processor);
            AddInvisibleAttributes(node, content);
        }

        // A layout slot, either an attributes node or an action node, whose InternalName matches
        // no content node's LayoutSlotName is unused by this instance. Its elements are removed
        // from the region and from every HTML form. For example, with slots Header and Actions1
        // and content filling only Header, the elements for Actions1 are deleted.
        private void RemoveWebFormForElementsMissingFromInstance(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, ILayoutContent content)
        {
            List<XmlNode> elementsToBeDeleted = new List<XmlNode>();
            foreach (LayoutDefinitionAttributesNode attributesNode in GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionAttributesNode>().Where((atts) => content.GetContentNodes().All((cn) => cn.LayoutSlotName != atts.InternalName)))
            {
                foreach (XmlNode attNode in node.SelectNodes(attributesNode.AttributesTableXpathSearchExpression))
                {
                    elementsToBeDeleted.Add(attNode);
                }

                foreach (XmlNode hf in htmlFormNodes.Values)
                    foreach (XmlNode hfAttNode in hf.SelectNodes(attributesNode.AttributesTableHTMLXpathSearchExpression))
                    {
                        elementsToBeDeleted.Add(hfAttNode);
                    }
            }

            foreach (LayoutDefinitionActionNode actionNode in GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Where((atts) => content.GetContentNodes().All((cn) => cn.LayoutSlotName != atts.InternalName)))
            {
                foreach (XmlNode attNode in node.SelectNodes(actionNode.GetAbstractFormSearchExpression()))
                {
                    elementsToBeDeleted.Add(attNode);
                }

                foreach (XmlNode hf in htmlFormNodes.Values)
                    foreach (XmlNode hfAttNode in hf.SelectNodes(actionNode.GetHTMLFormSearchExpression()))
                    {
                        elementsToBeDeleted.Add(hfAttNode);
                    }
            }

            // Deletion waits until every search has finished, so no selected node list is being
            // walked while the tree changes.
            foreach (XmlNode xmlNode in elementsToBeDeleted)
            {
                xmlNode.ParentNode.RemoveChild(xmlNode);
            }
        }

        // Asks the content which attributes and variables go into invisible slots, passing it the
        // variable slots used by the stored form. If there are none, or the grid has no item
        // table, nothing changes. Otherwise a new row holding an invisible section is appended to
        // the grid item table, containing one item per attribute followed by one per variable.
        private void AddInvisibleAttributes(XmlNode node, ILayoutContent content)
        {
            var invisibleVariableSlots = GetVariableSlotsInWebForm();
            var controlsInInvisibleSlots = content.GetInvisibleAttributes(invisibleVariableSlots);
            var variablesInInvisibleSlots = content.GetInvisibleVariables(invisibleVariableSlots);

            if (controlsInInvisibleSlots.IsEmpty() && variablesInInvisibleSlots.IsEmpty())
                return;

            // The first table directly under any grid is the grid's item template, and the new row
            // is appended to it.
            XmlNode gridItemNode = node.SelectSingleNode(".//grid/table");
            if (gridItemNode == null)
                return;

            StringBuilder attributes = new StringBuilder();
            attributes.Append(WebLayoutHelper.BeginTableRow());
            attributes.Append(WebLayoutHelper.BeginTableCell());
            attributes.Append(WebLayoutHelper.BeginSection(content.GetInvisibleControlsSectionName(), "Section_Invisible"));
            foreach (var control in controlsInInvisibleSlots)
            {
                attributes.Append(WebLayoutHelper.BeginSectionItem());
                attributes.Append(WebLayoutHelper.Attribute(control));
                attributes.Append(WebLayoutHelper.EndSectionItem());
            }

            foreach (var variable in variablesInInvisibleSlots)
            {
                attributes.Append(WebLayoutHelper.BeginSectionItem());
                attributes.Append(WebLayoutHelper.Variable(variable));
                attributes.Append(WebLayoutHelper.EndSectionItem());
            }

            attributes.Append(WebLayoutHelper.EndSection());
            attributes.Append(WebLayoutHelper.EndTableCell());
            attributes.Append(WebLayoutHelper.EndTableRow());

            /* Adding attributes to Xml Dom Document, this way we keep same indentation that is applied on WebForm.aspx file */
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(attributes.ToString());

            // The fragment was parsed in its own document, so it has to be imported into the
            // target document before it can be appended.
            gridItemNode.AppendChild(gridItemNode.OwnerDocument.ImportNode(doc.DocumentElement, true));
        }

        // Yields the internal name of each variable node whose variable appears in the stored
        // region or in any of its HTML forms. It reads the stored form, not the document being
        // transformed, so earlier edits in this run do not affect which slots are found. As an
        // iterator, it re-parses the stored form each time it is enumerated.
        private IEnumerable<string> GetVariableSlotsInWebForm()
        {
            XmlNode webFormRoot = GetDynamicLayoutWebFormRoot();
            Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(webFormRoot);

            foreach (LayoutDefinitionVariableNode variableNode in GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionVariableNode>())
            {
                if (webFormRoot.SelectSingleNode(variableNode.VariableXpathSearchExpression) != null
                    || htmlFormNodes.Values.Any(hf => hf.SelectSingleNode(variableNode.VariableHTMLXpathSearchExpression) != null))
                {
                    yield return variableNode.InternalName;
                }
            }
        }

        // Each content node transforms the region first, and then every HTML form is passed
        // through all content nodes in turn. contentNodes is enumerated once for the region and
        // once more for each form.
        private void ApplyInstanceTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IEnumerable<IDynamicLayoutContentNode> contentNodes)
        {
            LayoutDefinitionUIElementsNode uiElements = base.GetChildByType<LayoutDefinitionUIElementsNode>();

            foreach (var contentNode in contentNodes)
            {
                contentNode.ApplyTransformation(node, uiElements);
            }

            foreach (XmlNode hf in htmlFormNodes.Values)
            {
                foreach (var contentNode in contentNodes)
                {
                    contentNode.ApplyTransformationToHtmlForm(hf, uiElements);
                }
            }
        }

        // Renames the grid to gridControlName and sets its collection when one is given. It
        // rewrites the grid's custom-properties XML: variable names are replaced, and the four
        // multi_columns values are set from the column counts. ControlOrder is written only when
        // orders has text, while ControlWhere is always written. Finally the properties and the
        // row count are stored back on the grid and the Selected variable is updated. A missing
        // grid throws.
        private void ApplyGridSpecificTransformations(XmlNode node, string gridControlName, string gridSDTCollection, Dictionary<string, XmlNode> htmlFormNodes, string orders, string conditions, int maxRows, bool shouldIncludeRowSelection, int columnsExtraSmall, int columnsSmall, int columnsMedium, int columnsLarge, Dictionary<string, string> variableNameMap)
        {
            XmlNode gridNode = node.SelectSingleNode(GridXpathSearchExpression);

            if (gridNode == null)
                throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, this.FormDesignerPart.KBObject.Name, GetControlNameFromId("Grid")));

            gridNode.Attributes["controlName"].Value = gridControlName;

            if (gridSDTCollection != null)
                WebLayoutHelper.SetProperty(gridNode, "collection", gridSDTCollection);

            XmlDocument docCustomProp = new XmlDocument();


            if (gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
            {
                string customProperties = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;

                // Each name is replaced in plain form and in its escaped "&amp;" form, because
                // inside the stored XML text the "&" prefix of a variable may be escaped.
                foreach (KeyValuePair<string, string> pair in variableNameMap)
                {
                    customProperties = customProperties.Replace(pair.Key, pair.Value);
                    customProperties = customProperties.Replace(pair.Key.Replace("&", "&amp;"), pair.Value.Replace("&", "&amp;"));
                }
                // Parsing happens only after the text replacements, so the renamed variables end
                // up in the document that gets edited.
                XmlDocument propDoc = new XmlDocument();
                propDoc.LoadXml(customProperties);

                // For example, columnsSmall = 2 stores "2" as the value of the multi_columns_sm
                // property, creating that property if it is not there yet.
                SetCustomProperty(propDoc, "multi_columns_xs", columnsExtraSmall.ToString());
                SetCustomProperty(propDoc, "multi_columns_sm", columnsSmall.ToString());
                SetCustomProperty(propDoc, "multi_columns_md", columnsMedium.ToString());
                SetCustomProperty(propDoc, "multi_columns_lg", columnsLarge.ToString());

                // Both branches end with a document whose root element is Properties, which
                // SetProperty requires because it appends under "/Properties".
                docCustomProp.InnerXml = propDoc.OuterXml;
            }
            else
            {
                docCustomProp.InnerXml = "<Properties></Properties>";
            }

            // An empty or null orders string leaves any existing ControlOrder untouched.
            if (!string.IsNullOrEmpty(orders))
            {
                SetProperty(docCustomProp, "ControlOrder", orders);
            }

            SetProperty(docCustomProp, "ControlWhere", conditions);

            // The edited properties are stored back on the grid as a single XML string attribute,
            // created if it is missing.
            SetXmlProperty(gridNode, "PATTERN_ELEMENT_CUSTOM_PROPERTIES", docCustomProp.OuterXml);
            SetXmlProperty(gridNode, "rows", maxRows.ToString());

            UpdateMultirowSelectVariable(gridNode, htmlFormNodes, shouldIncludeRowSelection, variableNameMap);
        }

        // Looks for a Property whose Name text equals propName and sets its sibling Value. If
        // there is none, a new Property with Name and Value is appended under the first Properties
        // element. The name is placed inside quotes in the XPath expression, and only the fixed
        // multi_columns names are passed here.
        private void SetCustomProperty(XmlDocument customPropDoc, string propName, string value)
        {
            XmlNode foundNode = customPropDoc.SelectSingleNode($"//Property/Name[text()='{propName}']");

            if (foundNode == null) // property not exists yet in customPropDoc -> create it
            {
                XmlNode newProp = customPropDoc.CreateElement("Property");
                XmlNode newName = customPropDoc.CreateElement("Name");
                XmlNode newValue = customPropDoc.CreateElement("Value");
                newProp.AppendChild(newName);
                newProp.AppendChild(newValue);
                customPropDoc.SelectSingleNode("//Properties").AppendChild(newProp);
                newName.InnerText = propName;
                newValue.InnerText = value;
            }
            else
            {
                // Relies on a matching Property always having a Value child.
                foundNode.ParentNode.SelectSingleNode("./Value").InnerText = value;
            }
        }

        // `node` is the grid element, so in the region only Selected references inside the grid
        // are affected, while each HTML form is searched in full. With row selection, every
        // reference is renamed to the content's selection variable, and finding none at all
        // throws. Without row selection, every reference is removed. For example, if only one HTML
        // form holds the variable, the rename succeeds and nothing is thrown.
        private void UpdateMultirowSelectVariable(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, bool shouldIncludeRowSelection, Dictionary<string, string> variableNameMap)
        {
            if (shouldIncludeRowSelection)
            {
                // The key and value both carry the leading "&" added in
                // AddControlTransformationsForGrids, so the attributes receive "&" followed by the
                // content's name. The key exists only for grid content.
                string newSelectedVarName = variableNameMap["&" + GetVariableNameFromId("Selected")];

                bool selectedVarFound = false;

                foreach (XmlNode selectedNode in node.SelectNodes(SelectedVariableXpathSearchExpression))
                {
                    selectedNode.Attributes["attribute"].Value = newSelectedVarName;
                    selectedVarFound = true;
                }

                foreach (var hf in htmlFormNodes.Values)
                {
                    foreach (XmlNode selectedNode in hf.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
                    {
                        selectedNode.Attributes["AttID"].Value = newSelectedVarName;
                        selectedVarFound = true;
                    }
                }

                if (!selectedVarFound)
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECDynamicLayoutDoesNotSupportItemSelectionNoSelectedVariable, this.FormDesignerPart.KBObject.Name));
            }
            else
            {
                foreach (XmlNode selectedNode in node.SelectNodes(SelectedVariableXpathSearchExpression))
                {
                    selectedNode.ParentNode.RemoveChild(selectedNode);
                }

                foreach (var hf in htmlFormNodes.Values)
                {
                    foreach (XmlNode selectedNode in hf.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
                    {
                        selectedNode.ParentNode.RemoveChild(selectedNode);
                    }
                }
            }
        }

        // Applies the detail transformations to a fresh copy of the stored region. webFormNode
        // serves as the processor that receives the HTML form sections.
        public string GetDetailAbstractWebForm(Dictionary<string, string> methodNameMap, ILayoutContent layoutContentNode, WebFormNode webFormNode)
        {
            XmlNode node = GetDynamicLayoutWebFormRoot();
            ApplyDetailTransformations(layoutContentNode, webFormNode, node, methodNameMap);
            return node.OuterXml;
        }

        // A reduced version of ApplyGridTransformations. It has no grid settings, no removal of
        // unused slots and no invisible section: auxiliary variables are renamed, content nodes
        // transform, names and events get their namespace, and HTML forms are registered last. The
        // maps are built before the HTML forms are collected; both steps only read the document.
        public void ApplyDetailTransformations(ILayoutContent content, IHTMLFormProcessor processor, XmlNode node, Dictionary<string, string> layoutEventsMap)
        {
            LayoutDefinitionUIElementsNode uiElements = base.GetChildByType<LayoutDefinitionUIElementsNode>();

            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variablesMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();

            GetControlsAndVariablesTransformationMap(content, controlNameMap, variablesMap, varAsControlNameMap, auxiliarVariablesMap);

            Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);

            ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);
            ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
            AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);
            UpdateHtmlForms(node, htmlFormNodes, processor);
        }

        // Renames auxiliary variable references by exact match of the whole attribute value: data
        // elements in the region and gxAttribute elements in each HTML form. Keys and values both
        // carry a leading "&".
        private void ApplyAuxiliarVariableTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, Dictionary<string, string> auxiliarVariablesMap)
        {
            foreach (var auxVarTrans in auxiliarVariablesMap)
            {
                foreach (XmlNode dataNode in node.SelectNodes(string.Format(".//data[@attribute=\"{0}\"]", auxVarTrans.Key))) dataNode.Attributes["attribute"].Value = auxVarTrans.Value;
            }

            foreach (XmlNode hf in htmlFormNodes.Values)
            {
                foreach (var auxVarTrans in auxiliarVariablesMap)
                {
                    foreach (XmlNode dataNode in hf.SelectNodes(string.Format(".//gxAttribute[@AttID=\"{0}\"]", auxVarTrans.Key)))
                        dataNode.Attributes["AttID"].Value = auxVarTrans.Value;
                }
            }
        }

        // Rewrites control names and event names through the two maps: controlName and
        // onClickEvent in the abstract form, and eventGX, Event, ControlName and id in the HTML
        // forms. Each expression starts with `//`, so it is evaluated from the owner document's
        // root rather than from the given node or form.
        private void AddNamespaceToControlNamesAndEvents(XmlNode node, Dictionary<string, string> controlNameMap, Dictionary<string, string> layoutEventsMap, Dictionary<string, XmlNode> htmlFormNodes)
        {
            foreach (var pair in controlNameMap)
                /* all versions besides layouts from HTMLForms*/
                foreach (XmlNode eventNode in node.SelectNodes(string.Format("//*[@controlName=\"{0}\"]", pair.Key)))
                {
                    WebLayoutHelper.SetProperty(eventNode, "controlName", pair.Value);
                }

            /* onClick event for single actions */
            foreach (var pair in layoutEventsMap)
                foreach (XmlNode eventNode in node.SelectNodes(string.Format("//*[@onClickEvent=\"{0}\"]", pair.Key)))
                {
                    WebLayoutHelper.SetProperty(eventNode, "onClickEvent", pair.Value);
                }

            /* for control in html form (tags '<input> and <button>)*/
            foreach (var hf in htmlFormNodes.Values)
            {
                foreach (var pair in layoutEventsMap)
                    /* <button> from GXHtmls */
                    foreach (XmlNode eventNode in hf.SelectNodes(string.Format("//*[@eventGX=\"{0}\"]", pair.Key)))
                    {
                        WebLayoutHelper.SetProperty(eventNode, "eventGX", pair.Value);
                    }
                /* <input> and <button> */
                foreach (var pair in layoutEventsMap)
                    foreach (XmlNode eventNode in hf.SelectNodes(string.Format("//*[@Event=\"{0}\"]", pair.Key)))
                    {
                        WebLayoutHelper.SetProperty(eventNode, "Event", pair.Value);
                    }
                foreach (var pair in controlNameMap)
                    /* <input>, <select> and <button> */
                    foreach (XmlNode eventNode in hf.SelectNodes(string.Format("//*[@ControlName=\"{0}\"]", pair.Key)))
                    {
                        WebLayoutHelper.SetProperty(eventNode, "ControlName", pair.Value);
                    }
                foreach (var pair in controlNameMap)
                    /* all tags*/
                    foreach (XmlNode eventNode in hf.SelectNodes(string.Format("//*[@id=\"{0}\"]", pair.Key)))
                    {
                        WebLayoutHelper.SetProperty(eventNode, "id", pair.Value);
                    }
            }

        }

        // For each collected form, finds the html element that still carries the original formId
        // and passes the form's inner XML to the processor. The position the processor returns
        // becomes the new formId. The keys must be the original ids, which is why this step runs
        // after everything else that reads formIds.
        private void UpdateHtmlForms(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IHTMLFormProcessor processor)
        {
            foreach (var pair in htmlFormNodes)
            {
                XmlNode htmlNode = node.SelectSingleNode(".//html[@formId=\"" + pair.Key + "\"]");
                int pos = processor.AddHTMLFormSection(pair.Value.InnerXml);
                htmlNode.Attributes["formId"].Value = pos.ToString();
            }
        }

        // Maps each formId referenced by an html element in `node` to the Form with that id
        // anywhere in the owner document. A formId referenced twice makes Add throw, and a formId
        // with no matching Form maps to null.
        private Dictionary<string, XmlNode> GetHTMLFormNodes(XmlNode node)
        {
            Dictionary<string, XmlNode> htmlFormNodes = new Dictionary<string, XmlNode>();

            foreach (XmlNode htmlNode in node.SelectNodes(".//html"))
            {
                htmlFormNodes.Add(htmlNode.Attributes["formId"].Value, node.OwnerDocument.SelectSingleNode("//Form[@id=\"" + htmlNode.Attributes["formId"].Value + "\"]"));
            }

            return htmlFormNodes;
        }

        // Builds the name maps, including auxiliary variables merged into variableNameMap, and
        // takes the method map from the content. It then rewrites event source in four regex
        // passes, each handing matches to a ControlMatchEvaluator over one map: words between
        // non-word characters (controls), "&name" followed by a property from webControlProperties
        // (variables used as controls), "&name" alone (variables), and `Do` with a quoted
        // subroutine name (methods). Conditional slots the content does not need are removed at
        // the end.
        public string GetMappedSource(string layoutSource, ILayoutContent content)
        {
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> methodNameMap;

            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap);
            methodNameMap = content.GetMethodNameTransformationMap(this);

            string result = Regex.Replace(layoutSource, @"\W(\w+)\W", new ControlMatchEvaluator(controlNameMap).Evaluator);
            // This pass runs before the plain variable pass, which would otherwise also match the
            // "&name" part of such a property reference. It is case-insensitive, so property names
            // match in any case.
            result = Regex.Replace(result, @"(&[a-zA-Z][a-zA-Z_0-9]*).(" + string.Join("|", webControlProperties) + @")\W?", new ControlMatchEvaluator(varAsControlNameMap).Evaluator, RegexOptions.IgnoreCase);
            result = Regex.Replace(result, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new ControlMatchEvaluator(variableNameMap).Evaluator);
            // Group 1 keeps the quotes, for example `'U_Search(X)'` from `Do 'U_Search(X)'`,
            // matching the quoted display names declared in the MethodDef attributes.
            result = Regex.Replace(result, "Do[\\s\\t]+([\\x27\\x22].+[\\x27\\x22])", new ControlMatchEvaluator(methodNameMap).Evaluator);

            result = RemoveUnneededSlots(result, content);
            return result;
        }

        // Only content that implements a grid has slots removed; other source is returned
        // unchanged.
        private string RemoveUnneededSlots(string eventSource, ILayoutContent content)
        {
            if (content.ImplementsGrid())
                return RemoveUnneddedSlotsForGrids(eventSource, content);

            return eventSource;
        }

        // The GridHasRowSelection slot is dropped when the content has no row selection, and
        // GridHasGridAssociatedActions when it has no actions. Both checks are independent, so
        // either, both or neither slot can be removed.
        private string RemoveUnneddedSlotsForGrids(string eventSource, ILayoutContent content)
        {
            if (!content.HasRowSelection())
                eventSource = DynamicLayoutConditionalSlotHelper.RemoveSlot("GridHasRowSelection", eventSource);

            if (!content.HasActions())
                eventSource = DynamicLayoutConditionalSlotHelper.RemoveSlot("GridHasGridAssociatedActions", eventSource);

            return eventSource;
        }

        // Builds the same maps for callers that have no use for a separate auxiliary map. The
        // auxiliary entries still reach variableNameMap, because the five-argument overload merges
        // them.
        public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);
        }

        // Fills the maps in a fixed order: the user region, then grid and Selected entries, then
        // each content node's own entries, then auxiliary variables. The final two passes add
        // names found in the stored abstract and HTML forms only for keys still missing, so the
        // explicit entries win. The maps must start empty: Add throws on the UserRegion or Grid
        // key if it is already present, and on an auxiliary key that a content node already
        // mapped.
        public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap, Dictionary<string, string> auxiliarVariablesMap)
        {
            LayoutDefinitionUIElementsNode uiElements = base.GetChildByType<LayoutDefinitionUIElementsNode>();

            controlNameMap.Add(GetControlNameFromId("UserRegion"), content.GetUserRegionControlName());

            AddControlTransformationsForGrids(content, controlNameMap, variableNameMap);
            AddControlTransformationsForChildren(content, controlNameMap, variableNameMap, varAsControlNameMap);
            AddControlTransformationsForAuxiliaryVariables(content, auxiliarVariablesMap);

            foreach (var pair in auxiliarVariablesMap)
                variableNameMap.Add(pair.Key, pair.Value);

            // The fill-in passes read a fresh parse of the stored form, so names are collected
            // from the layout as designed, not from any document already being edited.
            XmlNode dynLayoutForm = GetDynamicLayoutWebFormRoot();
            AddControlTransformationsForAbstractForms(content, controlNameMap, dynLayoutForm);
            AddControlTransformationsForHTMLForms(content, controlNameMap, dynLayoutForm);
        }

        // Only grid content adds the grid rename and the Selected variable rename. The indexer
        // lets the Selected entry overwrite an earlier one, while Add on the grid key does not.
        private void AddControlTransformationsForGrids(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            if (content.ImplementsGrid())
            {
                controlNameMap.Add(GetControlNameFromId("Grid"), content.GetGridControlName());
                variableNameMap["&" + GetVariableNameFromId("Selected")] = "&" + content.GetMultirowIsSelectedVariableName();
            }
        }

        // Each content node adds its own control, variable and variable-as-control entries,
        // resolved against the layout's UI elements.
        private void AddControlTransformationsForChildren(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionUIElementsNode uiElementsNode = base.GetChildByType<LayoutDefinitionUIElementsNode>();

            foreach (IDynamicLayoutContentNode cn in content.GetContentNodes())
            {
                cn.AddControlsToTransformationMap(uiElementsNode, controlNameMap, variableNameMap, varAsControlNameMap);
            }
        }

        // Every variable that is neither generated by the layout nor standard is mapped to the
        // name the content generates for it. For example, "&Tmp" maps to "&" plus whatever content
        // returns for "Tmp".
        private void AddControlTransformationsForAuxiliaryVariables(ILayoutContent content, Dictionary<string, string> variableNameMap)
        {
            foreach (Jalnora.Genexus.Common.Variable simplifiedVariable in GetAuxiliarVariables())
            {
                variableNameMap["&" + simplifiedVariable.Name] = "&" + content.GetGeneratedPanelAuxiliarVariableNameFromId(simplifiedVariable.Name);
            }
        }

        // Every element in the document with a non-empty controlName that has no entry yet gets
        // the name the content derives from that layout name. The `//` search covers the whole
        // owner document, including the HTML form Forms.
        private void AddControlTransformationsForAbstractForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
        {
            foreach (XmlNode controlOrVariableNode in dynLayoutForm.SelectNodes("//*[@controlName][@controlName!=\"\"]"))
            {
                if (!controlNameMap.ContainsKey(controlOrVariableNode.Attributes["controlName"].Value))
                    controlNameMap[controlOrVariableNode.Attributes["controlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(controlOrVariableNode.Attributes["controlName"].Value);
            }
        }

        // Adds any ControlName and id values still missing from the map. ControlName values use
        // the content's naming, while id values take the parent node's InternalName plus "_"; for
        // example, parent Detail1 and id btnOk give Detail1_btnOk. The inner searches do not
        // depend on htmlFormNode. With no html element nothing is added, and on later passes every
        // key is already present.
        private void AddControlTransformationsForHTMLForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
        {
            foreach (XmlNode htmlFormNode in dynLayoutForm.SelectNodes(".//html"))
            {
                foreach (XmlNode controlOrVariableNode in dynLayoutForm.SelectNodes("//*[@ControlName][@ControlName!=\"\"]"))
                {
                    if (!controlNameMap.ContainsKey(controlOrVariableNode.Attributes["ControlName"].Value))
                        controlNameMap[controlOrVariableNode.Attributes["ControlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(controlOrVariableNode.Attributes["ControlName"].Value);
                }

                foreach (XmlNode controlOrVariableNode in dynLayoutForm.SelectNodes("//*[@id][@id!=\"\"]"))
                {
                    if (!controlNameMap.ContainsKey(controlOrVariableNode.Attributes["id"].Value))
                        controlNameMap[controlOrVariableNode.Attributes["id"].Value] = base.Parent.InternalName + "_" + controlOrVariableNode.Attributes["id"].Value;
                }
            }
        }

        // Splits the class attribute of the grid item table on spaces and drops empty entries. For
        // example, " A  B" gives A and B. A missing table, attribute or value yields an empty
        // sequence, and the split result is evaluated lazily.
        public IEnumerable<string> GetFreeStyleGridItemRootClasses()
        {
            XmlNode gridItemHtmlElement = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
            if (gridItemHtmlElement != null && gridItemHtmlElement.Attributes != null && gridItemHtmlElement.Attributes["class"] != null)
            {
                string freestyleClasses = gridItemHtmlElement.Attributes["class"].Value;
                if (!string.IsNullOrEmpty(freestyleClasses))
                {
                    return freestyleClasses.
                        Split(new[] { ' ' }).
                        Select(c => c.Trim()).
                        Where(c => !string.IsNullOrEmpty(c));
                }
            }

            return System.Linq.Enumerable.Empty<string>();
        }

        // Maps the controlName of the grid item table to its generated name through the full
        // control map. A non-empty name is always present, because the abstract-form pass adds
        // every non-empty controlName. A missing attribute leaves the key null, which the
        // dictionary indexer rejects.
        public string GetFreeStyleGridItemRootControlName(ILayoutContent content)
        {
            string gridItemControlName = null;

            XmlNode gridItemHtmlElement = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
            if (gridItemHtmlElement != null && gridItemHtmlElement.Attributes["controlName"] != null)
                gridItemControlName = gridItemHtmlElement.Attributes["controlName"].Value;

            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap);

            return controlNameMap[gridItemControlName];
        }

        // Auxiliary variables are the object's variables that the layout did not generate last
        // time and that are not standard. The filter is deferred and reads the variables part when
        // enumerated.
        public IEnumerable<Jalnora.Genexus.Common.Variable> GetAuxiliarVariables()
        {
            List<string> layoutGeneratedVariables = base.LastGeneratedVariables();
            return FormDesignerPart.KBObject.Parts.Get<VariablesPart>().Variables.Where(var => !layoutGeneratedVariables.Contains(var.Name) && !var.IsStandard);
        }

        // Parses the web form part's stored content on each call and returns its user-region
        // table, or null when the stored form has none. Edits to the returned node never reach the
        // part.
        public XmlNode GetDynamicLayoutWebFormRoot()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(FormDesignerPart.KBObject.Parts.Get<WebFormPart>().EditableContent);
            return doc.SelectSingleNode(UserRegionXpathSearchExpression);
        }

        // Sets the Value of the Property whose Name text equals propName, or appends a new
        // Property with Name and Value under the root Properties element. The Object parameters
        // are cast back, so doc must be an XmlDocument and both propName and propValue must be
        // strings. For example, ControlWhere with "A > 1" overwrites an existing ControlWhere
        // value or adds one.
        private static void SetProperty(Object doc, Object propName, Object propValue)
        {
            XmlNode currentWebFormPropNode = ((XmlDocument)doc).SelectSingleNode(string.Format("//Name[text() = '{0}']/parent::Property/Value", propName));
            if (currentWebFormPropNode != null)
                ((XmlNode)currentWebFormPropNode).InnerText = (string)propValue;
            else
            {
                XmlNode currentWebFormPropValueNode = ((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Property", null);
                XmlNode newPropValue = ((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Name", null);
                ((XmlNode)newPropValue).InnerText = (string)propName;
                currentWebFormPropValueNode.AppendChild(newPropValue);

                newPropValue = ((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Value", null);
                ((XmlNode)newPropValue).InnerText = (string)propValue;
                currentWebFormPropValueNode.AppendChild(newPropValue);

                ((XmlDocument)doc).SelectSingleNode("/Properties").AppendChild(currentWebFormPropValueNode);
            }
        }

        // Creates the attribute when the node lacks it, so the assignment below always has an
        // attribute to write to.
        private void SetXmlProperty(XmlNode node, string name, string value)
        {
            if (node.Attributes[name] == null)
            {
                XmlAttribute newAttribute = node.OwnerDocument.CreateAttribute(name);

                node.Attributes.Append(newAttribute);
            }

            node.Attributes[name].Value = value;
        }

        public override int GetHelpPageId()
        {
            return 20787;
        }
    }
}
