/*
 * Builds the XML web form for a dynamic layout definition and rewrites that form, its embedded
 * HTML forms and its event source when the layout is applied to concrete content.
 * GetAbstractWebForm wraps a user region table, either taken from the stored form or built as a
 * skeleton, together with an unused-items section and the HTML Form elements that the region
 * references. When content is applied, GetControlsAndVariablesTransformationMap first builds name
 * maps for controls, variables, variables used as controls and auxiliary variables. The grid and
 * detail paths then edit a fresh copy of the user region in place: renaming, pruning empty slots
 * and registering each embedded HTML form with a processor as the last step. GetMappedSource
 * applies the same maps to event source through a chain of regular expressions. Grid layouts also
 * declare the Boolean "Selected" variable and receive stub methods.
 */
using System;
using System.Linq;
using System.Xml;
using System.Text;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Text.RegularExpressions;
using Artech.Genexus.Common;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Common.Location;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Collections;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.ExtensionMethods;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.Attributes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
    // The ids used in these attributes ("Grid", "GridTable", "UserRegion", "UnusedItemsSection",
    // "MainTable", "Selected") are the ones the methods below pass to GetControlNameFromId and
    // GetVariableNameFromId. Several method ids here also appear as cases in GetMethod.
    [MethodDef("DisplayPersistentActions", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'DisplayPersistentActions({InternalName})'", true)]
    [MethodDef("RefreshGridPanelActions", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'RefreshGridActions({InternalName})'", true)]
    [MethodDef("HideSingleActions", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'HideSingleActions({InternalName})'", true)]
    [MethodDef("HideMultipleActions", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'HideMultipleActions({InternalName})'", true)]
    [MethodDef("DisplaySingleActions", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'DisplaySingleActions({InternalName})'", true)]
    [MethodDef("LoadGridState", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'LoadGridState({InternalName})'", true)]
    [MethodDef("Load", MethodType_Enum.Standard, MethodVisibilityType_Enum.Public, "Load", true)]
    [MethodDef("Refresh", MethodType_Enum.Standard, MethodVisibilityType_Enum.Public, "Refresh", true)]
    [MethodDef("Start", MethodType_Enum.Standard, MethodVisibilityType_Enum.Public, "Start", true)]
    [MethodDef("SaveGridState", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'SaveGridState({InternalName})'", true)]
    [MethodDef("SubGridSearch", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_Search({InternalName})'", true)]
    [MethodDef("UpdatePagingControls", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'UpdatePagingControls({InternalName})'", true)]
    [ControlDef("UnusedItemsSection", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "UnusedItemsSection", true)]
    [ControlDef("UserRegion", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "UserRegion", true)]
    [ControlDef("GridTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "GridTable", true)]
    [MethodDef("MultirowItemSelectedSubroutine", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ProcessSelection({InternalName})'", true)]
    [NodeDefinition("WebPanelDesignerDynamicLayout", false, "LanviRa.Resources.Icons, WebDynamicLayout", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [MethodDef("UserPagingNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_PagingNext({InternalName})'", true)]
    [MethodDef("UserPagingPrevious", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_PagingPrevious({InternalName})'", true)]
    [MethodDef("UserPagingFirst", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_PagingFirst({InternalName})'", true)]
    [MethodDef("UserPagingLast", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_PagingLast({InternalName})'", true)]
    [ControlDef("Grid", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "Grid", true)]
    [ControlDef("MainTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Property, "MainTable_{InternalName}", false)]
    [VariableDef("Selected", VariableVisibilityType_Enum.Property, "Selected_{InternalName}", true)]

    public partial class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IWebFormGenerator, ISelectWebFormGenerator, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty
    {
        // Shows Title when it has text. A null or empty Title falls back to the base caption.
        public override string InternalCaption
        {
            get
            { 
                return (String.IsNullOrEmpty(Title) ? base.InternalCaption : Title);
            }
        }

        // The value is kept in the node's property bag. When no value is stored, GetDefaultValue
        // supplies one, and IsVisibleProperty hides this property from the property grid.
        [BaseDesignerNodeVisibleResolver("")]
        [NodePropertyDefinition()]
        [Category("Web Form Generation")]
        [DefaultValue(WebFormGenerators_Enum.WebForm)]
        public WebFormGenerators_Enum WebFormGenerator
        {
            get
            {
                return GetPropertyValue<WebFormGenerators_Enum>("WebFormGenerator");
            }

            set
            {
                SetPropertyValue("WebFormGenerator", value);
            }
        }

        // The base resolver runs first. Only "WebFormGenerator" is resolved here; any other name
        // the base does not handle throws, so every property that needs a computed default must be
        // listed either here or in the base.
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out Object value)
        {
            if (base.GetDefaultValue(propertyName, properties, out value))
                return true;

            if (String.Equals(propertyName, "WebFormGenerator"))
            {
                // The default depends on the model's web form settings. A responsive model gives
                // WebForm; any other model gives AbstractWebForm, whatever the DefaultValue
                // attribute above says.
                Boolean isResponsive = LanviRa.Utils.PropertiesDefinition.WebFormDefaultsProperty.IsResponsive(((KBObjectPart)FormDesignerPart).Model);
                value = isResponsive ? WebFormGenerators_Enum.WebForm : WebFormGenerators_Enum.AbstractWebForm;
                return true;
            }

            throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, ((BaseDesignerNode)this).Path));
        }

        // Returns false only for "WebFormGenerator", so that property stays hidden while every
        // other property stays visible.
        public bool IsVisibleProperty(String propertyName, IPropertyBag propertyBag)
        {
            if (string.Equals(propertyName, "WebFormGenerator"))
                return false;

            return true;
        }

        // The && chain short-circuits: the location check runs only when components are present.
        // ValidateObjectLocation always returns true, so the overall result depends on
        // ValidateComponentsPresence alone, while a misplaced layout is still reported through
        // output.
        protected override bool InternalValidateData(OutputMessages output)
        {
            return (true
                && ValidateComponentsPresence(output)
                && ValidateObjectLocation(output)
                );
        }

        // Walks up the parent chain of the owning object and looks for the model's
        // "DesignerLayouts" folder. When the model has no such folder, no check is made at all.
        private bool ValidateObjectLocation(OutputMessages output)
        {
            KBObject targetParent = FormDesignerPart.KBObject;
            Folder layoutsFolder = Folder.Get(((KBObjectPart)FormDesignerPart).Model, new QualifiedName("DesignerLayouts"));
            if (layoutsFolder == null)
                return true;

            // The loop stops either at the folder, matched by key, or when the top of the chain
            // gives a null parent.
            while ((targetParent != null) && (targetParent.Key != layoutsFolder.Key))
            {
                targetParent = targetParent.Parent;
            }

            // A null parent here means the object is not nested anywhere under the layouts folder,
            // so an error message is queued.
            if (targetParent == null)
            {
                output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutOutsideDesignerLayoutsFolder, FormDesignerPart.KBObject.Name), MessageLevel.Error, new[] { new FormDesignerPosition(this) }));
            }

            return true;
        }

        // A layout counts as having components only when the UI elements child node exists and has
        // at least one child. Otherwise a warning is added and validation fails.
        private bool ValidateComponentsPresence(OutputMessages output)
        {
            LayoutDefinitionUIElementsNode uiElements = GetChildByType<LayoutDefinitionUIElementsNode>();
            if (uiElements == null || uiElements.Children.Count == 0)
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.DynamicLayoutMustContainComponents, MessageLevel.Warning, new[] { new FormDesignerPosition(this) }));
                return false;
            }
            return true;
        }

        #region IAbstractWebFormGenerator Members
        // Assembles one multi-form document with a responsive MainTable of two rows. The first row
        // holds the user region and the second the unused-items section. The node returned by
        // AppendDynamicLayoutContent is reused by both later steps; it is null when the region was
        // built from scratch.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            XmlNode node;
            // The root and the detail Form (id 1) are opened as raw text, so they must be closed
            // by hand further down, in the same nesting order.
            sb.Append("<GxMultiForm rootId=\"1\" version=\"html:1.0;layout:10.3.7\"><Form id=\"1\" type=\"layout\"><detail>");
            sb.Append(WebLayoutHelper.BeginLayout());
            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MainTable"), null));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            AppendDynamicLayoutContent(sb, webFormPart, out node);
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            AppendUnusedControlsContent(sb, webFormPart, node);
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
            sb.Append(WebLayoutHelper.EndLayout());
            sb.Append("</detail></Form>");
            // HTML Form elements are added after the detail Form is closed, so they become
            // siblings of it inside GxMultiForm.
            AppendLayoutsUsedInUserRegion(sb, node);
            sb.Append("</GxMultiForm>");
            return sb.ToString();
        }

        // Copies into the output every Form whose id equals the formId of an html element found
        // anywhere under the user region. This keeps the embedded HTML forms alongside the region
        // that points to them. Nothing is added for a region built from scratch.
        private void AppendLayoutsUsedInUserRegion(StringBuilder sb, XmlNode node)
        {
            if (node == null)
                return;

            foreach (XmlNode xn in node.SelectNodes(".//html"))
            {
                sb.Append(node.OwnerDocument.SelectSingleNode("//Form[@id=" + xn.Attributes["formId"].Value + "]").OuterXml);
            }
        }

        // Emits the UnusedItemsSection table, a single row in which each layout element can place
        // the controls it did not use in the user region. The Selected variable is emitted only
        // for grid layouts, and only when neither the abstract region nor any referenced HTML form
        // already holds it.
        private void AppendUnusedControlsContent(StringBuilder sb, WebFormPart webFormPart, XmlNode contentContainer)
        {
            sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("UnusedItemsSection"), null));
            sb.Append(WebLayoutHelper.BeginTableRow());

            List<XmlNode> htmlforms = GetHtmlForms(contentContainer);
            if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
            {
                // A null container means the region was just generated and holds no Selected
                // variable, so the variable is always added in that case. The label is suppressed
                // through labelPosition "None".
                if (contentContainer == null 
                    || (contentContainer.SelectSingleNode(SelectedVariableXpathSearchExpression) == null 
                        && !htmlforms.Any(hf => hf.SelectSingleNode(SelectedVariableHTMLXpathSearchExpression) != null)))
                {
                    sb.Append(WebLayoutHelper.BeginTableCell());
                    var attributes = new Dictionary<string, object>();
                    attributes["labelPosition"] = "None";
                    sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("Selected"), null, InternalName, (ControlInfo)null, attributes));
                    sb.Append(WebLayoutHelper.EndTableCell());
                }
            }

            // Only children that implement IDynamicLayoutDefinitionNode contribute. Each child
            // receives the region and the HTML forms, so it can check what is already placed
            // there.
            foreach (IDynamicLayoutDefinitionNode childType in GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where(node => node is IDynamicLayoutDefinitionNode))
            {
                childType.AppendUnusedControlsAbtractLayoutContent(sb, contentContainer, htmlforms);
            }
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
        }

        // Collects the Form elements referenced by html elements under the container, matched by
        // formId. A null container gives an empty list. An html element with no matching Form adds
        // a null entry, because SelectSingleNode returns null when nothing matches.
        private List<XmlNode> GetHtmlForms(XmlNode contentContainer)
        {
            List<XmlNode> htmlforms = new List<XmlNode>();
            if (contentContainer != null)
            {
                foreach (XmlNode xn in contentContainer.SelectNodes(".//html"))
                {
                    htmlforms.Add(contentContainer.OwnerDocument.SelectSingleNode("//Form[@id=\"" + xn.Attributes["formId"].Value + "\"]"));
                }
            }

            return htmlforms;
        }

        // Finds abstract-form data elements bound to the Selected variable. For example, if
        // GetVariableNameFromId("Selected") returns "Selected_X", the path is
        // .//data[@attribute="&Selected_X"].
        public string SelectedVariableXpathSearchExpression
        {
            get
            {
                return ".//data[@attribute=\"&" + GetVariableNameFromId("Selected") + "\"]";
            }
        }

        // Same lookup as the previous property, but for HTML forms, where the variable appears as
        // the AttID of a gxAttribute element.
        public string SelectedVariableHTMLXpathSearchExpression
        {
            get
            {
                return ".//gxAttribute[@AttID=\"&" + GetVariableNameFromId("Selected") + "\"]";
            }
        }

        // Locates the user region table by its generated control name. Both the stored form and
        // the generated form use this to find the region.
        public string UserRegionXpathSearchExpression
        {
            get
            {
                return ".//table[@controlName=\"" + GetControlNameFromId("UserRegion") + "\"]";
            }
        }

        // Locates the grid by its generated control name, searching anywhere below the node the
        // path is applied to.
        public string GridXpathSearchExpression
        {
            get
            {
                return ".//grid[@controlName=\"" + GetControlNameFromId("Grid") + "\"]";
            }
        }


        // Parses the part's editable content and looks for an existing user region. If one is
        // found, it is copied verbatim and returned through node. For grid layouts the region must
        // also contain the named grid, otherwise an exception is thrown.
        private void AppendDynamicLayoutContent(StringBuilder sb, WebFormPart webFormPart, out XmlNode node)
        {
            XmlDocument userRegionDoc = new XmlDocument();
            userRegionDoc.LoadXml(webFormPart.EditableContent);
            node = userRegionDoc.SelectSingleNode(UserRegionXpathSearchExpression);
            if (node != null)
            {
                if (this.LayoutType == DynamicLayoutTypeEnum.Grid && node.SelectNodes(GridXpathSearchExpression).Count == 0)
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.GridNotFoundInLayout, GetControlNameFromId("Grid")));
                sb.Append(node.OuterXml);
                return;
            }

            // No stored region exists, so a skeleton is built: a responsive UserRegion table with
            // one cell. Grid layouts also get a Grid holding a GridTable with one empty row. In
            // this branch node stays null.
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

        // This node produces only the abstract form. The plain web form is always empty.
        public string GetWebForm(WebFormPart webFormPart)
        {
            return String.Empty;
        }
        #endregion

        #region IVariablesGenerator Members

        // Only grid layouts declare a variable: a Boolean with the id "Selected". Every other
        // layout type yields nothing.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (this.LayoutType != DynamicLayoutTypeEnum.Grid)
                yield break;

            yield return new FormVariable(new Variable(varPart) { Type = Jalnora.Genexus.Common.eDBType.Boolean }, "Selected");
        }

        #endregion

        #region IMethodsGenerator Members

        // Supplies the placeholder body for each method id. Load gets a comment only in grid
        // layouts, while Refresh and Start always get one. The listed grid event ids get a stub
        // line in grid layouts and null otherwise. Ids not listed fall through to the base
        // implementation.
        public override string GetMethod(MethodDefAttribute method)
        {
            string internalId = method.InternalId;
            switch (internalId)
            {
                case "Load":
                    if (this.LayoutType != DynamicLayoutTypeEnum.Grid)
                        return null;

                    return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
                case "Refresh":
                case "Start":
                    return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
                case "RefreshGridPanelActions":
                case "UMultirowItemSelected":
                case "UserPagingFirst":
                case "UserPagingLast":
                case "UserPagingNext":
                case "UserPagingPrevious":
                case "UpdatePagingControls":
                case "SaveGridSettings":
                case "LoadGridState":
                case "SubGridSearch":
                case "SaveGridState":
                case "MultirowItemSelectedSubroutine":
                case "HideSingleActions":
                case "HideMultipleActions":
                case "DisplaySingleActions":
                case "DisplayMultipleActions":
                case "DisplayPersistentActions":
                    if (this.LayoutType != DynamicLayoutTypeEnum.Grid)
                        return null;

                    return ("// LanviRa Method Stub - Will be replaced with full implementation in the final Web Panel");
            }

            return base.GetMethod(method);
        }

        // Parses the owning object's events source into generated events and returns the source of
        // the one whose InternalId equals eventId. The source is parsed once for the key search
        // and again for the value. Null is returned when no id matches.
        public string GetStandardEventNameSourceFromId(string eventId)
        {
            foreach (MethodDefAttribute methodDef in GetEventsPartGeneratedEvents(CodeFragment.GetParsedEventLines(FormDesignerPart.KBObject.Parts.Get<Jalnora.Genexus.Common.Parts.EventsPart>().Source)).Keys)
            {
                if (methodDef.InternalId == eventId)
                    return (String)GetEventsPartGeneratedEvents(CodeFragment.GetParsedEventLines(((Jalnora.Genexus.Common.Parts.SourcePart)(FormDesignerPart.KBObject.Parts.Get<Jalnora.Genexus.Common.Parts.EventsPart>())).Source))[methodDef].Source;
            }

            return null;
        }

        // No generated method declares parameters.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        // User-written parameters are never kept for any method.
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }
        #endregion

        // Returns the internal name of every direct child of the UI elements node, in child order.
        // These are the fields content may customise.
        public override List<string> GetCustomizableContentFields()
        {
            List<string> internalNames = new List<string>();
            foreach (BaseDesignerNode child in GetChildByType<LayoutDefinitionUIElementsNode>().Children)
            {
                internalNames.Add(child.InternalName);
            }
            return internalNames;
        }

        // Returns the first event node whose MethodName equals methodName exactly, or null when
        // none matches.
        internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
        {
            BaseDesignerNode foundEventNode = GetChildByType<LayoutDefinitionEventsNode>().Children.FirstOrDefault(n => n is LayoutDefinitionEventNode && ((LayoutDefinitionEventNode)n).MethodName == methodName);
            return foundEventNode as LayoutDefinitionEventNode;
        }

        // An absent events node gives an empty sequence instead of null. Children of other types
        // are filtered out, so the cast below never yields null.
        public IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
        {
            LayoutDefinitionEventsNode eventsNode = GetChildByType<LayoutDefinitionEventsNode>();

            if (eventsNode == null)
                return System.Linq.Enumerable.Empty<LayoutDefinitionEventNode>();

            return eventsNode.Children
                .Where(n => n is LayoutDefinitionEventNode)
                .Select(n => n as LayoutDefinitionEventNode);
        }

        // Loads a fresh copy of the stored user region, transforms it in place for the given
        // content and returns the resulting XML.
        public string GetGridAbstractWebForm(ILayoutContent content, IHTMLFormProcessor processor, string orders, string conditions, int maxRows, string sdtCollection, bool shouldIncludeRowSelection, Dictionary<string, string> methodNameMap)
        {
            XmlNode node = GetDynamicLayoutWebFormRoot();
            ApplyGridTransformations(node, sdtCollection, orders, conditions, maxRows, shouldIncludeRowSelection, methodNameMap, content, processor);

            return node.OuterXml;
        }

        // The order of steps matters. HTML forms are collected by their original formId before
        // anything is renamed. Instance transformations run before names are namespaced, because
        // they still match layout names. The forms are handed to the processor only after every
        // edit. The grid name lookup requires grid content, because only then does the map hold a
        // "Grid" key.
        public void ApplyGridTransformations(XmlNode node, string gridSDTCollection, string orders, string conditions, int maxRows, bool shouldIncludeRowSelection, Dictionary<string, string> layoutEventsMap, ILayoutContent content, IHTMLFormProcessor processor)
        {
            Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);
            Dictionary<string, string> controlsTransformationMap = new Dictionary<string, string>();
            Dictionary<string, string> variablesTransformationMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlsTransformationMap = new Dictionary<string, string>();
            Dictionary<string, string> auxiliarVariables = new Dictionary<string, string>();

            GetControlsAndVariablesTransformationMap(content, controlsTransformationMap, variablesTransformationMap, varAsControlsTransformationMap, auxiliarVariables);

            ApplyGridSpecificTransformations(
                node, 
                controlsTransformationMap[GetControlNameFromId("Grid")], 
                gridSDTCollection, 
                htmlFormNodes, 
                orders, 
                conditions, 
                maxRows, 
                content.GetPagingMode(),
                content.GetScrollBar(), 
                shouldIncludeRowSelection, 
                content.GetColumnsExtraSmall(), 
                content.GetColumnsSmall(), 
                content.GetColumnsMedium(), 
                content.GetColumnsLarge(), 
                variablesTransformationMap,
                content.GetDataSelector(),
                content.GetDataSelectorParameters());

            // Auxiliary variables are renamed before instance transformations, so that content
            // nodes see the names used in the generated panel.
            ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariables);
            ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
            RemoveWebFormForElementsMissingFromInstance(node, htmlFormNodes, content);
            AddNamespaceToControlNamesAndEvents(node, controlsTransformationMap, layoutEventsMap, htmlFormNodes);
            UpdateHtmlForms(node, htmlFormNodes, processor);
            AddInvisibleAttributes(node, content);
        }

        // An attribute or action slot that no content node fills, meaning no LayoutSlotName equals
        // the slot's InternalName, is removed from the abstract form and from every HTML form.
        // Example: with slots A, B and C and content filling A and B, only C's elements are
        // removed.
        private void RemoveWebFormForElementsMissingFromInstance(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, ILayoutContent content)
        {
            List<LayoutDefinitionAttributesNode> attributesNotPresentInInstances = 
                GetChildByType<LayoutDefinitionUIElementsNode>()
                .GetChildrenByType<LayoutDefinitionAttributesNode>()
                .Where(atts => content
                    .GetContentNodes()
                    .All(cn => cn.LayoutSlotName != atts.InternalName))
                .ToList();
            // Nodes are only gathered during the searches. They are detached at the end, so no
            // search runs against a tree that has already been partly pruned.
            List<XmlNode> removalList = new List<XmlNode>();

            foreach (LayoutDefinitionAttributesNode attributesNode in attributesNotPresentInInstances)
            {
                foreach (XmlNode dynLayoutNode in node.SelectNodes(attributesNode.AttributesTableXpathSearchExpression))
                {
                    removalList.Add(dynLayoutNode);
                }

                foreach (XmlNode htmlForm in htmlFormNodes.Values)
                {
                    foreach (XmlNode htmlFormNode in htmlForm.SelectNodes(attributesNode.AttributesTableHTMLXpathSearchExpression))
                    {
                        removalList.Add(htmlFormNode);
                    }
                }
            }

            List<LayoutDefinitionActionNode> actionsNotPresentInInstances =
                GetChildByType<LayoutDefinitionUIElementsNode>()
                .GetChildrenByType<LayoutDefinitionActionNode>()
                .Where(att => content
                    .GetContentNodes()
                    .All(cn => cn.LayoutSlotName != att.InternalName))
                .ToList();

            foreach (LayoutDefinitionActionNode actionNode in actionsNotPresentInInstances)
            {
                foreach (XmlNode dynLayoutNode in node.SelectNodes(actionNode.GetAbstractFormSearchExpression()))
                {
                    removalList.Add(dynLayoutNode);
                }

                foreach (XmlNode htmlForm in htmlFormNodes.Values)
                {
                    foreach (XmlNode htmlFormNode in htmlForm.SelectNodes(actionNode.GetHTMLFormSearchExpression()))
                    {
                        removalList.Add(htmlFormNode);
                    }
                }
            }

            foreach (XmlNode removal in removalList)
            {
                removal.ParentNode.RemoveChild(removal);
            }
        }

        // Asks the content which attributes and variables must exist but stay hidden, given the
        // variable slots placed in the form. Nothing happens when both lists are empty or when the
        // form has no grid/table element.
        private void AddInvisibleAttributes(XmlNode node, ILayoutContent content)
        {
            IEnumerable<string> variableSlotsInWebForm = GetVariableSlotsInWebForm();
            IEnumerable<string> invisibleAttributes = content.GetInvisibleAttributes(variableSlotsInWebForm);
            IEnumerable<string> invisibleVariables = content.GetInvisibleVariables(variableSlotsInWebForm);
            if (Jalnora.Common.Collections.Enumerable.IsEmpty(invisibleAttributes) && Jalnora.Common.Collections.Enumerable.IsEmpty(invisibleVariables))
                return;

            XmlNode insertPoint = node.SelectSingleNode(".//grid/table");
            if (insertPoint == null)
                return;

            // The markup is built as text and parsed into a separate document. The parsed row is
            // then imported into the target document, because nodes cannot be appended across
            // documents.
            StringBuilder sb = new StringBuilder();
            XmlDocument doc = new XmlDocument();

            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            // Builds a single row, cell and section named by the content, with one section item
            // per invisible attribute followed by one per invisible variable. The row becomes the
            // last child of the grid's table.
            sb.Append(WebLayoutHelper.BeginSection(content.GetInvisibleControlsSectionName(), "Section_Invisible"));
            foreach (string invisibleAttribute in invisibleAttributes)
            {
                sb.Append(WebLayoutHelper.BeginSectionItem());
                sb.Append(WebLayoutHelper.Attribute(invisibleAttribute));
                sb.Append(WebLayoutHelper.EndSectionItem());
            }
            foreach (string invisibleVariable in invisibleVariables)
            {
                sb.Append(WebLayoutHelper.BeginSectionItem());
                sb.Append(WebLayoutHelper.Variable(invisibleVariable));
                sb.Append(WebLayoutHelper.EndSectionItem());
            }
            sb.Append(WebLayoutHelper.EndSection());
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
            doc.LoadXml(sb.ToString());
            insertPoint.AppendChild(insertPoint.OwnerDocument.ImportNode(doc.DocumentElement, true));
        }

        // Reads the stored, untransformed form rather than the node being edited, so the names it
        // yields are layout slot names. A variable slot counts as present when its element is
        // found in the abstract form or in any HTML form. The sequence is lazy and is evaluated
        // when the content enumerates it.
        IEnumerable<string> GetVariableSlotsInWebForm()
        {
            XmlNode webFormNode = GetDynamicLayoutWebFormRoot();
            var htmlForms = GetHTMLFormNodes(webFormNode);
            foreach (var variableNode in GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionVariableNode>())
            {
                if (webFormNode.SelectSingleNode(variableNode.VariableXpathSearchExpression) != null || htmlForms.Values.Any(hf => hf.SelectSingleNode(variableNode.VariableHTMLXpathSearchExpression) != null))
                    yield return variableNode.InternalName;
            }
        }

        // First, each content node transforms the abstract form. Then every content node is
        // applied again to each HTML form in turn, so contentNodes is enumerated once plus once
        // for each form.
        private void ApplyInstanceTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IEnumerable<IDynamicLayoutContentNode> contentNodes)
        {
            LayoutDefinitionUIElementsNode uiNode = GetChildByType<LayoutDefinitionUIElementsNode>();
            foreach (var contentNode in contentNodes)
            {
                contentNode.ApplyTransformation(node, uiNode);
            }
            foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
            {
                foreach (IDynamicLayoutContentNode contentNode in contentNodes)
                {
                    contentNode.ApplyTransformationToHtmlForm(htmlFormNode, uiNode);
                }
            }
        }

        // Configures the grid found in the region. The grid is renamed, and its SDT collection is
        // bound when one is given. The escaped custom-properties XML is rebuilt from variable
        // names, column counts, order, conditions and paging. Finally, rows and the data selector
        // are set, and the Selected variable is kept or dropped.
        private void ApplyGridSpecificTransformations(XmlNode node, string gridControlName, string gridSDTCollection, Dictionary<string, XmlNode> htmlFormNodes, string orders, string conditions, int maxRows, string pagingMode, string scrollBar, bool shouldIncludeRowSelection, int columnsExtraSmall, int columnsSmall, int columnsMedium, int columnsLarge, Dictionary<string, string> variableNameMap, DataSelector dataSelector, string[] dataSelectorParameters)
        {
            XmlNode gridNode = node.SelectSingleNode(GridXpathSearchExpression);
            if (gridNode == null)
            {
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, ((KBObject)FormDesignerPart.KBObject).Name, GetControlNameFromId("Grid")));
            }
            // The controlName attribute is assumed to exist on the grid element, since it was
            // found by that attribute.
            gridNode.Attributes["controlName"].Value = gridControlName;
            if (gridSDTCollection != null)
            {
                WebLayoutHelper.SetProperty(gridNode, "collection", gridSDTCollection);
            }
            XmlDocument customProperties = new XmlDocument();

            //The custom properties were included in the pattern as escaped XML, and need to be loaded from the pattern, substituting the global generator control names and all variables names
            if (gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
            {
                string patternProperties = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
                // Each variable name is replaced both raw and with & escaped, because the
                // properties may hold either form. Example: &Selected_X and &amp;Selected_X both
                // map to the panel's variable.
                foreach (var controlNameTransformation in variableNameMap)
                {
                    patternProperties = patternProperties.Replace(controlNameTransformation.Key, controlNameTransformation.Value);
                    patternProperties = patternProperties.Replace(controlNameTransformation.Key.Replace("&", "&amp;"), controlNameTransformation.Value.Replace("&", "&amp;"));
                }
                XmlDocument patternPropertyDoc = new XmlDocument();
                // The attribute text must be a well-formed XML document whose root is Properties,
                // because SetProperty below looks for the root at /Properties.
                patternPropertyDoc.LoadXml(patternProperties);
                // Column counts are written as plain integers. For example, columnsSmall 2 sets
                // the Value of multi_columns_sm to "2", replacing any value the layout held.
                SetCustomProperty(patternPropertyDoc, "multi_columns_xs", columnsExtraSmall.ToString());
                SetCustomProperty(patternPropertyDoc, "multi_columns_sm", columnsSmall.ToString());
                SetCustomProperty(patternPropertyDoc, "multi_columns_md", columnsMedium.ToString());
                SetCustomProperty(patternPropertyDoc, "multi_columns_lg", columnsLarge.ToString());

                // Copying the XML keeps customProperties as the single document that both branches
                // and the SetProperty calls work on.
                customProperties.InnerXml = patternPropertyDoc.OuterXml;
            }
            else
            {
                // Without layout custom properties, the grid starts from an empty Properties root.
                customProperties.InnerXml = "<Properties></Properties>";
            }


            // ControlOrder is written only when orders has text, so an empty value keeps whatever
            // the layout defined. ControlWhere is always written.
            if (!string.IsNullOrEmpty(orders))
            {
                SetProperty(customProperties, "ControlOrder", orders);
            }
            SetProperty(customProperties, "ControlWhere", conditions);

            // Only the "InfiniteScrolling" mode sets the flag to 1; ScrollBar is then 1 for "Form"
            // and 0 for any other value. Any other paging mode sets the flag to 0 and leaves
            // ScrollBar as it was.
            if (pagingMode == "InfiniteScrolling")
            {
                SetProperty(customProperties, "InfiniteScrolling", 1.ToString());
                if (scrollBar == "Form")
                {
                    SetProperty(customProperties, "ScrollBar", 1.ToString());
                }
                else
                {
                    SetProperty(customProperties, "ScrollBar", 0.ToString());
                }
            }
            else
            {
                SetProperty(customProperties, "InfiniteScrolling", 0.ToString());
            }

            // The rebuilt properties are stored back as the grid attribute, which escapes them as
            // XML text.
            SetXmlProperty(gridNode, "PATTERN_ELEMENT_CUSTOM_PROPERTIES", customProperties.OuterXml);
            SetXmlProperty(gridNode, "rows", maxRows.ToString());
            // The data selector is written only when one is given. Its parameters are joined with
            // commas, so ["a","b"] becomes "a,b".
            if (dataSelector != null)
            {
                SetXmlProperty(gridNode, "dataSelector", new KBObjectReference(dataSelector).ToString());
                SetXmlProperty(gridNode, "dataSelectorParameters", string.Join(",", dataSelectorParameters));
            }

            UpdateMultirowSelectVariable(gridNode, htmlFormNodes, shouldIncludeRowSelection, variableNameMap);
        }

        // Updates the Value next to a Name whose text equals propName. When no such Property
        // exists, a new Property with Name and Value children is appended under the first
        // Properties element found.
        private void SetCustomProperty(XmlDocument customPropDoc, string propName, string value)
        {
            XmlNode matchedProperty = customPropDoc.SelectSingleNode("//Property/Name[text()='" + propName + "']");
            if (matchedProperty != null)
            {
                matchedProperty.ParentNode.SelectSingleNode("./Value").InnerText = value;
                return;
            }

            XmlNode newPropNode = customPropDoc.CreateElement("Property");

            XmlNode propNameNode = customPropDoc.CreateElement("Name");
            propNameNode.InnerText = propName;
            newPropNode.AppendChild(propNameNode);

            XmlNode propValueNode = customPropDoc.CreateElement("Value");
            propValueNode.InnerText = value;
            newPropNode.AppendChild(propValueNode);

            customPropDoc.SelectSingleNode("//Properties").AppendChild(newPropNode);
        }

        // With row selection, every Selected binding under the grid and in all HTML forms is
        // pointed at the panel's variable taken from the map. The key must exist, and it does only
        // for grid content. At least one binding must be found, or the layout is rejected. Without
        // row selection, those bindings are deleted.
        private void UpdateMultirowSelectVariable(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, bool shouldIncludeRowSelection, Dictionary<string, string> variableNameMap)
        {
            if (shouldIncludeRowSelection)
            {
                string selectedVariableName = variableNameMap["&" + GetVariableNameFromId("Selected")];
                bool htmlEncounteredSelected = false;
                // The abstract search is limited to the grid subtree passed in, while the HTML
                // forms are searched in full.
                foreach (XmlNode dataNode in node.SelectNodes(SelectedVariableXpathSearchExpression))
                {
                    dataNode.Attributes["attribute"].Value = selectedVariableName;
                    htmlEncounteredSelected = true;
                }
                foreach (var htmlForm in htmlFormNodes.Values)
                {
                    foreach (XmlNode dataNode in htmlForm.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
                    {
                        dataNode.Attributes["AttID"].Value = selectedVariableName;
                        htmlEncounteredSelected = true;
                    }
                }

                if (htmlEncounteredSelected == false)
                {
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECDynamicLayoutDoesNotSupportItemSelectionNoSelectedVariable, ((KBObject)FormDesignerPart.KBObject).Name));
                }
            }
            else
            {
                foreach (XmlNode dataNode in node.SelectNodes(SelectedVariableXpathSearchExpression))
                {
                    dataNode.ParentNode.RemoveChild(dataNode);
                }
                foreach (var htmlForm in htmlFormNodes.Values)
                {
                    foreach (XmlNode dataNode in htmlForm.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
                    {
                        dataNode.ParentNode.RemoveChild(dataNode);
                    }
                }
            }
        }

        // Detail counterpart of GetGridAbstractWebForm. The web form node serves as the processor
        // that receives the embedded HTML forms.
        public string GetDetailAbstractWebForm(Dictionary<string, string> methodNameMap, ILayoutContent layoutContentNode, Nodes.WebFormNode webFormNode)
        {
            XmlNode node = GetDynamicLayoutWebFormRoot();

            ApplyDetailTransformations(layoutContentNode, webFormNode, node, methodNameMap);

            return node.OuterXml;
        }

        // Runs the same pipeline as the grid path minus the grid settings, slot pruning and
        // invisible attributes. Maps are built first, then auxiliary renames, instance
        // transformations, namespacing, and finally the HTML form registration.
        public void ApplyDetailTransformations(ILayoutContent content, IHTMLFormProcessor processor, XmlNode node, Dictionary<string, string> layoutEventsMap)
        {
            LayoutDefinitionUIElementsNode uiNode = GetChildByType<LayoutDefinitionUIElementsNode>();
            Dictionary<string, string> controlsTransformationMap = new Dictionary<string, string>();
            Dictionary<string, string> variablesTransformationMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlsTransformationMap = new Dictionary<string, string>();
            var auxiliarVariables = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(content, controlsTransformationMap, variablesTransformationMap, varAsControlsTransformationMap, auxiliarVariables);

            var htmlFormNodes = GetHTMLFormNodes(node);

            ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariables);
            ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());

            AddNamespaceToControlNamesAndEvents(node, controlsTransformationMap, layoutEventsMap, htmlFormNodes);
            UpdateHtmlForms(node, htmlFormNodes, processor);
        }

        // Keys and values carry the "&" prefix added in
        // AddControlTransformationsForAuxiliaryVariables. For example, an entry mapping "&Aux" to
        // "&Panel_Aux" rewrites data attribute="&Aux" in the region and gxAttribute AttID="&Aux"
        // in each HTML form.
        private void ApplyAuxiliarVariableTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, Dictionary<string, string> auxiliarVariablesMap)
        {
            foreach (var item in auxiliarVariablesMap)
            {
                foreach (XmlNode dataNode in node.SelectNodes(string.Format(".//data[@attribute=\"{0}\"]", item.Key)))
                {
                    dataNode.Attributes["attribute"].Value = item.Value;
                }
            }

            foreach (var htmlForm in htmlFormNodes.Values)
            {
                foreach (var item in auxiliarVariablesMap)
                {
                    foreach (XmlNode htmlFormNode in htmlForm.SelectNodes(string.Format(".//gxAttribute[@AttID=\"{0}\"]", item.Key)))
                    {
                        htmlFormNode.Attributes["AttID"].Value = item.Value;
                    }
                }
            }
        }

        // Replaces layout control names and event names with the panel's names: controlName and
        // onClickEvent in the abstract form, and eventGX, Event, ControlName and id in HTML forms.
        // Paths starting with "//" search the whole owner document, not only the node they are
        // called on.
        private void AddNamespaceToControlNamesAndEvents(XmlNode node, Dictionary<string, string> controlNameMap, Dictionary<string, string> layoutEventsMap, Dictionary<string, XmlNode> htmlFormNodes)
        {
            foreach (var item in controlNameMap)
            {
                foreach (XmlNode dataNode in node.SelectNodes(string.Format("//*[@controlName=\"{0}\"]", item.Key)))
                {
                    WebLayoutHelper.SetProperty(dataNode, "controlName", item.Value);
                }
            }
            foreach (var item in layoutEventsMap)
            {
                foreach (XmlNode eventNode in node.SelectNodes(string.Format("//*[@onClickEvent=\"{0}\"]", item.Key)))
                {
                    WebLayoutHelper.SetProperty(eventNode, "onClickEvent", item.Value);
                }
            }

            foreach (var htmlForm in htmlFormNodes.Values)
            {
                foreach (var item in layoutEventsMap)
                {
                    foreach (XmlNode eventNode in htmlForm.SelectNodes(string.Format("//*[@eventGX=\"{0}\"]", item.Key))) // Events inside HTML 
                    {
                        WebLayoutHelper.SetProperty(eventNode, "eventGX", item.Value);
                    }
                    foreach (XmlNode eventNode in htmlForm.SelectNodes(string.Format("//*[@Event=\"{0}\"]", item.Key))) // Link control event  
                    {
                        WebLayoutHelper.SetProperty(eventNode, "Event", item.Value);
                    }
                }
                foreach (var item in controlNameMap)
                {
                    foreach (XmlNode controlNode in htmlForm.SelectNodes(string.Format("//*[@ControlName=\"{0}\"]", item.Key)))
                    {
                        WebLayoutHelper.SetProperty(controlNode, "ControlName", item.Value);
                    }
                }
                foreach (var item in controlNameMap)
                {
                    foreach (XmlNode controlNode in htmlForm.SelectNodes(string.Format("//*[@id=\"{0}\"]", item.Key)))
                    {
                        WebLayoutHelper.SetProperty(controlNode, "id", item.Value);
                    }
                }
            }
        }

        // Each collected form's inner XML, with all edits applied, is passed to the processor,
        // which returns a new form id. The html reference is found by its original formId and
        // updated, so this has to run after every other step.
        private void UpdateHtmlForms(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IHTMLFormProcessor processor)
        {
            foreach (var htmlForm in htmlFormNodes)
            {
                XmlNode nodeToUpdate = node.SelectSingleNode(".//html[@formId=\"" + htmlForm.Key + "\"]");
                int newFormId = processor.AddHTMLFormSection(htmlForm.Value.InnerXml);
                nodeToUpdate.Attributes["formId"].Value = newFormId.ToString();
            }
        }

        // Maps each html element's formId to the Form with that id, searched in the whole
        // document. A formId that repeats within the region makes Dictionary.Add throw.
        private Dictionary<string, XmlNode> GetHTMLFormNodes(XmlNode node)
        {
            Dictionary<string, XmlNode> htmlFormNodes = new Dictionary<string, XmlNode>();
            foreach (XmlNode htmlIncluded in node.SelectNodes(".//html"))
            {
                htmlFormNodes.Add(htmlIncluded.Attributes["formId"].Value, node.OwnerDocument.SelectSingleNode("//Form[@id=\"" + htmlIncluded.Attributes["formId"].Value + "\"]"));
            }
            return htmlFormNodes;
        }

        // Rewrites layout event source for the given content. Four regex passes in a fixed order
        // handle control names, variables used as controls, plain variables and called subroutine
        // names. Unneeded conditional slots are then removed.
        public string GetMappedSource(string layoutSource, ILayoutContent content)
        {
            var controlNameMap = new Dictionary<string, string>();
            var variableNameMap = new Dictionary<string, string>();
            var varAsControlNameMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap);

            var methodNameMap = content.GetMethodNameTransformationMap(this);

            //First we apply the replacement map to the subset of matching control names
            string mappedSource = Regex.Replace(layoutSource, @"\W(\w+)\W", new ControlMatchEvaluator(controlNameMap).Evaluator);

            //Then we transform the variables that are used as controls
            mappedSource = Regex.Replace(mappedSource, @"(&[a-zA-Z][a-zA-Z_0-9]*).(" + string.Join("|", webControlProperties) + ")\\W?", new ControlMatchEvaluator(varAsControlNameMap).Evaluator, RegexOptions.IgnoreCase);

            //Then we take any & variables and transform them
            mappedSource = Regex.Replace(mappedSource, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new ControlMatchEvaluator(variableNameMap).Evaluator);

            //Finally we filter whatever method names match our layout definitions
            mappedSource = Regex.Replace(mappedSource, @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new ControlMatchEvaluator(methodNameMap).Evaluator);

            mappedSource = RemoveUnneededSlots(mappedSource, content);

            return mappedSource;
        }

        // Conditional slots are removed only for content that implements a grid. Any other content
        // gets the source back unchanged.
        private string RemoveUnneededSlots(string eventSource, ILayoutContent content)
        {
            if (content.ImplementsGrid())
            {
                return RemoveUnneddedSlotsForGrids(eventSource, content);
            }
            return eventSource;
        }

        // The GridHasRowSelection slot is removed when the content has no row selection, and the
        // GridHasGridAssociatedActions slot when it has no actions. Both checks apply
        // independently.
        private string RemoveUnneddedSlotsForGrids(string eventSource, ILayoutContent content)
        {
            string result = eventSource;

            if (!content.HasRowSelection())
            {
                result = Jalnora.SELDAZO.Common.LayoutConditionalSlotHelper.RemoveSlot("GridHasRowSelection", result);
            }

            if (!content.HasActions())
            {
                result = Jalnora.SELDAZO.Common.LayoutConditionalSlotHelper.RemoveSlot("GridHasGridAssociatedActions", result);
            }
            return result;
        }

        // Convenience overload for callers that do not need the auxiliary map. Auxiliary entries
        // are still merged into variableNameMap.
        public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);
        }

        // Steps that use Add expect fresh, empty maps, since a repeated key throws. UserRegion is
        // mapped first, then grid names, then names supplied by content nodes. Auxiliary variables
        // are merged next, and a key already set by a content node makes this merge throw. The
        // abstract and HTML form passes only fill names that are still missing, so earlier steps
        // win.
        public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap, Dictionary<string, string> auxiliarVariablesMap)
        {
            LayoutDefinitionUIElementsNode uiNode = GetChildByType<LayoutDefinitionUIElementsNode>();

            controlNameMap.Add(GetControlNameFromId("UserRegion"), content.GetUserRegionControlName());

            AddControlTransformationsForGrids(content, controlNameMap, variableNameMap);

            AddControlTransformationsForChildren(content, controlNameMap, variableNameMap, varAsControlNameMap);

            AddControlTransformationsForAuxiliaryVariables(content, auxiliarVariablesMap);
            foreach (var item in auxiliarVariablesMap)
            {
                variableNameMap.Add(item.Key, item.Value);
            }

            XmlNode dynLayoutForm = GetDynamicLayoutWebFormRoot();

            AddControlTransformationsForAbstractForms(content, controlNameMap, dynLayoutForm);

            AddControlTransformationsForHTMLForms(content, controlNameMap, dynLayoutForm);
        }

        // Only grid content maps the Grid control and the "&Selected" variable.
        // UpdateMultirowSelectVariable and ApplyGridTransformations read these keys.
        private void AddControlTransformationsForGrids(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            if (content.ImplementsGrid())
            {
                controlNameMap.Add(GetControlNameFromId("Grid"), content.GetGridControlName());
                variableNameMap["&" + GetVariableNameFromId("Selected")] = "&" + content.GetMultirowIsSelectedVariableName();
            }
        }

        private void AddControlTransformationsForChildren(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionUIElementsNode uiNode = GetChildByType<LayoutDefinitionUIElementsNode>();
            foreach (var contentNode in content.GetContentNodes())
            {
                contentNode.AddControlsToTransformationMap(uiNode, controlNameMap, variableNameMap, varAsControlNameMap);
            }
        }

        // Every auxiliary variable is mapped as "&Name" to "&" plus the name the content generates
        // for it.
        private void AddControlTransformationsForAuxiliaryVariables(ILayoutContent content, Dictionary<string, string> variableNameMap)
        {
            foreach (var auxiliarVariable in GetAuxiliarVariables())
            {
                variableNameMap["&" + auxiliarVariable.Name] = "&" + content.GetGeneratedPanelAuxiliarVariableNameFromId(auxiliarVariable.Name);
            }
        }

        // Every element in the stored form with a non-empty controlName that is not yet mapped
        // gets the panel name the content derives from the layout name.
        private void AddControlTransformationsForAbstractForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
        {
            foreach (XmlNode controlNode in dynLayoutForm.SelectNodes("//*[@controlName][@controlName!=\"\"]"))
            {
                if (!controlNameMap.ContainsKey(controlNode.Attributes["controlName"].Value))
                {
                    controlNameMap[controlNode.Attributes["controlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(controlNode.Attributes["controlName"].Value);
                }
            }
        }

        // For each html element, unmapped ControlName values get content-derived names and
        // unmapped id values get the parent's internal name as a prefix. For example, id "Btn"
        // under parent "P" becomes "P_Btn". Keys that are already mapped are skipped, so repeating
        // the loop for further html elements adds nothing new.
        private void AddControlTransformationsForHTMLForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
        {
            foreach (var htmlForm in dynLayoutForm.SelectNodes(".//html"))
            {
                XmlNode containedHtmlForm = (XmlNode)htmlForm;

                foreach (XmlNode controlNode in dynLayoutForm.SelectNodes("//*[@ControlName][@ControlName!=\"\"]"))
                {
                    if (!controlNameMap.ContainsKey(controlNode.Attributes["ControlName"].Value))
                    {
                        controlNameMap[controlNode.Attributes["ControlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(controlNode.Attributes["ControlName"].Value);
                    }
                }

                foreach (XmlNode controlNode in dynLayoutForm.SelectNodes("//*[@id][@id!=\"\"]"))
                {
                    if (!controlNameMap.ContainsKey(controlNode.Attributes["id"].Value))
                    {
                        //All the children of an embedded HTML form need to be prefixed with the name of that layout to avoid naming conflicts. 
                        controlNameMap[controlNode.Attributes["id"].Value] = (Parent.InternalName + "_" + controlNode.Attributes["id"].Value);
                    }
                }
            }
        }

        // Splits the grid table's class attribute on spaces and drops empty parts, so "a  b"
        // yields "a" and "b". A missing table, attribute or value yields an empty sequence.
        public IEnumerable<string> GetFreeStyleGridItemRootClasses()
        {
            XmlNode gridNode = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
            if (gridNode != null && gridNode.Attributes != null && gridNode.Attributes["class"] != null)
            {
                string gridClasses = gridNode.Attributes["class"].Value;
                if (!string.IsNullOrEmpty(gridClasses))
                {
                    return gridClasses.Split(new char[] { ' ' }).Select(c => c.Trim()).Where(c => !string.IsNullOrEmpty(c));
                }
            }
            return System.Linq.Enumerable.Empty<string>();
        }

        // Returns the panel control name for the grid's table, taken from the full transformation
        // map. The table must carry a controlName, because a null or unmapped key makes the
        // dictionary lookup throw.
        public string GetFreeStyleGridItemRootControlName(ILayoutContent content)
        {
            string internalName = null;
            XmlNode gridTable = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
            if (gridTable != null)
            {
                var gridTableControlName = gridTable.Attributes["controlName"];
                if (gridTableControlName != null)
                {
                    internalName = gridTableControlName.Value;
                }
            }

            Dictionary<string, string> controlsTransformationMap = new Dictionary<string, string>();
            Dictionary<string, string> variablesTransformationMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlsTransformationMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(content, controlsTransformationMap, variablesTransformationMap, varAsControlsTransformationMap);

            return controlsTransformationMap[internalName];
        }

        #region Auxiliary methods

        // Auxiliary variables are the owning object's non-standard variables whose names do not
        // appear in LastGeneratedVariables.
        public IEnumerable<Variable> GetAuxiliarVariables()
        {
            IEnumerable<string> layoutGeneratedVariables = LastGeneratedVariables();

            return ((KBObjectPart)FormDesignerPart).KBObject.Parts.Get<Jalnora.Genexus.Common.Parts.VariablesPart>().Variables.Where(var => !layoutGeneratedVariables.Contains(var.Name) && !var.IsStandard);
        }

        // Each call parses a new document, so callers can edit the returned node without touching
        // the stored part. The result is null when the stored form has no user region.
        public XmlNode GetDynamicLayoutWebFormRoot()
        {
            XmlDocument layoutDoc = new XmlDocument();
            layoutDoc.LoadXml(((KBObjectPart)FormDesignerPart).KBObject.Parts.Get<Jalnora.Genexus.Common.Parts.WebFormPart>().EditableContent);
            XmlNode node = layoutDoc.SelectSingleNode(UserRegionXpathSearchExpression);
            return node;
        }

        // Sets the Value of the Property whose Name text equals propName, or appends a new
        // Property under the document root, which must be Properties. propName is placed inside
        // single quotes in the XPath.
        private static void SetProperty(object doc, object propName, object propValue)
        {
            XmlNode existingValueNode = ((XmlDocument)doc).SelectSingleNode(string.Format("//Name[text() = '{0}']/parent::Property/Value", propName));
            if (existingValueNode != null)
            {
                existingValueNode.InnerText = (string)propValue;
                return;
            }

            XmlNode newPropNode = ((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Property", null);
            ((XmlDocument)doc).SelectSingleNode("/Properties").AppendChild(newPropNode);

            XmlNode propNameNode = ((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Name", null);
            propNameNode.InnerText = (string)propName;
            newPropNode.AppendChild(propNameNode);

            XmlNode propValueNode = ((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Value", null);
            propValueNode.InnerText = (string)propValue;
            newPropNode.AppendChild(propValueNode);
        }

        // A new attribute is created on each call but appended only when none exists. The value is
        // then written to whichever attribute is present.
        private void SetXmlProperty(XmlNode node, string name, string value)
        {
            XmlAttribute attribute = node.OwnerDocument.CreateAttribute(name);
            if (node.Attributes[name] == null)
            {
                node.Attributes.Append(attribute);
            }
            node.Attributes[name].Value = value;
        }

        public override int GetHelpPageId()
        {
            return 20787;
        }


        #endregion
    }
}
